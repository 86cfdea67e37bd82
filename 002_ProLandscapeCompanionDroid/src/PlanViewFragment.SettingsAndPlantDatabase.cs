/*
 * Builds two Android dialogs for the plan view, each an Android.Dialog element tree shown through
 * a DialogAdapter in a ListView. The drawing settings dialog loads App.Settings and offers
 * one-of-four scale boxes, one-of-three grid-snap boxes and display options. Each change is
 * written back at once; scale changes also set the background grid size, reset zoom and relabel
 * the snap boxes. Closing that dialog rereads settings and puts the plan view back into no drawing
 * mode with nothing selected. The plant symbol dialog lists each dbArray entry with its symbol
 * bitmap, replacing symbol IDs it can't draw with a type-based default, and opens the symbol
 * picker for the tapped plant; the dialog is kept in plantDBDialog and reused on later calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Provider;
using Android.Widget;
using MonoCross.Droid;
using Android.Dialog;
using IxsaLin;
using ProPresenter;
using ProLandscapeCompanion.Droid;




using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
		/// <summary>
		/// Builds the settings element tree synchronously, then posts creation of the dialog itself
		/// to the view's message queue. Any exception while building is swallowed, so a failure
		/// simply shows no dialog.
		/// </summary>
		public void PlanSettingsDialog()
        {
          try
			{
				// Stays null until the posted callback creates the dialog, which is why the exit
				// button checks it before dismissing.
				Android.App.Dialog dialog = null;
				// Declared before the handlers so they can capture it; it is assigned further
				// down, before the dialog exists, so it is set by the time any Changed handler
				// runs.
				Android.Dialog.DialogAdapter dRootAdapter = null;
				Android.Dialog.RootElement root = null;
				ListView lstView = null;

				// Loads the stored values so every checkbox below starts in its saved state.
				App.Settings.Read();

				// All seven are declared up front because each scale handler writes to boxes
				// created after it. Lambdas capture the variables, not their values, so e2 to e7
				// are non-null when a handler actually fires.
				CheckboxElement e1 = null, e2 = null, e3 = null, e4 = null, e5 = null, e6 = null, e7 = null;

				var secPlantDB = new Section("Scale");
				// Drawing size in feet is the background image width divided by the grid size for
				// this scale. For example, a width of 2400 gives 100' at 1/8", 200' at 1/16", 400'
				// at 1/32" and 800' at 1/64".
				int nImageWidthFeet = Convert.ToInt32(this.nBackImageWidth / 24);
				string s = "1/8\" ( drawing size is " + nImageWidthFeet.ToString() + "' x " + nImageWidthFeet.ToString() + "' )";
				e1 = new CheckboxElement(s, App.Settings.Scale1, "", 2);
				// Checking 1/8" clears the other three scales, relabels the snap boxes to 3 in, 6
				// in and 1 ft, and sets the background grid to 24.
				e1.Changed += delegate
				{
					App.Settings.Scale1 = e1.Value;
					if (App.Settings.Scale1)
                    {
						App.Settings.Scale2 = App.Settings.Scale3 = App.Settings.Scale4 = false;
						e2.Value = e3.Value = e4.Value = false;

						e5.Caption = "Snap points to 3 inches";
						e6.Caption = "Snap points to 6 inches";
						e7.Caption = "Snap points to 1 foot";
						// The fragment's root view is cast to HVScrollView, and its first child is
						// expected to hold the background BackImageView at index 0. The checks use
						// exact GetType, so a subclass of either view is skipped and neither the
						// grid nor the zoom is touched.
						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{
							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 24;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}
					}
                    // Keeps exactly one scale selected. Unchecking the active box selects the next
                    // scale, so the order runs 1/8" → 1/16" → 1/32" → 1/64" → 1/8".
                    if (!App.Settings.Scale1 && !App.Settings.Scale2 && !App.Settings.Scale3 && !App.Settings.Scale4)
                    {
						App.Settings.Scale2 = true;
						e2.Value = true;

						e5.Caption = "Snap points to 6 inches";
						e6.Caption = "Snap points to 1 foot";
						e7.Caption = "Snap points to 2 feet";

						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 12;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}
					}
					// Makes the list redraw the changed values and captions of the other boxes.
					dRootAdapter.NotifyDataSetChanged();
					App.Settings.Write();

					// Runs after every scale handler call, including when unchecking only moved
					// the selection to the next scale.
					if (plantPolygon != null)
						plantPolygon.ClearSymbolArray();

				};

				nImageWidthFeet = Convert.ToInt32(this.nBackImageWidth / 12);
				s = "1/16\" ( drawing size is " + nImageWidthFeet.ToString() + "' x " + nImageWidthFeet.ToString() + "' )";
				e2 = new CheckboxElement(s, App.Settings.Scale2, "", 2);
				// Same pattern as the 1/8" box, with grid size 12 and snap labels of 6 in, 1 ft
				// and 2 ft. Unchecking it falls through to 1/32".
				e2.Changed += delegate
				{
					App.Settings.Scale2 = e2.Value;
					if (App.Settings.Scale2)
					{
						App.Settings.Scale1 = App.Settings.Scale3 = App.Settings.Scale4 = false;
						e1.Value = e3.Value = e4.Value = false;

						e5.Caption = "Snap points to 6 inches";
						e6.Caption = "Snap points to 1 foot";
						e7.Caption = "Snap points to 2 feet";

						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 12;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}


					}

					if (!App.Settings.Scale1 && !App.Settings.Scale2 && !App.Settings.Scale3 && !App.Settings.Scale4)
					{
						App.Settings.Scale3 = true;
						e3.Value = true;

						e5.Caption = "Snap points to 1 foot";
						e6.Caption = "Snap points to 2 feet";
						e7.Caption = "Snap points to 4 feet";

						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 6;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}


					}
					dRootAdapter.NotifyDataSetChanged();
					App.Settings.Write();
					if (plantPolygon != null)
						plantPolygon.ClearSymbolArray();

				};

				nImageWidthFeet = Convert.ToInt32(this.nBackImageWidth / 6);
				s = "1/32\" ( drawing size is " + nImageWidthFeet.ToString() + "' x " + nImageWidthFeet.ToString() + "' )";
				e3 = new CheckboxElement(s, App.Settings.Scale3, "", 2);
				// Grid size 6 and snap labels of 1 ft, 2 ft and 4 ft. Unchecking it falls through
				// to 1/64" with grid size 3.
				e3.Changed += delegate
				{
					App.Settings.Scale3 = e3.Value;
					if (App.Settings.Scale3)
					{
						App.Settings.Scale1 = App.Settings.Scale2 = App.Settings.Scale4 = false;
						e1.Value = e2.Value = e4.Value = false;

						e5.Caption = "Snap points to 1 foot";
						e6.Caption = "Snap points to 2 feet";
						e7.Caption = "Snap points to 4 feet";
						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 6;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}


					}

					if (!App.Settings.Scale1 && !App.Settings.Scale2 && !App.Settings.Scale3 && !App.Settings.Scale4)
					{
						App.Settings.Scale4 = true;
						e4.Value = true;

						e5.Caption = "Snap points to 2 feet";
						e6.Caption = "Snap points to 4 feet";
						e7.Caption = "Snap points to 8 feet";


						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 3;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}
					}
					dRootAdapter.NotifyDataSetChanged();
					App.Settings.Write();
					if (plantPolygon != null)
						plantPolygon.ClearSymbolArray();

				};

				nImageWidthFeet = Convert.ToInt32(this.nBackImageWidth / 3);
				s = "1/64\" ( drawing size is " + nImageWidthFeet.ToString() + "' x " + nImageWidthFeet.ToString() + "' )";
				e4 = new CheckboxElement(s, App.Settings.Scale4, "", 2);
				// Grid size 3 and snap labels of 2, 4 and 8 ft. Unchecking it wraps around to 1/8"
				// with grid size 24.
				e4.Changed += delegate
				{
					App.Settings.Scale4 = e4.Value;
					if (App.Settings.Scale4)
					{
						App.Settings.Scale1 = App.Settings.Scale2 = App.Settings.Scale3 = false;
						e1.Value = e2.Value = e3.Value = false;

						e5.Caption = "Snap points to 2 foot";
						e6.Caption = "Snap points to 4 feet";
						e7.Caption = "Snap points to 8 feet";
						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 3;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}
					}

					if (!App.Settings.Scale1 && !App.Settings.Scale2 && !App.Settings.Scale3 && !App.Settings.Scale4)
					{
						App.Settings.Scale1 = true;
						e1.Value = true;

						e5.Caption = "Snap points to 3 inches";
						e6.Caption = "Snap points to 6 inches";
						e7.Caption = "Snap points to 1 foot";

						var w = ((HVScrollView)this.View).GetChildAt(0);
						if (w.GetType() == typeof(LayerRelativePlanView))
						{

							if (((LayerRelativePlanView)w).ChildCount > 0)
							{
								Android.Views.View backView = ((LayerRelativePlanView)w).GetChildAt(0);
								if (backView.GetType() == typeof(BackImageView))
								{
									((BackImageView)backView).GridSize = 24;
									backView.Invalidate();
								}
							}
							ResetZoom();
						}

					}
					dRootAdapter.NotifyDataSetChanged();
					App.Settings.Write();
					if (plantPolygon != null)
						plantPolygon.ClearSymbolArray();

				};

				secPlantDB.Add(e1);
				secPlantDB.Add(e2);
				secPlantDB.Add(e3);
				secPlantDB.Add(e4);

				// Initial snap captions follow the saved scale, and the 1/16" text is the default
				// when none of Scale1, Scale3 or Scale4 is set. With Scale3, for example, the
				// three boxes read 1 foot, 2 Feet and 4 Feet.
				Section secSnap = new Section("Grid Snap");
				s = "Snap points to 6 inches";
				if (App.Settings.Scale1)
					s = "Snap points to 3 inches";
				if (App.Settings.Scale3)
					s = "Snap points to 1 Foot";
				if (App.Settings.Scale4)
					s = "Snap points to 2 Feet";
				e5 = new CheckboxElement(s, App.Settings.Snap1, "", 2);
				// The snap boxes keep exactly one option set: checking one clears the other two,
				// and unchecking the active one selects the next (Snap1 → Snap2 → Snap3 → Snap1).
				// These handlers don't notify the adapter.
				e5.Changed += delegate
				{
					App.Settings.Snap1 = e5.Value;
					if (App.Settings.Snap1)
						App.Settings.Snap2 = App.Settings.Snap3 = e6.Value = e7.Value = false;
					
					if (!App.Settings.Snap1 && !App.Settings.Snap2 && !App.Settings.Snap3)
					{
						App.Settings.Snap2 = true;
						e6.Value = true;					
					}					
					App.Settings.Write();
				};

				s = "Snap points to 1 foot";
				if (App.Settings.Scale1)
					s = "Snap points to 6 inches";
				if (App.Settings.Scale3)
					s = "Snap points to 2 Feet";
				if (App.Settings.Scale4)
					s = "Snap points to 4 Feet";
				e6 = new CheckboxElement(s, App.Settings.Snap2, "", 2);
				e6.Changed += delegate
				{
					App.Settings.Snap2 = e6.Value;
					if (App.Settings.Snap2)
						App.Settings.Snap1 = App.Settings.Snap3 = e5.Value = e7.Value = false;
					
					if (!App.Settings.Snap1 && !App.Settings.Snap2 && !App.Settings.Snap3)
					{
						App.Settings.Snap3 = true;
						e7.Value = true;					
					}
					App.Settings.Write();
				};

				s = "Snap points to 2 feet";
				if (App.Settings.Scale1)
					s = "Snap points to 1 foot";
				if (App.Settings.Scale3)
					s = "Snap points to 4 Feet";
				if (App.Settings.Scale4)
					s = "Snap points to 8 Feet";
				e7 = new CheckboxElement(s, App.Settings.Snap3, "", 2);
				e7.Changed += delegate
				{
					App.Settings.Snap3 = e7.Value;
					if (App.Settings.Snap3)
						App.Settings.Snap1 = App.Settings.Snap2 = e5.Value = e6.Value = false;

					if (!App.Settings.Snap1 && !App.Settings.Snap2 && !App.Settings.Snap3)
					{
						App.Settings.Snap1 = true;
						e5.Value = true;
					}						
					App.Settings.Write();
				};

				secSnap.Add(e5);
				secSnap.Add(e6);
				secSnap.Add(e7);

				Section secOptions = new Section("Options");

				// BuildPropertyArray is called only when the option is turned on. Turning it off
				// just redraws the property and house outlines.
				CheckboxElement e11 = new CheckboxElement("Automatically close building and property lines", App.Settings.CloseShape, "", 2);
				e11.Changed += delegate
				{
					App.Settings.CloseShape = e11.Value;
					if (App.Settings.CloseShape)
					{
						BuildPropertyArray(App.Settings.CloseShape);
					}

					if (propertyPolygon != null)
						propertyPolygon.Invalidate();
					if (housePolygon != null)
						housePolygon.Invalidate();

					App.Settings.Write();
				};

				// Dimension text is drawn by the polygon layers, so all four line layers are
				// invalidated to show or hide it.
				CheckboxElement e12 = new CheckboxElement("Always show line dimensions", App.Settings.ShowText, "", 2);
				e12.Changed += delegate
				{
					App.Settings.ShowText = e12.Value;
					if (propertyPolygon != null)
						propertyPolygon.Invalidate();
					if (housePolygon != null)
						housePolygon.Invalidate();
					if (paverPolygon != null)
						paverPolygon.Invalidate();
					if (edgingPolygon != null)
						edgingPolygon.Invalidate();
					App.Settings.Write();

				};

				CheckboxElement e13 = new CheckboxElement("Show metric line dimensions", App.Settings.ShowMetric, "", 2);
				e13.Changed += delegate
				{
					App.Settings.ShowMetric = e13.Value;
					if (propertyPolygon != null)
						propertyPolygon.Invalidate();
					if (housePolygon != null)
						housePolygon.Invalidate();
					if (paverPolygon != null)
						paverPolygon.Invalidate();
					if (edgingPolygon != null)
						edgingPolygon.Invalidate();

					App.Settings.Write();
				};


				// Only the four line layers are redrawn here; the plant layer is not invalidated.
				CheckboxElement e14 = new CheckboxElement("Use simple symbols in smallest scale", App.Settings.UseNoSVG, "", 2);
				e14.Changed += delegate
				{
					App.Settings.UseNoSVG = e14.Value;
					if (propertyPolygon != null)
						propertyPolygon.Invalidate();
					if (housePolygon != null)
						housePolygon.Invalidate();
					if (paverPolygon != null)
						paverPolygon.Invalidate();
					if (edgingPolygon != null)
						edgingPolygon.Invalidate();
					App.Settings.Write();
				};


				secOptions.Add(e11);
				secOptions.Add(e12);
				secOptions.Add(e13);
				secOptions.Add(e14);

				Section secExit = new Section("");

				// Dismisses only if the posted callback has already created the dialog and it is
				// showing. Any exception from Dismiss is ignored.
				Android.Dialog.ButtonElement ButtonExit = new Android.Dialog.ButtonElement("Exit Settings", (o, e) =>
				{
					try
					{
						if (dialog != null)
							if (dialog.IsShowing)
							    dialog.Dismiss();
					}
					catch{}

				});
				secExit.Add(ButtonExit);

				// The section order sets the on-screen order: scale, snap, options, then the exit
				// button.
				root = new RootElement("Drawing Settings") { 
					secPlantDB,
					secSnap,
					secOptions,
					secExit
				};


				// Both the adapter and the list use the fragment view's context, so this needs the
				// view to exist; otherwise the outer catch swallows the failure.
				dRootAdapter = new DialogAdapter(this.View.Context, root);
				lstView = new ListView(this.View.Context) { Adapter = dRootAdapter };

				// Posting defers creating and showing the dialog until after this method has
				// returned.
				this.View.Post(delegate
				{
					dialog = new Android.App.Dialog(this.View.Context, Android.Resource.Style.Theme);
					dialog.SetTitle("Drawing Settings");
					dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
					// Full screen height and 75% of the width, so a 1920-pixel-wide screen gives a
					// 1440-pixel dialog anchored top-left.
					var height = Resources.DisplayMetrics.HeightPixels;

					var width = (int)(Resources.DisplayMetrics.WidthPixels * 0.75f);
					dialog.Window.SetLayout(width, height);
					lstView.SetBackgroundColor(Android.Graphics.Color.Argb(240, 200, 200, 200));
					dialog.SetContentView(lstView);
					dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
					dialog.SetCanceledOnTouchOutside(true);
					dialog.SetCancelable(true);

					// Fires however the dialog closes: the exit button, the back key or a tap
					// outside. Settings are reread before the UI work is queued.
					dialog.DismissEvent += (sender, e) =>
					{
						try
						{
							App.Settings.Read();

							Activity.RunOnUiThread(delegate
							{
								try
								{
									// Leaves the plan view with no drawing mode, pattern mode off
									// and no selected item (index -1).
									this.nDrawMode = DrawModes.noOp;
									this.bPatternMode = false;
									this.nSelectIndex = -1;
									this.bSelect = false;
									if (pop != null)
									{
										pop.ContentView.ClearFocus();
										pop.Update();
									}
									if (popPlant != null)
									{
										popPlant.ContentView.ClearFocus();
										popPlant.Update();
									}
									MainActivity.SetHelpPlanViewBar();
									// Only layers that hold at least one point are redrawn; the
									// plant layer is redrawn whenever it exists.
									if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
										propertyPolygon.Invalidate(); 
									if (housePolygon != null && housePoints != null && housePoints.Count > 0)
										housePolygon.Invalidate();
									if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
										paverPolygon.Invalidate();
									if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
										edgingPolygon.Invalidate();
									if (plantPolygon != null)
										plantPolygon.Invalidate();

									Android.Widget.Toast.MakeText(this.View.Context, "Settings dialog dismissed", Android.Widget.ToastLength.Short).Show();
								}
								catch { }
							});
						}
						catch { }
					};
					dialog.Show();
				});
			}
			catch
			{
			}
		}
		/// <summary>
		/// Shows the plant symbol list, building it only when no dialog is cached. All failures
		/// land in the outer catch, which clears the cache and shows an error toast.
		/// </summary>
		private void PlantDatabaseDialog() //Plants Only
		{
			try
			{
				// A cached dialog that is already showing is left alone. A hidden one is shown
				// again as built, so its rows are not refreshed from dbArray.
				if (plantDBDialog != null)
				{
					if (plantDBDialog.IsShowing)
						return;
				}
				if (plantDBDialog != null)
				{
					if (plantDBDialog.IsShowing == false)
					{
						plantDBDialog.Show();
						return;
					}
				}


				// While in trial, a Company setting equal to App.sMagicPassword, or to that value
				// followed by "+", ends the trial and persists the change.
				if (App.bIsInTrial == true)
				{
					App.Settings.Read();
					if (App.bIsInTrial == true && string.IsNullOrEmpty(App.Settings.Company) == false)
					{
						if (App.Settings.Company == App.sMagicPassword || App.Settings.Company == App.sMagicPassword + "+")
						{
							App.bIsInTrial = false;
							App.Settings.IsInTrial = false;
							App.Settings.Write();
						}
					}
				}
				RootElement SymbolPlantRoot = null;

				// Cleared before building, so a failure partway through leaves nothing cached and
				// the next call builds again.
				plantDBDialog = null;
				DialogAdapter dDBRootAdapter = null;

				Section secPlantDB = new Section("Symbols Assigned To Plants\nSelect Plant from list to Change Symbol");

				// With no dbArray, or no symbol IDs, the method toasts and returns without
				// creating a dialog.
				if (dbArray != null)
				{
					if (dbArray.SymbolID.Count > 0)
					{
						try
						{
							List<int> IDList = new List<int>();
							// ObjectID, SymbolID, Type, SymbolName, Category and SubCategory are
							// parallel lists read at the same index n. A shorter list throws into
							// the inner catch, which keeps the rows already added.
							for (int n = 0; n < dbArray.ObjectID.Count; n++)
							{
								bool bIsColored = false;
								Bitmap bShape = null;
								// Only IDs above 5000000 are tried as SVG resources. Any other ID
								// is overwritten with 1 before the type-based default is chosen.
								if (dbArray.SymbolID[n] > 5000000)
								{
									bShape = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, dbArray.SymbolID[n], 60, 60, ref bIsColored);

								}
								else
								{
									dbArray.SymbolID[n] = 1;
								}
								// When nothing was drawn, types 1, 2 and 3 get a default symbol,
								// and that default is written back into dbArray.SymbolID. For
								// example, type 2 with ID 42 becomes 1 and then shrub_round_2.
								if (bShape == null)
								{
									if (dbArray.Type[n] == 1)
									{
										bShape = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.ApSvc, 60, 60, ref bIsColored);
										dbArray.SymbolID[n] = Resource.Raw.ApSvc;
									}
									else if (dbArray.Type[n] == 2)
									{
										bShape = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.shrub_round_2, 60, 60, ref bIsColored);
										dbArray.SymbolID[n] = Resource.Raw.shrub_round_2;
									}
									else if (dbArray.Type[n] == 3)
									{
										bShape = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.flower_dot_3, 60, 60, ref bIsColored);
										dbArray.SymbolID[n] = Resource.Raw.flower_dot_3;
									}
								}

								// Last fallback for display only: the bitmap is set, but SymbolID
								// keeps whatever value it has, which is 1 when the ID was not
								// above 5000000 and the type is outside 1 to 3.
								if (bShape == null)
									bShape = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, Resource.Raw.ApSvc, 60, 60, ref bIsColored);

								Android.Dialog.ImageStringAccessoryElement image = new ImageStringAccessoryElement(bShape, BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.accessory_symbol), false, null, null);
								image.FontSizeLarge = 16;
								image.FontSizeSmall = 12;
								image.TextTop = dbArray.SymbolName[n];
								image.TextBottom = dbArray.Category[n] + " , " + dbArray.SubCategory[n];
								// nIndex carries the plant's ObjectID and nCategoryID its type;
								// the click handler passes both to the symbol picker.
								image.nIndex = dbArray.ObjectID[n];
								image.sCategory = dbArray.Category[n];
								image.nCategoryID = dbArray.Type[n];

								// Tag holds the symbol ID after any replacement above.
								image.Tag = dbArray.SymbolID[n];

								// Each tap resets nSymbolChangeID to -1, shows a toast on the UI
								// thread, then runs the symbol picker 500 ms later on the view's
								// queue with the plant's name, object ID and type.
								image.Click += delegate(object sender, EventArgs e) {
									nSymbolChangeID = -1;
									Activity.RunOnUiThread(delegate {
										Android.Widget.Toast.MakeText(
											this.View.Context, "Opening Select A Symbol Dialog, please wait...", Android.Widget.ToastLength.Long).Show();
									});

									this.View.PostDelayed(async () => { await AsyncSelectSymbolDialog(image.TextTop, image.nIndex, image.nCategoryID); },500);
								};

								secPlantDB.Add(image);
							}


						}
						catch (Exception ex)
						{
							string s = ex.Message;
							// After the toast, building continues and the dialog shows whatever
							// rows were added before the exception.
							Android.Widget.Toast.MakeText(this.View.Context, "Couldn't list every plant object", Android.Widget.ToastLength.Long).Show();
						}
					}
					else
					{
						Android.Widget.Toast.MakeText(
						this.View.Context, "No Plant Objects Found To Change Symbol.\nGo to the design view and add objects to your Favorties.", Android.Widget.ToastLength.Short).Show();
						    
							
						return;
					}
				}
                else
                {
					Android.Widget.Toast.MakeText(
					this.View.Context, "No Plant Objects Found To Change Symbol.\nGo to the design view and add objects to your Favorties.", Android.Widget.ToastLength.Short).Show();

					return;
				}

				Section secPlantDBExit = new Section("");
				StringElement StringElementExit = new StringElement("Exit", Resource.Layout.dialog_button);
				StringElementExit.FontSize = 28;
				StringElementExit.FontColor = Color.Blue;
				StringElementExit.bCenter = true;
				// Dismisses the cached dialog but keeps it in plantDBDialog, so the next call
				// shows the same instance again.
				StringElementExit.Click += delegate(object sender, EventArgs e)
				{
					try
					{
						if (plantDBDialog != null)
							plantDBDialog.Dismiss();

					}
					catch { }
				};
				secPlantDBExit.Add(StringElementExit);



				// The exit section comes first so the button sits above the plant list.
				SymbolPlantRoot = new RootElement("Plant Symbols") { secPlantDBExit, secPlantDB };

				dDBRootAdapter = new DialogAdapter(this.View.Context, SymbolPlantRoot);
				ListView lvPlantDB = new ListView(this.View.Context) { Adapter = dDBRootAdapter };

				plantDBDialog = new Android.App.Dialog(this.View.Context, Resource.Style.Theme_App_Lite_Dialog);
				plantDBDialog.SetTitle("Plant Symbols");
				plantDBDialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.LightGray));

				// Half the screen width and full height, anchored top-left; a 1920-pixel-wide
				// screen gives 960 pixels.
				int nWidthPlantDB = (int)(Resources.DisplayMetrics.WidthPixels * 0.5f);
				plantDBDialog.Window.SetLayout(nWidthPlantDB, Resources.DisplayMetrics.HeightPixels);
				plantDBDialog.SetContentView(lvPlantDB);
				plantDBDialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
				plantDBDialog.SetCanceledOnTouchOutside(true);
				plantDBDialog.SetCancelable(true);
				plantDBDialog.Show();



			}
			catch 
			{
				// Dropping the reference forces a full rebuild on the next call instead of reusing
				// a dialog in an unknown state.
				plantDBDialog = null;
             Android.Widget.Toast.MakeText(
               this.View.Context, "Can\'t Open Plant Database Dialog", Android.Widget.ToastLength.Long).Show();
            }
        }
    }
}
