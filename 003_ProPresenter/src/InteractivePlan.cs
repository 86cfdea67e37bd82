/*
 * Empty model that InteractivePlanController creates anew on every load.
 */
using System.Xml.Serialization;

namespace ProPresenter
{
	public class InteractivePlan
	{
		public InteractivePlan()
		{
		}
	}
}
