// Stand-in for LegacyBar.Library.BarActions.MenuItemLegacyBarAction and ActionType (LegacyBar for
// Xamarin.Android): a bar action bound to a menu id (the host's menu command calls OnOptionsItemSelected).
using Android.App;

namespace LegacyBar.Library.BarActions
{
    public class MenuItemLegacyBarAction
    {
        public MenuItemLegacyBarAction(Activity activity, int menuId, int drawableId, int titleResId)
        {
            MenuId = menuId;
        }

        public ActionType ActionType { get; set; }

        internal int MenuId { get; private set; }
    }

    public enum ActionType
    {
        IfRoom,
        Never
    }
}
