/*
 * Draws three overlay layers on a plan view: property lines as a red dashed outline, house lines
 * as a thick black outline, and paver areas filled with a tiled stone texture. Each layer keeps a
 * list of pixel points in which (-1,-1) marks the end of one run and the start of the next. On
 * every redraw it builds an Android Path from those runs, strokes it, and then adds edit handles,
 * midpoint squares, a selection circle and length labels. Which of these extras appear depends on
 * state read from the owning PlanViewFragment and on ProPresenter.App.Settings. For the
 * closed-shape labels the fragment is asked to rebuild its polygon arrays on each draw.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using SkiaSharp;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/* Property Points
	 * Property Midpoints
	 * Property Line Points / Whole Line
	 * 
	 * House Points
	 * House Midpoints
	 * House Line Points / Whole Line
	 */

	// Property Lines
	public class PropertyLinePolygon : ImageView
	{
		/// <summary>
		/// Vertices in view pixels, in drawing order. A point of exactly (-1,-1) is a separator,
		/// not a vertex. The list reference is stored as given, so later edits by the owner show up
		/// on the next redraw.
		/// </summary>
		System.Collections.Generic.List<Android.Graphics.Point> Points;
		/// <summary>
		/// Read on every OnDraw for draw mode, pattern mode, selected index, midpoints and the
		/// property point list; it also builds the Ppa polygon array used for closed-shape labels.
		/// </summary>
		PlanViewFragment _pvf;
		Context _context;
		public float Radius { get; set; }

		/// <summary>
		/// Makes the layer the same size as parentView, adds it to parentView, then shifts it by
		/// the fragment's view offsets so that point coordinates line up with the plan under it.
		/// Adding the view already happens inside this constructor, so the caller must not add it
		/// again.
		/// </summary>
		public PropertyLinePolygon(Context context, System.Collections.Generic.List<Android.Graphics.Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
			_context = context;
			_pvf = pvf;
			Points = points;
			SetAdjustViewBounds(true);
			// A transparent background lets the plan and the other line layers show through
			// everywhere outside the drawn strokes.
			this.SetBackgroundColor(Color.Transparent);
			this.DrawingCacheEnabled = true;
			this.LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
			parentView.AddView(this);
			// The same nViewXOffset/nViewYOffset pair is applied to every layer type in this file,
			// which keeps their drawings in register.
			this.SetX(pvf.nViewXOffset);
			this.SetY(pvf.nViewYOffset);
		}

		/// <summary>
		/// Layout-inflation constructors; they store only the context.
		/// </summary>
		public PropertyLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
		}

		public PropertyLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_context = context;
		}

		/// <summary>
		/// Replaces the vertex list by reference; the caller is expected to request a redraw for
		/// the change to appear.
		/// </summary>
		public void AddPoints(System.Collections.Generic.List<Android.Graphics.Point> pnts)
		{
			Points = pnts;
		}

		/// <summary>
		/// Work happens in a fixed order: outline path, stroke, vertex handles, midpoints,
		/// selection circle, then length labels. Later stages paint over earlier ones, so the
		/// labels sit on top.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			Path path = new Path();
			// Open mode: each run becomes a polyline that is not closed. For example A, B,
			// (-1,-1), C, D gives two separate segments, A–B and C–D, with no line from B to C.
			if (ProPresenter.App.Settings.CloseShape == false)
			{
				for (int i = 0; i < Points.Count; i++)
				{
					// At a separator the pen jumps to the following point. A separator in the last
					// slot has no successor and is ignored.
					if (Points[i].X == -1 && Points[i].Y == -1)
					{
						if (i < Points.Count - 1)
							path.MoveTo(Points[i + 1].X, Points[i + 1].Y);
					}
					else
					{
						// The first vertex starts the path. Every later real vertex extends the
						// current run from the last pen position.
						if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
							path.MoveTo(Points[i].X, Points[i].Y);
						else
						{
							if(Points[i].X != -1 && Points[i].Y != -1)
								path.LineTo(Points[i].X, Points[i].Y);
						}
					}
				}
			}
			else
			{
				// Closed mode: each run is collected in closePath. At a separator that run is
				// closed back to its first vertex and appended to path, and a new run starts at
				// the next point. With A, B, C, (-1,-1), D, E, F the result is two triangles.
				Path closePath = new Path();
				for (int i = 0; i < Points.Count; i++)
				{
					if (Points[i].X == -1 && Points[i].Y == -1 && i < Points.Count - 1)
					{
						closePath.Close();
						path.AddPath(closePath);
						closePath.Reset();
						closePath.MoveTo(Points[i + 1].X, Points[i + 1].Y);
					}
					else
					{
						if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
							closePath.MoveTo(Points[i].X, Points[i].Y);
						else
						{
							if (Points[i].X != -1 && Points[i].Y != -1)
								closePath.LineTo(Points[i].X, Points[i].Y);
						}
					}
				}
				// The last run has no separator after it, so it is closed and appended here. A
				// trailing separator changes nothing, because the guarded branch above skips it.
				closePath.Close();
				path.AddPath(closePath);
			}
			
			// One Paint is reused for every stage. Each stage sets the colour, style and width it
			// needs, and anything not reset carries over to later stages.
			Paint paint = new Paint();
			paint.AntiAlias = true;
			paint.Color = Color.Argb(255, 200, 0, 0);
			paint.SetStyle(Paint.Style.Stroke);
			paint.StrokeJoin = Paint.Join.Miter;
			paint.StrokeCap = Paint.Cap.Square;
			paint.StrokeWidth = 1;
			// The dash pattern is 5 px on, 10 off, 15 on, 20 off, repeating every 50 px along the
			// property outline.
			paint.SetPathEffect(new DashPathEffect(new float[] { 5, 10, 15, 20 }, 0));
			canvas.DrawPath(path, paint);

			// turn off the path effect and anti alias
			paint.SetPathEffect(null);
			paint.AntiAlias = false;
			// Overlays use translucent black, or translucent dark green while in propEdit mode.
			paint.Color = Color.Argb(127, 0, 0, 0); // set color to standard line color
			if (_pvf.nDrawMode == DrawModes.propEdit) // if drawing a line set line color to green
			{
				paint.Color = Color.Argb(127, 0, 100, 0);	
			}

			if (_pvf.bPatternMode) // if not editor mode only draw line without points or moving points
			{
				// Square vertex handles are drawn only in propDraw or propEdit mode, and
				// separators get no handle.
				if (_pvf.nDrawMode == DrawModes.propDraw || _pvf.nDrawMode == DrawModes.propEdit) // if not draw and not new draw mode don't draw points
				{
					for (int i = 0; i < Points.Count; i++)
					{
						if (Points[i].X != -1 && Points[i].Y != -1)
						{
							// A filled 16×16 square centred on the vertex, then a 20×20 outline
							// around it. For a vertex at (100,50): fill (92,42)-(108,58), outline
							// (90,40)-(110,60).
							Rect rect = new Rect(Points[i].X - 8, Points[i].Y - 8, Points[i].X + 8, Points[i].Y + 8);
							paint.SetStyle(Paint.Style.FillAndStroke);
							canvas.DrawRect(rect, paint);
							rect.Left -= 2;
							rect.Top -= 2;
							rect.Right += 2;
							rect.Bottom += 2;
							paint.SetStyle(Paint.Style.Stroke);
							canvas.DrawRect(rect, paint);
						}
					}
				}
			}

			// Draw Midpoints
			if (_pvf.propertyMidPoints != null && _pvf.propertyMidPoints.Count > 0)
			{
				// Midpoint markers are 12×12 hollow squares taken from the fragment's
				// propertyMidPoints list. They appear only in propEdit with pattern mode on.
				if (_pvf.nDrawMode == DrawModes.propEdit && _pvf.bPatternMode == true && _pvf.nDrawMode == DrawModes.propEdit)
				{
					for (int i = 0; i < _pvf.propertyMidPoints.Count; i++)
					{
						Rect rect = new Rect(_pvf.propertyMidPoints[i].X - 6, _pvf.propertyMidPoints[i].Y - 6, _pvf.propertyMidPoints[i].X + 6, _pvf.propertyMidPoints[i].Y + 6);
						paint.SetStyle(Paint.Style.Stroke);
						canvas.DrawRect(rect, paint);
					}
				}
			}

			// Draw Selected Index
			if (_pvf.nSelectIndex >= 0 && _pvf.bPatternMode == true)
			{
				if (_pvf.nDrawMode == DrawModes.propDraw || _pvf.nDrawMode == DrawModes.propEdit) // if not draw and not new draw mode don't draw points
				{
					// nSelectIndex indexes this layer's Points list. The range check keeps an
					// index that belongs to a longer list from reading past the end.
					if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
					{
						if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
						{
							paint.SetStyle(Paint.Style.Stroke);
							paint.StrokeWidth = 2;
							// A radius-40 ring at 2 px width marks the selected vertex. That width
							// stays on the paint for the labels that follow.
							canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40, paint);
						}
					}
				}
			}

			// draw distances
			if (_pvf.propertyPoints != null && _pvf.propertyPoints.Count > 0)
			{
				// Labels are drawn when any one of these holds. With ShowText on, they appear even
				// outside the property modes.
				if (_pvf.nDrawMode == DrawModes.propEdit || _pvf.nDrawMode == DrawModes.propDraw || _pvf.bPatternMode == true || ProPresenter.App.Settings.ShowText)
				{
					paint.Color = Color.Argb(200, 0, 0, 0); // set color to black
					paint.TextSize = 26;

					if (ProPresenter.App.Settings.CloseShape == false)
					{
						// Open-mode labels read _pvf.propertyPoints, not Points. A pair is skipped
						// only when one of its points is exactly (-1,-1), so no label spans a
						// separator. The loop stops one short of the end because each step looks
						// at i+1.
						for (int i = 0; i < _pvf.propertyPoints.Count - 1; i++)
						{
							Android.Graphics.Point pp = _pvf.propertyPoints[i];
							if (pp.X != -1 || pp.Y != -1)
							{
								Android.Graphics.Point nxt = _pvf.propertyPoints[i + 1];
								if (nxt.X != -1 || nxt.Y != -1)
								{
									float x = pp.X - nxt.X;
									float y = pp.Y - nxt.Y;
									float dist = (float)Math.Sqrt(x * x + y * y);
									// Segments of 50 px or less get no label, which keeps text off
									// very short edges.
									if (dist > 50)
									{
										// Pixels per foot are 24 for Scale1, 6 for Scale3, 3 for
										// Scale4 and 12 otherwise. The first flag found true in
										// that order wins.
										float feetScale = 12.0f; // default Scale2
										if (ProPresenter.App.Settings.Scale1)
											feetScale = 24;
										else if (ProPresenter.App.Settings.Scale3)
											feetScale = 6;
										else if (ProPresenter.App.Settings.Scale4)
											feetScale = 3;

										// Worked example at the default 12 px per foot: a 150 px
										// segment is 12.5 ft and is shown as 12.5'.
										float feetDist = dist / feetScale;
										float feetRound = (float)Math.Round(feetDist, 1);
										string disText = feetRound.ToString() + "'";
										if (ProPresenter.App.Settings.ShowMetric)
										{
											// The metric value comes from the unrounded feet, then
											// is rounded to one decimal: 12.5 × 0.3048 = 3.81,
											// shown as 3.8m. ToString follows the current culture,
											// so the decimal separator may differ.
											feetDist = feetDist * .3048f;
											feetRound = (float)Math.Round(feetDist, 1);
											disText = feetRound.ToString() + "m";
										}

										// Integer division truncates the midpoint. The text starts
										// 20 px left of it and its baseline sits 30 px above it.
										Android.Graphics.Point mpoint = new Android.Graphics.Point((pp.X + nxt.X) / 2, (pp.Y + nxt.Y) / 2);
										canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
									}
								}
							}
						}
					}
					else
					{
						// Closed mode relies on the fragment to split the points into polygons in
						// Ppa. It is rebuilt with false on every draw before being read.
						_pvf.BuildPropertyArray(false);
						if (_pvf.Ppa != null && _pvf.Ppa.Count > 0)
						{
							for(int pa = 0; pa < _pvf.Ppa.Count; pa++)
							{ 
								// Each polygon's consecutive edges are labelled like open-mode
								// segments, using the same 50 px threshold and the same scale
								// rules.
								for(int p = 0; p < _pvf.Ppa[pa].Points.Count; p++)
								{ 
									// if not last point calc distance to next point
									if (p < _pvf.Ppa[pa].Points.Count - 1)
									{ 
										Android.Graphics.Point pp = _pvf.Ppa[pa].Points[p];
										Android.Graphics.Point nxt = _pvf.Ppa[pa].Points[p + 1];
										float x = pp.X - nxt.X;
										float y = pp.Y - nxt.Y;
										float dist = (float)Math.Sqrt(x * x + y * y);
										if (dist > 50)
										{
											float feetScale = 12.0f; // default Scale2
											if (ProPresenter.App.Settings.Scale1)
												feetScale = 24;
											else if (ProPresenter.App.Settings.Scale3)
												feetScale = 6;
											else if (ProPresenter.App.Settings.Scale4)
												feetScale = 3;

											float feetDist = dist / feetScale;
											float feetRound = (float)Math.Round(feetDist, 1);
											string disText = feetRound.ToString() + "'";
											if (ProPresenter.App.Settings.ShowMetric)
											{
												feetDist = feetDist * .3048f;
												feetRound = (float)Math.Round(feetDist, 1);
												disText = feetRound.ToString() + "m";
											}

											Android.Graphics.Point mpoint = new Android.Graphics.Point((pp.X + nxt.X) / 2, (pp.Y + nxt.Y) / 2);
											canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
										}
									}

									// On a polygon's last vertex, the closing edge back to its
									// first vertex is also labelled. That edge needs more than 100
									// px rather than 50.
									if (p == _pvf.Ppa[pa].Points.Count - 1)
									{
										bool closePolygon = true;
										Android.Graphics.Point first = _pvf.Ppa[pa].Points[0];
										Android.Graphics.Point last = _pvf.Ppa[pa].Points[p];

										float x = first.X - last.X;
										float y = first.Y - last.Y;
										float dist = (float)Math.Sqrt(x * x + y * y);
										if (dist > 100)
										{
											if (closePolygon)
											{
												float feetScale = 12.0f; // default Scale2
												if (ProPresenter.App.Settings.Scale1)
													feetScale = 24;
												else if (ProPresenter.App.Settings.Scale3)
													feetScale = 6;
												else if (ProPresenter.App.Settings.Scale4)
													feetScale = 3;

												float feetDist = dist / feetScale;
												float feetRound = (float)Math.Round(feetDist, 1);
												string disText = feetRound.ToString() + "'";
												if (ProPresenter.App.Settings.ShowMetric)
												{
													feetDist = feetDist * .3048f;
													feetRound = (float)Math.Round(feetDist, 1);
													disText = feetRound.ToString() + "m";
												}

												Android.Graphics.Point mpoint = new Android.Graphics.Point((first.X + last.X) / 2, (first.Y + last.Y) / 2);
												canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
											}
										}
									}
								} // for p
							} // for pa
						}// if Ppa
					} // else
				}
			}
		}
	}

	// House Lines
	public class HouseLinePolygon : ImageView
	{
		/// <summary>
		/// Same point-list convention as the property layer, with (-1,-1) as the run separator.
		/// </summary>
		System.Collections.Generic.List<Android.Graphics.Point> Points;
		PlanViewFragment _pvf;
		Context _context;
		public float Radius { get; set; }

		/// <summary>
		/// Sizes itself to parentView, attaches to it and applies the fragment's offsets, exactly
		/// as the property layer does.
		/// </summary>
		public HouseLinePolygon(Context context, System.Collections.Generic.List<Android.Graphics.Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
			_context = context;
			_pvf = pvf;
			Points = points;
			SetAdjustViewBounds(true);
			this.SetBackgroundColor(Color.Transparent);
			this.DrawingCacheEnabled = true;
			this.LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
			parentView.AddView(this);
			this.SetX(pvf.nViewXOffset);
			this.SetY(pvf.nViewYOffset);
		}

		/// <summary>
		/// Layout-inflation constructors; they store only the context.
		/// </summary>
		public HouseLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
		}

		public HouseLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_context = context;
		}

		/// <summary>
		/// Swaps in a new vertex list by reference; it is drawn on the next redraw.
		/// </summary>
		public void AddPoints(System.Collections.Generic.List<Android.Graphics.Point> pnts)
		{
			Points = pnts;
		}

		/// <summary>
		/// Same stages as the property layer, keyed to houseDraw/houseEdit and the fragment's house
		/// lists. The outline is a solid black 4 px line with no dash effect.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			Path path = new Path();
			// Open runs become separate polylines; in closed mode each run is closed on its own,
			// using the same separator rules as the property layer.
			if (ProPresenter.App.Settings.CloseShape == false)
			{
				for (int i = 0; i < Points.Count; i++)
				{
					if (Points[i].X == -1 && Points[i].Y == -1)
					{
						if (i < Points.Count - 1)
							path.MoveTo(Points[i + 1].X, Points[i + 1].Y);
					}
					else
					{
						if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
							path.MoveTo(Points[i].X, Points[i].Y);
						else
						{
							if (Points[i].X != -1 && Points[i].Y != -1)
								path.LineTo(Points[i].X, Points[i].Y);
						}
					}
				}
			}
			else
			{
				Path closePath = new Path();
				for (int i = 0; i < Points.Count; i++)
				{
					// A separator closes the current run and starts a new one at the following
					// point. A trailing separator is skipped.
					if (Points[i].X == -1 && Points[i].Y == -1 && i < Points.Count - 1)
					{
						closePath.Close();
						path.AddPath(closePath);
						closePath.Reset();
						closePath.MoveTo(Points[i + 1].X, Points[i + 1].Y);
					}
					else
					{
						if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
							closePath.MoveTo(Points[i].X, Points[i].Y);
						else
						{
							if (Points[i].X != -1 && Points[i].Y != -1)
								closePath.LineTo(Points[i].X, Points[i].Y);
						}
					}
				}
				// Closes and appends the final run, which has no separator after it.
				closePath.Close();
				path.AddPath(closePath);
			}

			Paint paint = new Paint();
			paint.AntiAlias = true;
			paint.Color = Color.Argb(255, 0, 0, 0);
			paint.SetStyle(Paint.Style.Stroke);
			paint.StrokeJoin = Paint.Join.Miter;
			paint.StrokeCap = Paint.Cap.Square;
			paint.StrokeWidth = 4;
			canvas.DrawPath(path, paint);

			// turn off anti alias
			paint.AntiAlias = false;
			// The width is brought back from 4 to 1 so that handles and midpoint squares are drawn
			// thin.
			paint.StrokeWidth = 1;
			paint.Color = Color.Argb(127, 0, 0, 0); // set color to standard line color
			if (_pvf.nDrawMode == DrawModes.houseEdit) // if drawing a line set line color to green
			{
				paint.Color = Color.Argb(127, 0, 100, 0);
			}

			if (_pvf.bPatternMode) // if not editor mode only draw line without points or moving points
			{
				// Handles appear only while drawing or editing house lines.
				if (_pvf.nDrawMode == DrawModes.houseDraw || _pvf.nDrawMode == DrawModes.houseEdit) // if not draw and not new draw mode don't draw points
				{
					for (int i = 0; i < Points.Count; i++)
					{
						if (Points[i].X != -1 && Points[i].Y != -1)
						{
							// 16 px filled square plus a 20 px outline, centred on each real
							// vertex.
							Rect rect = new Rect(Points[i].X - 8, Points[i].Y - 8, Points[i].X + 8, Points[i].Y + 8);
							paint.SetStyle(Paint.Style.FillAndStroke);
							canvas.DrawRect(rect, paint);
							rect.Left -= 2;
							rect.Top -= 2;
							rect.Right += 2;
							rect.Bottom += 2;
							paint.SetStyle(Paint.Style.Stroke);
							canvas.DrawRect(rect, paint);
						}
					}
				}
			}

			// Draw Midpoints
			if (_pvf.houseMidPoints != null && _pvf.houseMidPoints.Count > 0)
			{
				// Hollow 12 px squares at the fragment's house midpoints, drawn in houseEdit with
				// pattern mode on.
				if (_pvf.nDrawMode == DrawModes.houseEdit && _pvf.bPatternMode == true && _pvf.nDrawMode == DrawModes.houseEdit)
				{
					for (int i = 0; i < _pvf.houseMidPoints.Count; i++)
					{
						Rect rect = new Rect(_pvf.houseMidPoints[i].X - 6, _pvf.houseMidPoints[i].Y - 6, _pvf.houseMidPoints[i].X + 6, _pvf.houseMidPoints[i].Y + 6);
						paint.SetStyle(Paint.Style.Stroke);
						canvas.DrawRect(rect, paint);
					}
				}
			}

			// Draw Selected Index
			if (_pvf.nSelectIndex >= 0 && _pvf.bPatternMode == true)
			{
				if (_pvf.nDrawMode == DrawModes.houseDraw || _pvf.nDrawMode == DrawModes.houseEdit) // if not draw and not new draw mode don't draw points
				{
					// The index is bounds-checked against this layer's own Points before use.
					if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
					{
						if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
						{
							paint.SetStyle(Paint.Style.Stroke);
							paint.StrokeWidth = 2;
							canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40, paint);
						}
					}
				}
			}

			// draw distances
			if (_pvf.housePoints != null && _pvf.housePoints.Count > 0)
			{
				// Any one of these conditions turns on house edge labels.
				if (_pvf.nDrawMode == DrawModes.houseEdit || _pvf.nDrawMode == DrawModes.houseDraw || _pvf.bPatternMode == true || ProPresenter.App.Settings.ShowText)
				{
					paint.Color = Color.Argb(200, 0, 0, 0); // set color to black
					paint.TextSize = 26;

					if (ProPresenter.App.Settings.CloseShape == false)
					{
						// Open mode labels consecutive pairs from _pvf.housePoints and skips pairs
						// that touch a (-1,-1) separator.
						for (int i = 0; i < _pvf.housePoints.Count - 1; i++)
						{
							Android.Graphics.Point pp = _pvf.housePoints[i];
							if (pp.X != -1 || pp.Y != -1)
							{
								Android.Graphics.Point nxt = _pvf.housePoints[i + 1];
								if (nxt.X != -1 || nxt.Y != -1)
								{
									float x = pp.X - nxt.X;
									float y = pp.Y - nxt.Y;
									float dist = (float)Math.Sqrt(x * x + y * y);
									if (dist > 50)
									{
										// Same scale table: 24, 12 (default), 6 or 3 px per foot.
										// For example, 96 px at Scale1 is 4 ft.
										float feetScale = 12.0f; // default Scale2

										if (ProPresenter.App.Settings.Scale1)
											feetScale = 24;
										else if (ProPresenter.App.Settings.Scale3)
											feetScale = 6;
										else if (ProPresenter.App.Settings.Scale4)
											feetScale = 3;

										float feetDist = dist / feetScale;
										float feetRound = (float)Math.Round(feetDist, 1);
										string disText = feetRound.ToString() + "'";
										// Metres are derived from unrounded feet times 0.3048,
										// then rounded to one decimal.
										if (ProPresenter.App.Settings.ShowMetric)
										{
											feetDist = feetDist * .3048f;
											feetRound = (float)Math.Round(feetDist, 1);
											disText = feetRound.ToString() + "m";
										}

										Android.Graphics.Point mpoint = new Android.Graphics.Point((pp.X + nxt.X) / 2, (pp.Y + nxt.Y) / 2);
										canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
									}
								}
							}
						}
					}
					else
					{
						// House polygons come from Hpa, which the fragment rebuilds on each draw.
						_pvf.BuildHouseArray(false);
						if (_pvf.Hpa != null && _pvf.Hpa.Count > 0)
						{
							for (int pa = 0; pa < _pvf.Hpa.Count; pa++)
							{
								for (int p = 0; p < _pvf.Hpa[pa].Points.Count; p++)
								{
									// if not last point calc distance to next point
									if (p < _pvf.Hpa[pa].Points.Count - 1)
									{
										Android.Graphics.Point pp = _pvf.Hpa[pa].Points[p];
										Android.Graphics.Point nxt = _pvf.Hpa[pa].Points[p + 1];
										float x = pp.X - nxt.X;
										float y = pp.Y - nxt.Y;
										float dist = (float)Math.Sqrt(x * x + y * y);
										if (dist > 50)
										{
											float feetScale = 12.0f; // default Scale2
											if (ProPresenter.App.Settings.Scale1)
												feetScale = 24;
											else if (ProPresenter.App.Settings.Scale3)
												feetScale = 6;
											else if (ProPresenter.App.Settings.Scale4)
												feetScale = 3;

											float feetDist = dist / feetScale;
											float feetRound = (float)Math.Round(feetDist, 1);
											string disText = feetRound.ToString() + "'";
											if (ProPresenter.App.Settings.ShowMetric)
											{
												feetDist = feetDist * .3048f;
												feetRound = (float)Math.Round(feetDist, 1);
												disText = feetRound.ToString() + "m";
											}

											Android.Graphics.Point mpoint = new Android.Graphics.Point((pp.X + nxt.X) / 2, (pp.Y + nxt.Y) / 2);
											canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
										}
									}

									// Labels the closing edge of each house polygon when it is
									// longer than 100 px.
									if (p == _pvf.Hpa[pa].Points.Count - 1)
									{
										bool closePolygon = true;
										Android.Graphics.Point first = _pvf.Hpa[pa].Points[0];
										Android.Graphics.Point last = _pvf.Hpa[pa].Points[p];

										float x = first.X - last.X;
										float y = first.Y - last.Y;
										float dist = (float)Math.Sqrt(x * x + y * y);
										if (dist > 100)
										{
											if (closePolygon)
											{
												float feetScale = 12.0f; // default Scale2

												if (ProPresenter.App.Settings.Scale1)
													feetScale = 24;
												else if (ProPresenter.App.Settings.Scale3)
													feetScale = 6;
												else if (ProPresenter.App.Settings.Scale4)
													feetScale = 3;

												float feetDist = dist / feetScale;
												float feetRound = (float)Math.Round(feetDist, 1);
												string disText = feetRound.ToString() + "'";
												if (ProPresenter.App.Settings.ShowMetric)
												{
													feetDist = feetDist * .3048f;
													feetRound = (float)Math.Round(feetDist, 1);
													disText = feetRound.ToString() + "m";
												}

												Android.Graphics.Point mpoint = new Android.Graphics.Point((first.X + last.X) / 2, (first.Y + last.Y) / 2);
												canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
											}
										}
									}
								}
							} // for pa
						}// if Hpa
					} // else
				}
			}
		}
	}

	// Paver Lines
	public class PaverLinePolygon : ImageView
	{
		/// <summary>
		/// Paver vertex runs, separated by (-1,-1) points.
		/// </summary>
		System.Collections.Generic.List<Android.Graphics.Point> Points;
		PlanViewFragment _pvf;
		Context _context;
		public float Radius { get; set; }

		/// <summary>
		/// Attaches itself to parentView at full parent size and applies the fragment's offsets.
		/// </summary>
		public PaverLinePolygon(Context context, System.Collections.Generic.List<Android.Graphics.Point> points, LayerRelativePlanView parentView, PlanViewFragment pvf) : base(context)
		{
			_context = context;
			_pvf = pvf;
			Points = points;
			SetAdjustViewBounds(true);
			this.SetBackgroundColor(Color.Transparent);
			this.DrawingCacheEnabled = true;
			this.LayoutParameters = new RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
			parentView.AddView(this);
			this.SetX(pvf.nViewXOffset);
			this.SetY(pvf.nViewYOffset);
		}

		/// <summary>
		/// Layout-inflation constructors; they store only the context.
		/// </summary>
		public PaverLinePolygon(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = context;
		}

		public PaverLinePolygon(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_context = context;
		}

		/// <summary>
		/// Replaces the run list by reference; it is drawn on the next redraw.
		/// </summary>
		public void AddPoints(System.Collections.Generic.List<Android.Graphics.Point> pnts)
		{
			Points = pnts;
		}

		/// <summary>
		/// Paver areas are always drawn as closed runs, whatever the CloseShape setting. They are
		/// outlined, filled with the stone texture, then overlaid and labelled.
		/// </summary>
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			Path PavePath = new Path();
			Path closePath = new Path();
			for (int i = 0; i < Points.Count; i++)
			{
				// A separator closes the current run into PavePath and starts the next run at the
				// following point.
				if (Points[i].X == -1 && Points[i].Y == -1 && i < Points.Count - 1)
				{
					closePath.Close();
					PavePath.AddPath(closePath);
					closePath.Reset();
					closePath.MoveTo(Points[i + 1].X, Points[i + 1].Y);
				}
				else
				{
					if (i == 0 && Points[i].X != -1 && Points[i].Y != -1)
						closePath.MoveTo(Points[i].X, Points[i].Y);
					else
					{
						if (Points[i].X != -1 && Points[i].Y != -1)
							closePath.LineTo(Points[i].X, Points[i].Y);
					}
				}
			}
			// The final run is closed and appended after the loop.
			closePath.Close();
			PavePath.AddPath(closePath);

			Paint paint = new Paint();
			paint.AntiAlias = true;
			paint.Color = Color.Argb(255, 0, 0, 0);
			paint.SetStyle(Paint.Style.Stroke);
			paint.StrokeJoin = Paint.Join.Miter;
			paint.StrokeCap = Paint.Cap.Square;
			paint.StrokeWidth = 1;
			canvas.DrawPath(PavePath, paint);

			// turn off anti alias and fill with the stone pattern
			paint.AntiAlias = false;
			paint.SetStyle(Paint.Style.Fill);
			paint.Color = Color.Argb(75, 0, 0, 0);
			// The stone drawable is decoded on every draw and tiled in both directions, so the
			// pattern is anchored to the view's origin rather than to each shape.
			Bitmap stone = BitmapFactory.DecodeResource(_context.Resources, Resource.Drawable.stone);
			BitmapShader stoneShader = new BitmapShader(stone, Shader.TileMode.Repeat, Shader.TileMode.Repeat);
			paint.SetShader(stoneShader);
			// The fill goes over the 1 px outline, and the paint's alpha of 75 is applied to the
			// texture.
			canvas.DrawPath(PavePath, paint);

			// The shader must be removed here, or the handles and labels would be painted with the
			// stone texture instead of a flat colour.
			paint.SetShader(null);
			paint.SetStyle(Paint.Style.Stroke);
			paint.Color = Color.Argb(127, 0, 0, 0); // set color to standard line color
			if (_pvf.nDrawMode == DrawModes.paverEdit) // if drawing a line set line color to green
			{
				paint.Color = Color.Argb(127, 0, 100, 0);
			}

			if (_pvf.bPatternMode) // if not editor mode only draw line without points or moving points
			{
				// Handles appear only in paverDraw or paverEdit mode.
				if (_pvf.nDrawMode == DrawModes.paverDraw || _pvf.nDrawMode == DrawModes.paverEdit) // if not draw and not new draw mode don't draw points
				{
					for (int i = 0; i < Points.Count; i++)
					{
						if (Points[i].X != -1 && Points[i].Y != -1)
						{
							Rect rect = new Rect(Points[i].X - 8, Points[i].Y - 8, Points[i].X + 8, Points[i].Y + 8);
							paint.SetStyle(Paint.Style.FillAndStroke);
							canvas.DrawRect(rect, paint);
							rect.Left -= 2;
							rect.Top -= 2;
							rect.Right += 2;
							rect.Bottom += 2;
							paint.SetStyle(Paint.Style.Stroke);
							canvas.DrawRect(rect, paint);
						}
					}
				}
			}

			// Draw Midpoints
			if (_pvf.paverMidPoints != null && _pvf.paverMidPoints.Count > 0)
			{
				// Hollow 12 px midpoint squares, drawn in paverEdit with pattern mode on.
				if (_pvf.nDrawMode == DrawModes.paverEdit && _pvf.bPatternMode == true && _pvf.nDrawMode == DrawModes.paverEdit)
				{
					for (int i = 0; i < _pvf.paverMidPoints.Count; i++)
					{
						Rect rect = new Rect(_pvf.paverMidPoints[i].X - 6, _pvf.paverMidPoints[i].Y - 6, _pvf.paverMidPoints[i].X + 6, _pvf.paverMidPoints[i].Y + 6);
						paint.SetStyle(Paint.Style.Stroke);
						canvas.DrawRect(rect, paint);
					}
				}
			}

			// Draw Selected Index
			if (_pvf.nSelectIndex >= 0 && _pvf.bPatternMode == true)
			{
				if (_pvf.nDrawMode == DrawModes.paverDraw || _pvf.nDrawMode == DrawModes.paverEdit) // if not draw and not new draw mode don't draw points
				{
					// The selected index is range-checked against this layer's Points before the
					// ring is drawn.
					if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= Points.Count - 1)
					{
						if (Points[_pvf.nSelectIndex].X != -1 && Points[_pvf.nSelectIndex].Y != -1)
						{
							paint.SetStyle(Paint.Style.Stroke);
							paint.StrokeWidth = 2;
							canvas.DrawCircle(Points[_pvf.nSelectIndex].X, Points[_pvf.nSelectIndex].Y, 40, paint);
						}
					}
				}
			}

			// draw distances
			if (_pvf.paverPoints != null && _pvf.paverPoints.Count > 0)
			{
				// Any one of these conditions enables paver edge labels.
				if (_pvf.nDrawMode == DrawModes.paverEdit || _pvf.nDrawMode == DrawModes.paverDraw || _pvf.bPatternMode == true || ProPresenter.App.Settings.ShowText)
				{
					paint.Color = Color.Argb(200, 0, 0, 0); // set color to black
					paint.TextSize = 26;

					// Labels always come from the Vpa polygons that the fragment rebuilds here,
					// since paver areas are always treated as closed.
					_pvf.BuildPaverArray(false);
					if (_pvf.Vpa != null && _pvf.Vpa.Count > 0)
					{
						for (int pa = 0; pa < _pvf.Vpa.Count; pa++)
						{
							for (int p = 0; p < _pvf.Vpa[pa].Points.Count; p++)
							{
								// if not last point calc distance to next point
								if (p < _pvf.Vpa[pa].Points.Count - 1)
								{
									Android.Graphics.Point pp = _pvf.Vpa[pa].Points[p];
									Android.Graphics.Point nxt = _pvf.Vpa[pa].Points[p + 1];
									float x = pp.X - nxt.X;
									float y = pp.Y - nxt.Y;
									float dist = (float)Math.Sqrt(x * x + y * y);
									// Edges longer than 50 px get a length label, using the same
									// scale table and metric conversion as the other layers.
									if (dist > 50)
									{
										float feetScale = 12.0f; // default Scale2
										if (ProPresenter.App.Settings.Scale1)
											feetScale = 24;
										else if (ProPresenter.App.Settings.Scale3)
											feetScale = 6;
										else if (ProPresenter.App.Settings.Scale4)
											feetScale = 3;

										float feetDist = dist / feetScale;
										float feetRound = (float)Math.Round(feetDist, 1);
										string disText = feetRound.ToString() + "'";
										if (ProPresenter.App.Settings.ShowMetric)
										{
											feetDist = feetDist * .3048f;
											feetRound = (float)Math.Round(feetDist, 1);
											disText = feetRound.ToString() + "m";
										}

										Android.Graphics.Point mpoint = new Android.Graphics.Point((pp.X + nxt.X) / 2, (pp.Y + nxt.Y) / 2);
										canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
									}
								}

								// The closing edge from a polygon's last vertex back to its first
								// is labelled only above 100 px.
								if (p == _pvf.Vpa[pa].Points.Count - 1)
								{
									bool closePolygon = true;
									Android.Graphics.Point first = _pvf.Vpa[pa].Points[0];
									Android.Graphics.Point last = _pvf.Vpa[pa].Points[p];

									float x = first.X - last.X;
									float y = first.Y - last.Y;
									float dist = (float)Math.Sqrt(x * x + y * y);
									if (dist > 100)
									{
										if (closePolygon)
										{
											float feetScale = 12.0f; // default Scale2
											if (ProPresenter.App.Settings.Scale1)
												feetScale = 24;
											else if (ProPresenter.App.Settings.Scale3)
												feetScale = 6;
											else if (ProPresenter.App.Settings.Scale4)
												feetScale = 3;

											float feetDist = dist / feetScale;
											float feetRound = (float)Math.Round(feetDist, 1);
											string disText = feetRound.ToString() + "'";
											if (ProPresenter.App.Settings.ShowMetric)
											{
												feetDist = feetDist * .3048f;
												feetRound = (float)Math.Round(feetDist, 1);
												disText = feetRound.ToString() + "m";
											}

											Android.Graphics.Point mpoint = new Android.Graphics.Point((first.X + last.X) / 2, (first.Y + last.Y) / 2);
											canvas.DrawText(disText, mpoint.X - 20, mpoint.Y - 20 - 10, paint);
										}
									}
								}
							} // for p
						} // for pa
					}// if Vpa
				}
			}
		}
	}
}
