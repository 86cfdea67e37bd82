// Stand-in for LegacyBar.Library.Bar.LegacyBar (LegacyBar for Xamarin.Android, customised copy): the action bar
// view with title, home action, a drop-down of screens, action buttons and an overflow (the host's menu command
// calls the activity's OnOptionsItemSelected); the drop-down handler runs when the selection changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using LegacyBar.Library.BarActions;

namespace LegacyBar.Library.Bar
{
    public class LegacyBar : RelativeLayout
    {
        private readonly List<MenuItemLegacyBarAction> _actions = new List<MenuItemLegacyBarAction>();
        private readonly List<MenuItemLegacyBarAction> _overflowActions = new List<MenuItemLegacyBarAction>();
        private readonly HashSet<int> _hiddenIds = new HashSet<int>();
        private MenuItemLegacyBarAction _homeAction;
        private bool _homeActionShown;
        private bool _overflowShown = true;
        private string[] _dropDownItems;
        private EventHandler<AdapterView.ItemSelectedEventArgs> _dropDownHandler;
        private int _dropDownPosition;
        private int _firedPosition;

        public LegacyBar(Context context, IAttributeSet attrs)
            : base(context)
        {
        }

        public string Title { get; set; }

        public Color TitleColor { get; set; }

        public bool LightIcons { get; set; }

        public LegacyBarTheme Theme { get; set; }

        /// <summary>
        /// SetHomeLogo, the two gravity setters, SetOverflowIconColor and SetActionAtMenuIdIcon
        /// have empty bodies in this stub, so the bar's logo, alignment and icons never change,
        /// whereas LegacyBar applies these calls to its child views.
        /// </summary>
        public void SetHomeLogo(int resId)
        {
        }

        public void SetHorizontalGravity(GravityFlags gravity)
        {
        }

        public void SetVerticalGravity(GravityFlags gravity)
        {
        }

        public void SetOverflowIconColor(bool light)
        {
        }

        // ---- home action ----

        public void SetHomeAction(MenuItemLegacyBarAction action)
        {
            _homeAction = action;
            _homeActionShown = true;
        }

        public void ClearHomeAction()
        {
            _homeActionShown = false;
        }

        public void RestoreHomeAction()
        {
            _homeActionShown = _homeAction != null;
        }

        // ---- actions and overflow ----

        public void AddAction(MenuItemLegacyBarAction action)
        {
            _actions.Add(action);
        }

        public void AddActionToOverflow(MenuItemLegacyBarAction action)
        {
            _overflowActions.Add(action);
        }

        public void HideActionAtMenuId(int menuId)
        {
            _hiddenIds.Add(menuId);
        }

        public void ShowActionAtMenuId(int menuId)
        {
            _hiddenIds.Remove(menuId);
        }

        public void SetActionAtMenuIdIcon(int menuId, int drawableId)
        {
        }

        public void HideOverflow()
        {
            _overflowShown = false;
        }

        public void ShowOverflow()
        {
            _overflowShown = true;
        }

        // ---- drop-down ----

        public void SetDropDown(Context context, string[] items, EventHandler<AdapterView.ItemSelectedEventArgs> handler)
        {
            _dropDownItems = items;
            _dropDownHandler = handler;
            _dropDownPosition = 0;
            _firedPosition = 0;
        }

        // Like a spinner: a changed selection reaches the handler from the UI queue.
        public int DropDownSelectedItemPosition
        {
            get { return _dropDownPosition; }
            set
            {
                _dropDownPosition = value;
                if (value != _firedPosition)
                {
                    Android.Host.Post(FireDropDown);
                }
            }
        }

        private void FireDropDown()
        {
            if (_dropDownHandler == null || _dropDownPosition == _firedPosition)
            {
                return;
            }
            _firedPosition = _dropDownPosition;
            _dropDownHandler(this, new AdapterView.ItemSelectedEventArgs(null, this, _firedPosition, _firedPosition));
        }

        // ---- for the host ----

        private IEnumerable<MenuItemLegacyBarAction> VisibleActions()
        {
            if (_homeActionShown && _homeAction != null)
            {
                yield return _homeAction;
            }
            foreach (MenuItemLegacyBarAction a in _actions.Where(a => !_hiddenIds.Contains(a.MenuId)))
            {
                yield return a;
            }
            if (_overflowShown)
            {
                foreach (MenuItemLegacyBarAction a in _overflowActions.Where(a => !_hiddenIds.Contains(a.MenuId)))
                {
                    yield return a;
                }
            }
        }

        // A user picks an entry of the drop-down.
        public bool SelectDropDown(int position)
        {
            if (_dropDownItems == null || position < 0 || position >= _dropDownItems.Length)
            {
                return false;
            }
            DropDownSelectedItemPosition = position;
            return true;
        }

        private static string ActionName(MenuItemLegacyBarAction a)
        {
            if (a.MenuId == Android.Resource.Id.Home)
            {
                return "home";
            }
            return Android.Host.ResourceName("Id", a.MenuId) ?? a.MenuId.ToString();
        }

        // Wrapped, the bar is as high as its buttons: 48dp.
        internal override int WrapHeight()
        {
            return (int)(48 * Android.HostEnv.Density);
        }

        internal override string DumpText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Title);
            if (_dropDownItems != null)
            {
                sb.Append(" | drop-down:");
                for (int i = 0; i < _dropDownItems.Length; i++)
                {
                    sb.Append(i == _dropDownPosition ? " [" + _dropDownItems[i] + "]" : " " + _dropDownItems[i]);
                }
            }
            sb.Append(" | actions:");
            foreach (MenuItemLegacyBarAction a in VisibleActions().Where(a => !_overflowActions.Contains(a)))
            {
                sb.Append(" " + ActionName(a));
            }
            if (_overflowShown)
            {
                sb.Append(" | overflow:");
                foreach (MenuItemLegacyBarAction a in _overflowActions.Where(a => !_hiddenIds.Contains(a.MenuId)))
                {
                    sb.Append(" " + ActionName(a));
                }
            }
            return sb.ToString();
        }
    }

    public enum LegacyBarTheme
    {
        HoloGray
    }
}
