/*
 * Plain list of designs filled by InteractiveDesignListController.
 */
using System.Collections.Generic;

namespace ProPresenter
{
	public class InteractiveDesignList : List<InteractiveDesign>
	{
	}
}
