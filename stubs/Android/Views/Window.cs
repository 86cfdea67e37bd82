// Stand-in for Android.Views.Window and WindowManagerLayoutParams (Xamarin.Android): keeps what is set.
using System;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        readonly WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        internal Window()
        {
        }

        public WindowManagerLayoutParams Attributes
        {
            get { return attributes; }
        }

        public bool IsFloating
        {
            // Always false, even for a dialog's window, which Android reports as floating under
            // the usual dialog themes.
            get { return false; }
        }

        // The dialog this window belongs to (null for an activity's window, which is always active).
        internal Android.App.Dialog Owner;

        public bool IsActive
        {
            get { return Owner == null || Owner.IsShowing; }
        }

        /// <summary>
        /// The flags are not stored in Attributes, unlike Android, which adds them there.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
        }

        public void SetBackgroundDrawable(Drawable drawable)
        {
        }

        public void SetBackgroundDrawableResource(int resId)
        {
        }

        public void SetLayout(int width, int height)
        {
            attributes.Width = width;
            attributes.Height = height;
        }

        public void SetGravity(GravityFlags gravity)
        {
            attributes.Gravity = gravity;
        }

        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        internal WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public int X { get; set; }

        public int Y { get; set; }

        public float Alpha { get; set; } = 1f;

        public GravityFlags Gravity { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    [Flags]
    public enum SoftInput
    {
        StateVisible = 4,
        AdjustResize = 16
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Center = 17
    }
}
