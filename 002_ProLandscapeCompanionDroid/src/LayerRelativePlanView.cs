/*
 * Turns single-finger touches on a plan layer into edits of drawing state held by a
 * PlanViewFragment. That state covers four outlines (property, house, paver and edging), each
 * stored as a point list split by (-1, -1) separators, plus a plant list kept as parallel arrays.
 * Each touch is made relative to child 0 and snapped to a grid chosen in the app settings. Then,
 * depending on the fragment's draw mode, it selects a vertex, grabs a whole group, inserts a point
 * at an edge midpoint or appends a new point. Down sets the selection and grab state, Move applies
 * it by dragging one point or shifting a group, and Up pushes the lists to the polygon views and
 * rebuilds midpoint handles and grouped arrays. The view is its own touch listener, and
 * AddGalleryObject sends a synthetic touch down the same path.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// A RelativeLayout whose child 0 is the drawing surface that every shape coordinate is
    /// measured against. Touches are shifted by child 0's X and Y, and points placed or moved must
    /// lie inside child 0's width and height. Every touch reads child 0, so at least one child must
    /// be attached before touches arrive. The class keeps no point data of its own; all of it lives
    /// on the fragment it was built with.
    /// </summary>
    public class LayerRelativePlanView : RelativeLayout, View.IOnTouchListener
    {
        /// <summary>
        /// Holds every piece of state this view reads and writes: the draw mode, the point lists
        /// and their grouped arrays, the selection and grab indexes, display sizes and offsets, the
        /// dirty flag and the polygon views. The handlers change these fields directly, so other
        /// code reading the fragment sees each edit at once.
        /// </summary>
        private PlanViewFragment _pvf;
        /// <summary>
        /// Kept to construct the polygon views on the first touch of each shape kind.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Because the view registers itself as its own listener, every touch that reaches it goes
        /// through OnTouch, which forwards to OnTouchEvent. The listener's result of true marks the
        /// event as consumed.
        /// </summary>
        public LayerRelativePlanView(Context context, PlanViewFragment pvf)
            : base(context)
        {
            _pvf = pvf;
            _context = context;
            this.SetOnTouchListener(this);
        }
        /// <summary>
        /// Puts a child back at index, where index may equal ChildCount to append at the end. A
        /// null child or an index outside 0 to ChildCount does nothing. Example: with 3 children,
        /// index 3 appends and index 4 is ignored. AttachViewToParent only puts the view back into
        /// the child list and requests no layout or redraw, so the caller has to trigger those
        /// itself.
        /// </summary>
        public void AttachView(View child, int index, ViewGroup.LayoutParams @params)
        {
            try
            {
                if (child != null && index >= 0 && index <= this.ChildCount)
                {
                    this.AttachViewToParent(child, index, @params);
                }
            }
            catch(Exception)
            {
            }
        }
        /// <summary>
        /// Takes the child at index out of the child list without destroying it, so it can be put
        /// back later with AttachView. The children after it move down one index. Out-of-range
        /// indexes do nothing, and so does any index when there are no children. Example: with 2
        /// children, DetachView(1) removes the last one and DetachView(2) is ignored.
        /// </summary>
        public void DetachView(int index)
        {
            try
            {
                if (index >= 0 && this.ChildCount > 0 && index < this.ChildCount)
                {
                    this.DetachViewFromParent(index);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Assigns layout params twice, first one pixel smaller and then one pixel larger than the
        /// current size, and then requests a layout. Only the second assignment remains, so the
        /// params end up at Width+1 by Height+1; for an 800 by 600 view that is 801 by 601. Width
        /// and Height are the last laid-out sizes, so before the first layout they are 0 and the
        /// params become 1 by 1.
        /// </summary>
        public void ForceScale()
        {
            // signals a difference in parent view scale to force redraw

            int nWidth = this.Width;
            int nHeight = this.Height;

            this.LayoutParameters = new FrameLayout.LayoutParams(nWidth - 1, nHeight - 1);
            this.LayoutParameters = new FrameLayout.LayoutParams(nWidth + 1, nHeight + 1);

            // Schedules the measure and layout pass that applies the params set just above.
            this.RequestLayout();

        }
        /// <summary>
        /// Simulates a single-finger press at the centre of this view, so a dropped gallery item
        /// goes through the same OnTouchEvent path as a real tap. The point comes only from the
        /// view's size, child 0's position and the fragment's view offsets. The work is posted to
        /// the fragment's view, so it runs on a later turn of the UI message queue rather than
        /// inside this call.
        /// </summary>
        public void AddGalleryObject(float fX, float fY, PlanProduct p)
        {
            // called when drag a gallery item and drop it onto the plan view
            _pvf.Activity.RunOnUiThread(() =>
            {
                // Without a fragment view there is nothing to post to, so the drop is ignored.
                if (_pvf.View != null)
                {
                    _pvf.View.Post(new Java.Lang.Runnable(() =>
                        {
                            // Event coordinates are in this view's space, and OnTouchEvent
                            // subtracts child 0's X and Y again. Example: Width 1000, Height 800,
                            // child 0 at (-200, -100) and offsets (50, 40) give pt = (500+200+50,
                            // 400+100+40) = (750, 540). OnTouchEvent then turns that into (950,
                            // 640) in child 0's space. Integer division halves an odd size
                            // downwards, so a Width of 1001 still gives 500.
                            Point pt = new Point((int)((this.Width / 2) - this.GetChildAt(0).GetX()) + _pvf.nViewXOffset, (int)((this.Height / 2) - this.GetChildAt(0).GetY()) + _pvf.nViewYOffset);

                            // MotionEvent.Obtain takes the down time, event time, action, x, y and
                            // meta state. The action is PointerDown with pointer index 0, which
                            // matches the Down branch of OnTouchEvent, and PointerCount is 1, so
                            // the single-finger checks pass. DispatchTouchEvent sends the event
                            // along the same path a real touch takes.
                            this.DispatchTouchEvent(MotionEvent.Obtain(1, 1, MotionEventActions.PointerDown,
                                pt.X, pt.Y, MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn | MetaKeyStates.ShiftRightOn));

                            // Both this view and the fragment's view are invalidated so the result
                            // of the synthetic tap gets drawn.
                            this.Invalidate();
                            _pvf.View.Invalidate();

                        }));
                }
            });
        }
        /// <summary>
        /// Handles one touch event and always returns true. Each case runs blocks for the property,
        /// house, paver, edging and plant shapes in that order. In the Down and Move cases every
        /// block tests the fragment's draw mode, and no block changes nDrawMode, so at most one
        /// shape kind is edited per event. Shape edits need pattern mode and fewer than two
        /// pointers. A break inside a block leaves the whole switch, not just that block.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Converts the touch into child 0's coordinate space by subtracting child 0's X and Y.
            // Example: a touch at (300, 200) with child 0 at (-120, -40) gives (420, 240). The int
            // cast truncates, so 420.7 becomes 420. In the Down case the snap step later rewrites
            // pnt in place, so the grab anchor and any appended point use the snapped value.
            Point pnt = new Point((int)(e.GetX() - this.GetChildAt(0).GetX()), (int)(e.GetY() - this.GetChildAt(0).GetY()));

            // A second finger turns off every Down and Move block below, because each of them
            // needs fewer than two pointers. The Up blocks do not look at this count.
            int nPointers = e.PointerCount;

            // This is the raw Action value, not the masked one, so pointer events carry their
            // pointer index in it. That is why Pointer2Down and Pointer2Up are listed, while the
            // down value for a third finger matches no case and falls through the switch.
            MotionEventActions action = e.Action;

            switch (action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.PointerDown:
                case MotionEventActions.Pointer2Down:

                    #region Pattern Mode

                    // Property handling on Down. It creates the point list and grouped array if
                    // needed and snaps the touch. It then tries, in order, a vertex hit, a
                    // whole-group grab (edit mode), a midpoint insert (edit mode) and finally an
                    // append (draw mode). Each later step reads the flags set by the earlier ones,
                    // so this order decides which action wins when a touch qualifies for several.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Polygon Pattern Mode
                        if (_pvf.nDrawMode == DrawModes.propDraw ||
                            _pvf.nDrawMode == DrawModes.propEdit)
                        {
                            if (_pvf.nDrawMode == DrawModes.propDraw ||
                                _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                // The list is created on the first touch in property mode, so the
                                // Count reads further down in this block never meet null.
                                if (_pvf.propertyPoints == null)
                                {
                                    _pvf.propertyPoints = new List<Point>();
                                }
                            }

                            if (_pvf.nDrawMode == DrawModes.propDraw ||
                                _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                // Ppa is only created once at least one point exists. With an
                                // empty list, Ppa stays null.
                                if (_pvf.propertyPoints != null && 
                                    _pvf.propertyPoints.Count > 0 && 
                                    _pvf.Ppa == null)
                                {
                                    _pvf.Ppa = new List<PointArray>();
                                }
                            }
                            if (_pvf.nDrawMode == DrawModes.propDraw ||
                                _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                // Rebuilds Ppa from scratch by splitting propertyPoints at (-1,
                                // -1) entries into one PointArray per run. Example: [A, B, sep, C,
                                // D] gives [[A, B], [C, D]]. A separator in the last slot does not
                                // start a new run, so [A, B, sep] gives [[A, B]], and a leading
                                // separator yields an empty first group. With fewer than two
                                // points the old contents of Ppa are left as they were.
                                if (_pvf.propertyPoints != null && 
                                    _pvf.propertyPoints.Count > 1 && 
                                    _pvf.Ppa != null)
                                {
                                    _pvf.Ppa.Clear();

                                    PointArray lpa_points = new PointArray();

                                    for (int i = 0; i < _pvf.propertyPoints.Count; i++)
                                    {
                                        if (_pvf.propertyPoints[i].X == -1 && _pvf.propertyPoints[i].Y == -1
                                            && i < _pvf.propertyPoints.Count - 1)
                                        {
                                            // lpa_points is reused for the next run, so its
                                            // contents are copied into a new PointArray before it
                                            // is emptied. Adding lpa_points itself would leave an
                                            // empty group in Ppa once RemoveRange runs.
                                            PointArray tmp_lpa_points = new PointArray();
                                           
                                            for (int j = 0; j < lpa_points.Points.Count; j ++)
                                            {
                                                tmp_lpa_points.Points.Add(lpa_points.Points[j]);
                                            }

                                            _pvf.Ppa.Add(tmp_lpa_points);

                                            lpa_points.Points.RemoveRange(0, lpa_points.Points.Count);
                                        }
                                        else
                                        {
                                            if (_pvf.propertyPoints[i].X != -1 && _pvf.propertyPoints[i].Y != -1)
                                            {
                                                lpa_points.Points.Add(_pvf.propertyPoints[i]);
                                            }

                                            // The last entry flushes lpa_points into Ppa directly,
                                            // without a copy, because nothing clears it
                                            // afterwards. When that last entry is a separator, the
                                            // run before it is what gets flushed.
                                            if (i == _pvf.propertyPoints.Count - 1)
                                            {
                                                _pvf.Ppa.Add(lpa_points);
                                            }
                                        }
                                    }
                                }
                            }

                            // Snaps the touch to a square grid: 6 by default, 12 when Snap2 is
                            // set, and 24 when only Snap3 is set, because Snap2 is tested first.
                            // Each axis rounds to the nearest multiple, and an exact half rounds
                            // up. Example with grid 12: x = 17 has remainder 5, below 6, so it
                            // drops to 12; x = 18 has remainder 6, not below 6, so it rises to 24.
                            PointF ptf = new PointF(pnt.X, pnt.Y);
                            float fSnapX = 6f;
                            float fSnapY = 6f;

                            #region Create The Snap Grid
                            if (ProPresenter.App.Settings.Snap2 == true)
                            {
                                fSnapX = 12f;
                                fSnapY = 12f;
                            }
                            else if(ProPresenter.App.Settings.Snap3 == true)
                            {
                                fSnapX = 24f;
                                fSnapY = 24f;
                            }

                            // For negative values C#'s % keeps the sign, so the remainder is
                            // negative and always below half the grid, and the value moves toward
                            // zero. Example on grid 6: -5 has remainder -5 and becomes 0, and -7
                            // has remainder -1 and becomes -6.
                            if (ptf.X % fSnapX < fSnapX / 2)
                            {
                                ptf.X = ptf.X - (ptf.X % fSnapX);
                            }
                            else
                            {
                                ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                            }

                            if (ptf.Y % fSnapY < fSnapY / 2)
                            {
                                ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                            }
                            else
                            {
                                ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                            }

                            // pnt now holds the snapped position, so the hit tests, the grab
                            // anchor and any appended point below all work on grid positions
                            // rather than the raw touch.
                            pnt.X = (int)ptf.X;
                            pnt.Y = (int)ptf.Y;
                            #endregion

                            // Selection is cleared on every property Down, so a touch that hits
                            // nothing leaves no vertex selected for the Move events that follow.
                            _pvf.bSelect = false;
                            _pvf.nSelectIndex = -1;

                            // Vertex hit test. It takes the first stored point, in list order,
                            // that lies inside a square of half-width fCheckDis around the snapped
                            // touch. The half-width is 30 by default and 25 with Scale1; Scale3 or
                            // Scale4 gives 20 and, being checked last, overrides Scale1. The test
                            // needs two or more points, so while a shape has a single point that
                            // point is never selected here. Example: with touch (100, 100) and
                            // half-width 30, the point (125, 80) is selected.
                            if (_pvf.propertyPoints.Count > 1)
                            {
                                float fCheckDis = 30f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 25f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true ||
                                    ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 20f;
                                }

                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.propertyPoints.Count; i++)
                                {
                                    ppp = _pvf.propertyPoints[i];

                                    // A separator is skipped only when both coordinates are -1; a
                                    // real point with just one coordinate of -1 is still tested.
                                    if(ppp.X != -1 || ppp.Y != -1)
                                    {
                                        if (ppp.X >= pnt.X - fCheckDis && ppp.X <= pnt.X + fCheckDis &&
                                            ppp.Y >= pnt.Y - fCheckDis && ppp.Y <= pnt.Y + fCheckDis)
                                        {
                                            _pvf.bSelect = true;
                                            _pvf.nSelectIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Grab state is reset before the grab test, so a grab from an earlier
                            // gesture never carries into this one. bMove false, movePoint at (-1,
                            // -1) and nMoveIndex -1 are the values the group shift in the Move
                            // case reads as "no grab".
                            _pvf.bMove = false;
                            // movePoint is a Point object, so it can be null before the first
                            // touch; it is created here before its fields are written.
                            if(_pvf.movePoint == null)
                            {
                                _pvf.movePoint = new Point();
                            }
                            _pvf.movePoint.X = -1;
                            _pvf.movePoint.Y = -1;
                            _pvf.nMoveIndex = -1;

                            #region Move #1
                            // Whole-group grab, in edit mode only. Each group's grab handle sits
                            // 70 units up and left of its first point, and a touch within
                            // fCheckDis of that handle on both axes grabs the group. The
                            // half-width is 40, or 30 with Scale1, 50 with Scale3 and 55 with
                            // Scale4, the last matching setting winning. Example: a first point at
                            // (300, 300) puts the handle at (230, 230); a touch at (250, 260) is
                            // 20 and 30 away, within 40, so the group is grabbed.
                            if (_pvf.propertyPoints.Count > 1 && _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                float fCheckDis = 40f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 30f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true)
                                {
                                    fCheckDis = 50f;
                                }

                                if (ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 55f;
                                }

                                if (_pvf.Ppa == null)
                                {
                                    _pvf.BuildPropertyArray(false);
                                }

                                if (_pvf.Ppa != null && _pvf.Ppa.Count > 0)
                                {
                                    // Only index 0 of each group is examined. The break leaves
                                    // only the inner loop, so the outer loop goes on, and a later
                                    // group whose handle also matches overwrites nMoveIndex. The
                                    // last matching group therefore wins.
                                    for (int i = 0; i < _pvf.Ppa.Count; i++)
                                    {
                                        for (int j = 0; j < _pvf.Ppa[i].Points.Count; j++)
                                        {
                                            if (j == 0)
                                            {
                                                if (_pvf.Ppa[i].Points[j].X != -1 && _pvf.Ppa[i].Points[j].Y != -1)
                                                {
                                                    PointF ptfFirst = new PointF(_pvf.Ppa[i].Points[j]);

                                                    ptfFirst.X -= 70f;
                                                    ptfFirst.Y -= 70f;

                                                    if (ptfFirst.X >= pnt.X - fCheckDis && ptfFirst.X <= pnt.X + fCheckDis && ptfFirst.Y >= pnt.Y - fCheckDis && ptfFirst.Y <= pnt.Y + fCheckDis)
                                                    {
                                                        // A grab clears the vertex index and stores a copy
                                                        // of the snapped touch as the anchor from which Move
                                                        // measures the drag. bSelect keeps whatever the
                                                        // vertex test set.
                                                        _pvf.bMove = true;
                                                        _pvf.movePoint = new Point(pnt);
                                                        _pvf.nSelectIndex = -1;
                                                        _pvf.nMoveIndex = i;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Insert A Mid Point
                            // Midpoint insert, in edit mode only, when no vertex was hit and at
                            // least two handles exist. Each handle in propertyMidPoints is
                            // hit-tested with the same 30/25/20 half-width as vertices. For a hit
                            // handle, the code finds the consecutive pair whose integer midpoint
                            // equals it, inserts the handle between them and selects it, so the
                            // following Move drags a new vertex. Example: points (0, 0) and (200,
                            // 100) have handle (100, 50); touching it inserts (100, 50) at index
                            // 1.
                            if (_pvf.bSelect == false &&
                                _pvf.propertyPoints != null &&
                                _pvf.propertyPoints.Count > 1 &&
                                _pvf.propertyMidPoints != null &&
                                _pvf.propertyMidPoints.Count > 1 && 
                                _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.propertyMidPoints.Count; i++)
                                {
                                    int nInsertIndex = -1;

                                    float fCheckDis = 30f;

                                    if (ProPresenter.App.Settings.Scale1 == true)
                                    {
                                        fCheckDis = 25f;
                                    }

                                    if (ProPresenter.App.Settings.Scale3 == true ||
                                        ProPresenter.App.Settings.Scale4 == true)
                                    {
                                        fCheckDis = 20f;
                                    }

                                    Point ptm = _pvf.propertyMidPoints[i];

                                    if (ptm.X >= pnt.X - fCheckDis && ptm.X <= pnt.X + fCheckDis &&
                                        ptm.Y >= pnt.Y - fCheckDis && ptm.Y <= pnt.Y + fCheckDis)
                                    {
                                        _pvf.bSelect = true;
                                        ppp = ptm;

                                        if (_pvf.propertyPoints.Count > 1)
                                        {
                                            for (int j = 0; j < _pvf.propertyPoints.Count - 1; j++)
                                            {
                                                Point p1 = _pvf.propertyPoints[j];
                                                Point p2 = _pvf.propertyPoints[j + 1];

                                                // The midpoint is recomputed with the same integer
                                                // division used when handles are built, so an exact
                                                // equality test finds the pair that produced the
                                                // handle. If two pairs share a midpoint, the first
                                                // in list order wins.
                                                Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                                if (ptm.X == ptg.X && ptm.Y == ptg.Y)
                                                {
                                                    nInsertIndex = j + 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // Only a handle that maps to a consecutive pair ends the
                                    // search. A hit handle with no such pair still sets bSelect
                                    // and is remembered in ppp, and the loop moves on to later
                                    // handles.
                                    if (nInsertIndex != -1)
                                    {
                                        _pvf.nSelectIndex = nInsertIndex;
                                        // The entry inserted into propertyPoints is the handle's
                                        // own Point object rather than a copy of it.
                                        _pvf.propertyPoints.Insert(nInsertIndex, ptm);
                                        break;
                                    }
                                }
                              
                                // Closing-edge pass, only with CloseShape on. It runs when a
                                // handle was hit but matched no consecutive pair. For each group
                                // it compares ppp with the midpoint of the group's first point and
                                // each later point j. On a match it finds point j in
                                // propertyPoints, searching from index 1, inserts that same Point
                                // again right after it, and selects the new slot. The following
                                // Move replaces the selected slot with the finger position, which
                                // turns the duplicate into a new vertex.
                                if (ProPresenter.App.Settings.CloseShape == true &&
                                    _pvf.nSelectIndex == -1 && _pvf.bSelect == true &&
                                    ppp != null &&
                                    _pvf.Ppa != null && 
                                    _pvf.Ppa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Ppa.Count; i ++)
                                    {
                                        for (int j = 1; j < _pvf.Ppa[i].Points.Count; j ++)
                                        {
                                            Point p1 = _pvf.Ppa[i].Points[0];
                                            Point p2 = _pvf.Ppa[i].Points[j];

                                            Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                            if (ppp.X == ptg.X && ppp.Y == ptg.Y)
                                            {
                                                for (int k = 1; k < _pvf.propertyPoints.Count; k++)
                                                {
                                                    Point pt = _pvf.propertyPoints[k];

                                                    if (p2.X == pt.X && p2.Y == pt.Y)
                                                    {
                                                        // k is advanced before the insert so the duplicate
                                                        // lands after the matched point, not before it. The
                                                        // break right after stops the k loop, so raising the
                                                        // loop variable here skips nothing.
                                                        k++;
                                                        _pvf.nSelectIndex = k;
                                                        _pvf.propertyPoints.Insert(k, pt);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Stops at the first group that produced an insert.
                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Add A Point To Polygon
                            // Appends a new vertex only in draw mode when nothing was hit, and
                            // only if the snapped touch lies strictly inside child 0; a touch on
                            // the edge or outside the surface adds nothing. The new point is the
                            // last entry, which is the one the Move handler replaces when nothing
                            // is selected, so dragging after the tap moves it.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.propDraw)
                            {
                                if (pnt.X > 0 && pnt.Y > 0 &&
                                    pnt.X < this.GetChildAt(0).Width && pnt.Y < this.GetChildAt(0).Height)
                                {
                                    _pvf.propertyPoints.Add(pnt);
                                    _pvf.nSelectIndex = _pvf.propertyPoints.Count - 1;
                                }
                            }
                            #endregion

                            #region Add Polygon View
                            // The polygon view is created once, on the first Down in property
                            // mode, and positioned on the UI thread; later Downs only invalidate
                            // it. Touch events already arrive on the UI thread, where
                            // RunOnUiThread runs the action at once.
                            if (_pvf.propertyPolygon == null)
                            {
                                _pvf.propertyPolygon = new PropertyLinePolygon(_context, _pvf.propertyPoints, this, _pvf);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    if (_pvf.propertyPolygon != null)
                                    {
                                        // Above scale 1 the offset grows linearly with the zoom:
                                        // nX = (W + 0.5W*s) - 1.5W = 0.5W(s - 1). Example:
                                        // nDisplayWidth 1000 and scale 2 give nNewWidth 2000 and
                                        // nX 500, so the view sits 500 units right of
                                        // nViewXOffset. The cast to HVScrollView requires the
                                        // fragment's root view to be of that type.
                                        float myScale = ((HVScrollView)_pvf.View).GetScaleFactor();
                                        int nNewWidth = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f) * myScale);
                                        int nNewHeight = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f) * myScale);
                                        int nX = nNewWidth - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f));
                                        int nY = nNewHeight - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f));

                                        // At scale 1 or below only the stored offsets are used,
                                        // and the computed nX and nY are not applied.
                                        if (myScale > 1f)
                                        {
                                            _pvf.propertyPolygon.SetX(_pvf.nViewXOffset + nX);
                                            _pvf.propertyPolygon.SetY(_pvf.nViewYOffset + nY);
                                        }
                                        else
                                        {
                                            _pvf.propertyPolygon.SetX(_pvf.nViewXOffset);
                                            _pvf.propertyPolygon.SetY(_pvf.nViewYOffset);
                                        }


                                        _pvf.propertyPolygon.Invalidate();
                                    }
                                });
                            }
                            else
                            {
                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.propertyPolygon.Invalidate();
                                });
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region House Pattern Mode
                    // House handling on Down. It follows the same steps as the property block, but
                    // on housePoints, Hpa, houseMidPoints and housePolygon.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region House Polygon Pattern Mode
                        if (_pvf.nDrawMode == DrawModes.houseDraw ||
                            _pvf.nDrawMode == DrawModes.houseEdit)
                        {
                            if (_pvf.nDrawMode == DrawModes.houseDraw ||
                                _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                // Created on first use, so the Count reads further down never meet
                                // null on a fresh fragment.
                                if (_pvf.housePoints == null)
                                {
                                    _pvf.housePoints = new List<Point>();
                                }
                            }

                            if (_pvf.nDrawMode == DrawModes.houseDraw ||
                                _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                if (_pvf.housePoints != null &&
                                    _pvf.housePoints.Count > 0 &&
                                    _pvf.Hpa == null)
                                {
                                    _pvf.Hpa = new List<PointArray>();
                                }
                            }
                            if (_pvf.nDrawMode == DrawModes.houseDraw ||
                                _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                // Hpa is regrouped from housePoints on each Down, split at (-1,
                                // -1) entries. Example: [P, Q, R, sep, S] gives [[P, Q, R], [S]].
                                // Whenever there are two or more house points this runs before the
                                // grab test, so that test always sees groups that match the
                                // current list.
                                if (_pvf.housePoints != null &&
                                    _pvf.housePoints.Count > 1 &&
                                    _pvf.Hpa != null)
                                {
                                    _pvf.Hpa.Clear();

                                    PointArray lpa_points = new PointArray();

                                    for (int i = 0; i < _pvf.housePoints.Count; i++)
                                    {
                                        if (_pvf.housePoints[i].X == -1 && _pvf.housePoints[i].Y == -1
                                            && i < _pvf.housePoints.Count - 1)
                                        {
                                            // The copy keeps the finished group intact when
                                            // lpa_points is emptied for the next run.
                                            PointArray tmp_lpa_points = new PointArray();

                                            for (int j = 0; j < lpa_points.Points.Count; j++)
                                            {
                                                tmp_lpa_points.Points.Add(lpa_points.Points[j]);
                                            }

                                            _pvf.Hpa.Add(tmp_lpa_points);

                                            lpa_points.Points.RemoveRange(0, lpa_points.Points.Count);
                                        }
                                        else
                                        {
                                            if (_pvf.housePoints[i].X != -1 && _pvf.housePoints[i].Y != -1)
                                            {
                                                lpa_points.Points.Add(_pvf.housePoints[i]);
                                            }

                                            if (i == _pvf.housePoints.Count - 1)
                                            {
                                                _pvf.Hpa.Add(lpa_points);
                                            }
                                        }
                                    }
                                }
                            }

                            // Same grid snap as the property block. Example: a touch at (29, 43)
                            // on the default grid of 6 has remainders 5 and 1, so X rounds up to
                            // 30 and Y down to 42.
                            PointF ptf = new PointF(pnt.X, pnt.Y);
                            float fSnapX = 6f;
                            float fSnapY = 6f;

                            #region Create The Snap Grid
                            if (ProPresenter.App.Settings.Snap2 == true)
                            {
                                fSnapX = 12f;
                                fSnapY = 12f;
                            }
                            else if(ProPresenter.App.Settings.Snap3 == true)
                            {
                                fSnapX = 24f;
                                fSnapY = 24f;
                            }

                            if (ptf.X % fSnapX < fSnapX / 2)
                            {
                                ptf.X = ptf.X - (ptf.X % fSnapX);
                            }
                            else
                            {
                                ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                            }

                            if (ptf.Y % fSnapY < fSnapY / 2)
                            {
                                ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                            }
                            else
                            {
                                ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                            }

                            pnt.X = (int)ptf.X;
                            pnt.Y = (int)ptf.Y;
                            #endregion

                            // Resetting here drops any house selection from an earlier gesture on
                            // every new Down.
                            _pvf.bSelect = false;
                            _pvf.nSelectIndex = -1;

                            // Same vertex hit test as for property points. When several points are
                            // in range, only the first in list order is chosen. Example: points at
                            // index 2 (110, 100) and index 5 (100, 100), touch (100, 100),
                            // half-width 30: index 2 is selected even though index 5 is closer.
                            if (_pvf.housePoints.Count > 1)
                            {
                                float fCheckDis = 30f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 25f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true ||
                                    ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 20f;
                                }

                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.housePoints.Count; i++)
                                {
                                    ppp = _pvf.housePoints[i];

                                    if (ppp.X != -1 || ppp.Y != -1)
                                    {
                                        if (ppp.X >= pnt.X - fCheckDis && ppp.X <= pnt.X + fCheckDis &&
                                            ppp.Y >= pnt.Y - fCheckDis && ppp.Y <= pnt.Y + fCheckDis)
                                        {
                                            _pvf.bSelect = true;
                                            _pvf.nSelectIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Clearing the grab state first means a Down that misses every handle
                            // leaves the house group shift inactive for this gesture.
                            _pvf.bMove = false;
                            if (_pvf.movePoint == null)
                            {
                                _pvf.movePoint = new Point();
                            }
                            _pvf.movePoint.X = -1;
                            _pvf.movePoint.Y = -1;
                            _pvf.nMoveIndex = -1;

                            #region Move #1
                            // Grab test for house groups in houseEdit mode; the handle offset and
                            // half-widths match the property grab. With both Scale1 and Scale4
                            // set, the half-width is 55, because each later setting overrides the
                            // earlier one.
                            if (_pvf.housePoints.Count > 1 && _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                float fCheckDis = 40f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 30f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true)
                                {
                                    fCheckDis = 50f;
                                }

                                if (ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 55f;
                                }

                                if (_pvf.Hpa == null)
                                {
                                    _pvf.BuildHouseArray(false);
                                }

                                if (_pvf.Hpa != null && _pvf.Hpa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Hpa.Count; i++)
                                    {
                                        for (int j = 0; j < _pvf.Hpa[i].Points.Count; j++)
                                        {
                                            if (j == 0)
                                            {
                                                if (_pvf.Hpa[i].Points[j].X != -1 && _pvf.Hpa[i].Points[j].Y != -1)
                                                {
                                                    // The PointF is built from the stored Point, so
                                                    // shifting it by 70 leaves the group's first point
                                                    // itself unchanged.
                                                    PointF ptfFirst = new PointF(_pvf.Hpa[i].Points[j]);

                                                    ptfFirst.X -= 70f;
                                                    ptfFirst.Y -= 70f;

                                                    if (ptfFirst.X >= pnt.X - fCheckDis && ptfFirst.X <= pnt.X + fCheckDis && ptfFirst.Y >= pnt.Y - fCheckDis && ptfFirst.Y <= pnt.Y + fCheckDis)
                                                    {
                                                        // movePoint gets a new Point copied from the snapped
                                                        // touch; the fragment's previous movePoint object is
                                                        // replaced, not edited.
                                                        _pvf.bMove = true;
                                                        _pvf.movePoint = new Point(pnt);
                                                        _pvf.nSelectIndex = -1;
                                                        _pvf.nMoveIndex = i;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Insert A Mid Point
                            // House midpoint insert, in edit mode, when no house vertex was hit. A
                            // hit handle is placed into housePoints between the pair it halves.
                            // Example: the pair (40, 40) and (240, 40) gives handle (140, 40); a
                            // touch at (150, 35) is within 30 on both axes, so (140, 40) is
                            // inserted after (40, 40) and selected.
                            if (_pvf.bSelect == false &&
                                _pvf.housePoints != null &&
                                _pvf.housePoints.Count > 1 &&
                                _pvf.houseMidPoints != null &&
                                _pvf.houseMidPoints.Count > 1 && 
                                _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.houseMidPoints.Count; i++)
                                {
                                    // nInsertIndex is reset for each handle, so only the handle
                                    // being tested can trigger an insert.
                                    int nInsertIndex = -1;

                                    float fCheckDis = 30f;

                                    if (ProPresenter.App.Settings.Scale1 == true)
                                    {
                                        fCheckDis = 25f;
                                    }

                                    if (ProPresenter.App.Settings.Scale3 == true ||
                                        ProPresenter.App.Settings.Scale4 == true)
                                    {
                                        fCheckDis = 20f;
                                    }

                                    Point ptm = _pvf.houseMidPoints[i];

                                    if (ptm.X >= pnt.X - fCheckDis && ptm.X <= pnt.X + fCheckDis &&
                                        ptm.Y >= pnt.Y - fCheckDis && ptm.Y <= pnt.Y + fCheckDis)
                                    {
                                        _pvf.bSelect = true;
                                        ppp = ptm;

                                        if (_pvf.housePoints.Count > 1)
                                        {
                                            for (int j = 0; j < _pvf.housePoints.Count - 1; j++)
                                            {
                                                Point p1 = _pvf.housePoints[j];
                                                Point p2 = _pvf.housePoints[j + 1];

                                                // Integer division truncates, so the pair (41, 40)
                                                // and (240, 40) gives 140 from 281 / 2. That is the
                                                // same value the handle was built with, which keeps
                                                // the equality test exact.
                                                Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                                if (ptm.X == ptg.X && ptm.Y == ptg.Y)
                                                {
                                                    nInsertIndex = j + 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (nInsertIndex != -1)
                                    {
                                        _pvf.nSelectIndex = nInsertIndex;
                                        _pvf.housePoints.Insert(nInsertIndex, ptm);
                                        break;
                                    }
                                }

                                // Closing-edge pass for house groups, gated on CloseShape like the
                                // property one. It runs only when a handle was hit (bSelect) and
                                // no insert happened (nSelectIndex still -1). Example: ppp (0,
                                // 100), group first point (0, 0) and point j at (0, 200) give
                                // (0+0)/2 and (0+200)/2, which is (0, 100), a match.
                                if (ProPresenter.App.Settings.CloseShape == true &&
                                    _pvf.nSelectIndex == -1 && _pvf.bSelect == true &&
                                    ppp != null &&
                                    _pvf.Hpa != null &&
                                    _pvf.Hpa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Hpa.Count; i++)
                                    {
                                        for (int j = 1; j < _pvf.Hpa[i].Points.Count; j++)
                                        {
                                            Point p1 = _pvf.Hpa[i].Points[0];
                                            Point p2 = _pvf.Hpa[i].Points[j];

                                            Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                            if (ppp.X == ptg.X && ppp.Y == ptg.Y)
                                            {
                                                // The search starts at index 1, so a match at index
                                                // 0 is never used. The first later entry with the
                                                // same coordinates as point j gets the duplicate.
                                                for (int k = 1; k < _pvf.housePoints.Count; k++)
                                                {
                                                    Point pt = _pvf.housePoints[k];

                                                    if (p2.X == pt.X && p2.Y == pt.Y)
                                                    {
                                                        k++;
                                                        _pvf.nSelectIndex = k;
                                                        _pvf.housePoints.Insert(k, pt);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Add A Point To Polygon
                            // In houseDraw a miss adds the snapped touch as a new house vertex.
                            // Example: with child 0 at 900 by 700, a snapped touch at (900, 300)
                            // is rejected because X must be below the width, while (894, 300) is
                            // added.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.houseDraw)
                            {
                                if (pnt.X > 0 && pnt.Y > 0 &&
                                    pnt.X < this.GetChildAt(0).Width && pnt.Y < this.GetChildAt(0).Height)
                                {
                                    _pvf.housePoints.Add(pnt);
                                    _pvf.nSelectIndex = _pvf.housePoints.Count - 1;
                                }
                            }
                            #endregion

                            #region Add Polygon View
                            // The house polygon view is built once from housePoints and placed
                            // using the zoom offset; on later Downs it is only invalidated.
                            if (_pvf.housePolygon == null)
                            {
                                _pvf.housePolygon = new HouseLinePolygon(_context, _pvf.housePoints, this, _pvf);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    if (_pvf.housePolygon != null)
                                    {
                                        // Same placement as the property view. Example:
                                        // nDisplayHeight 800 and scale 1.25 give nNewHeight 800 +
                                        // 400*1.25 = 1300 and nY = 1300 - 1200 = 100.
                                        float myScale = ((HVScrollView)_pvf.View).GetScaleFactor();
                                        int nNewWidth = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f) * myScale);
                                        int nNewHeight = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f) * myScale);
                                        int nX = nNewWidth - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f));
                                        int nY = nNewHeight - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f));

                                        if (myScale > 1f)
                                        {
                                            _pvf.housePolygon.SetX(_pvf.nViewXOffset + nX);
                                            _pvf.housePolygon.SetY(_pvf.nViewYOffset + nY);
                                        }
                                        else
                                        {
                                            _pvf.housePolygon.SetX(_pvf.nViewXOffset);
                                            _pvf.housePolygon.SetY(_pvf.nViewYOffset);
                                        }

                                        _pvf.housePolygon.Invalidate();
                                    }
                                });
                            }
                            else
                            {
                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.housePolygon.Invalidate();
                                });
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region Paver Pattern Mode
                    // Paver handling on Down: the same sequence as the property and house blocks,
                    // on paverPoints, Vpa, paverMidPoints and paverPolygon.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Paver Polygon Pattern Mode
                        if (_pvf.nDrawMode == DrawModes.paverDraw ||
                            _pvf.nDrawMode == DrawModes.paverEdit)
                        {
                            if (_pvf.nDrawMode == DrawModes.paverDraw ||
                                _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                if (_pvf.paverPoints == null)
                                {
                                    _pvf.paverPoints = new List<Point>();
                                }
                            }

                            if (_pvf.nDrawMode == DrawModes.paverDraw ||
                                _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                if (_pvf.paverPoints != null &&
                                    _pvf.paverPoints.Count > 0 &&
                                    _pvf.Vpa == null)
                                {
                                    _pvf.Vpa = new List<PointArray>();
                                }
                            }
                            if (_pvf.nDrawMode == DrawModes.paverDraw ||
                                _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                // Vpa is regrouped from paverPoints before any hit test. With a
                                // single paver point the previous Vpa contents are kept, because
                                // regrouping needs at least two points.
                                if (_pvf.paverPoints != null &&
                                    _pvf.paverPoints.Count > 1 &&
                                    _pvf.Vpa != null)
                                {
                                    _pvf.Vpa.Clear();

                                    PointArray lpa_points = new PointArray();

                                    for (int i = 0; i < _pvf.paverPoints.Count; i++)
                                    {
                                        if (_pvf.paverPoints[i].X == -1 && _pvf.paverPoints[i].Y == -1
                                            && i < _pvf.paverPoints.Count - 1)
                                        {
                                            PointArray tmp_lpa_points = new PointArray();

                                            for (int j = 0; j < lpa_points.Points.Count; j++)
                                            {
                                                tmp_lpa_points.Points.Add(lpa_points.Points[j]);
                                            }

                                            _pvf.Vpa.Add(tmp_lpa_points);

                                            lpa_points.Points.RemoveRange(0, lpa_points.Points.Count);
                                        }
                                        else
                                        {
                                            if (_pvf.paverPoints[i].X != -1 && _pvf.paverPoints[i].Y != -1)
                                            {
                                                lpa_points.Points.Add(_pvf.paverPoints[i]);
                                            }

                                            if (i == _pvf.paverPoints.Count - 1)
                                            {
                                                _pvf.Vpa.Add(lpa_points);
                                            }
                                        }
                                    }
                                }
                            }

                            // With Snap3 alone the grid is 24. Example: x = 35 has remainder 11,
                            // below 12, so it becomes 24; y = 36 has remainder 12 and becomes 48.
                            PointF ptf = new PointF(pnt.X, pnt.Y);
                            float fSnapX = 6f;
                            float fSnapY = 6f;

                            #region Create The Snap Grid
                            if (ProPresenter.App.Settings.Snap2 == true)
                            {
                                fSnapX = 12f;
                                fSnapY = 12f;
                            }
                            else if(ProPresenter.App.Settings.Snap3 == true)
                            {
                                fSnapX = 24f;
                                fSnapY = 24f;
                            }

                            if (ptf.X % fSnapX < fSnapX / 2)
                            {
                                ptf.X = ptf.X - (ptf.X % fSnapX);
                            }
                            else
                            {
                                ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                            }

                            if (ptf.Y % fSnapY < fSnapY / 2)
                            {
                                ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                            }
                            else
                            {
                                ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                            }

                            pnt.X = (int)ptf.X;
                            pnt.Y = (int)ptf.Y;
                            #endregion

                            // A paver vertex found below can still be dropped by the grab step,
                            // which resets nSelectIndex to -1 when the touch also lies near a
                            // group handle.
                            _pvf.bSelect = false;
                            _pvf.nSelectIndex = -1;

                            if (_pvf.paverPoints.Count > 1)
                            {
                                float fCheckDis = 30f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 25f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true ||
                                    ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 20f;
                                }

                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.paverPoints.Count; i++)
                                {
                                    ppp = _pvf.paverPoints[i];

                                    if (ppp.X != -1 || ppp.Y != -1)
                                    {
                                        if (ppp.X >= pnt.X - fCheckDis && ppp.X <= pnt.X + fCheckDis &&
                                            ppp.Y >= pnt.Y - fCheckDis && ppp.Y <= pnt.Y + fCheckDis)
                                        {
                                            _pvf.bSelect = true;
                                            _pvf.nSelectIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }
                            _pvf.bMove = false;
                            if (_pvf.movePoint == null)
                            {
                                _pvf.movePoint = new Point();
                            }
                            _pvf.movePoint.X = -1;
                            _pvf.movePoint.Y = -1;
                            _pvf.nMoveIndex = -1;

                            #region Move #1
                            // Grab test for paver groups, run only in paverEdit. The two axes are
                            // compared separately, so the hit area is a square. Example: with
                            // half-width 40, a touch 39 units right of and 39 units below the
                            // handle still grabs, although it is about 55 units away in a straight
                            // line.
                            if (_pvf.paverPoints.Count > 1 && _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                float fCheckDis = 40f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 30f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true)
                                {
                                    fCheckDis = 50f;
                                }

                                if (ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 55f;
                                }

                                if (_pvf.Vpa == null)
                                {
                                    _pvf.BuildPaverArray(false);
                                }

                                if (_pvf.Vpa != null && _pvf.Vpa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Vpa.Count; i++)
                                    {
                                        for (int j = 0; j < _pvf.Vpa[i].Points.Count; j++)
                                        {
                                            if (j == 0)
                                            {
                                                if (_pvf.Vpa[i].Points[j].X != -1 && _pvf.Vpa[i].Points[j].Y != -1)
                                                {
                                                    PointF ptfFirst = new PointF(_pvf.Vpa[i].Points[j]);

                                                    ptfFirst.X -= 70f;
                                                    ptfFirst.Y -= 70f;

                                                    if (ptfFirst.X >= pnt.X - fCheckDis && ptfFirst.X <= pnt.X + fCheckDis && ptfFirst.Y >= pnt.Y - fCheckDis && ptfFirst.Y <= pnt.Y + fCheckDis)
                                                    {
                                                        _pvf.bMove = true;
                                                        _pvf.movePoint = new Point(pnt);
                                                        _pvf.nSelectIndex = -1;
                                                        _pvf.nMoveIndex = i;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Insert A Mid Point
                            // Paver midpoint insert in paverEdit when no vertex was hit. As for
                            // the other shapes, at least two handles must exist, so a shape whose
                            // only long edge yields one handle gets no midpoint insert.
                            if (_pvf.bSelect == false &&
                                _pvf.paverPoints != null &&
                                _pvf.paverPoints.Count > 1 &&
                                _pvf.paverMidPoints != null &&
                                _pvf.paverMidPoints.Count > 1 &&
                                _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.paverMidPoints.Count; i++)
                                {
                                    int nInsertIndex = -1;

                                    float fCheckDis = 30f;

                                    if (ProPresenter.App.Settings.Scale1 == true)
                                    {
                                        fCheckDis = 25f;
                                    }

                                    if (ProPresenter.App.Settings.Scale3 == true ||
                                        ProPresenter.App.Settings.Scale4 == true)
                                    {
                                        fCheckDis = 20f;
                                    }

                                    Point ptm = _pvf.paverMidPoints[i];

                                    if (ptm.X >= pnt.X - fCheckDis && ptm.X <= pnt.X + fCheckDis &&
                                        ptm.Y >= pnt.Y - fCheckDis && ptm.Y <= pnt.Y + fCheckDis)
                                    {
                                        _pvf.bSelect = true;
                                        ppp = ptm;

                                        if (_pvf.paverPoints.Count > 1)
                                        {
                                            for (int j = 0; j < _pvf.paverPoints.Count - 1; j++)
                                            {
                                                Point p1 = _pvf.paverPoints[j];
                                                Point p2 = _pvf.paverPoints[j + 1];

                                                Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                                if (ptm.X == ptg.X && ptm.Y == ptg.Y)
                                                {
                                                    nInsertIndex = j + 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (nInsertIndex != -1)
                                    {
                                        _pvf.nSelectIndex = nInsertIndex;
                                        _pvf.paverPoints.Insert(nInsertIndex, ptm);
                                        break;
                                    }
                                }
                               
                                // This closing-edge pass has no CloseShape check, unlike the
                                // property and house versions. It runs for paver shapes whenever a
                                // handle was hit but matched no consecutive pair.
                                if (_pvf.nSelectIndex == -1 && _pvf.bSelect == true &&
                                    ppp != null &&
                                    _pvf.Vpa != null && 
                                    _pvf.Vpa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Vpa.Count; i ++)
                                    {
                                        for (int j = 1; j < _pvf.Vpa[i].Points.Count; j ++)
                                        {
                                            Point p1 = _pvf.Vpa[i].Points[0];
                                            Point p2 = _pvf.Vpa[i].Points[j];

                                            Point ptg = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                                            if (ppp.X == ptg.X && ppp.Y == ptg.Y)
                                            {
                                                for (int k = 1; k < _pvf.paverPoints.Count; k++)
                                                {
                                                    Point pt = _pvf.paverPoints[k];

                                                    // The match compares coordinates, so the first paver
                                                    // point from index 1 on that sits at the same
                                                    // position as point j receives the duplicate.
                                                    if (p2.X == pt.X && p2.Y == pt.Y)
                                                    {
                                                        k++;
                                                        _pvf.nSelectIndex = k;
                                                        _pvf.paverPoints.Insert(k, pt);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (_pvf.nSelectIndex != -1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Add A Point To Polygon
                            // Draw-mode append for pavers. The bounds are strict, so a snapped
                            // touch at X 0 or Y 0 is rejected. On grid 6 any raw coordinate from 0
                            // to 2 rounds to 0, so such a touch adds nothing.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.paverDraw)
                            {
                                if (pnt.X > 0 && pnt.Y > 0 &&
                                    pnt.X < this.GetChildAt(0).Width && pnt.Y < this.GetChildAt(0).Height)
                                {
                                    _pvf.paverPoints.Add(pnt);
                                    _pvf.nSelectIndex = _pvf.paverPoints.Count - 1;
                                }
                            }
                            #endregion

                            #region Add Polygon View
                            // Created once, like the other outline views; a Down after that only
                            // schedules an invalidate of paverPolygon.
                            if (_pvf.paverPolygon == null)
                            {
                                _pvf.paverPolygon = new PaverLinePolygon(_context, _pvf.paverPoints, this, _pvf);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    if (_pvf.paverPolygon != null)
                                    {
                                        float myScale = ((HVScrollView)_pvf.View).GetScaleFactor();
                                        int nNewWidth = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f) * myScale);
                                        int nNewHeight = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f) * myScale);
                                        int nX = nNewWidth - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f));
                                        int nY = nNewHeight - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f));

                                        // Below scale 1 the computed nX would be negative, for
                                        // example -100 for width 1000 at scale 0.8, and it is not
                                        // used.
                                        if (myScale > 1f)
                                        {
                                            _pvf.paverPolygon.SetX(_pvf.nViewXOffset + nX);
                                            _pvf.paverPolygon.SetY(_pvf.nViewYOffset + nY);
                                        }
                                        else
                                        {
                                            _pvf.paverPolygon.SetX(_pvf.nViewXOffset);
                                            _pvf.paverPolygon.SetY(_pvf.nViewYOffset);
                                        }

                                        _pvf.paverPolygon.Invalidate();
                                    }
                                });
                            }
                            else
                            {
                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.paverPolygon.Invalidate();
                                });
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region Edging Pattern Mode
                    // Edging handling on Down follows the same steps as the other outlines but has
                    // no midpoint insert. A missing Epa is built with BuildEdgeArray, which takes
                    // no argument.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Edging Polygon Pattern Mode
                        if (_pvf.nDrawMode == DrawModes.edgeDraw ||
                            _pvf.nDrawMode == DrawModes.edgeEdit)
                        {
                            if (_pvf.nDrawMode == DrawModes.edgeDraw ||
                                _pvf.nDrawMode == DrawModes.edgeEdit)
                            {
                                if (_pvf.edgingPoints == null)
                                {
                                    _pvf.edgingPoints = new List<Point>();
                                }
                            }

                            if (_pvf.nDrawMode == DrawModes.edgeDraw ||
                                _pvf.nDrawMode == DrawModes.edgeEdit)
                            {
                                if (_pvf.edgingPoints != null &&
                                    _pvf.edgingPoints.Count > 0 &&
                                    _pvf.Epa == null)
                                {
                                    _pvf.Epa = new List<PointArray>();
                                }
                            }
                            if (_pvf.nDrawMode == DrawModes.edgeDraw ||
                                _pvf.nDrawMode == DrawModes.edgeEdit)
                            {
                                // Epa regroups edgingPoints at the separators like the other
                                // arrays, so a grab shifts one separated run of edging at a time.
                                if (_pvf.edgingPoints != null &&
                                    _pvf.edgingPoints.Count > 1 &&
                                    _pvf.Epa != null)
                                {
                                    _pvf.Epa.Clear();

                                    PointArray lpa_points = new PointArray();

                                    for (int i = 0; i < _pvf.edgingPoints.Count; i++)
                                    {
                                        if (_pvf.edgingPoints[i].X == -1 && _pvf.edgingPoints[i].Y == -1
                                            && i < _pvf.edgingPoints.Count - 1)
                                        {
                                            PointArray tmp_lpa_points = new PointArray();

                                            for (int j = 0; j < lpa_points.Points.Count; j++)
                                            {
                                                tmp_lpa_points.Points.Add(lpa_points.Points[j]);
                                            }

                                            _pvf.Epa.Add(tmp_lpa_points);

                                            lpa_points.Points.RemoveRange(0, lpa_points.Points.Count);
                                        }
                                        else
                                        {
                                            if (_pvf.edgingPoints[i].X != -1 && _pvf.edgingPoints[i].Y != -1)
                                            {
                                                lpa_points.Points.Add(_pvf.edgingPoints[i]);
                                            }

                                            if (i == _pvf.edgingPoints.Count - 1)
                                            {
                                                _pvf.Epa.Add(lpa_points);
                                            }
                                        }
                                    }
                                }
                            }

                            // Same grid settings as the other shapes. Example: on the default
                            // grid, 48 stays as it is because its remainder, 0, is below 3.
                            PointF ptf = new PointF(pnt.X, pnt.Y);
                            float fSnapX = 6f;
                            float fSnapY = 6f;

                            #region Create The Snap Grid
                            if (ProPresenter.App.Settings.Snap2 == true)
                            {
                                fSnapX = 12f;
                                fSnapY = 12f;
                            }
                            else if(ProPresenter.App.Settings.Snap3 == true)
                            {
                                fSnapX = 24f;
                                fSnapY = 24f;
                            }

                            if (ptf.X % fSnapX < fSnapX / 2)
                            {
                                ptf.X = ptf.X - (ptf.X % fSnapX);
                            }
                            else
                            {
                                ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                            }

                            if (ptf.Y % fSnapY < fSnapY / 2)
                            {
                                ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                            }
                            else
                            {
                                ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                            }

                            pnt.X = (int)ptf.X;
                            pnt.Y = (int)ptf.Y;
                            #endregion

                            _pvf.bSelect = false;
                            _pvf.nSelectIndex = -1;

                            // Vertex selection for edging. With no midpoint step, a touch in
                            // edgeEdit that misses every vertex and grab handle selects nothing,
                            // and the Move case then stops at the edging block without editing.
                            if (_pvf.edgingPoints.Count > 1)
                            {
                                float fCheckDis = 30f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 25f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true ||
                                    ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 20f;
                                }

                                Point ppp = new Point();

                                for (int i = 0; i < _pvf.edgingPoints.Count; i++)
                                {
                                    ppp = _pvf.edgingPoints[i];

                                    if (ppp.X != -1 || ppp.Y != -1)
                                    {
                                        if (ppp.X >= pnt.X - fCheckDis && ppp.X <= pnt.X + fCheckDis &&
                                            ppp.Y >= pnt.Y - fCheckDis && ppp.Y <= pnt.Y + fCheckDis)
                                        {
                                            _pvf.bSelect = true;
                                            _pvf.nSelectIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }
                            _pvf.bMove = false;
                            if (_pvf.movePoint == null)
                            {
                                _pvf.movePoint = new Point();
                            }
                            _pvf.movePoint.X = -1;
                            _pvf.movePoint.Y = -1;
                            _pvf.nMoveIndex = -1;

                            #region Move #1
                            // Edging grab test, in edgeEdit only, with the handle at 70 units up
                            // and left of each group's first point as for the other outlines.
                            if (_pvf.edgingPoints.Count > 1 && _pvf.nDrawMode == DrawModes.edgeEdit)
                            {
                                float fCheckDis = 40f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 30f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true)
                                {
                                    fCheckDis = 50f;
                                }

                                if (ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 55f;
                                }

                                if (_pvf.Epa == null)
                                {
                                    _pvf.BuildEdgeArray();
                                }

                                if (_pvf.Epa != null && _pvf.Epa.Count > 0)
                                {
                                    for (int i = 0; i < _pvf.Epa.Count; i++)
                                    {
                                        for (int j = 0; j < _pvf.Epa[i].Points.Count; j++)
                                        {
                                            if (j == 0)
                                            {
                                                if (_pvf.Epa[i].Points[j].X != -1 && _pvf.Epa[i].Points[j].Y != -1)
                                                {
                                                    PointF ptfFirst = new PointF(_pvf.Epa[i].Points[j]);

                                                    ptfFirst.X -= 70f;
                                                    ptfFirst.Y -= 70f;

                                                    if (ptfFirst.X >= pnt.X - fCheckDis && ptfFirst.X <= pnt.X + fCheckDis && ptfFirst.Y >= pnt.Y - fCheckDis && ptfFirst.Y <= pnt.Y + fCheckDis)
                                                    {
                                                        _pvf.bMove = true;
                                                        _pvf.movePoint = new Point(pnt);
                                                        _pvf.nSelectIndex = -1;
                                                        _pvf.nMoveIndex = i;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region Add A Point To Polygon
                            // Append in edgeDraw, only when nothing was selected and the snapped
                            // touch is inside child 0. Example: with child 0 at 600 by 400, a
                            // snapped (420, 402) is rejected because Y must be below 400.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.edgeDraw)
                            {
                                if (pnt.X > 0 && pnt.Y > 0 &&
                                    pnt.X < this.GetChildAt(0).Width && pnt.Y < this.GetChildAt(0).Height)
                                {
                                    _pvf.edgingPoints.Add(pnt);
                                    _pvf.nSelectIndex = _pvf.edgingPoints.Count - 1;
                                }
                            }
                            #endregion

                            #region Add Polygon View
                            // The edging view is created on the first edging Down and positioned
                            // on the UI thread like the other outline views; after that, each Down
                            // only invalidates it.
                            if (_pvf.edgingPolygon == null)
                            {
                                _pvf.edgingPolygon = new EdgingLinePolygon(_context, _pvf.edgingPoints, this, _pvf);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    if (_pvf.edgingPolygon != null)
                                    {
                                        float myScale = ((HVScrollView)_pvf.View).GetScaleFactor();
                                        int nNewWidth = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f) * myScale);
                                        int nNewHeight = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f) * myScale);
                                        int nX = nNewWidth - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f));
                                        int nY = nNewHeight - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f));

                                        if (myScale > 1f)
                                        {
                                            _pvf.edgingPolygon.SetX(_pvf.nViewXOffset + nX);
                                            _pvf.edgingPolygon.SetY(_pvf.nViewYOffset + nY);
                                        }
                                        else
                                        {
                                            _pvf.edgingPolygon.SetX(_pvf.nViewXOffset);
                                            _pvf.edgingPolygon.SetY(_pvf.nViewYOffset);
                                        }


                                        _pvf.edgingPolygon.Invalidate();
                                    }
                                });
                            }
                            else
                            {
                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    _pvf.edgingPolygon.Invalidate();
                                });
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region Plant Pattern Mode
                    // Plant handling on Down. Plants are single points rather than outlines, so
                    // there is no grouped array, no grab and no midpoint step. A touch either
                    // selects an existing plant or, in plantDraw, places a new one with the
                    // current settings.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Plant Pattern Mode
                        if (_pvf.nDrawMode == DrawModes.plantDraw ||
                            _pvf.nDrawMode == DrawModes.plantEdit)
                        {

                            if (_pvf.nDrawMode == DrawModes.plantDraw ||
                                _pvf.nDrawMode == DrawModes.plantEdit)
                            {
                                // plantArray keeps six parallel lists, Points, Type, Name,
                                // ObjectID, ColorID and SymbolID, where index i of each describes
                                // the same plant. Every add, remove and insert in this class
                                // touches all six lists, so the indexes stay aligned.
                                if (_pvf.plantArray == null)
                                {
                                    _pvf.plantArray = new PlantPointArray();
                                }
                            }

                            PointF ptf = new PointF(pnt.X, pnt.Y);
                            float fSnapX = 6f;
                            float fSnapY = 6f;

                            #region Create The Snap Grid
                            if (ProPresenter.App.Settings.Snap2 == true)
                            {
                                fSnapX = 12f;
                                fSnapY = 12f;
                            }
                            else if (ProPresenter.App.Settings.Snap3 == true)
                            {
                                fSnapX = 24f;
                                fSnapY = 24f;
                            }

                            if (ptf.X % fSnapX < fSnapX / 2)
                            {
                                ptf.X = ptf.X - (ptf.X % fSnapX);
                            }
                            else
                            {
                                ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                            }

                            if (ptf.Y % fSnapY < fSnapY / 2)
                            {
                                ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                            }
                            else
                            {
                                ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                            }

                            pnt.X = (int)ptf.X;
                            pnt.Y = (int)ptf.Y;
                            #endregion

                            _pvf.bSelect = false;
                            _pvf.nSelectIndex = -1;

                            // Plant hit test. Unlike the outline tests it runs even when there is
                            // a single plant, and it does not stop at the first match, so the last
                            // plant in range wins. Its type, name, IDs and symbol become the
                            // fragment's current values. Example: plants at index 0 (100, 100) and
                            // index 3 (110, 100) both lie within 30 of (100, 100), and index 3
                            // ends up selected.
                            if (_pvf.plantArray.Points != null && _pvf.plantArray.Points.Count > 0)
                            {
                                float fCheckDis = 30f;

                                if (ProPresenter.App.Settings.Scale1 == true)
                                {
                                    fCheckDis = 25f;
                                }

                                if (ProPresenter.App.Settings.Scale3 == true ||
                                    ProPresenter.App.Settings.Scale4 == true)
                                {
                                    fCheckDis = 20f;
                                }

                                for (int i = 0; i < _pvf.plantArray.Points.Count; i++)
                                {
                                    Point pt = _pvf.plantArray.Points[i];
                                    int nType = _pvf.plantArray.Type[i];
                                    string sName = _pvf.plantArray.Name[i];
                                    int nObjectID = _pvf.plantArray.ObjectID[i];
                                    int nColorID = _pvf.plantArray.ColorID[i];
                                    int nSymbolID = _pvf.plantArray.SymbolID[i];

                                    if (pt.X >= pnt.X - fCheckDis && pt.X <= pnt.X + fCheckDis &&
                                        pt.Y >= pnt.Y - fCheckDis && pt.Y <= pnt.Y + fCheckDis)
                                    {
                                        _pvf.bSelect = true;
                                        _pvf.nSelectIndex = i;

                                        // These copies are what the Move handler re-inserts when
                                        // it replaces the selected plant, so a dragged plant keeps
                                        // its own attributes rather than taking the current
                                        // settings.
                                        _pvf.nDrawType = nType;
                                        _pvf.sCurName = sName;
                                        _pvf.nCurObjectID = nObjectID;
                                        _pvf.nColorID = nColorID;
                                        _pvf.nCurSymbolID = nSymbolID;
                                    }
                                }
                            }

                            #region Add A Point To Plant Polygon
                            // A new plant takes its attributes from the current app settings, and
                            // the same values are stored as the fragment's current values. It also
                            // becomes the selection.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.plantDraw)
                            {
                                if (pnt.X > 0 && pnt.Y > 0 &&
                                    pnt.X < this.GetChildAt(0).Width && pnt.Y < this.GetChildAt(0).Height)
                                {
                                    _pvf.plantArray.Points.Add(pnt);
                                    _pvf.plantArray.Type.Add(ProPresenter.App.Settings.DrawType);
                                    _pvf.plantArray.Name.Add(ProPresenter.App.Settings.CurrentName);
                                    _pvf.plantArray.ObjectID.Add(ProPresenter.App.Settings.CurrentID);
                                    _pvf.plantArray.ColorID.Add(ProPresenter.App.Settings.ColorID);
                                    _pvf.plantArray.SymbolID.Add(ProPresenter.App.Settings.CurrentSymbolID);

                                    _pvf.nSelectIndex = _pvf.plantArray.Points.Count - 1;

                                    _pvf.nDrawType = ProPresenter.App.Settings.DrawType;
                                    _pvf.sCurName = ProPresenter.App.Settings.CurrentName;
                                    _pvf.nCurObjectID = ProPresenter.App.Settings.CurrentID;
                                    _pvf.nColorID = ProPresenter.App.Settings.ColorID;
                                    _pvf.nCurSymbolID = ProPresenter.App.Settings.CurrentSymbolID;

                                    // A plant marks the plan dirty as soon as it is placed, while
                                    // outline appends are marked dirty by the Up handler.
                                    _pvf.bIsDirty = true;

                                }
                            }
                            #endregion

                            #region Add Plant Polygon View
                            // The plant view is created from the plant list and a symbol array,
                            // which is made empty on first use. Once the view exists, each Down
                            // hands it the plant list again through AddPointArray and redraws it
                            // directly, without RunOnUiThread.
                            if (_pvf.plantPolygon == null)
                            {
                                if (_pvf.symbolArray == null)
                                {
                                    _pvf.symbolArray = new PlantSymbolArray();
                                }

                                _pvf.plantPolygon = new PlantLayerPolygon(_context, _pvf.plantArray, _pvf.symbolArray, this, _pvf);

                                _pvf.Activity.RunOnUiThread(() =>
                                {
                                    if (_pvf.plantPolygon != null)
                                    {
                                        float myScale = ((HVScrollView)_pvf.View).GetScaleFactor();
                                        int nNewWidth = (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f) * myScale);
                                        int nNewHeight = (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f) * myScale);
                                        int nX = nNewWidth - (int)(_pvf.nDisplayWidth + (_pvf.nDisplayWidth * .5f));
                                        int nY = nNewHeight - (int)(_pvf.nDisplayHeight + (_pvf.nDisplayHeight * .5f));

                                        if (myScale > 1f)
                                        {
                                            _pvf.plantPolygon.SetX(_pvf.nViewXOffset + nX);
                                            _pvf.plantPolygon.SetY(_pvf.nViewYOffset + nY);
                                        }
                                        else
                                        {
                                            _pvf.plantPolygon.SetX(_pvf.nViewXOffset);
                                            _pvf.plantPolygon.SetY(_pvf.nViewYOffset);
                                        }


                                        _pvf.plantPolygon.Invalidate();
                                    }
                                });
                            }
                            else
                            {
                                _pvf.plantPolygon.AddPointArray(_pvf.plantArray);
                                _pvf.plantPolygon.Invalidate();
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    // Ends the Down case after every block has run its mode test.
                    break;
                // Move runs in two stages per shape. A group shift moves a grabbed group as a
                // whole; after it, a vertex drag moves the selected vertex or, in draw mode, the
                // last point. A break in any stage leaves the whole switch, which also skips the
                // blocks for the other shapes; their mode tests would fail anyway.
                case MotionEventActions.Move:
                    #region Pattern Mode

                    #region Polygon Move #2
                    // Runs only while a property group is grabbed: edit mode, bMove set on Down, a
                    // real anchor in movePoint and an existing polygon view.
                    if (_pvf.bPatternMode == true && nPointers < 2 &&
                        _pvf.nDrawMode == DrawModes.propEdit && _pvf.Ppa != null &&
                        _pvf.bMove == true && _pvf.nDrawMode == DrawModes.propEdit && 
                        _pvf.propertyPoints != null && 
                        _pvf.propertyPoints.Count > 0 && 
                        _pvf.movePoint.X != -1 && 
                        _pvf.movePoint.Y != -1 &&
                        _pvf.propertyPolygon != null)
                    {
                        Point pd = new Point(pnt.X, pnt.Y);

                        // The drag delta is measured from the anchor, which is moved forward after
                        // each applied step, so each event shifts the group only by the distance
                        // since the last applied event. The touch here is not snapped. Example:
                        // anchor (200, 200) and touch (215, 190) give a delta of (15, -10).
                        float fMoveX = pd.X + -_pvf.movePoint.X;
                        float fMoveY = pd.Y + -_pvf.movePoint.Y;

                        // Bounds check: the move is refused if any real point of the grabbed group
                        // would leave child 0. The anchor then stays where it was, so the next
                        // event measures from the same place. Example: a point at x = 10 with a
                        // delta of -20 would land at -10, so nothing moves.
                        bool fCheck = true;

                        for (int i = 0; i < _pvf.Ppa[_pvf.nMoveIndex].Points.Count; i ++)
                        {
                            // Only the grabbed shape is checked, on copies, so the check moves no point.
                            Point pnt1 = new Point(_pvf.Ppa[_pvf.nMoveIndex].Points[i]);

                            if(pnt1.X != -1 || pnt1.Y != -1)
                            {
                                pnt1.X += (int)fMoveX;
                                pnt1.Y += (int)fMoveY;

                                // The edges themselves are allowed here: a shifted point may sit
                                // exactly at X == Width or Y == Height. Points added on Down must
                                // lie strictly inside child 0.
                                if(pnt1.X < 0 || pnt1.Y < 0 || pnt1.X > GetChildAt(0).Width || pnt1.Y > GetChildAt(0).Height)
                                {
                                    fCheck = false;
                                }
                            }
                        }

                        // All points of the group move together or none do; nMoveIndex must also
                        // be a valid index into Ppa.
                        if (fCheck == true && _pvf.nMoveIndex != -1 
                            && _pvf.Ppa.Count > 0 && _pvf.nMoveIndex < _pvf.Ppa.Count)
                        {
                            _pvf.bIsDirty = true;

                            for (int i = 0; i < _pvf.Ppa[_pvf.nMoveIndex].Points.Count; i++)
                            {
                                // p1 below refers to the group's own Point entry, so its +=
                                // changes that entry in place. The loop over propertyPoints then
                                // stores p1 into every entry that compares equal to the group's
                                // point.
                                Point p = _pvf.Ppa[_pvf.nMoveIndex].Points[i];

                                // A point the shape holds twice (a closed shape's first point) moves once.
                                if ((p.X != -1 || p.Y != -1) && _pvf.Ppa[_pvf.nMoveIndex].Points.FindIndex(x => x == p) == i)
                                {
                                    // A zero delta on both axes skips the write, so a Move event
                                    // without finger travel changes no point but still marks the
                                    // plan dirty.
                                    if (fMoveX != 0 || fMoveY != 0)
                                    {
                                        Point p1 = _pvf.Ppa[_pvf.nMoveIndex].Points[i];

                                        p1.X += (int)fMoveX;
                                        p1.Y += (int)fMoveY;

                                        PointF ptf = new PointF(p1.X, p1.Y);
                                        float fSnapX = 0.5f;
                                        float fSnapY = 0.5f;

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p1.X = (int)ptf.X;
                                        p1.Y = (int)ptf.Y;

                                        for (int j = 0; j < _pvf.propertyPoints.Count; j++)
                                        {
                                            if (_pvf.Ppa[_pvf.nMoveIndex].Points[i] == _pvf.propertyPoints[j])
                                            {
                                                _pvf.propertyPoints[j] = p1;

                                                // Each moved point is also written to the console
                                                // output.
                                                System.Console.WriteLine("moved X: {0}", p1.X);
                                                System.Console.WriteLine("moved Y: {0}", p1.Y);
                                            }
                                        }   
                                    }
                                }
                            }

                            // The anchor moves by the same delta as the points, so the next
                            // event's delta starts from the current finger position.
                            _pvf.movePoint.X += (int)fMoveX;
                            _pvf.movePoint.Y += (int)fMoveY;

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.propertyPolygon.Invalidate();
                            });
                        }
                    }
                    #endregion

                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Polygon Move #1
                        if (_pvf.nDrawMode == DrawModes.propDraw ||
                            _pvf.nDrawMode == DrawModes.propEdit)
                        {

                            // In edit mode a drag with no vertex selected edits nothing, and the
                            // break ends the Move case. In draw mode the block goes on without a
                            // selection and moves the last point.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.propEdit)
                            {
                                break;
                            }

                            if (_pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
                            {
                                Point p = new Point(pnt.X, pnt.Y);

                                // The raw finger position must lie strictly inside child 0;
                                // otherwise the point stays where it was.
                                if (p.X > 0 && p.Y > 0 &&
                                    p.X < this.GetChildAt(0).Width && p.Y < this.GetChildAt(0).Height
                                    && _pvf.propertyPoints.Count > 0)
                                {
                                    // test is for pulling the last edit point

                                    if (p.X > _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].X - 3 &&
                                        p.X < _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].X + 3 &&
                                        p.Y > _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].Y - 3 &&
                                        p.Y < _pvf.propertyPoints[_pvf.propertyPoints.Count - 1].Y + 3)
                                    {

                                    }
                                    else
                                    {
                                        // A drag replaces a point by removing it and inserting the
                                        // snapped finger position at the same index: the selected
                                        // vertex if there is one, otherwise the last point. The
                                        // dead zone above is measured against the last point even
                                        // when another vertex is selected, so a finger within 2
                                        // units of the last point on both axes edits nothing.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.propertyPoints.RemoveAt(_pvf.nSelectIndex);
                                        }
                                        else
                                        {
                                            _pvf.propertyPoints.RemoveAt(_pvf.propertyPoints.Count - 1);
                                        }

                                        _pvf.bIsDirty = true;

                                        // The replacement is snapped with the same grid as on
                                        // Down. Example on grid 6: a finger at (203, 118) has
                                        // remainders 5 and 4, both at least 3, so it becomes (204,
                                        // 120).
                                        PointF ptf = new PointF(p.X, p.Y);
                                        float fSnapX = 6f;
                                        float fSnapY = 6f;

                                        #region Create The Snap Grid
                                        if (ProPresenter.App.Settings.Snap2 == true)
                                        {
                                            fSnapX = 12f;
                                            fSnapY = 12f;
                                        }
                                        else if(ProPresenter.App.Settings.Snap3 == true)
                                        {
                                            fSnapX = 24f;
                                            fSnapY = 24f;
                                        }

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p.X = (int)ptf.X;
                                        p.Y = (int)ptf.Y;
                                        #endregion

                                        // Putting the point back at nSelectIndex keeps the
                                        // selection on it, so the later Move events of the same
                                        // drag keep editing it. Remove and re-insert leave the
                                        // list length unchanged.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.propertyPoints.Insert(_pvf.nSelectIndex, p);
                                        }
                                        else
                                        {
                                            _pvf.propertyPoints.Add(p);
                                            _pvf.nSelectIndex = _pvf.propertyPoints.Count - 1;
                                        }


                                        // The polygon view gets the updated list before the
                                        // handles and groups are rebuilt.
                                        _pvf.propertyPolygon.AddPoints(_pvf.propertyPoints);

                                        // Midpoint handles are rebuilt from scratch: one handle
                                        // for each consecutive pair of real points more than 100
                                        // units apart, placed at their integer midpoint. Example:
                                        // (0, 0) and (160, 120) are 200 apart and give handle (80,
                                        // 60); (0, 0) and (60, 80) are exactly 100 apart and give
                                        // none.
                                        if (_pvf.propertyPoints.Count > 1)
                                        {
                                            if (_pvf.propertyMidPoints != null)
                                            {
                                                // The old list is emptied before the field is
                                                // replaced, so any other holder of the old list
                                                // object sees it empty rather than holding stale
                                                // handles.
                                                _pvf.propertyMidPoints.RemoveRange(0, _pvf.propertyMidPoints.Count);
                                                _pvf.propertyMidPoints.Clear();
                                                _pvf.propertyMidPoints = null;
                                            }

                                            _pvf.propertyMidPoints = new List<Point>();

                                            for (int i = 0; i < _pvf.propertyPoints.Count - 1; i++)
                                            {
                                                Point p1 = _pvf.propertyPoints[i];

                                                // A pair that starts or ends at a separator gets no handle.
                                                if(p1.X != -1 || p1.Y != -1)
                                                {
                                                    Point p2 = _pvf.propertyPoints[i + 1];
                                                    float fDx = p1.X - p2.X;
                                                    float fDy = p1.Y - p2.Y;
                                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                                    {
                                                        _pvf.propertyMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                                    }
                                                }
                                            }

                                            // Regroups the points into Ppa, passing the CloseShape
                                            // setting, after the handles, so both reflect the
                                            // moved point.
                                            _pvf.BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                                        }

                                        _pvf.Activity.RunOnUiThread(() =>
                                        {
                                            _pvf.propertyPolygon.Invalidate();
                                        });
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region House Pattern Mode

                    #region Polygon Move #2
                    // Shifts a grabbed house group by the same rules as the property version: all
                    // points or none, and the anchor moves only when the step is applied.
                    if (_pvf.bPatternMode == true && nPointers < 2 &&
                        _pvf.nDrawMode == DrawModes.houseEdit && _pvf.Hpa != null &&
                        _pvf.bMove == true && _pvf.nDrawMode == DrawModes.houseEdit &&
                        _pvf.housePoints != null &&
                        _pvf.housePoints.Count > 0 &&
                        _pvf.movePoint.X != -1 &&
                        _pvf.movePoint.Y != -1 &&
                        _pvf.housePolygon != null)
                    {
                        Point pd = new Point(pnt.X, pnt.Y);

                        // Example: anchor (300, 120) and finger (290, 150) give a delta of (-10,
                        // 30). A group point at (305, 680), inside a child 0 of height 700, would
                        // land at y 710, so the whole step is refused.
                        float fMoveX = pd.X + -_pvf.movePoint.X;
                        float fMoveY = pd.Y + -_pvf.movePoint.Y;

                        bool fCheck = true;

                        for (int i = 0; i < _pvf.Hpa[_pvf.nMoveIndex].Points.Count; i++)
                        {
                            // Only the grabbed shape is checked, on copies, so the check moves no point.
                            Point pnt1 = new Point(_pvf.Hpa[_pvf.nMoveIndex].Points[i]);

                            if (pnt1.X != -1 || pnt1.Y != -1)
                            {
                                pnt1.X += (int)fMoveX;
                                pnt1.Y += (int)fMoveY;

                                if (pnt1.X < 0 || pnt1.Y < 0 || pnt1.X > GetChildAt(0).Width || pnt1.Y > GetChildAt(0).Height)
                                {
                                    fCheck = false;
                                }
                            }
                        }

                        if (fCheck == true && _pvf.nMoveIndex != -1
                            && _pvf.Hpa.Count > 0 && _pvf.nMoveIndex < _pvf.Hpa.Count)
                        {
                            _pvf.bIsDirty = true;

                            // Each distinct real point of the group is shifted once and written
                            // back into housePoints wherever an entry compares equal to it, so the
                            // outline list and the group stay in step.
                            for (int i = 0; i < _pvf.Hpa[_pvf.nMoveIndex].Points.Count; i++)
                            {
                                Point p = _pvf.Hpa[_pvf.nMoveIndex].Points[i];

                                // A point the shape holds twice (a closed shape's first point) moves once.
                                if ((p.X != -1 || p.Y != -1) && _pvf.Hpa[_pvf.nMoveIndex].Points.FindIndex(x => x == p) == i)
                                {
                                    if (fMoveX != 0 || fMoveY != 0)
                                    {
                                        Point p1 = _pvf.Hpa[_pvf.nMoveIndex].Points[i];

                                        p1.X += (int)fMoveX;
                                        p1.Y += (int)fMoveY;

                                        PointF ptf = new PointF(p1.X, p1.Y);
                                        float fSnapX = 0.5f;
                                        float fSnapY = 0.5f;

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p1.X = (int)ptf.X;
                                        p1.Y = (int)ptf.Y;

                                        for (int j = 0; j < _pvf.housePoints.Count; j++)
                                        {
                                            if (_pvf.Hpa[_pvf.nMoveIndex].Points[i] == _pvf.housePoints[j])
                                            {
                                                _pvf.housePoints[j] = p1;

                                                System.Console.WriteLine("moved X: {0}", p1.X);
                                                System.Console.WriteLine("moved Y: {0}", p1.Y);
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached only when the step was applied; a refused step leaves the
                            // anchor where it was.
                            _pvf.movePoint.X += (int)fMoveX;
                            _pvf.movePoint.Y += (int)fMoveY;

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.housePolygon.Invalidate();
                            });
                        }
                    }
                    #endregion

                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region House Move #1
                        if (_pvf.nDrawMode == DrawModes.houseDraw ||
                            _pvf.nDrawMode == DrawModes.houseEdit)
                        {

                            // In houseEdit, the vertex drag needs a vertex chosen on Down; without
                            // one, the break ends the Move case here.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.houseEdit)
                            {
                                break;
                            }

                            if (_pvf.housePoints != null && _pvf.housePoints.Count > 0)
                            {
                                Point p = new Point(pnt.X, pnt.Y);

                                // The bounds and dead-zone tests use the raw finger position; it
                                // is snapped only after these tests pass.
                                if (p.X > 0 && p.Y > 0 &&
                                    p.X < this.GetChildAt(0).Width && p.Y < this.GetChildAt(0).Height
                                    && _pvf.housePoints.Count > 0)
                                {
                                    // test is for pulling the last edit point

                                    if (p.X > _pvf.housePoints[_pvf.housePoints.Count - 1].X - 3 &&
                                        p.X < _pvf.housePoints[_pvf.housePoints.Count - 1].X + 3 &&
                                        p.Y > _pvf.housePoints[_pvf.housePoints.Count - 1].Y - 3 &&
                                        p.Y < _pvf.housePoints[_pvf.housePoints.Count - 1].Y + 3)
                                    {

                                    }
                                    else
                                    {
                                        // The entry removed is the selected house vertex or, with
                                        // none selected, the last one. Both paths then add the
                                        // snapped finger position back in its place.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.housePoints.RemoveAt(_pvf.nSelectIndex);
                                        }
                                        else
                                        {
                                            _pvf.housePoints.RemoveAt(_pvf.housePoints.Count - 1);
                                        }

                                        _pvf.bIsDirty = true;

                                        // With Snap2 the grid is 12. Example: a finger at (130,
                                        // 131) has remainders 10 and 11, both at least 6, so it
                                        // snaps to (132, 132).
                                        PointF ptf = new PointF(p.X, p.Y);
                                        float fSnapX = 6f;
                                        float fSnapY = 6f;

                                        #region Create The Snap Grid
                                        if (ProPresenter.App.Settings.Snap2 == true)
                                        {
                                            fSnapX = 12f;
                                            fSnapY = 12f;
                                        }
                                        else if(ProPresenter.App.Settings.Snap3 == true)
                                        {
                                            fSnapX = 24f;
                                            fSnapY = 24f;
                                        }

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p.X = (int)ptf.X;
                                        p.Y = (int)ptf.Y;
                                        #endregion

                                        // Inserting at the same index keeps the order of the
                                        // neighbouring points, so the edges on either side of the
                                        // dragged vertex stay the same pairs.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.housePoints.Insert(_pvf.nSelectIndex, p);
                                        }
                                        else
                                        {
                                            _pvf.housePoints.Add(p);
                                            _pvf.nSelectIndex = _pvf.housePoints.Count - 1;
                                        }


                                        _pvf.housePolygon.AddPoints(_pvf.housePoints);

                                        // House handles are recomputed from consecutive pairs. A
                                        // pair that touches a separator is left out, so no handle
                                        // appears between two separate house runs.
                                        if (_pvf.housePoints.Count > 1)
                                        {
                                            if (_pvf.houseMidPoints != null)
                                            {
                                                _pvf.houseMidPoints.RemoveRange(0, _pvf.houseMidPoints.Count);
                                                _pvf.houseMidPoints.Clear();
                                                _pvf.houseMidPoints = null;
                                            }

                                            _pvf.houseMidPoints = new List<Point>();

                                            for (int i = 0; i < _pvf.housePoints.Count - 1; i++)
                                            {
                                                Point p1 = _pvf.housePoints[i];

                                                if (p1.X != -1 || p1.Y != -1)
                                                {
                                                    Point p2 = _pvf.housePoints[i + 1];
                                                    float fDx = p1.X - p2.X;
                                                    float fDy = p1.Y - p2.Y;
                                                    // Example: (10, 10) to (90, 70) is exactly 100
                                                    // apart, not above 100, so there is no handle.
                                                    // Moving the end to (91, 70) makes it about 100.8
                                                    // and gives a handle at (50, 40).
                                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                                    {
                                                        _pvf.houseMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                                    }
                                                }
                                            }

                                            // BuildHouseArray receives CloseShape, the same
                                            // setting that gates the house closing-edge insert on
                                            // Down.
                                            _pvf.BuildHouseArray(ProPresenter.App.Settings.CloseShape);
                                        }

                                        _pvf.Activity.RunOnUiThread(() =>
                                        {
                                            _pvf.housePolygon.Invalidate();
                                        });
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region Paver Pattern Mode

                    #region Polygon Move #2
                    // Paver group shift, with the same rules as the house and property versions.
                    if (_pvf.bPatternMode == true && nPointers < 2 &&
                        _pvf.nDrawMode == DrawModes.paverEdit && _pvf.Vpa != null &&
                        _pvf.bMove == true && _pvf.nDrawMode == DrawModes.paverEdit &&
                        _pvf.paverPoints != null &&
                        _pvf.paverPoints.Count > 0 &&
                        _pvf.movePoint.X != -1 &&
                        _pvf.movePoint.Y != -1 &&
                        _pvf.paverPolygon != null)
                    {
                        Point pd = new Point(pnt.X, pnt.Y);

                        float fMoveX = pd.X + -_pvf.movePoint.X;
                        float fMoveY = pd.Y + -_pvf.movePoint.Y;

                        bool fCheck = true;

                        for (int i = 0; i < _pvf.Vpa[_pvf.nMoveIndex].Points.Count; i++)
                        {
                            // Only the grabbed shape is checked, on copies, so the check moves no point.
                            Point pnt1 = new Point(_pvf.Vpa[_pvf.nMoveIndex].Points[i]);

                            if (pnt1.X != -1 || pnt1.Y != -1)
                            {
                                pnt1.X += (int)fMoveX;
                                pnt1.Y += (int)fMoveY;

                                if (pnt1.X < 0 || pnt1.Y < 0 || pnt1.X > GetChildAt(0).Width || pnt1.Y > GetChildAt(0).Height)
                                {
                                    fCheck = false;
                                }
                            }
                        }

                        // Example: a delta of (0, 0) leaves every point where it was but still
                        // sets bIsDirty and invalidates the paver view.
                        if (fCheck == true && _pvf.nMoveIndex != -1 
                            && _pvf.Vpa.Count > 0 && _pvf.nMoveIndex < _pvf.Vpa.Count)
                        {
                            _pvf.bIsDirty = true;

                            for (int i = 0; i < _pvf.Vpa[_pvf.nMoveIndex].Points.Count; i++)
                            {
                                Point p = _pvf.Vpa[_pvf.nMoveIndex].Points[i];

                                // A point the shape holds twice moves once.
                                if ((p.X != -1 || p.Y != -1) && _pvf.Vpa[_pvf.nMoveIndex].Points.FindIndex(x => x == p) == i)
                                {
                                    if (fMoveX != 0 || fMoveY != 0)
                                    {
                                        Point p1 = _pvf.Vpa[_pvf.nMoveIndex].Points[i];

                                        p1.X += (int)fMoveX;
                                        p1.Y += (int)fMoveY;

                                        PointF ptf = new PointF(p1.X, p1.Y);
                                        float fSnapX = 0.5f;
                                        float fSnapY = 0.5f;

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p1.X = (int)ptf.X;
                                        p1.Y = (int)ptf.Y;

                                        for (int j = 0; j < _pvf.paverPoints.Count; j++)
                                        {
                                            if (_pvf.Vpa[_pvf.nMoveIndex].Points[i] == _pvf.paverPoints[j])
                                            {
                                                _pvf.paverPoints[j] = p1;

                                                System.Console.WriteLine("moved X: {0}", p1.X);
                                                System.Console.WriteLine("moved Y: {0}", p1.Y);
                                            }
                                        }
                                    }
                                }
                            }

                            _pvf.movePoint.X += (int)fMoveX;
                            _pvf.movePoint.Y += (int)fMoveY;

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.paverPolygon.Invalidate();
                            });
                        }
                    }
                    #endregion

                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Paver Move #1
                        if (_pvf.nDrawMode == DrawModes.paverDraw ||
                            _pvf.nDrawMode == DrawModes.paverEdit)
                        {

                            // In paverEdit without a selected vertex, the Move case stops here.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.paverEdit)
                            {
                                break;
                            }

                            if (_pvf.paverPoints != null && _pvf.paverPoints.Count > 0)
                            {
                                Point p = new Point(pnt.X, pnt.Y);

                                if (p.X > 0 && p.Y > 0 &&
                                    p.X < this.GetChildAt(0).Width && p.Y < this.GetChildAt(0).Height
                                    && _pvf.paverPoints.Count > 0)
                                {
                                    // test is for pulling the last edit point

                                    if (p.X > _pvf.paverPoints[_pvf.paverPoints.Count - 1].X - 3 &&
                                        p.X < _pvf.paverPoints[_pvf.paverPoints.Count - 1].X + 3 &&
                                        p.Y > _pvf.paverPoints[_pvf.paverPoints.Count - 1].Y - 3 &&
                                        p.Y < _pvf.paverPoints[_pvf.paverPoints.Count - 1].Y + 3)
                                    {

                                    }
                                    else
                                    {
                                        // A drag keeps paverPoints at the same length: one entry
                                        // is removed here and one is inserted or appended below.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.paverPoints.RemoveAt(_pvf.nSelectIndex);
                                        }
                                        else
                                        {
                                            _pvf.paverPoints.RemoveAt(_pvf.paverPoints.Count - 1);
                                        }

                                        _pvf.bIsDirty = true;

                                        // The finger position is snapped with the current grid
                                        // before it goes back into the list.
                                        PointF ptf = new PointF(p.X, p.Y);
                                        float fSnapX = 6f;
                                        float fSnapY = 6f;

                                        #region Create The Snap Grid
                                        if (ProPresenter.App.Settings.Snap2 == true)
                                        {
                                            fSnapX = 12f;
                                            fSnapY = 12f;
                                        }
                                        else if(ProPresenter.App.Settings.Snap3 == true)
                                        {
                                            fSnapX = 24f;
                                            fSnapY = 24f;
                                        }

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p.X = (int)ptf.X;
                                        p.Y = (int)ptf.Y;
                                        #endregion

                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.paverPoints.Insert(_pvf.nSelectIndex, p);
                                        }
                                        else
                                        {
                                            _pvf.paverPoints.Add(p);
                                            _pvf.nSelectIndex = _pvf.paverPoints.Count - 1;
                                        }


                                        // The paver view receives the list, then the handles and
                                        // Vpa are rebuilt from it.
                                        _pvf.paverPolygon.AddPoints(_pvf.paverPoints);

                                        // With a single paver point nothing is rebuilt here, and
                                        // paverMidPoints keeps its old contents.
                                        if (_pvf.paverPoints.Count > 1)
                                        {
                                            if (_pvf.paverMidPoints != null)
                                            {
                                                _pvf.paverMidPoints.RemoveRange(0, _pvf.paverMidPoints.Count);
                                                _pvf.paverMidPoints.Clear();
                                                _pvf.paverMidPoints = null;
                                            }

                                            _pvf.paverMidPoints = new List<Point>();

                                            for (int i = 0; i < _pvf.paverPoints.Count - 1; i++)
                                            {
                                                Point p1 = _pvf.paverPoints[i];

                                                if (p1.X != -1 || p1.Y != -1)
                                                {
                                                    Point p2 = _pvf.paverPoints[i + 1];
                                                    float fDx = p1.X - p2.X;
                                                    float fDy = p1.Y - p2.Y;
                                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                                    {
                                                        _pvf.paverMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                                    }
                                                }
                                            }

                                            // Vpa is regrouped from the updated list, passing
                                            // CloseShape.
                                            _pvf.BuildPaverArray(ProPresenter.App.Settings.CloseShape);

                                        }

                                        _pvf.Activity.RunOnUiThread(() =>
                                        {
                                            _pvf.paverPolygon.Invalidate();
                                        });
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region Edging Pattern Mode

                    #region Polygon Move #2
                    // Shifts a grabbed edging run as a whole, with the same bounds check and
                    // anchor handling as the other outlines.
                    if (_pvf.bPatternMode == true && nPointers < 2 &&
                        _pvf.nDrawMode == DrawModes.edgeEdit && _pvf.Epa != null &&
                        _pvf.bMove == true && _pvf.nDrawMode == DrawModes.edgeEdit &&
                        _pvf.edgingPoints != null &&
                        _pvf.edgingPoints.Count > 0 &&
                        _pvf.movePoint.X != -1 &&
                        _pvf.movePoint.Y != -1 &&
                        _pvf.edgingPolygon != null)
                    {
                        Point pd = new Point(pnt.X, pnt.Y);

                        float fMoveX = pd.X + -_pvf.movePoint.X;
                        float fMoveY = pd.Y + -_pvf.movePoint.Y;

                        bool fCheck = true;

                        for (int i = 0; i < _pvf.Epa[_pvf.nMoveIndex].Points.Count; i++)
                        {
                            // Only the grabbed shape is checked, on copies, so the check moves no point.
                            Point pnt1 = new Point(_pvf.Epa[_pvf.nMoveIndex].Points[i]);

                            if (pnt1.X != -1 || pnt1.Y != -1)
                            {
                                pnt1.X += (int)fMoveX;
                                pnt1.Y += (int)fMoveY;

                                if (pnt1.X < 0 || pnt1.Y < 0 || pnt1.X > GetChildAt(0).Width || pnt1.Y > GetChildAt(0).Height)
                                {
                                    fCheck = false;
                                }
                            }
                        }

                        if (fCheck == true && _pvf.nMoveIndex != -1 
                            && _pvf.Epa.Count > 0 && _pvf.nMoveIndex < _pvf.Epa.Count)
                        {
                            _pvf.bIsDirty = true;

                            // Each real point of the edging group is shifted by the delta and
                            // written back into edgingPoints wherever an entry compares equal to
                            // it.
                            for (int i = 0; i < _pvf.Epa[_pvf.nMoveIndex].Points.Count; i++)
                            {
                                Point p = _pvf.Epa[_pvf.nMoveIndex].Points[i];

                                if (p.X != -1 || p.Y != -1)
                                {
                                    if (fMoveX != 0 || fMoveY != 0)
                                    {
                                        Point p1 = _pvf.Epa[_pvf.nMoveIndex].Points[i];

                                        p1.X += (int)fMoveX;
                                        p1.Y += (int)fMoveY;

                                        PointF ptf = new PointF(p1.X, p1.Y);
                                        float fSnapX = 0.5f;
                                        float fSnapY = 0.5f;

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p1.X = (int)ptf.X;
                                        p1.Y = (int)ptf.Y;

                                        for (int j = 0; j < _pvf.edgingPoints.Count; j++)
                                        {
                                            if (_pvf.Epa[_pvf.nMoveIndex].Points[i] == _pvf.edgingPoints[j])
                                            {
                                                _pvf.edgingPoints[j] = p1;

                                                System.Console.WriteLine("moved X: {0}", p1.X);
                                                System.Console.WriteLine("moved Y: {0}", p1.Y);
                                            }
                                        }
                                    }
                                }
                            }

                            _pvf.movePoint.X += (int)fMoveX;
                            _pvf.movePoint.Y += (int)fMoveY;

                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.edgingPolygon.Invalidate();
                            });
                        }
                    }
                    #endregion

                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Edging Move #1
                        if (_pvf.nDrawMode == DrawModes.edgeDraw ||
                            _pvf.nDrawMode == DrawModes.edgeEdit)
                        {

                            // In edgeEdit a drag needs a selected vertex; without one, the Move
                            // case ends here.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.edgeEdit)
                            {
                                break;
                            }

                            if (_pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0)
                            {
                                Point p = new Point(pnt.X, pnt.Y);

                                if (p.X > 0 && p.Y > 0 &&
                                    p.X < this.GetChildAt(0).Width && p.Y < this.GetChildAt(0).Height
                                    && _pvf.edgingPoints.Count > 0)
                                {
                                    // test is for pulling the last edit point

                                    if (p.X > _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].X - 3 &&
                                        p.X < _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].X + 3 &&
                                        p.Y > _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].Y - 3 &&
                                        p.Y < _pvf.edgingPoints[_pvf.edgingPoints.Count - 1].Y + 3)
                                    {

                                    }
                                    else
                                    {
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.edgingPoints.RemoveAt(_pvf.nSelectIndex);
                                        }
                                        else
                                        {
                                            _pvf.edgingPoints.RemoveAt(_pvf.edgingPoints.Count - 1);
                                        }

                                        _pvf.bIsDirty = true;

                                        PointF ptf = new PointF(p.X, p.Y);
                                        float fSnapX = 6f;
                                        float fSnapY = 6f;

                                        #region Create The Snap Grid
                                        if (ProPresenter.App.Settings.Snap2 == true)
                                        {
                                            fSnapX = 12f;
                                            fSnapY = 12f;
                                        }
                                        else if(ProPresenter.App.Settings.Snap3 == true)
                                        {
                                            fSnapX = 24f;
                                            fSnapY = 24f;
                                        }

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p.X = (int)ptf.X;
                                        p.Y = (int)ptf.Y;
                                        #endregion

                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.edgingPoints.Insert(_pvf.nSelectIndex, p);
                                        }
                                        else
                                        {
                                            _pvf.edgingPoints.Add(p);
                                            _pvf.nSelectIndex = _pvf.edgingPoints.Count - 1;
                                        }


                                        // After a drag the edging view gets the list and Epa is
                                        // regrouped. Edging has no midpoint handles to rebuild,
                                        // and BuildEdgeArray takes no CloseShape argument.
                                        _pvf.edgingPolygon.AddPoints(_pvf.edgingPoints);

                                        _pvf.BuildEdgeArray();

                                        _pvf.Activity.RunOnUiThread(() =>
                                        {
                                            _pvf.edgingPolygon.Invalidate();
                                        });
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region Plant Pattern Mode
                    // Drags a plant. Its entries at nSelectIndex, or the last plant's when none is
                    // selected, are removed from all six lists and added again at the snapped
                    // finger position.
                    if (_pvf.bPatternMode == true && nPointers < 2)
                    {
                        #region Plant Move
                        if (_pvf.nDrawMode == DrawModes.plantDraw ||
                            _pvf.nDrawMode == DrawModes.plantEdit)
                        {

                            // In plantEdit only a plant picked on Down can be dragged; without
                            // one, the break ends the Move case.
                            if (_pvf.bSelect == false && _pvf.nDrawMode == DrawModes.plantEdit)
                            {
                                break;
                            }

                            // This reads plantArray.Points directly, so plantArray must already
                            // exist; the plant Down creates it.
                            if (_pvf.plantArray.Points != null && _pvf.plantArray.Points.Count > 0)
                            {
                                Point p = new Point(pnt.X, pnt.Y);

                                if (p.X > 0 && p.Y > 0 &&
                                    p.X < this.GetChildAt(0).Width && p.Y < this.GetChildAt(0).Height
                                    && _pvf.plantArray.Points.Count > 0)
                                {
                                    // test is for pulling the last edit point

                                    if (p.X > _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].X - 3 &&
                                        p.X < _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].X + 3 &&
                                        p.Y > _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].Y - 3 &&
                                        p.Y < _pvf.plantArray.Points[_pvf.plantArray.Points.Count - 1].Y + 3)
                                    {

                                    }
                                    else
                                    {
                                        // With a selection, all six lists lose index nSelectIndex;
                                        // without one, each list loses its own last entry. Either
                                        // way the six lists stay the same length.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.plantArray.Points.RemoveAt(_pvf.nSelectIndex);
                                            _pvf.plantArray.Type.RemoveAt(_pvf.nSelectIndex);
                                            _pvf.plantArray.Name.RemoveAt(_pvf.nSelectIndex);
                                            _pvf.plantArray.ObjectID.RemoveAt(_pvf.nSelectIndex);
                                            _pvf.plantArray.ColorID.RemoveAt(_pvf.nSelectIndex);
                                            _pvf.plantArray.SymbolID.RemoveAt(_pvf.nSelectIndex);
                                        }
                                        else
                                        {
                                            _pvf.plantArray.Points.RemoveAt(_pvf.plantArray.Points.Count - 1);
                                            _pvf.plantArray.Type.RemoveAt(_pvf.plantArray.Type.Count - 1);
                                            _pvf.plantArray.Name.RemoveAt(_pvf.plantArray.Name.Count - 1);
                                            _pvf.plantArray.ObjectID.RemoveAt(_pvf.plantArray.ObjectID.Count - 1);
                                            _pvf.plantArray.ColorID.RemoveAt(_pvf.plantArray.ColorID.Count - 1);
                                            _pvf.plantArray.SymbolID.RemoveAt(_pvf.plantArray.SymbolID.Count - 1);
                                        }

                                        _pvf.bIsDirty = true;

                                        PointF ptf = new PointF(p.X, p.Y);
                                        float fSnapX = 6f;
                                        float fSnapY = 6f;

                                        #region Create The Snap Grid
                                        if (ProPresenter.App.Settings.Snap2 == true)
                                        {
                                            fSnapX = 12f;
                                            fSnapY = 12f;
                                        }
                                        else if (ProPresenter.App.Settings.Snap3 == true)
                                        {
                                            fSnapX = 24f;
                                            fSnapY = 24f;
                                        }

                                        if (ptf.X % fSnapX < fSnapX / 2)
                                        {
                                            ptf.X = ptf.X - (ptf.X % fSnapX);
                                        }
                                        else
                                        {
                                            ptf.X = ptf.X + ((fSnapX) - ptf.X % fSnapX);
                                        }

                                        if (ptf.Y % fSnapY < fSnapY / 2)
                                        {
                                            ptf.Y = ptf.Y - (ptf.Y % fSnapY);
                                        }
                                        else
                                        {
                                            ptf.Y = ptf.Y + ((fSnapY) - ptf.Y % fSnapY);
                                        }

                                        p.X = (int)ptf.X;
                                        p.Y = (int)ptf.Y;
                                        #endregion

                                        // A selected plant goes back to its old index with the
                                        // attributes stored on Down, so it keeps its type, name,
                                        // IDs and symbol. An unselected drag appends the plant
                                        // with the current settings and makes it the selection.
                                        if (_pvf.bSelect == true && _pvf.nSelectIndex >= 0)
                                        {
                                            _pvf.plantArray.Points.Insert(_pvf.nSelectIndex, p);
                                            _pvf.plantArray.Type.Insert(_pvf.nSelectIndex, _pvf.nDrawType);
                                            _pvf.plantArray.Name.Insert(_pvf.nSelectIndex, _pvf.sCurName);
                                            _pvf.plantArray.ObjectID.Insert(_pvf.nSelectIndex, _pvf.nCurObjectID);
                                            _pvf.plantArray.ColorID.Insert(_pvf.nSelectIndex, _pvf.nColorID);
                                            _pvf.plantArray.SymbolID.Insert(_pvf.nSelectIndex, _pvf.nCurSymbolID);
                                        }
                                        else
                                        {
                                            _pvf.plantArray.Points.Add(p);
                                            _pvf.plantArray.Type.Add(ProPresenter.App.Settings.DrawType);
                                            _pvf.plantArray.Name.Add(ProPresenter.App.Settings.CurrentName);
                                            _pvf.plantArray.ObjectID.Add(ProPresenter.App.Settings.CurrentID);
                                            _pvf.plantArray.ColorID.Add(ProPresenter.App.Settings.ColorID);
                                            _pvf.plantArray.SymbolID.Add(ProPresenter.App.Settings.CurrentSymbolID);

                                            _pvf.nSelectIndex = _pvf.plantArray.Points.Count - 1;

                                            _pvf.nDrawType = ProPresenter.App.Settings.DrawType;
                                            _pvf.sCurName = ProPresenter.App.Settings.CurrentName;
                                            _pvf.nCurObjectID = ProPresenter.App.Settings.CurrentID;
                                            _pvf.nColorID = ProPresenter.App.Settings.ColorID;
                                            _pvf.nCurSymbolID = ProPresenter.App.Settings.CurrentSymbolID;
                                        }

                                        _pvf.bIsDirty = true;

                                        // As on Down, a plant edit pushes the whole array to the
                                        // plant view and redraws it directly.
                                        _pvf.plantPolygon.AddPointArray(_pvf.plantArray);
                                        _pvf.plantPolygon.Invalidate();

                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    // Ends the Move case.
                    break;
                // Lift handling ignores the draw mode and the pointer count. Every outline kind
                // that has points is marked dirty and pushed to its view, and the property, house
                // and paver kinds also get their midpoint handles and grouped arrays rebuilt.
                // Plants are not handled here. A second finger lifting, PointerUp or Pointer2Up,
                // triggers the same refresh.
                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                case MotionEventActions.Pointer2Up:
                    #region Pattern Mode

                    #region Polygon End Move
                    // Runs whenever property points exist, even in another shape's mode, so a lift
                    // after editing a house also refreshes the property outline.
                    if (_pvf.bPatternMode == true && _pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
                    {
                        _pvf.bIsDirty = true;

                        // AddPoints is only called when the view exists; a list that has points
                        // but no view yet is still regrouped below.
                        if (_pvf.propertyPoints.Count > 0 && _pvf.propertyPolygon != null)
                        {
                            _pvf.propertyPolygon.AddPoints(_pvf.propertyPoints);
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.propertyPolygon.Invalidate();
                            });
                        }

                        // Rebuilding here as well as during Move means a lift with no drag, such
                        // as a plain tap that appended a point, still refreshes the handles.
                        if (_pvf.propertyPoints.Count > 1)
                        {
                            if (_pvf.propertyMidPoints != null)
                            {
                                _pvf.propertyMidPoints.RemoveRange(0, _pvf.propertyMidPoints.Count);
                                _pvf.propertyMidPoints.Clear();
                                _pvf.propertyMidPoints = null;
                            }

                            _pvf.propertyMidPoints = new List<Point>();

                            for (int i = 0; i < _pvf.propertyPoints.Count - 1; i++)
                            {
                                Point p1 = _pvf.propertyPoints[i];

                                if(p1.X != -1 || p1.Y != -1)
                                {
                                    Point p2 = _pvf.propertyPoints[i + 1];
                                    float fDx = p1.X - p2.X;
                                    float fDy = p1.Y - p2.Y;
                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                    {
                                        _pvf.propertyMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                    }
                                }
                            }
                            // Regrouping on lift leaves Ppa matching propertyPoints for the next
                            // gesture, with CloseShape passed through.
                            _pvf.BuildPropertyArray(ProPresenter.App.Settings.CloseShape);
                        }
                    }
                    #endregion

                    #region House End Move
                    // House lift: the same refresh as the property one, applied to housePoints,
                    // houseMidPoints, Hpa and housePolygon.
                    if (_pvf.bPatternMode == true && _pvf.housePoints != null && _pvf.housePoints.Count > 0)
                    {
                        _pvf.bIsDirty = true;

                        if (_pvf.housePoints.Count > 0 && _pvf.housePolygon != null)
                        {
                            _pvf.housePolygon.AddPoints(_pvf.housePoints);
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.housePolygon.Invalidate();
                            });
                        }

                        // Example: housePoints [(0, 0), (300, 0), sep, (0, 500), (0, 520)] yield
                        // one handle, (150, 0). The pairs that touch the separator are skipped,
                        // and the last pair is only 20 apart.
                        if (_pvf.housePoints.Count > 1)
                        {
                            if (_pvf.houseMidPoints != null)
                            {
                                _pvf.houseMidPoints.RemoveRange(0, _pvf.houseMidPoints.Count);
                                _pvf.houseMidPoints.Clear();
                                _pvf.houseMidPoints = null;
                            }

                            _pvf.houseMidPoints = new List<Point>();

                            for (int i = 0; i < _pvf.housePoints.Count - 1; i++)
                            {
                                Point p1 = _pvf.housePoints[i];

                                if (p1.X != -1 || p1.Y != -1)
                                {
                                    Point p2 = _pvf.housePoints[i + 1];
                                    float fDx = p1.X - p2.X;
                                    float fDy = p1.Y - p2.Y;
                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                    {
                                        _pvf.houseMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                    }
                                }
                            }
                            _pvf.BuildHouseArray(ProPresenter.App.Settings.CloseShape);
                        }
                    }
                    #endregion

                    #region Paver End Move
                    // Paver lift: the same steps on the paver lists, with BuildPaverArray given
                    // the CloseShape setting.
                    if (_pvf.bPatternMode == true && _pvf.paverPoints != null && _pvf.paverPoints.Count > 0)
                    {
                        _pvf.bIsDirty = true;

                        if (_pvf.paverPoints.Count > 0 && _pvf.paverPolygon != null)
                        {
                            _pvf.paverPolygon.AddPoints(_pvf.paverPoints);
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.paverPolygon.Invalidate();
                            });
                        }

                        if (_pvf.paverPoints.Count > 1)
                        {
                            if (_pvf.paverMidPoints != null)
                            {
                                _pvf.paverMidPoints.RemoveRange(0, _pvf.paverMidPoints.Count);
                                _pvf.paverMidPoints.Clear();
                                _pvf.paverMidPoints = null;
                            }

                            _pvf.paverMidPoints = new List<Point>();

                            for (int i = 0; i < _pvf.paverPoints.Count - 1; i++)
                            {
                                Point p1 = _pvf.paverPoints[i];

                                if (p1.X != -1 || p1.Y != -1)
                                {
                                    Point p2 = _pvf.paverPoints[i + 1];
                                    float fDx = p1.X - p2.X;
                                    float fDy = p1.Y - p2.Y;
                                    float fDist = (float)System.Math.Sqrt((double)((fDx * fDx) + (fDy * fDy)));

                                    if (fDist > 100f && (p2.X != -1 || p2.Y != -1))
                                    {
                                        _pvf.paverMidPoints.Add(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
                                    }
                                }
                            }
                            _pvf.BuildPaverArray(ProPresenter.App.Settings.CloseShape);
                        }
                    }
                    #endregion

                    #region Edging End Move
                    // Edging lift only marks the plan dirty and pushes edgingPoints to the edging
                    // view. Epa is regrouped on Down and after each drag instead.
                    if (_pvf.bPatternMode == true && _pvf.edgingPoints != null && _pvf.edgingPoints.Count > 0)
                    {
                        _pvf.bIsDirty = true;

                        if (_pvf.edgingPoints.Count > 0 && _pvf.edgingPolygon != null)
                        {
                            _pvf.edgingPolygon.AddPoints(_pvf.edgingPoints);
                            _pvf.Activity.RunOnUiThread(() =>
                            {
                                _pvf.edgingPolygon.Invalidate();
                            });
                        }
                    }
                    #endregion
                    break;
                    #endregion
                // A cancelled gesture changes nothing here, so points moved during it keep their
                // new positions and no lift refresh runs. Outside events are ignored in the same
                // way.
                case MotionEventActions.Cancel:
                    break;
                case MotionEventActions.Outside:
                    break;
            }

            // Returning true for every action, including Cancel and Outside, marks each event as
            // consumed, which keeps the Move and Up events of a gesture coming to this view after
            // its Down.
            return true;
        }
        /// <summary>
        /// Listener entry point. It forwards every touch on this view to OnTouchEvent and passes on
        /// that method's result, which is always true.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return this.OnTouchEvent(e);
        }
    }
}
