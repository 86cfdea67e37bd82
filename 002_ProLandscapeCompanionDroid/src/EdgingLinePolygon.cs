/*
 * Draws edging lines over a plan view as smooth curves, with optional vertex markers, a ring on
 * the selected vertex and a length label for each run. The point list may hold several runs
 * separated by (-1,-1) entries. OnDraw splits the list into runs, passes each run through
 * createSplinePath and strokes the combined path. createSplinePath also returns the sampled curve
 * points, which OnDraw keeps per run in midPa and later measures to size and place the labels.
 * Which extras appear depends on drawing state read from the PlanViewFragment and on app settings
 * at every redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ProPresenter;
using System;
using System.Collections.Generic;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Transparent ImageView sized to its parent layer and positioned by the fragment's view
    /// offsets; it redraws from Points each time OnDraw runs.
    /// </summary>
    public class EdgingLinePolygon : ImageView
    {
        /// <summary>
        /// Edging vertices in view pixels, where (-1,-1) entries separate independent runs;
        /// AddPoints replaces the whole list.
        /// </summary>
        List<Point> Points;
        /// <summary>
        /// Source of the draw mode, pattern-mode flag, selected index and edgingPoints that OnDraw
        /// reads; only the first constructor sets it.
        /// </summary>
        PlanViewFragment _pvf;
        public float Radius { get; set; }
        Context _context;

        //midpoints for edging length labels
        List<Point> midpoints;
        /// <summary>
        /// One list of sampled spline points per run, rebuilt on each OnDraw and used to measure
        /// and label run lengths.
        /// </summary>
        List<List<Point>> midPa;


        /// <summary>
        /// Sizes the view to parentView's current Width and Height and attaches itself, so a parent
        /// that has not been laid out yet gives the view zero size.
        /// </summary>
        public EdgingLinePolygon(Context context, List<Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
        {
            _context = context;
            _pvf = pvf;
            Points = points;

            SetAdjustViewBounds(true);
            SetBackgroundColor(Color.Transparent);
            DrawingCacheEnabled = true;

            LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
            parentView.AddView(this);

            // Shifts the overlay by the fragment's offsets so vertex coordinates line up with the
            // plan beneath it.
            SetX(pvf.nViewXOffset);
            SetY(pvf.nViewYOffset);

            // Only this constructor creates these lists and sets _pvf; the two constructors below
            // leave them unset.
            midpoints = new List<Point>();
            midPa = new List<List<Point>>();
        }
        public EdgingLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;

        }

        public EdgingLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _context = context;
        }
        /// <summary>
        /// Stores the given list reference rather than a copy, and the new points appear on the
        /// next OnDraw.
        /// </summary>
        public void AddPoints(List<Point> pnts)
        {
            Points = pnts;
        }

        /// <summary>
        /// Builds a uniform Catmull-Rom curve through pnts, returns it as a Path and also hands
        /// back every sampled point. Each span between neighbouring input points gets precision-1
        /// interpolated points followed by the span's end point. For example, three points at
        /// precision 20 give 1 start point, 2 spans of 20 points each and a repeated final point,
        /// 42 in all.
        /// </summary>
        public Path createSplinePath(int precision, List<Point> pnts, out List<Point> splinePoints)
        {
            // Works on a copy so that the padding inserted below does not change the caller's
            // list.
            var points = new List<Point>();
            for (int i = 0; i < pnts.Count; i++)
            {
                points.Add(pnts[i]);
            }

            splinePoints = new List<Point>();
            if (points.Count < 3)
            {
                var path_0 = new Path();
                // With zero or one point the result is an empty path and an empty splinePoints
                // list.
                if (points.Count <= 1)
                {
                    return path_0;
                }
                path_0.MoveTo(points[0].X, points[0].Y);
                path_0.LineTo(points[1].X, points[1].Y);
                // Two points are joined by a straight line, and splinePoints is the copied pair
                // itself.
                splinePoints = points;
                return path_0;
            }

            var path = new Path();
            // Repeating the first and last points gives the end spans the outer neighbours that
            // the four-point formula needs, so the curve still starts and ends on the real end
            // points.
            points.Insert(0, points[0]);
            points.Add(points[points.Count - 1]);
            path.MoveTo(points[0].X, points[0].Y);
            splinePoints.Add(points[0]);

            // Each pass draws the span from p1 to p2 and uses p0 and p3 only to shape the
            // tangents.
            for (int i = 1; i < points.Count - 2; i++)
            {
                Point p0 = points[i - 1];
                Point p1 = points[i];
                Point p2 = points[i + 1];
                Point p3 = points[i + 2];

                for (int j = 1; j < precision; j++)
                {
                    // t runs from 1/precision up to (precision-1)/precision; t = 0 and t = 1 would
                    // reproduce p1 and p2, which are added separately.
                    float t = j * (1f / precision);
                    float tt = t * t;
                    float ttt = tt * t;

                    var newPoint = new PointF();

                    // Catmull-Rom polynomial with a factor of 0.5: it yields p1 at t = 0 and p2 at
                    // t = 1.
                    newPoint.X = 0.5f * (
                    (2 * p1.X)
                    + (p2.X - p0.X) * t
                    + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * tt
                    + (3 * p1.X - p0.X - 3 * p2.X + p3.X) * ttt
                    );

                    newPoint.Y = 0.5f * (
                        (2 * p1.Y)
                        + (p2.Y - p0.Y) * t
                        + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * tt
                        + (3 * p1.Y - p0.Y - 3 * p2.Y + p3.Y) * ttt
                        );
                    // Coordinates are truncated to int because Point holds integers.
                    path.LineTo((int)newPoint.X, (int)newPoint.Y);

                    Point np = new Point((int)newPoint.X, (int)newPoint.Y);
                    splinePoints.Add(np);
                }

                // Ends each span exactly on the input vertex so that the truncated samples do not
                // drift off it.
                path.LineTo(p2.X, p2.Y);
                splinePoints.Add(p2);
            }

            // The padded last entry equals the final real point, so this adds a zero-length step
            // and a duplicate last sample, which adds nothing to measured lengths.
            path.LineTo(points[points.Count - 1].X, points[points.Count - 1].Y);
            splinePoints.Add(points[points.Count - 1]);

            return path;

        }

        /// <summary>
        /// Rebuilds all geometry from Points on every call, then draws the curve, vertex markers,
        /// selection ring and length labels in that order, each over the last.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var path = new Path();

            if (Points != null && Points.Count > 0)
            {
                var pntsAr = new List<PointArray>();
                var pnts = new PointArray();

                //isolate segments
                for (int i = 0; i < Points.Count; i++)
                {
                    // A (-1,-1) entry closes the current run, except as the last entry, where it
                    // falls to the else branch and is dropped.
                    if (Points[i].X == -1 && Points[i].Y == -1 && i < (Points.Count - 1))
                    {
                        // The run is copied because pnts is reused and cleared for the next run;
                        // consecutive separators produce an empty run, which yields an empty path.
                        var pa = new PointArray();

                        for (int k = 0; k < pnts.Points.Count; k++)
                        {
                            pa.Points.Add(pnts.Points[k]);
                        }

                        pntsAr.Add(pa);
                        pnts.Points.RemoveRange(0, pnts.Points.Count);
                    }
                    else
                    {
                        // Any point with either coordinate -1 is left out of the run, even when it
                        // is not a full separator.
                        if (Points[i].X != -1 && Points[i].Y != -1)
                            pnts.Points.Add(Points[i]);

                        // The last entry always flushes the current run, whether or not the run
                        // holds any points.
                        if (i == (Points.Count - 1))
                            pntsAr.Add(pnts);
                    }
                }

                // midPa must line up one-to-one with the runs, so it is rebuilt along with them.
                midPa.Clear();
                for (int p = 0; p < pntsAr.Count; p++)
                {
                    // Precision 20 samples each span 20 times; after the loop the midpoints field
                    // holds only the last run's samples.
                    var ap = createSplinePath(20, pntsAr[p].Points, out midpoints);
                    path.AddPath(ap);
                    midPa.Add(midpoints);
                }
            }

            // One Paint is reused for every element, and each later block changes only some of its
            // properties, so settings left by earlier blocks carry into later ones.
            var brownPaint = new Paint();

            brownPaint.AntiAlias = true;

            brownPaint.Color = Color.Argb(255, 151, 117, 83);
            brownPaint.SetStyle(Paint.Style.Stroke);
            brownPaint.StrokeJoin = Paint.Join.Round;
            brownPaint.StrokeCap = Paint.Cap.Round;
            brownPaint.StrokeWidth = 2;

            canvas.DrawPath(path, brownPaint);

            // From here the paint becomes a thin, half-transparent black used for the markers and
            // the selection ring.
            brownPaint.AntiAlias = false;

            brownPaint.StrokeWidth = 1;
            brownPaint.StrokeJoin = Paint.Join.Miter;
            brownPaint.StrokeCap = Paint.Cap.Square;
            brownPaint.Color = Color.Argb(127, 0, 0, 0);

            // In EB_Mode the markers and ring are tinted green instead.
            if (_pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.EB_Mode)
            {
                brownPaint.Color = Color.Argb(127, 0, 100, 0);
            }


            if (_pvf.bPatternMode == true)
            {
                // Markers are drawn only in pattern mode while the draw mode is Edge or EB_Mode.
                if (_pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.Edge || _pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.EB_Mode)
                {
                    for (int k = 0; k < Points.Count; k++)
                    {
                        if (Points[k].X != -1 && Points[k].Y != -1)
                        {
                            // Draws a filled 16-pixel square centred on the vertex; the outline
                            // below grows it by 2 pixels on each side to 20 pixels.
                            Rect pos_rect = new Rect(Points[k].X - 8, Points[k].Y - 8, Points[k].X + 8, Points[k].Y + 8);
                            brownPaint.SetStyle(Paint.Style.FillAndStroke);
                            canvas.DrawRect(pos_rect, brownPaint);

                            //draw outline for point
                            pos_rect.Left = pos_rect.Left - 2;
                            pos_rect.Top = pos_rect.Top - 2;
                            pos_rect.Right = pos_rect.Right + 2;
                            pos_rect.Bottom = pos_rect.Bottom + 2;

                            brownPaint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawRect(pos_rect, brownPaint);
                        }
                    }

                }
            }

            //draw highlight for selected point
            if (_pvf.nSelectIndex >= 0 && _pvf.bPatternMode == true)
            {
                if (_pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.Edge || _pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.EB_Mode)
                {
                    // Checks nSelectIndex against the current size of Points and skips separator
                    // entries before reading the point.
                    if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1 && Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
                    {
                        brownPaint.SetStyle(Paint.Style.Stroke);
                        brownPaint.StrokeWidth = 2;
                        // Draws a ring of radius 40 pixels around the selected vertex.
                        canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40, brownPaint);
                    }
                }
            }

            if (_pvf.bPatternMode == true || ProPresenter.App.Settings.ShowText)
            {
                if (_pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.Edge || _pvf.nDrawMode == (int)ProPresenter.Constant.DrawModes.EB_Mode || ProPresenter.App.Settings.ShowText)
                {
                    // Labels are drawn when any segment has spline points.
                    if (_pvf.edgingPoints != null && _pvf.edgingPoints.Count > 1 && midPa != null && midPa.Exists(m => m.Count > 1))
                    {
                        //only render if the distance is sufficient for a label between vertices
                        if (midPa != null && midPa.Count > 0)
                        {
                            brownPaint.Color = Color.Argb(200, 0, 0, 0);
                            brownPaint.TextSize = 26;

                            // Measures each run separately by summing straight distances between
                            // consecutive samples, so the label gives the curve length rather than
                            // the chord.
                            for (int k = 0; k < midPa.Count; k++)
                            {
                                float pdist = 0;
                                for (int m = 0; m < midPa[k].Count - 1; m++)
                                {
                                    Point n0 = midPa[k][m];

                                    // Only a point with both coordinates -1 is skipped here.
                                    if (n0.X != -1 || n0.Y != -1)
                                    {
                                        Point n1 = midPa[k][m + 1];

                                        if (n1.X != -1 || n1.Y != -1)
                                        {
                                            float x = n0.X - n1.X;
                                            float y = n0.Y - n1.Y;

                                            pdist += (float)Math.Sqrt(x * x + y * y);
                                        }
                                    }
                                }

                                // Runs of 50 pixels or less get no label.
                                if (pdist > 50)
                                {
                                    // div is pixels per foot for the chosen plan scale: 12 by
                                    // default, or 24, 6 or 3 for the Scale1, Scale3 and Scale4
                                    // settings, checked in that order.
                                    float div = 12;

                                    if (ProPresenter.App.Settings.Scale1)
                                    {
                                        div = 24;
                                    }
                                    else if (ProPresenter.App.Settings.Scale3)
                                    {
                                        div = 6;
                                    }
                                    else if (ProPresenter.App.Settings.Scale4)
                                    {
                                        div = 3;
                                    }

                                    // For example, 180 pixels at the default div of 12 gives 15,
                                    // shown as 15'.
                                    float disft = pdist / div;
                                    float roundedFt = (float)Math.Round(disft, 1);
                                    var dist = roundedFt.ToString() + "'";


                                    if (ProPresenter.App.Settings.ShowMetric)
                                    {
                                        // Converts feet to metres, so 15 feet becomes 4.572 and is
                                        // shown as 4.6m.
                                        disft = disft * .3048f;
                                        roundedFt = (float)Math.Round(disft, 1);

                                        dist = roundedFt.ToString() + "m";
                                    }

                                    // Anchors the label at the middle sample of the run, 20 pixels
                                    // to the left and 30 pixels up.
                                    var tmid = midPa[k][midPa[k].Count / 2];
                                    canvas.DrawText(dist, tmid.X - 20, tmid.Y - 20 - 10, brownPaint);
                                }
                            }

                        }
                    }
                }
            }
        }
    }
}
