// Stand-in for Android.Widget.FrameLayout, RelativeLayout and LinearLayout with their LayoutParams
// (Xamarin.Android): children sit at their margins (LinearLayout stacks them); rules are kept, not applied.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        /// <summary>
        /// No gravity here, unlike Android's FrameLayout.LayoutParams, so a child cannot be centred
        /// or pinned to an edge through it.
        /// </summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        internal override ViewGroup.LayoutParams DefaultParams()
        {
            return new ViewGroup.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public void AddRule(LayoutRules verb)
            {
                rules[verb] = -1;
            }

            public void AddRule(LayoutRules verb, int anchor)
            {
                rules[verb] = anchor;
            }
        }
    }

    /// <summary>
    /// Only some of Android's rules exist here, numbered as its constants; rules such as
    /// CenterInParent and the sibling alignments are missing.
    /// </summary>
    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams DefaultParams()
        {
            return Orientation == Orientation.Vertical
                ? new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                : new ViewGroup.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        internal override int ChildLeft(View child)
        {
            return Orientation == Orientation.Horizontal ? Stacked(child, true) : base.ChildLeft(child);
        }

        internal override int ChildTop(View child)
        {
            return Orientation == Orientation.Vertical ? Stacked(child, false) : base.ChildTop(child);
        }

        // Along the stacking direction a match_parent child gets what the children before it leave.
        internal override int Room(View child, bool width)
        {
            int room = base.Room(child, width);
            if (width != (Orientation == Orientation.Horizontal))
            {
                return room;
            }
            MarginLayoutParams own = child.LayoutParameters as MarginLayoutParams;
            return room - Stacked(child, width) + (own == null ? 0 : width ? own.LeftMargin : own.TopMargin);
        }

        int Stacked(View child, bool across)
        {
            int at = 0;
            foreach (View c in Children)
            {
                MarginLayoutParams m = c.LayoutParameters as MarginLayoutParams;
                if (c == child)
                {
                    return at + (m == null ? 0 : across ? m.LeftMargin : m.TopMargin);
                }
                if (c.Visibility != ViewStates.Gone)
                {
                    at += (across ? c.Width : c.Height) + (m == null ? 0 : across ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin);
                }
            }
            return at;
        }

        internal override int WrapWidth()
        {
            if (Orientation != Orientation.Horizontal)
            {
                return base.WrapWidth();
            }
            int w = 0;
            foreach (View c in Children)
            {
                if (c.Visibility != ViewStates.Gone && (c.LayoutParameters == null || c.LayoutParameters.Width != LayoutParams.MatchParent))
                {
                    w = System.Math.Max(w, (int)c.GetX() + c.Width);
                }
            }
            return w;
        }

        internal override int WrapHeight()
        {
            if (Orientation != Orientation.Vertical)
            {
                return base.WrapHeight();
            }
            int h = 0;
            foreach (View c in Children)
            {
                if (c.Visibility != ViewStates.Gone && (c.LayoutParameters == null || c.LayoutParameters.Height != LayoutParams.MatchParent))
                {
                    h = System.Math.Max(h, (int)c.GetY() + c.Height);
                }
            }
            return h;
        }

        /// <summary>
        /// No weight here, unlike Android's LinearLayout.LayoutParams, so children cannot share
        /// leftover space by weight.
        /// </summary>
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
