// Stand-in for Android.Widget.PopupWindow (Xamarin.Android): a shown popup's content joins the host's
// screen (found by clicks, listed by the dump) until dismissed.
using Android.Views;

namespace Android.Widget
{
    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(View contentView, int width, int height)
        {
            ContentView = contentView;
            if (contentView != null && contentView.LayoutParameters == null)
            {
                contentView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
            }
        }

        public View ContentView { get; }

        public bool IsShowing { get; private set; }

        // Shown but shrunk to at most 1x1 by Update: on screen it is no column at all.
        internal bool Shrunk { get; private set; }

        public bool OutsideTouchable { get; set; }

        public bool SplitTouchEnabled { get; set; }

        public bool Touchable { get; set; }

        public bool Focusable { get; set; }

        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            IsShowing = true;
            Host.Popups.Remove(this);
            Host.Popups.Add(this);
        }

        public void Update()
        {
        }

        public void Update(int x, int y, int width, int height)
        {
            Shrunk = width <= 1 && height <= 1;
        }

        public void Update(int x, int y, int width, int height, bool force)
        {
            Update(x, y, width, height);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Host.Popups.Remove(this);
        }
    }
}
