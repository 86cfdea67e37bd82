/*
 * Draws plant symbols for a list of plan points as a transparent overlay view stacked on a plan
 * view. The main constructor sizes the view to its parent, offsets it by the fragment's view
 * offsets and seeds a shared symbol cache with one default tree, shrub and flower bitmap at the
 * current scale. OnDraw walks the point lists on every frame and picks a symbol size from the
 * point type and the scale flags. It then looks up a cached bitmap matching object id, size,
 * symbol id and type, loads and caches a new one on a miss, and draws it centred on the point or
 * draws a vector substitute. It finishes with pattern-edit handles and a selection ring, driven by
 * the fragment's draw mode and selected index.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;
using IxMilia.Dxf.Entities;
using IxMilia.Dxf;
using Android.Views;
using XamSvg;
using Path = Android.Graphics.Path;


namespace ProLandscapeCompanion.Droid
{

	
	/// <summary>
	/// Transparent ImageView with no image of its own; everything it shows comes from OnDraw.
	/// </summary>
	public class PlantLayerPolygon : ImageView
	{
		/// <summary>
		/// Parallel lists indexed by point: Points, Type, ObjectID, SymbolID, Name and ColorID
		/// share the index i in OnDraw, where type 1 is drawn as a tree, 2 as a shrub and 3 as a
		/// perennial.
		/// </summary>
		PlantPointArray PointArray;
		/// <summary>
		/// Supplies the view offsets, draw mode, pattern flag and selected index that the
		/// constructor and OnDraw read.
		/// </summary>
		PlanViewFragment _pvf;
		Context _context;
		/// <summary>
		/// Bitmap cache made of parallel lists; entry n is keyed by ObjectID[n], SizeXY[n],
		/// SymbolID[n] and Type[n], with Filled[n] beside it. OnDraw only appends to it;
		/// ClearSymbolArray empties and reseeds it.
		/// </summary>
		PlantSymbolArray SymbolArray;

		/// <summary>
		/// Bitmap last chosen for each plant kind. OnDraw overwrites these per point, so between
		/// points they hold whatever the previous match or load produced.
		/// </summary>
		Bitmap treesymbol = null;
		Bitmap shrubsymbol = null;
		Bitmap flowersymbol = null;
		/// <summary>
		/// Filled flags written by SvgFactory.GetBitmap through ref; when true the bitmap is drawn
		/// at alpha 200 instead of 255. OnDraw resets all three to false at the start of each
		/// frame.
		/// </summary>
		bool bTreeFilled = false;
		bool bShrubFilled = false;
		bool bFlowerFilled = false;
	
		public PlantLayerPolygon(Context context, PlantPointArray pointarray, PlantSymbolArray symbolarray, LayerRelativePlanView parentView, PlanViewFragment pvf)
			: base(context)
		{
			_context = context;
			_pvf = pvf;
			this.PointArray = pointarray;

			this.SetAdjustViewBounds(true);
			this.SetBackgroundColor(Color.Transparent);
			this.DrawingCacheEnabled = true;
			// Sized to the parent's current width and height; AddView attaches this view after the
			// parent's existing children, so it is drawn over them.
			this.LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(parentView.Width, parentView.Height);
			(parentView).AddView(this);
			//  Move and Resize the View to the same space as the region of its parent.
			this.SetX(pvf.nViewXOffset);
            this.SetY(pvf.nViewYOffset);

            
            // A null cache argument is replaced by a fresh array so the seeding below always has a
            // target; the caller's own variable is not updated.
            if (symbolarray == null)
            {
	            symbolarray = new PlantSymbolArray();
            }

            this.SymbolArray = symbolarray;

			// Symbol pixel sizes keep a 4:2:1 ratio for tree, shrub and flower. The scale checks
			// run in order and each overrides the previous one, so if several flags are set the
			// last true one wins; for example, Scale2 and Scale4 both set give 24, 12 and 6. With
			// no flag set the 192, 96 and 48 defaults stay.
			int size=192;
			int shrubsize=96;
			int flowersize=48;
			


			if (ProPresenter.App.Settings.Scale1)
			{
				size = 192;
				shrubsize = 96;
				flowersize = 48;
			}
			if (ProPresenter.App.Settings.Scale2)
			{
				size = 96;
				shrubsize = 48;
				flowersize = 24;
			}
			if (ProPresenter.App.Settings.Scale3)
			{
				size = 48;
				shrubsize = 24;
				flowersize = 12;
			}
			if (ProPresenter.App.Settings.Scale4)
			{
				size = 24;
				shrubsize = 12;
				flowersize = 6;
			}

           // Each call renders one bundled SVG resource to a square bitmap of the given side and
           // writes the matching filled flag through ref.
           treesymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_purespruce_horticulture_1000, size, size, ref bTreeFilled);
           shrubsymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_clippedprivethedge_horticulture_2000, shrubsize, shrubsize, ref bShrubFilled);
           flowersymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_allium_horticulture_3000, flowersize, flowersize, ref bFlowerFilled);
			// Seed entries use ObjectID -1, so OnDraw reuses them only for points whose object id
			// is also -1 with the same default symbol id, size and type. All nine lists get one
			// value each so their indices stay aligned.
			if (treesymbol != null)
			{
				SymbolArray.Bitmaps.Add(treesymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_purespruce_horticulture_1000);
				SymbolArray.SizeXY.Add(size);
				SymbolArray.Type.Add(1);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_1000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bTreeFilled == true ? 1:0);

			}
			if (shrubsymbol != null)
			{
				SymbolArray.Bitmaps.Add(shrubsymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_clippedprivethedge_horticulture_2000);
				SymbolArray.SizeXY.Add(shrubsize);
				SymbolArray.Type.Add(2);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_2000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bShrubFilled == true ? 1:0);
            }
			if (flowersymbol != null)
			{
				SymbolArray.Bitmaps.Add(flowersymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_allium_horticulture_3000);
				SymbolArray.SizeXY.Add(flowersize);
				SymbolArray.Type.Add(3);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_3000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bFlowerFilled == true ? 1:0);
            }

		}

		/// <summary>
		/// Layout-inflation constructors only keep the context; PointArray and SymbolArray stay
		/// unset, so OnDraw returns at once until AddPointArray supplies points.
		/// </summary>
		public PlantLayerPolygon(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			_context = context;
		}
		
		public PlantLayerPolygon(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			_context = context;
		}
		
		/// <summary>
		/// Replaces the point source used by the next OnDraw; nothing here requests a redraw, so
		/// the caller has to invalidate the view.
		/// </summary>
		public void AddPointArray(PlantPointArray pntarray)
		{
			this.PointArray = pntarray;
		}

		/// <summary>
		/// Empties the six per-point lists in place so they stay equal in length for OnDraw's
		/// shared index; a missing point source is ignored.
		/// </summary>
		public void ClearPointArray()
		{
			if (this.PointArray != null)
			{
				this.PointArray.ColorID.Clear();
				this.PointArray.Name.Clear();
				this.PointArray.ObjectID.Clear();
				this.PointArray.Points.Clear();
				this.PointArray.Type.Clear();
				this.PointArray.SymbolID.Clear();
			}
		}

		/// <summary>
		/// Drops every cached bitmap and rebuilds the three default entries at the current scale,
		/// with the same size rules as the constructor, so a scale change takes effect. Without a
		/// cache it returns and seeds nothing.
		/// </summary>
		public void ClearSymbolArray()
		{
			if (SymbolArray == null)
				return;

			SymbolArray.ClearArrays();

			int size = 192;
			int shrubsize = 96;
			int flowersize = 48;



			if (ProPresenter.App.Settings.Scale1)
			{
				size = 192;
				shrubsize = 96;
				flowersize = 48;
			}
			if (ProPresenter.App.Settings.Scale2)
			{
				size = 96;
				shrubsize = 48;
				flowersize = 24;
			}
			if (ProPresenter.App.Settings.Scale3)
			{
				size = 48;
				shrubsize = 24;
				flowersize = 12;
			}
			if (ProPresenter.App.Settings.Scale4)
			{
				size = 24;
				shrubsize = 12;
				flowersize = 6;
			}

			treesymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_purespruce_horticulture_1000, size, size, ref bTreeFilled);
			shrubsymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_clippedprivethedge_horticulture_2000, shrubsize, shrubsize, ref bShrubFilled);
			flowersymbol = SvgFactory.GetBitmap(_context.Resources, Resource.Drawable.symbol_allium_horticulture_3000, flowersize, flowersize, ref bFlowerFilled);
			if (treesymbol != null)
			{
				SymbolArray.Bitmaps.Add(treesymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_purespruce_horticulture_1000);
				SymbolArray.SizeXY.Add(size);
				SymbolArray.Type.Add(1);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_1000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bTreeFilled == true ? 1 : 0);

			}
			if (shrubsymbol != null)
			{
				SymbolArray.Bitmaps.Add(shrubsymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_clippedprivethedge_horticulture_2000);
				SymbolArray.SizeXY.Add(shrubsize);
				SymbolArray.Type.Add(2);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_2000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bShrubFilled == true ? 1 : 0);
			}
			if (flowersymbol != null)
			{
				SymbolArray.Bitmaps.Add(flowersymbol);

				SymbolArray.SymbolID.Add(Resource.Drawable.symbol_allium_horticulture_3000);
				SymbolArray.SizeXY.Add(flowersize);
				SymbolArray.Type.Add(3);
				SymbolArray.ObjectID.Add(-1);
				SymbolArray.Name.Add("Symbol_3000");
				SymbolArray.ColorID.Add(1);
				SymbolArray.Path.Add(string.Empty);
				SymbolArray.Filled.Add(bFlowerFilled == true ? 1 : 0);
			}
		}



		/// <summary>
		/// OnDraw reassigns these fields for each point it draws, so a value set through these
		/// properties lasts only until a matching point is drawn or loaded.
		/// </summary>
		public Bitmap Treesymbol
		{
			get { return treesymbol; }
			set { treesymbol = value; }
		}

		public Bitmap Shrubsymbol
		{
			get { return shrubsymbol; }
			set { shrubsymbol = value; }
		}

		public Bitmap Flowersymbol
		{
			get { return flowersymbol; }
			set { flowersymbol = value; }
		}

		/// <summary>
		/// Diamond stamp 2 units wide and 2 tall starting at the origin; PathDashPathEffect repeats
		/// it to draw shrubs as a ring of small diamonds.
		/// </summary>
		private Path MakeShrubPath()
		{
			Path p = new Path();

			p.MoveTo(0, 0);
			p.LineTo(1f, -1f);
			p.LineTo(2, 0);
			p.LineTo(1f, 1f);
			p.LineTo(0, 0);

			return p;
		}

		/// <summary>
		/// Stamp 5 units long and 8 units tall, pointed at x 5, used for the tree outline in the
		/// no-SVG mode.
		/// </summary>
		private Path MakeTreePath()
		{
			Path p = new Path();

			p.MoveTo(0, 0);
			p.LineTo(3, -3);
			p.LineTo(4, -4);
			p.LineTo(5, 0);
			p.LineTo(4, 4);
			p.LineTo(3, 3);
			p.LineTo(0, 0);

			return p;
		}

		/// <summary>
		/// Builds the same diamond as MakeShrubPath.
		/// </summary>
		private Path MakeScalePath()
		{
			Path p = new Path();

			p.MoveTo(0, 0);
			p.LineTo(1f,-1f);
			p.LineTo(2, 0);
			p.LineTo(1f, 1f);
			p.LineTo(0, 0);

			return p;
		}
	
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			// Without points nothing is drawn and the cache is left as it is.
			if (PointArray == null)
				return;

	

				// One paint serves every shape this frame; its alpha, path effect, colour and
				// style are changed and restored step by step, so the order of the blocks below
				// matters.
				Paint mypaint = new Paint();
				mypaint.AntiAlias = false;
				mypaint.Color = Color.Argb(255, 0, 0, 0);
				mypaint.SetStyle(Paint.Style.Stroke);
				mypaint.StrokeJoin = Paint.Join.Miter;
				mypaint.StrokeCap = Paint.Cap.Square;


				mypaint.StrokeWidth = 1;


                bTreeFilled = false;
                bShrubFilled = false;
                bFlowerFilled = false;

				// Starting size before any point is 48, or 96, 24 or 12 for Scale1, Scale3 or
				// Scale4. Inside the loop it is replaced only when a scale flag is set, so with no
				// flag set the value carries over from the previous point.
				float unitsize = 48;
 

     
					if (ProPresenter.App.Settings.Scale1)
						unitsize = 96;

					if (ProPresenter.App.Settings.Scale3)
						unitsize = 24;

					if (ProPresenter.App.Settings.Scale4)
						unitsize = 12;

				for (int i = 0; i < PointArray.Points.Count; i++)
				{
					// X or Y equal to -1 marks a point with no position; such a point is skipped
					// entirely.
					if (PointArray.Points[i].X != -1 && PointArray.Points[i].Y != -1)
					{
						// Per-type size at each scale, with later flags overriding earlier ones:
						// perennial 48/24/12/6, shrub 96/48/24/12, any other type 192/96/48/24.
						// These match the seed sizes, which lets the size test below find the
						// seeded bitmaps.
						if (PointArray.Type[i] == 3)
						{
							if (ProPresenter.App.Settings.Scale1)
								unitsize = 48;

							if (ProPresenter.App.Settings.Scale2)
								unitsize = 24;

							if (ProPresenter.App.Settings.Scale3)
								unitsize = 12;

							if (ProPresenter.App.Settings.Scale4)
								unitsize = 6;
						}
						else if (PointArray.Type[i] == 2)
						{
							if (ProPresenter.App.Settings.Scale1)
								unitsize = 96;

							if (ProPresenter.App.Settings.Scale2)
								unitsize = 48;

							if (ProPresenter.App.Settings.Scale3)
								unitsize = 24;


							if (ProPresenter.App.Settings.Scale4)
								unitsize = 12;
						}
						else
						{
							if (ProPresenter.App.Settings.Scale1)
								unitsize = 192;

							if (ProPresenter.App.Settings.Scale2)
								unitsize = 96;

							if (ProPresenter.App.Settings.Scale3)
								unitsize = 48;

							if (ProPresenter.App.Settings.Scale4)
								unitsize = 24;
						}
						
						

						if (PointArray.Type[i] == 2 )
						{
							bool bFoundObject = false;
							bool bFoundSize = false;
							bool bFoundSymbolID = false;
							bool bFoundSymbolType = false;

							int nObjectID = -1;
							int nSymbolID = -1;
							int nSymbolType = 2;

							// ObjectID, and on a cache miss also Name and ColorID, are read at
							// index i without padding, so those lists must be at least as long as
							// Points.
							nObjectID = PointArray.ObjectID[i];

							// SymbolID may be shorter than Points. In that case the default id is
							// appended up to index i, also for skipped points, so it lands at i.
							if (PointArray.SymbolID.Count > i)
								nSymbolID = PointArray.SymbolID[i];
							else
							{
								nSymbolID = Resource.Drawable.symbol_clippedprivethedge_horticulture_2000;
								while (PointArray.SymbolID.Count <= i)
									PointArray.SymbolID.Add(Resource.Drawable.symbol_clippedprivethedge_horticulture_2000);
                            }

							// Find the symbol from the symbol array that matches this objectid,
							// size, symbol id and symbol type.  This should optimize our ability
							// to re-use the Bitmap without going and grabbing the resource every 
							// time through OnDraw.   OnDraw is a frame redraw function.  Use it
							// sparingly.
							if (SymbolArray != null && SymbolArray.Bitmaps.Count > 0)
							{
								// An entry matches only when all four keys agree on that same
								// entry, because an entry that fails any key resets the flags
								// before the next one. On a full match with a bitmap the loop
								// stops with all four flags true, which skips the load below.
								for(int nSymbolIndex=0;nSymbolIndex < SymbolArray.ObjectID.Count;nSymbolIndex++)
								{
									if (nObjectID == SymbolArray.ObjectID[nSymbolIndex])
										bFoundObject = true;

									if (unitsize == SymbolArray.SizeXY[nSymbolIndex])
										bFoundSize = true;

									if (nSymbolID == SymbolArray.SymbolID[nSymbolIndex])
										bFoundSymbolID = true;

									if (nSymbolType == SymbolArray.Type[nSymbolIndex])
										bFoundSymbolType = true;

									if (bFoundObject && bFoundSize && bFoundSymbolID && bFoundSymbolType)
									{
										if (SymbolArray.Bitmaps.Count > nSymbolIndex)
										{
											if (SymbolArray.Bitmaps[nSymbolIndex] != null)
											{
												shrubsymbol = SymbolArray.Bitmaps[nSymbolIndex];

												if (SymbolArray.Filled[nSymbolIndex] == 1)
												{
													bShrubFilled = true;
												}
												else
												{
													bShrubFilled = false;
												}

												break;
											}
										}
									}
									else
									{
										bFoundObject = false;
										bFoundSize = false;
										bFoundSymbolID = false;
										bFoundSymbolType = false;
									}
								}
							}

							// We didn't find this bitmap in our array.   This indicates 
							// a new symbol needs to be added.
							if (!bFoundObject || !bFoundSize || !bFoundSymbolID || !bFoundSymbolType)
							{
								// We're working with some symbols that may not have been placed
								// by the DWG converter.  If so, check for the symbol id.  If it isn't
								// in the reasonable range of values, set it to the default value.
								if (nSymbolID < 1000)
									nSymbolID = Resource.Drawable.symbol_clippedprivethedge_horticulture_2000;

								if (nSymbolID > 0)
								{
									// Loads the bitmap at the per-type size, truncated to int, and
									// appends a full entry copied from point i so later frames
									// find it by object id, size, symbol id and type.
									shrubsymbol = SvgFactory.GetBitmap(_context.Resources, nSymbolID, (int)unitsize, (int)unitsize, ref bShrubFilled);

									if (shrubsymbol != null)
									{
										SymbolArray.Bitmaps.Add(shrubsymbol);

										SymbolArray.SymbolID.Add(nSymbolID);
										SymbolArray.SizeXY.Add((int)unitsize);
										SymbolArray.Type.Add(PointArray.Type[i]);
										SymbolArray.ObjectID.Add(PointArray.ObjectID[i]);
										SymbolArray.Name.Add(PointArray.Name[i]);
										SymbolArray.ColorID.Add(PointArray.ColorID[i]);
										SymbolArray.Path.Add(string.Empty);
										SymbolArray.Filled.Add(bShrubFilled == true ? 1 : 0);

									}
								}

							}

							// We draw the shrub symbol.  
							if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
							{
								// In the no-SVG mode at Scale4 no bitmap is drawn; the effect
								// stamps the diamond every 2 pixels, rotated along the path, onto
								// the substitute circle drawn further down.
								mypaint.SetPathEffect(new PathDashPathEffect(MakeShrubPath(), 2, 2, PathDashPathEffect.Style.Rotate));
							}
							else
							{

								if (shrubsymbol != null)
								{
									// Filled symbols are drawn at alpha 200; the alpha returns to
									// 255 right after, since the paint is shared.
									if (bShrubFilled)
										mypaint.Alpha = 200;

									// The top-left corner is offset by half the size so the bitmap
									// is centred on the point; for example, size 96 at (300, 200)
									// is drawn from (252, 152).
									canvas.DrawBitmap(
										shrubsymbol,
										PointArray.Points[i].X - (unitsize * 0.5f),
										PointArray.Points[i].Y - (unitsize * 0.5f),
										mypaint
										);

									mypaint.Alpha = 255;

								}
								else
								{
									if (bShrubFilled)
										mypaint.Alpha = 200;

									// With no bitmap this frame, a default-symbol bitmap is loaded
									// into the field for later points and frames, but nothing is
									// drawn from it now. If that load also fails, the diamond
									// effect is set for the substitute circle.
									shrubsymbol = SvgFactory.GetBitmap(_context.Resources,
										Resource.Drawable.symbol_clippedprivethedge_horticulture_2000,
										(int)unitsize, (int)unitsize, ref bShrubFilled);
									
									mypaint.Alpha = 255;

									if (shrubsymbol == null)
										mypaint.SetPathEffect(new PathDashPathEffect(MakeShrubPath(), 2, 2, PathDashPathEffect.Style.Rotate));
								}
							}
						}

						// Same lookup, load and draw steps as the shrub branch, keyed on type 1
						// with the tree default and the tree stamp.
						if (PointArray.Type[i] == 1) 
						{
							bool bFoundObject = false;
							bool bFoundSize = false;
							bool bFoundSymbolID = false;
							bool bFoundSymbolType = false;

							int nObjectID = -1;
							int nSymbolID = -1;
							int nSymbolType = 1;
							
							nObjectID = PointArray.ObjectID[i];

							if (PointArray.SymbolID.Count > i)
								nSymbolID = PointArray.SymbolID[i];
							else
							{
								nSymbolID = Resource.Drawable.symbol_purespruce_horticulture_1000;
								while (PointArray.SymbolID.Count <= i)
									PointArray.SymbolID.Add(Resource.Drawable.symbol_purespruce_horticulture_1000);
                            }

							// Find the symbol from the symbol array that matches this objectid,
							// size, symbol id and symbol type.  This should optimize our ability
							// to re-use the Bitmap without going and grabbing the resource every 
							// time through OnDraw.   OnDraw is a frame redraw function.  Use it
							// sparingly.
							if (SymbolArray != null && SymbolArray.Bitmaps.Count > 0)
							{
								for (int nSymbolIndex = 0; nSymbolIndex < SymbolArray.ObjectID.Count; nSymbolIndex++)
								{
									if (nObjectID == SymbolArray.ObjectID[nSymbolIndex])
										bFoundObject = true;

									if (unitsize == SymbolArray.SizeXY[nSymbolIndex])
										bFoundSize = true;

									if (nSymbolID == SymbolArray.SymbolID[nSymbolIndex])
										bFoundSymbolID = true;

									if (nSymbolType == SymbolArray.Type[nSymbolIndex])
										bFoundSymbolType = true;

									if (bFoundObject && bFoundSize && bFoundSymbolID && bFoundSymbolType)
									{
										if (SymbolArray.Bitmaps.Count > nSymbolIndex)
										{
											if (SymbolArray.Bitmaps[nSymbolIndex] != null)
											{
												treesymbol = SymbolArray.Bitmaps[nSymbolIndex];

												if (SymbolArray.Filled[nSymbolIndex] == 1)
												{
													bTreeFilled = true;
												}
												else
												{
													bTreeFilled = false;
												}

												break;
											}
										}
									}
									else
									{
										bFoundObject = false;
										bFoundSize = false;
										bFoundSymbolID = false;
										bFoundSymbolType = false;
									}
								}
							}
							// We didn't find this bitmap in our array.   This indicates 
							// a new symbol needs to be added.
							if (!bFoundObject || !bFoundSize || !bFoundSymbolID || !bFoundSymbolType)
							{
								// We're working with some symbols that may not have been placed
								// by the DWG converter.  If so, check for the symbol id.  If it isn't
								// in the reasonable range of values, set it to the default value.
								if (nSymbolID < 1000)
									nSymbolID = Resource.Drawable.symbol_purespruce_horticulture_1000;

								if (nSymbolID > 0)
								{
									treesymbol = SvgFactory.GetBitmap(_context.Resources, nSymbolID, (int)unitsize, (int)unitsize, ref bTreeFilled);

									if (treesymbol != null)
									{
										SymbolArray.Bitmaps.Add(treesymbol);

										SymbolArray.SymbolID.Add(nSymbolID);
										SymbolArray.SizeXY.Add((int)unitsize);
										SymbolArray.Type.Add(PointArray.Type[i]);
										SymbolArray.ObjectID.Add(PointArray.ObjectID[i]);
										SymbolArray.Name.Add(PointArray.Name[i]);
										SymbolArray.ColorID.Add(PointArray.ColorID[i]);
										SymbolArray.Path.Add(string.Empty);
										SymbolArray.Filled.Add(bTreeFilled == true ? 1 : 0);
									}
								}							
							}

							// We draw the tree symbol.  
							if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
							{
								// The tree stamp repeats every 8 pixels along the substitute
								// circle.
								mypaint.SetPathEffect(new PathDashPathEffect(MakeTreePath(), 8, 8, PathDashPathEffect.Style.Rotate));
							}
							else
							{

								if (treesymbol != null)
								{
									if (bTreeFilled)
										mypaint.Alpha = 200;

									canvas.DrawBitmap(
										treesymbol,
										PointArray.Points[i].X - (unitsize * 0.5f),
										PointArray.Points[i].Y - (unitsize * 0.5f),
										mypaint
										);

									mypaint.Alpha = 255;

								}
								else
								{
									if (bTreeFilled)
										mypaint.Alpha = 200;

									treesymbol = SvgFactory.GetBitmap(_context.Resources,
										Resource.Drawable.symbol_purespruce_horticulture_1000,
										(int)unitsize, (int)unitsize, ref bTreeFilled);
									mypaint.Alpha = 255;
									if (treesymbol == null)
										mypaint.SetPathEffect(new PathDashPathEffect(MakeTreePath(), 8, 8, PathDashPathEffect.Style.Rotate));
								}
							}

						}

						// If we didn't draw a bitmap, draw a shape as a substitute
						if (shrubsymbol == null || treesymbol == null ||
							(ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG))
						{
							// The test checks both the shrub and tree fields whatever this point's
							// type, so a missing bitmap of either kind gives trees and shrubs a
							// circle of radius half the size. That circle is drawn with any path
							// effect set above.
							if (PointArray.Type[i] == 1 || (PointArray.Type[i] == 2))
								canvas.DrawCircle((float)PointArray.Points[i].X,
												(float)PointArray.Points[i].Y,
												 unitsize * 0.5f, mypaint);
						}
						
						// Clears the dash effect under the same condition so it does not carry
						// into the perennial shapes or the next point.
						if (shrubsymbol == null || treesymbol == null ||
							(ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG))
							mypaint.SetPathEffect(null);
						
						// Perennials
						if (PointArray.Type[i] == 3)
						{


							// Perennial lookup and load follow the same rules as the shrub branch,
							// using the flower default.
							bool bFoundObject = false;
							bool bFoundSize = false;
							bool bFoundSymbolID = false;
							bool bFoundSymbolType = false;

							int nObjectID = -1;
							int nSymbolID = -1;
							int nSymbolType = 3;

							nObjectID = PointArray.ObjectID[i];

							if (PointArray.SymbolID.Count > i)
								nSymbolID = PointArray.SymbolID[i];
							else
							{
								nSymbolID = Resource.Drawable.symbol_allium_horticulture_3000;
								while (PointArray.SymbolID.Count <= i)
									PointArray.SymbolID.Add(Resource.Drawable.symbol_allium_horticulture_3000);
                            }

							// Find the symbol from the symbol array that matches this objectid,
							// size, symbol id and symbol type.  This should optimize our ability
							// to re-use the Bitmap without going and grabbing the resource every 
							// time through OnDraw.   OnDraw is a frame redraw function.  Use it
							// sparingly.
							if (SymbolArray != null && SymbolArray.Bitmaps.Count > 0)
							{
								for (int nSymbolIndex = 0; nSymbolIndex < SymbolArray.ObjectID.Count; nSymbolIndex++)
								{
									if (nObjectID == SymbolArray.ObjectID[nSymbolIndex])
										bFoundObject = true;

									if (unitsize == SymbolArray.SizeXY[nSymbolIndex])
										bFoundSize = true;

									if (nSymbolID == SymbolArray.SymbolID[nSymbolIndex])
										bFoundSymbolID = true;

									if (nSymbolType == SymbolArray.Type[nSymbolIndex])
										bFoundSymbolType = true;

									if (bFoundObject && bFoundSize && bFoundSymbolID && bFoundSymbolType)
									{
										if (SymbolArray.Bitmaps.Count > nSymbolIndex)
										{
											if (SymbolArray.Bitmaps[nSymbolIndex] != null)
											{
												flowersymbol = SymbolArray.Bitmaps[nSymbolIndex];

												if (SymbolArray.Filled[nSymbolIndex] == 1)
												{
													bFlowerFilled = true;
												}
												else
												{
													bFlowerFilled = false;
												}

												break;
											}
										}
									}
									else
									{
										bFoundObject = false;
										bFoundSize = false;
										bFoundSymbolID = false;
										bFoundSymbolType = false;
									}
								}
							}

							// We didn't find this bitmap in our array.   This indicates 
							// a new symbol needs to be added.
							if (!bFoundObject || !bFoundSize || !bFoundSymbolID || !bFoundSymbolType)
							{
								// We're working with some symbols that may not have been placed
								// by the DWG converter.  If so, check for the symbol id.  If it isn't
								// in the reasonable range of values, set it to the default value.
								if (nSymbolID < 1000)
									nSymbolID = Resource.Drawable.symbol_allium_horticulture_3000;

								if (nSymbolID > 0)
								{
									flowersymbol = SvgFactory.GetBitmap(_context.Resources, nSymbolID, (int)unitsize, (int)unitsize, ref bFlowerFilled);

									if (flowersymbol != null)
									{
										SymbolArray.Bitmaps.Add(flowersymbol);

										SymbolArray.SymbolID.Add(nSymbolID);
										SymbolArray.SizeXY.Add((int)unitsize);
										SymbolArray.Type.Add(PointArray.Type[i]);
										SymbolArray.ObjectID.Add(PointArray.ObjectID[i]);
										SymbolArray.Name.Add(PointArray.Name[i]);
										SymbolArray.ColorID.Add(PointArray.ColorID[i]);
										SymbolArray.Path.Add(string.Empty);
										SymbolArray.Filled.Add(bFlowerFilled == true ? 1 : 0);

									}
								}
							}
						

							// We draw the perennial bitmap symbol.  
							if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
							{
								// Three overlapping circles stand in for the flower. The offsets
								// put their centres at (X-u/16, Y-u/16), (X+u/16, Y-u/16) and (X,
								// Y+u/16), each with radius 0.4125u; at u = 6 that is shifts of
								// 0.375 and a radius of about 2.48.
								canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
										(float)PointArray.Points[i].Y - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
										unitsize * (0.55f * 0.75f), mypaint);
								canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.125f) + (unitsize * 0.375f * 0.5f),
										(float)PointArray.Points[i].Y - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
										unitsize * (0.55f * 0.75f), mypaint);
								canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.1875f) + (unitsize * 0.375f * 0.5f),
										(float)PointArray.Points[i].Y - (unitsize * 0.125f) + (unitsize * 0.375f * 0.5f),
										unitsize * (0.55f * 0.75f), mypaint);
							}
							else
							{

								if (flowersymbol != null)
								{
									if (bFlowerFilled)
										mypaint.Alpha = 200;

									canvas.DrawBitmap(
										flowersymbol,
										PointArray.Points[i].X - (unitsize * 0.5f),
										PointArray.Points[i].Y - (unitsize * 0.5f),
										mypaint
										);

									mypaint.Alpha = 255;

								}
								else
								{
									if (bFlowerFilled)
										mypaint.Alpha = 200;

									// As for shrubs, the reloaded default bitmap is kept for later
									// draws; only if it is still null are the three substitute
									// circles drawn now.
									flowersymbol = SvgFactory.GetBitmap(_context.Resources,
										Resource.Drawable.symbol_allium_horticulture_3000,
										(int)unitsize, (int)unitsize, ref bFlowerFilled);
									mypaint.Alpha = 255;
									if (flowersymbol == null)
									{
										canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
											(float)PointArray.Points[i].Y - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
											unitsize * (0.55f * 0.75f), mypaint);
										canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.125f) + (unitsize * 0.375f * 0.5f),
												(float)PointArray.Points[i].Y - (unitsize * 0.25f) + (unitsize * 0.375f * 0.5f),
												unitsize * (0.55f * 0.75f), mypaint);
										canvas.DrawCircle((float)PointArray.Points[i].X - (unitsize * 0.1875f) + (unitsize * 0.375f * 0.5f),
												(float)PointArray.Points[i].Y - (unitsize * 0.125f) + (unitsize * 0.375f * 0.5f),
												unitsize * (0.55f * 0.75f), mypaint);
									}
								}
							}
						}

					}
				}

				// Removes any dash effect still on the paint before the pattern handles are drawn.
				if (ProPresenter.App.Settings.Scale4 && ProPresenter.App.Settings.UseNoSVG)
				{
					mypaint.SetPathEffect(null);

				}



				// Handles use half-transparent black, or half-transparent green while a pattern is
				// being edited.
				mypaint.Color = Color.Argb(127, 0, 0, 0);
		
				if (_pvf.nDrawMode == (int)PlanViewFragment.DrawMode.EditPattern)
					mypaint.Color = Color.Argb(127, 0, 100, 0);


				if (_pvf.bPatternMode)
				{
					// Handles appear only in pattern mode while drawing or editing a pattern. Each
					// placed point gets a filled dot and an outer ring, of radius 2 and 4 at
					// Scale4 and 8 and 10 otherwise.
					if (_pvf.nDrawMode == (int)PlanViewFragment.DrawMode.PatternDraw ||
						_pvf.nDrawMode == (int)PlanViewFragment.DrawMode.EditPattern)
					{
						for (int i = 0; i < PointArray.Points.Count; i++)
						{
							if (PointArray.Points[i].X != -1 && PointArray.Points[i].Y != -1)
							{
								if (ProPresenter.App.Settings.Scale4)
								{
									mypaint.SetStyle(Paint.Style.FillAndStroke);
									canvas.DrawCircle((float)PointArray.Points[i].X,
														(float)PointArray.Points[i].Y, 2, mypaint);
									mypaint.SetStyle(Paint.Style.Stroke);
									canvas.DrawCircle((float)PointArray.Points[i].X,
													(float)PointArray.Points[i].Y, 4, mypaint);
								}
								else
								{


									mypaint.SetStyle(Paint.Style.FillAndStroke);
									canvas.DrawCircle((float)PointArray.Points[i].X,
														(float)PointArray.Points[i].Y, 8, mypaint);
									mypaint.SetStyle(Paint.Style.Stroke);
									canvas.DrawCircle((float)PointArray.Points[i].X,
													(float)PointArray.Points[i].Y, 10, mypaint);
								}

							}
						}
					}
				}

			// Restores stroke style so the selection rings are outlines; the colour stays the
			// handle colour set above.
			mypaint.SetStyle(Paint.Style.Stroke);

			if (_pvf.nSelectIndex >= 0)
			{
				if (_pvf.bPatternMode)
				{
					if (_pvf.nDrawMode == (int)PlanViewFragment.DrawMode.PatternDraw ||
							_pvf.nDrawMode == (int)PlanViewFragment.DrawMode.EditPattern)
					{
						float circlesize = 40;

						if (ProPresenter.App.Settings.Scale3 || ProPresenter.App.Settings.Scale4)
							circlesize = 60;

						// The selected index comes from the fragment, so it is checked against the
						// length of Points and against the -1 marker before any list is read with
						// it.
						if (_pvf.nSelectIndex >= 0 && _pvf.nSelectIndex <= PointArray.Points.Count - 1 &&
						PointArray.Points[_pvf.nSelectIndex].X != -1 && PointArray.Points[_pvf.nSelectIndex].Y != -1)
						{

							// Ring diameter is 40, or 60 at Scale3 and Scale4, giving a radius of
							// 20 or 30.
							canvas.DrawCircle((float)PointArray.Points[_pvf.nSelectIndex].X,
										(float)PointArray.Points[_pvf.nSelectIndex].Y,
											circlesize * 0.5f, mypaint);

							// Trees also get a ring at the tree symbol's radius, sized by the scale
							// flags as in the point loop.
							if (PointArray.Type[_pvf.nSelectIndex] == 1)
							{
								// Scale4 is tested first, matching the loop where the last true
								// flag wins. With no flag set the size falls back to 48, and
								// Scale2 alone gives a ring of radius 48.
								unitsize = ProPresenter.App.Settings.Scale4 ? 24 : ProPresenter.App.Settings.Scale3 ? 48 :
									ProPresenter.App.Settings.Scale2 ? 96 : ProPresenter.App.Settings.Scale1 ? 192 : 48;
								canvas.DrawCircle((float)PointArray.Points[_pvf.nSelectIndex].X,
										(float)PointArray.Points[_pvf.nSelectIndex].Y,
											unitsize * 0.5f, mypaint);

							}
						}
					}
				}
			}

		}
		
		
	}
}
