// Stand-in for Android.Views.View (Xamarin.Android): size from LayoutParameters, position from margins and
// SetX/SetY, Draw paints the background, calls OnDraw, then draws the children; clicks and touches come
// from the host; Post and PostDelayed go to the host's UI queue.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class View : Java.Lang.Object
    {
        Drawable background;
        IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        internal ViewStates Visibility { get; set; }

        public bool Focusable { get; set; }

        public bool DrawingCacheEnabled { get; set; }

        public float ScaleX { get; set; } = 1f;

        public float ScaleY { get; set; } = 1f;

        // Degrees clockwise about the view's centre, applied when the parent draws it.
        public float Rotation { get; set; }

        public float Alpha { get; set; } = 1f;

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public bool LongClickable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        // ---- geometry ----

        internal virtual int WrapWidth()
        {
            return 0;
        }

        internal virtual int WrapHeight()
        {
            return 0;
        }

        /// <summary>
        /// Width and Height are worked out from the layout parameters on every read, unlike
        /// Android, which returns the size set by the last layout pass.
        /// </summary>
        int Size(bool width)
        {
            ViewGroup.LayoutParams lp = LayoutParameters;
            int v = lp == null ? ViewGroup.LayoutParams.MatchParent : (width ? lp.Width : lp.Height);
            if (v >= 0)
            {
                return v;
            }
            if (v == ViewGroup.LayoutParams.WrapContent)
            {
                return width ? WrapWidth() : WrapHeight();
            }
            ViewGroup p = Parent as ViewGroup;
            int full = p != null ? p.Room(this, width) : (width ? HostEnv.ScreenWidth : HostEnv.ScreenHeight);
            ViewGroup.MarginLayoutParams m = lp as ViewGroup.MarginLayoutParams;
            if (m != null)
            {
                full -= width ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin;
            }
            return Math.Max(0, full);
        }

        public int Width
        {
            get { return Size(true); }
        }

        public int Height
        {
            get { return Size(false); }
        }

        public int Left
        {
            get
            {
                ViewGroup p = Parent as ViewGroup;
                ViewGroup.MarginLayoutParams m = LayoutParameters as ViewGroup.MarginLayoutParams;
                return p != null ? p.ChildLeft(this) : m != null ? m.LeftMargin : 0;
            }
        }

        public int Top
        {
            get
            {
                ViewGroup p = Parent as ViewGroup;
                ViewGroup.MarginLayoutParams m = LayoutParameters as ViewGroup.MarginLayoutParams;
                return p != null ? p.ChildTop(this) : m != null ? m.TopMargin : 0;
            }
        }

        public int Right
        {
            get { return Left + Width; }
        }

        public int Bottom
        {
            get { return Top + Height; }
        }

        public float GetX()
        {
            return Left + TranslationX;
        }

        public float GetY()
        {
            return Top + TranslationY;
        }

        public void SetX(float x)
        {
            TranslationX = x - Left;
        }

        public void SetY(float y)
        {
            TranslationY = y - Top;
        }

        public void GetLocationOnScreen(int[] location)
        {
            float x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.GetX();
                y += v.GetY();
                View p = v.Parent as View;
                if (p != null)
                {
                    x -= p.ScrollX;
                    y -= p.ScrollY;
                }
            }
            location[0] = (int)x;
            location[1] = (int)y;
        }

        /// <summary>
        /// Does nothing, and neither does RequestLayout below, unlike Android, which schedules a
        /// redraw or a new layout pass.
        /// </summary>
        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public void ClearFocus()
        {
        }

        public void DestroyDrawingCache()
        {
        }

        // ---- background and drawing ----

        public void SetBackgroundColor(Color color)
        {
            background = new ColorDrawable(color);
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            background = d;
        }

        /// <summary>
        /// The resource is ignored and the background is left as it was, unlike Android, which
        /// loads it and sets it.
        /// </summary>
        public void SetBackgroundResource(int resid)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
            if (background != null)
            {
                background.Draw(canvas.Native, Width, Height);
            }
            OnDraw(canvas);
            DrawChildren(canvas);
        }

        internal virtual void DrawChildren(Canvas canvas)
        {
        }

        // ---- the UI queue ----

        public bool Post(Action action)
        {
            Host.Post(action);
            return true;
        }

        public bool Post(Java.Lang.IRunnable action)
        {
            Host.Post(action.Run);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Host.Post(action, delayMillis);
            return true;
        }

        // ---- finding ----

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        internal virtual string DumpText()
        {
            return null;
        }

        // ---- input ----

        public event EventHandler Click;

        public event EventHandler<TouchEventArgs> Touch;

        internal bool HasClickHandler
        {
            get { return Click != null; }
        }

        internal bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && Click != null)
            {
                return PerformClick();
            }
            return Click != null;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null)
            {
                TouchEventArgs args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            if (touchListener != null && touchListener.OnTouch(this, e))
            {
                return true;
            }
            return OnTouchEvent(e);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            /// <summary>
            /// The event is not kept and there is no Event property, unlike Xamarin.Android, whose
            /// TouchEventArgs exposes it.
            /// </summary>
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view)
            {
                View = view;
            }

            public View View { get; }

            public virtual void OnDrawShadow(Canvas canvas)
            {
            }
        }
    }

    internal enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }
}
