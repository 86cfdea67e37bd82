/*
 * Controller with Uri "PlanView"; each Load sets a fresh, empty InteractivePlan model and returns
 * an empty string.
 */
using System.Collections.Generic;
using MonoCross.Navigation;
using System.Xml.Serialization;

namespace ProPresenter
{
	public class InteractivePlanController : MXController<InteractivePlan>
	{
		public const string Uri = "PlanView";

		public InteractivePlanController() { }

		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new InteractivePlan();
			return "";
		}
	}
}
