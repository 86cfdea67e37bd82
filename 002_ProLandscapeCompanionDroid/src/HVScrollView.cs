using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Root of the plan view: a frame that scrolls its one child, the LayerRelativePlanView, in
    /// both directions. One finger is the child's, for drawing; a two-finger touch that reaches
    /// this view zooms the plan through the fragment's DoZoom as the fingers spread or pinch, and
    /// scrolls it as they move.
    /// </summary>
    public class HVScrollView : FrameLayout
    {
        private PlanViewFragment _pvf;
        private float fScaleFactor = 1.0f;
        private float fStartDistance = 0.0f;
        private float fStartScale = 1.0f;
        private float fLastMotionX = 0.0f;
        private float fLastMotionY = 0.0f;

        private const float fMinScale = 0.5f;
        private const float fMaxScale = 4.0f;

        public HVScrollView(Context context, PlanViewFragment pvf) : base(context)
        {
            _pvf = pvf;
        }

        public float GetScaleFactor()
        {
            return fScaleFactor;
        }

        /// <summary>
        /// Back to the first zoom, scrolled to the middle as the plan starts.
        /// </summary>
        public void ResetView()
        {
            fScaleFactor = _pvf.fInitialZoomFactor;
            _pvf.fLastZoomFactor = fScaleFactor;
            _pvf.fImageScale = fScaleFactor;
            _pvf.bIsZoomed = false;
            _pvf.DoZoom(false);

            ScrollTo(Width / 4, Height / 4 + MainActivity._legacybar.Height);
            _pvf.fDragX = ScrollX;
            _pvf.fDragY = ScrollY;
        }

        /// <summary>
        /// Where the fingers were last, so the next move scrolls by the distance from there.
        /// </summary>
        public void SetLastMotionXY(float x, float y)
        {
            fLastMotionX = x;
            fLastMotionY = y;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return ev.PointerCount > 1;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (ev.PointerCount < 2)
            {
                return true;
            }

            float fMidX = (ev.GetX(0) + ev.GetX(1)) / 2;
            float fMidY = (ev.GetY(0) + ev.GetY(1)) / 2;
            float fDistance = Distance(ev);

            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                case MotionEventActions.PointerDown:
                    fStartDistance = fDistance;
                    fStartScale = fScaleFactor;
                    SetLastMotionXY(fMidX, fMidY);
                    break;

                case MotionEventActions.Move:
                    if (fStartDistance <= 0)
                    {
                        fStartDistance = fDistance;
                        fStartScale = fScaleFactor;
                        SetLastMotionXY(fMidX, fMidY);
                    }

                    float fScale = fStartScale * fDistance / fStartDistance;
                    fScale = Math.Max(fMinScale, Math.Min(fMaxScale, fScale));
                    if (fScale != fScaleFactor)
                    {
                        fScaleFactor = fScale;
                        _pvf.fLastZoomFactor = fScale;
                        _pvf.fImageScale = fScale;
                        _pvf.bIsZoomed = fScale != _pvf.fInitialZoomFactor;
                        _pvf.bDidScale = true;
                        _pvf.DoZoom(true);
                    }

                    ScrollByClamped((int)(fLastMotionX - fMidX), (int)(fLastMotionY - fMidY));
                    SetLastMotionXY(fMidX, fMidY);
                    break;

                case MotionEventActions.PointerUp:
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    fStartDistance = 0;
                    break;
            }

            return true;
        }

        private static float Distance(MotionEvent ev)
        {
            float dx = ev.GetX(0) - ev.GetX(1);
            float dy = ev.GetY(0) - ev.GetY(1);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Scrolls by the given amount but keeps the view inside the child.
        /// </summary>
        private void ScrollByClamped(int dx, int dy)
        {
            View child = GetChildAt(0);
            if (child == null)
            {
                return;
            }

            int nMaxX = Math.Max(0, child.Width - Width);
            int nMaxY = Math.Max(0, child.Height - Height);
            int x = Math.Max(0, Math.Min(nMaxX, ScrollX + dx));
            int y = Math.Max(0, Math.Min(nMaxY, ScrollY + dy));

            ScrollTo(x, y);
            _pvf.fDragX = x;
            _pvf.fDragY = y;
        }
    }
}
