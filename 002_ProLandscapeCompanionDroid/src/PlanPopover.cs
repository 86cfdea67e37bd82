/*
 * Shows a dialog as a popover with a pointing balloon, anchored to a sender view inside a
 * container view group. showPopoverFromRectInViewGroup records the container's translation and
 * scale and measures the sender on screen. AvailablePositions then builds four candidate regions,
 * stored at the indexes of the Arrow values, and BestPosition turns the requested arrow into the
 * resolved _arrow. ShowPopoverOnPosition maps the sender through the container's scale, sizes and
 * places the window, and lays out the balloon and the content container for _arrow. Listener
 * callbacks bracket both showing and dismissing, and Dismiss also resets the owning fragment's
 * list and the window layout.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace ProLandscapeCompanion.Droid
{
    public abstract class PlanPopover : Dialog
    {
        /// <summary>
        /// Optional observer; every callback is null-checked, so a popover with no listener still
        /// shows and dismisses.
        /// </summary>
        public IPlanPopoverListener listener { get; set; }
        /// <summary>
        /// Down, Left, Up and Right double as indexes into the list from AvailablePositions, so
        /// their numeric values must stay 0 to 3 in this order.
        /// </summary>
        public enum Arrow
        {
            Down = 0,
            Left = 1,
            Up = 2,
            Right = 3,
            /// <summary>
            /// Better asks BestPosition to choose a side. It is never stored in _arrow, so the
            /// layout switch needs no case for it.
            /// </summary>
            Better = 4
        }
        /// <summary>
        /// The side requested by the caller, which may be Better.
        /// </summary>
        public Arrow arrow { get; set; }
        /// <summary>
        /// The side actually used for layout, set by BestPosition. When Better is requested and no
        /// region fits, it keeps its previous value, which starts as Down.
        /// </summary>
        private Arrow _arrow { get; set; }
        /// <summary>
        /// Only the width and height are used: they set the window size and are the fit test when
        /// choosing a side. They default to 100 by 100.
        /// </summary>
        public Rect PopoverSize { get; set; }
        private ViewGroup superView;
        /// <summary>
        /// The view the popover is currently anchored to, or null once dismissed. A repeat call
        /// with the same sender does nothing.
        /// </summary>
        private View viewSender = null;
        private PlanViewFragment _ida = null;
        private Context _context = null;
        /// <summary>
        /// The container's translation and scale, recorded on each show call and used to remap the
        /// sender rectangle.
        /// </summary>
        private int TranslationX;
        private int TranslationY;
        private float ScaleX;
        private float ScaleY;
        public PlanPopover(Context context, PlanViewFragment ida)
            : base(context, Resource.Style.ThemePopup)
        {
            // Default size, used until a caller or subclass assigns PopoverSize.
            PopoverSize = new Rect(0, 0, 100, 100);
            _ida = ida;
            _context = context;
        }
        /// <summary>
        /// Converts a view's on-screen origin and its size into an absolute rectangle. For example,
        /// origin (120, 300) and size 80 by 40 give (120, 300, 200, 340).
        /// </summary>
        private Rect GetLocationOnScreen(View v)
        {
            int[] location = new int[2];
            v.GetLocationOnScreen(location);

            return new Rect(location[0], location[1], location[0] + v.Width, location[1] + v.Height);
        }
        /// <summary>
        /// Builds the free region on each side of the sender. Each region is measured from the
        /// origin and spans the bounding container's width or height: Down is the band above the
        /// sender, Left is right of it, Up is below it, and Right is left of it.
        /// </summary>
        private List<Rect> AvailablePositions(Rect senderPosition)
        {
            Rect container;
            // superView must have a parent here. Its grandparent, when there is one, is the
            // bounding container.
            if(superView.Parent.Parent != null) container = GetLocationOnScreen((View)superView.Parent.Parent);
            else container = GetLocationOnScreen(superView);

            // Offsets that shift the sender's screen edges into container terms. With sender top
            // 400, superView.Top 0 and a container top of 100, the Down band is 300 pixels tall.
            int trackTopPosition = superView.Top - container.Top;
            int trackLeftPosition = superView.Left - container.Left;

            List<Rect> positions = new List<Rect>();

            //rect[0] Position down
            Rect rect = new Rect(0, 0, container.Width(), senderPosition.Top + trackTopPosition >= 0 ? senderPosition.Top + trackTopPosition : 0);
            // Each Insert goes at the current count, so it acts as an append and every region ends
            // up at the index of its Arrow value.
            positions.Insert((int)Arrow.Down, rect);
            //rect[1] Position left
            rect = new Rect(senderPosition.Right + trackLeftPosition >= 0 ? senderPosition.Right + trackLeftPosition : 0, 0, container.Width(), container.Height());
            positions.Insert((int)Arrow.Left, rect);
            //rect[2] Position up
            rect = new Rect(0, senderPosition.Bottom + trackTopPosition, container.Width(), container.Height());

            positions.Insert((int)Arrow.Up, rect);
            //rect[3] Position right
            rect = new Rect(0, 0, senderPosition.Left + trackLeftPosition >= 0 ? senderPosition.Left + trackLeftPosition : 0, container.Height());

            positions.Insert((int)Arrow.Right, rect);
            return positions;
        }
        private Rect BestPosition(List<Rect> positions)
        {
            Rect rect = null;
            // An explicit side is used even when the popover does not fit in that region.
            if (arrow != Arrow.Better)
            {
                rect = positions[(int)arrow];
                _arrow = (Arrow)Enum.ToObject(typeof(Arrow), (int)arrow);
            }
            else
            {
                // Tries Down, Left, Up, then Right, and stops at the first region that is at least
                // as wide and as tall as PopoverSize. If none fits, the result is null.
                for (int n = 0; n < 4 && rect == null; n++)
                {
                    Rect r = positions[n];
                    if (r.Width() >= PopoverSize.Width() && r.Height() >= PopoverSize.Height())
                    {
                        rect = r;
                        _arrow = (Arrow)Enum.ToObject(typeof(Arrow), n);
                    }
                }
            }
            return rect;
        }
        /// <summary>
        /// Places the window and arranges the balloon and content for _arrow, using senderPosition,
        /// which it changes in place.
        /// </summary>
        private void ShowPopoverOnPosition(Rect rect, Rect senderPosition)
        {
            Rect screen = GetLocationOnScreen((View)superView.Parent);
            // Remapping runs only when both scales differ from 1. Translation is removed, and
            // edges that go negative are cut off by shrinking the size. The offset from the
            // container's origin and the size are then multiplied by the scale. For example, with
            // origin 100, left 300, ScaleX 2 and width 40, the result is left 500 and width 80.
            if(ScaleX != 1 && ScaleY != 1)
            {
                Rect superViewScreen = GetLocationOnScreen(superView);
                superViewScreen.Left -= TranslationX;
                superViewScreen.Top -= TranslationY;
                int width = senderPosition.Width();
                int height = senderPosition.Height();

                senderPosition.Top = senderPosition.Top - TranslationY;
                senderPosition.Left = senderPosition.Left - TranslationX;

                if(senderPosition.Left < 0)
                {
                    width += senderPosition.Left;
                    senderPosition.Left = 0;
                }

                if(senderPosition.Top < 0)
                {
                    height += senderPosition.Top;
                    senderPosition.Top = 0;
                }

                senderPosition.Top = (int)((senderPosition.Top - superViewScreen.Top) * ScaleY) + superViewScreen.Top;
                senderPosition.Left = (int)((senderPosition.Left - superViewScreen.Left) * ScaleX) + superViewScreen.Left;
                width = (int)(width * ScaleX);
                height = (int)(height * ScaleY);
                senderPosition.Right = senderPosition.Left + width;
                senderPosition.Bottom = senderPosition.Top + height;
            }
            ImageView balloonView = (ImageView)FindViewById(Resource.Id.balloon_view);
            LinearLayout contentContainerView = (LinearLayout)FindViewById(Resource.Id.content_container_view);
            RelativeLayout relativeLayout = (RelativeLayout)FindViewById(Resource.Id.root);

            // Both children are detached and later added back with fresh layout rules, so rules
            // from an earlier placement do not pile up.
            relativeLayout.RemoveView(balloonView);
            relativeLayout.RemoveView(contentContainerView);

            RelativeLayout.LayoutParams contentContainerViewLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            RelativeLayout.LayoutParams balloonViewLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            WindowManagerLayoutParams windowManagerLayoutParams = Window.Attributes;
            windowManagerLayoutParams.Width = PopoverSize.Width();
            windowManagerLayoutParams.Height = PopoverSize.Height();
            // Left and top gravity make the window X and Y absolute offsets from the top-left
            // corner.
            windowManagerLayoutParams.Gravity = GravityFlags.Left | GravityFlags.Top;
            // Trims the sender's bottom and right to the screen edges. With a screen top of 0 and
            // height 1000, a sender at top 950 with height 100 gets its bottom cut by 50.
            if (senderPosition.Top + senderPosition.Height() > screen.Height() + screen.Top)
            {
                senderPosition.Bottom -= senderPosition.Top + senderPosition.Height() - screen.Height() - screen.Top;
            }
            if (senderPosition.Left + senderPosition.Width() > screen.Width() + screen.Left)
            {
                senderPosition.Right -= senderPosition.Left + senderPosition.Width() - screen.Width() - screen.Left;
            }
            // Each case places the window against the matching side of the sender. The balloon is
            // pinned to the window edge that faces the sender, and the content sits on the
            // opposite side of the balloon.
            switch (_arrow)
            {
                case Arrow.Down:
                    windowManagerLayoutParams.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    windowManagerLayoutParams.Y = senderPosition.Top - PopoverSize.Height();
                    balloonView.SetImageResource(Resource.Drawable.popover_bottom_new);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentLeft);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentRight);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentBottom);

                    // When the centred window runs past a screen edge, it is clamped to that edge.
                    // The balloon margins then shrink it to the sender's horizontal span, measured
                    // from the window's new left edge.
                    if (windowManagerLayoutParams.X < screen.Left)
                    {
                        windowManagerLayoutParams.X = screen.Left;
                        balloonViewLayoutParams.LeftMargin = senderPosition.Left - screen.Left;
                        balloonViewLayoutParams.RightMargin = windowManagerLayoutParams.Width - senderPosition.Right + screen.Left;
                    }
                    else if (windowManagerLayoutParams.X + windowManagerLayoutParams.Width > screen.Width() + screen.Left)
                    {
                        windowManagerLayoutParams.X = screen.Width() + screen.Left - windowManagerLayoutParams.Width;
                        balloonViewLayoutParams.LeftMargin = senderPosition.Left - windowManagerLayoutParams.X;
                        balloonViewLayoutParams.RightMargin = windowManagerLayoutParams.X + windowManagerLayoutParams.Width - senderPosition.Right;
                    }
                    contentContainerViewLayoutParams.AddRule(LayoutRules.Above, balloonView.Id);
                    break;
                case Arrow.Left:
                    windowManagerLayoutParams.X = senderPosition.Left + senderPosition.Width();
                    windowManagerLayoutParams.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;
                    balloonView.SetImageResource(Resource.Drawable.popover_left_new);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentLeft);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentBottom);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentTop);
                    // The same clamping works vertically. The top margin is floored at 0 when the
                    // sender starts above the screen.
                    if (windowManagerLayoutParams.Y < screen.Top)
                    {
                        windowManagerLayoutParams.Y = screen.Top;
                        balloonViewLayoutParams.TopMargin = senderPosition.Top - screen.Top;
                        if (balloonViewLayoutParams.TopMargin < 0)
                        {
                            balloonViewLayoutParams.TopMargin = 0;
                        }
                        balloonViewLayoutParams.BottomMargin = windowManagerLayoutParams.Height - senderPosition.Bottom + screen.Top;
                    }
                    else if (windowManagerLayoutParams.Y + windowManagerLayoutParams.Height > screen.Height() + screen.Top)
                    {
                        windowManagerLayoutParams.Y = screen.Height() + screen.Top - windowManagerLayoutParams.Height;
                        balloonViewLayoutParams.TopMargin = senderPosition.Top - windowManagerLayoutParams.Y;
                        balloonViewLayoutParams.BottomMargin = windowManagerLayoutParams.Y + windowManagerLayoutParams.Height - senderPosition.Bottom;
                    }
                    contentContainerViewLayoutParams.AddRule(LayoutRules.RightOf, balloonView.Id);
                    break;
                case Arrow.Right:
                    windowManagerLayoutParams.X = senderPosition.Left - PopoverSize.Width();
                    windowManagerLayoutParams.Y = senderPosition.Top + senderPosition.Height() / 2 - PopoverSize.Height() / 2;
                    balloonView.SetImageResource(Resource.Drawable.popover_right_new);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentTop);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentRight);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentBottom);
                    if (windowManagerLayoutParams.Y < screen.Top)
                    {
                        windowManagerLayoutParams.Y = screen.Top;
                        balloonViewLayoutParams.TopMargin = senderPosition.Top - screen.Top;
                        if (balloonViewLayoutParams.TopMargin < 0)
                        {
                            balloonViewLayoutParams.TopMargin = 0;
                        }
                        balloonViewLayoutParams.BottomMargin = windowManagerLayoutParams.Height - senderPosition.Bottom + screen.Top;
                    }
                    else if (windowManagerLayoutParams.Y + windowManagerLayoutParams.Height > screen.Height() + screen.Top)
                    {
                        // For bottom overflow on this side, the window Y is left as is and only
                        // the balloon's top margin changes, set to twice the overflow. An overflow
                        // of 30 pixels gives a margin of 60.
                        balloonViewLayoutParams.TopMargin = (windowManagerLayoutParams.Y + windowManagerLayoutParams.Height - screen.Height() - screen.Top) * 2;
                    }
                    contentContainerViewLayoutParams.AddRule(LayoutRules.LeftOf, balloonView.Id);
                    break;
                case Arrow.Up:
                    // The popover sits below the sender. Sender edges left of the screen's left edge
                    // count as that edge for the margins.
                    windowManagerLayoutParams.X = senderPosition.Left + senderPosition.Width() / 2 - PopoverSize.Width() / 2;
                    windowManagerLayoutParams.Y = senderPosition.Top + senderPosition.Height();
                    balloonView.SetImageResource(Resource.Drawable.popover_top_new);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentLeft);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentRight);
                    balloonViewLayoutParams.AddRule(LayoutRules.AlignParentTop);
                    if (windowManagerLayoutParams.X < screen.Left)
                    {
                        windowManagerLayoutParams.X = screen.Left;
                        balloonViewLayoutParams.LeftMargin = senderPosition.Left < screen.Left ? 0 : senderPosition.Left - screen.Left;
                        balloonViewLayoutParams.RightMargin = windowManagerLayoutParams.Width - (senderPosition.Right < screen.Left ? 0 : senderPosition.Right - screen.Left);
                    }
                    else if (windowManagerLayoutParams.X + windowManagerLayoutParams.Width > screen.Width() + screen.Left)
                    {
                        windowManagerLayoutParams.X = screen.Width() + screen.Left - windowManagerLayoutParams.Width;
                        balloonViewLayoutParams.LeftMargin = senderPosition.Left - windowManagerLayoutParams.X;
                        balloonViewLayoutParams.RightMargin = windowManagerLayoutParams.X + windowManagerLayoutParams.Width - senderPosition.Right;
                    }
                    contentContainerViewLayoutParams.AddRule(LayoutRules.Below, balloonView.Id);
                    break;
            }

            // The subclass hook runs while the content container is detached, before it is added
            // back with its new rules.
            AddContentView(contentContainerView);
            relativeLayout.AddView(contentContainerView, contentContainerViewLayoutParams);
            relativeLayout.AddView(balloonView, balloonViewLayoutParams);
        }
        /// <summary>
        /// Does nothing by default. Subclasses override it to put their views into the content
        /// container on every placement.
        /// </summary>
        public virtual void AddContentView(LinearLayout linearLayout) { }
        /// <summary>
        /// Entry point. The container must be attached with a parent, and its transform is recorded
        /// before any geometry is computed.
        /// </summary>
        public void showPopoverFromRectInViewGroup(ViewGroup container, View viewSender)
        {
            superView = container;
            TranslationX = (int)container.TranslationX;
            TranslationY = (int)container.TranslationY;
            ScaleX = container.ScaleX;
            ScaleY = container.ScaleY;
            // Switching to a new sender first dismisses the current one, which fires the
            // listener's dismiss callbacks before PopoverWillShow.
            if (this.viewSender != viewSender)
            {
                if (this.viewSender != null)
                {
                    Dismiss();
                }
                if (listener != null)
                {
                    listener.PopoverWillShow(this);
                }

                // The sender is recorded before layout, so a repeat call with this sender during
                // or after showing is ignored.
                this.viewSender = viewSender;
                Rect senderPosition = GetLocationOnScreen(viewSender);
                List<Rect> positions = AvailablePositions(senderPosition);
                Rect rect = BestPosition(positions);

                ShowPopoverOnPosition(rect, senderPosition);
                Show();
                if (listener != null)
                {
                    listener.PopoverDidShow(this);
                }

            }
        }
        /// <summary>
        /// Clearing viewSender lets the next show call reopen the popover, even for the same
        /// sender.
        /// </summary>
        public override void Dismiss()
        {
            if (listener != null)
            {
                listener.PopoverWillDismiss(this);
            }
            this.viewSender = null;
            base.Dismiss();
            if (listener != null)
            {
                listener.PopoverDidDismiss(this);
            }

            // After the dialog closes, the fragment's expandable list is made fully opaque again.
            // The window gets the shadow background, the fragment's gallery width and view height,
            // and a Y that aligns its bottom with nDisplayHeight.
            var view = _ida?.View;
            if (view != null)
            {
                if (_ida?.GetPELV() != null && _ida.GetPELV().expandableListView != null)
                {
                    _ida.GetPELV().expandableListView.Alpha = 1f;
                }

                if (Window != null)
                {
                    Window.SetBackgroundDrawableResource(Resource.Drawable.background_with_shadow_new);
                    Window.SetLayout((int)_ida.fGalleryWidth, view.Height);
                    Window.Attributes.Y = _ida.nDisplayHeight - view.Height;
                }
            }
        }
    }
}
