/*
 * Empty model that HomeController creates anew on every load.
 */
namespace ProPresenter
{
	public class HomeInfo
	{
		public HomeInfo()
		{
		}
	}
}
