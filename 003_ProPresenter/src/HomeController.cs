/*
 * Home screen controller: each Load sets a fresh, empty HomeInfo model and returns an empty
 * string.
 */
using System.Collections.Generic;
using MonoCross.Navigation;

namespace ProPresenter
{
	public class HomeController : MXController<HomeInfo>
	{
		public const string Uri = "HomeView";

		public HomeController() { }

		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new HomeInfo();
			return "";
		}
	}
}
