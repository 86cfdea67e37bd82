// Stand-in for LegacyBar.Library.BarActions.MenuItemLegacyBarAction and ActionType (LegacyBar for
// Xamarin.Android): a bar action bound to a menu id; performing it calls the activity's OnOptionsItemSelected.
using System;
using Android.App;

namespace LegacyBar.Library.BarActions
{
    public class MenuItemLegacyBarAction
    {
        private readonly Activity _activity;

        public MenuItemLegacyBarAction(Activity activity, int menuId, int drawableId, int titleResId)
        {
            _activity = activity;
            MenuId = menuId;
            DrawableId = drawableId;
        }

        public ActionType ActionType { get; set; }

        internal int MenuId { get; private set; }

        internal int DrawableId { get; set; }

        internal void PerformAction()
        {
            _activity.OnOptionsItemSelected(_activity.FindMenuItem(MenuId));
        }
    }

    public enum ActionType
    {
        IfRoom,
        Never
    }
}
