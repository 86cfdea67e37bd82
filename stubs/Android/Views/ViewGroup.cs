// Stand-in for Android.Views.ViewGroup and its LayoutParams (Xamarin.Android): holds child views in order,
// finds by id through them and draws them at their positions.
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        protected ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        // Asked by the host's touch delivery, from the root down, before a child gets the touch.
        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public int ChildCount
        {
            get { return Children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < Children.Count ? Children[index] : null;
        }

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new System.InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (child.LayoutParameters == null)
            {
                child.LayoutParameters = DefaultParams();
            }
            child.Parent = this;
            Children.Add(child);
        }

        internal virtual LayoutParams DefaultParams()
        {
            // A child added without parameters fills its parent both ways here, while Android's
            // ViewGroup gives it wrap_content for both.
            return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }

        // The room a match_parent child gets.
        internal virtual int Room(View child, bool width)
        {
            return width ? Width : Height;
        }

        internal virtual int ChildLeft(View child)
        {
            MarginLayoutParams m = child.LayoutParameters as MarginLayoutParams;
            return m != null ? m.LeftMargin : 0;
        }

        internal virtual int ChildTop(View child)
        {
            MarginLayoutParams m = child.LayoutParameters as MarginLayoutParams;
            return m != null ? m.TopMargin : 0;
        }

        public virtual void AddView(View child, LayoutParams lp)
        {
            child.LayoutParameters = lp;
            AddView(child);
        }

        public virtual void RemoveView(View view)
        {
            if (Children.Remove(view))
            {
                view.Parent = null;
            }
        }

        protected void AttachViewToParent(View child, int index, LayoutParams lp)
        {
            child.LayoutParameters = lp;
            child.Parent = this;
            Children.Insert(index, child);
        }

        protected void DetachViewFromParent(int index)
        {
            Children[index].Parent = null;
            Children.RemoveAt(index);
        }

        internal void RemoveAllViews()
        {
            foreach (View v in Children)
            {
                v.Parent = null;
            }
            Children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (View c in Children.ToArray())
            {
                View v = c.FindViewTraversal(id);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        internal override int WrapWidth()
        {
            int w = 0;
            foreach (View c in Children)
            {
                if (c.LayoutParameters != null && c.LayoutParameters.Width != LayoutParams.MatchParent && c.Visibility != ViewStates.Gone)
                {
                    w = System.Math.Max(w, (int)c.GetX() + c.Width);
                }
            }
            return w;
        }

        internal override int WrapHeight()
        {
            int h = 0;
            foreach (View c in Children)
            {
                if (c.LayoutParameters != null && c.LayoutParameters.Height != LayoutParams.MatchParent && c.Visibility != ViewStates.Gone)
                {
                    h = System.Math.Max(h, (int)c.GetY() + c.Height);
                }
            }
            return h;
        }

        internal override void DrawChildren(Canvas canvas)
        {
            foreach (View c in Children.ToArray())
            {
                if (c.Visibility != ViewStates.Visible)
                {
                    continue;
                }
                // Children are neither clipped to their bounds nor drawn with their Alpha here,
                // unlike Android, which by default clips each child and applies its alpha.
                canvas.Native.Save();
                canvas.Native.Translate(c.GetX() - ScrollX, c.GetY() - ScrollY);
                if (c.ScaleX != 1f || c.ScaleY != 1f || c.Rotation != 0f)
                {
                    float px = c.Width / 2f, py = c.Height / 2f;
                    canvas.Native.Translate(px, py);
                    canvas.Native.RotateDegrees(c.Rotation);
                    canvas.Native.Scale(c.ScaleX, c.ScaleY);
                    canvas.Native.Translate(-px, -py);
                }
                c.Draw(canvas);
                canvas.Native.Restore();
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            internal void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
