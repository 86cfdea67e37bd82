/*
 * List of presentation items filled by PresentationListController.
 */
using System.Collections.Generic;

namespace ProPresenter
{
	public class PresentationList : List<PresentationItem>
	{
	}
}
