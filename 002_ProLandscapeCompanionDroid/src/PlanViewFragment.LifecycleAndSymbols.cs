/*
 * Manages the plan view fragment's lifecycle cleanup, loads the favorite plant symbols, shows the
 * symbol gallery, changes a placed object's symbol and works out edging length and cost.
 * GetSymbolsFromDatabase resets the shared dbArray and fills it on a worker thread through
 * FillSymbolArray. It then seeds the current drawing settings if none are set and can schedule the
 * gallery. ShowSymbolGallery turns dbArray into PlanProduct items with bitmaps and builds the
 * popover once. Its click handlers switch the plan view into plant drawing mode. The Show*Dialog
 * helpers only post work to the UI thread, so awaiting them does not wait for a dialog to finish.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Util;

using ProPresenter;
using MonoCross.Droid;
using SkiaSharp;
using XamSvg;
using PortableStorage;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>
	/// Plan view fragment.
	/// </summary>
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
		/// <summary>
		/// Raises the stop event.
		/// </summary>
		public override void OnStop ()
		{
			// Any exception here is caught and ignored, so base.OnStop still runs after the plant
			// popup is cleared.
			try {
				ClearSelectedButtons ();

				// The popup is dismissed, disposed and set to null, so the null checks in
				// OnDestroyView skip it later.
				if (popPlant != null) {
					popPlant.Dismiss ();
					popPlant.Dispose ();
					popPlant = null;
				}
			}
			catch  {
			}

			base.OnStop ();
		}

		/// <summary>
		/// Raises the activity created event.
		/// </summary>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
		}

		/// <summary>
		/// Raises the resume event.
		/// </summary>
		public override void OnResume ()
		{
			// Selected buttons are cleared on resume as well as on pause and stop, so no tool
			// highlight survives a return to the fragment.
			try {
				ClearSelectedButtons ();
			}
			catch (Exception ex) {
				string s = ex.Message;
			}

			base.OnResume ();
		}

		/// <summary>
		/// Raises the configuration changed event.
		/// </summary>
		/// <param name="p0">P0.</param>
		public override void OnConfigurationChanged (Android.Content.Res.Configuration p0)
		{
			base.OnConfigurationChanged (p0);

			// Sensor landscape is requested on every configuration change. The zoom reset and
			// redraw are posted 500 ms later on the view's queue instead of running at once.
			Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape;
			if (p0.Orientation == Android.Content.Res.Orientation.Landscape) {
				this.View.PostDelayed (() => {
					ResetZoom ();
					this.View.Invalidate ();

				}, 500);
			} 
            else {
				// Any orientation other than landscape gets the same delayed reset, plus a long
				// toast asking for landscape.
				this.View.PostDelayed (() => {
					ResetZoom ();
					this.View.Invalidate ();

					string orientationMessage = "This app is best used in Landscape Orientation";
					Toast.MakeText (this.View.Context, orientationMessage, ToastLength.Long).Show ();

				}, 500);
			}
		}

		/// <summary>
		/// Raises the pause event.
		/// </summary>
		public override void OnPause ()
		{
			try {
				ClearSelectedButtons ();
			}
			catch(Exception ex) {
				string s = ex.Message;
			}

			base.OnPause ();
		}

		/// <summary>
		/// Raises the destroy view event.
		/// </summary>
		public override void OnDestroyView ()
		{
			try {
				// Clearing the activity-wide planView reference and restoring the bar title
				// detaches this fragment from MainActivity before the view goes away.
				MainActivity.planView = null;
				MainActivity._legacybar.Title = "PRO Landscape Companion";

				bIsDirty = false;

				// The two popups are only dismissed while the fragment still has a view. Each is
				// nulled after disposal so a second call does nothing.
				if (this.View != null) {
					if (pop != null) {
						pop.Dismiss ();
						pop.Dispose ();
						pop = null;
					}

					if (popPlant != null) {
						popPlant.Dismiss ();
						popPlant.Dispose ();
						popPlant = null;
					}
				}

				// The gallery popover is torn down only when both it and its list view exist. The
				// list view's drawing cache and the list view itself go first, then the popover.
				if (popover != null && popover.expandableListView != null) {
					popover.expandableListView.DestroyDrawingCache ();
					popover.expandableListView.Dispose ();
					popover.expandableListView = null;

					popover.Dispose ();
					popover = null;
				}
			}
			catch (Exception ex) {
				string s = ex.Message;
			}

			base.OnDestroyView ();
		}

		/// <summary>
		/// Render this instance.
		/// </summary>
		public override void Render ()
		{
		}

		/// <summary>
		/// Async change of plan symbol.
		/// </summary>
		/// <returns>The plan symbol.</returns>
		/// <param name="nObjectID">N object ID.</param>
		/// <param name="nSymbolID">N symbol ID.</param>
		/// <param name="sSymbolName">S symbol name.</param>
		private async Task ChangePlanSymbol(int nObjectID, int nSymbolID, string sSymbolName) {
			// Nothing happens, not even a toast, unless the symbol ID is zero or more and the
			// object ID is positive.
			if (nSymbolID > -1 && nObjectID > 0) {
				try {
					// The database write runs on the thread pool. Any failure there comes back as
					// false, not as an exception.
					bool b = await EditSymbolInDatabase (nObjectID, nSymbolID, sSymbolName);
					if (b) {
						string textMsg = "Symbol selected:\n" + "SymbolID: " + nSymbolID.ToString () + "\n" + "Symbol Name: " + sSymbolName;
						Toast.MakeText (this.View.Context, textMsg, ToastLength.Short).Show ();

						// if it is a plant, update the display bitmap
						if (plantPolygon != null && plantArray != null && plantArray.Points.Count > 0) {
							plantPolygon.ClearSymbolArray ();
							for (int nPlantCount = 0; nPlantCount < plantArray.ObjectID.Count; nPlantCount++) {
                                if (plantArray.SymbolID.Count > nPlantCount) {
                                    if (plantArray.ObjectID[nPlantCount] == nObjectID) {
                                        plantArray.SymbolID[nPlantCount] = nSymbolID;
                                    }
                                }
							}

							// re-add symbols for display
							plantPolygon.AddPointArray (plantArray);
						}
					}

					// dispose of popover
					this.View.Post(() => {
                        if (popover != null && popover.expandableListView != null) {
                            popover.expandableListView.DestroyDrawingCache();
                            popover.expandableListView.Dispose();
                            popover.expandableListView = null;

                            popover.Dispose();
                            popover = null;
                        }
					});
				}
				catch  {
					Toast.MakeText (this.View.Context, "Couldn't change symbol: " + sSymbolName, ToastLength.Long).Show ();
				}
			}
		}

		/// <summary>
		/// Async update of symbol in database
		/// </summary>
		/// <returns>The symbol in database.</returns>
		/// <param name="nObjectID">N object ID.</param>
		/// <param name="nSymbolID">N symbol ID.</param>
		/// <param name="sSymbolName">S symbol name.</param>
		private Task<bool> EditSymbolInDatabase(int nObjectID, int nSymbolID, string sSymbolName) {
			// EditSymbolID takes the name before the symbol ID, unlike this method's parameters.
			Task<bool> task = Task.Run (() => {
				try {
					bool result = ObjectFinder.Instance.EditSymbolID(nObjectID, sSymbolName, nSymbolID);
					return result;
				}
				catch  {
					return false;
				}
			});

			return task;
		}

		/// <summary>
		/// Get the symbol from database.
		/// </summary>
		/// <returns>The symbols from database.</returns>
		/// <param name="bShowDlg">If set to <c>true</c> b show property.</param>
		private async Task GetSymbolsFromDatabase(bool bShowDlg = false) {
			// The existing array is cleared, not replaced, so FillSymbolArray's duplicate check
			// only sees entries from this load.
			if (dbArray == null) {
				dbArray = new DatabaseSymbolArray ();
			}
			else {
				dbArray.ClearArray ();
			}

			bool b = await FillSymbolArray ();
			if (b) {
				// When no object is current (CurrentID below 1), the settings are seeded from the
				// first favorite if its Type is 1, 2 or 3. Otherwise the built-in default with ID
				// 1 is used, for example when the first Type is 4 or the list is empty. The
				// settings are then written.
				if (ProPresenter.App.Settings.CurrentID < 1) {
					if (dbArray.ObjectID.Count > 0) {
						if (dbArray.Type [0] == 1 || dbArray.Type[0] == 2 || dbArray.Type[0] == 3) {
							ProPresenter.App.Settings.DrawType = dbArray.Type [0];
							ProPresenter.App.Settings.CurrentName = dbArray.SymbolName [0];
							ProPresenter.App.Settings.CurrentID = dbArray.ObjectID [0];
							ProPresenter.App.Settings.CurrentSymbolID = dbArray.SymbolID [0];
						}
						else {
							ProPresenter.App.Settings.DrawType = 1;
							ProPresenter.App.Settings.CurrentName = "Apple Serviceberry";
							ProPresenter.App.Settings.CurrentID = 1;
							ProPresenter.App.Settings.CurrentSymbolID = Resource.Raw.ApSvc;
						}
					}
					else {
						ProPresenter.App.Settings.DrawType = 1;
						ProPresenter.App.Settings.CurrentName = "Apple Serviceberry";
						ProPresenter.App.Settings.CurrentID = 1;
						ProPresenter.App.Settings.CurrentSymbolID = Resource.Raw.ApSvc;
					}

					ProPresenter.App.Settings.Write ();
				}
			}
			else {
				Toast.MakeText (this.View.Context, "Couldn't load symbols...", ToastLength.Long).Show ();

				// The explanatory dialog only appears when requested. From API 33 (Tiramisu) the
				// folder is described generically instead of by the app folder name.
				if (bShowDlg) {
					string sFolderName = "'PRO Landscape Companion'";
					if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) {
						sFolderName = "application files folder";
					}

					string sMessageTitle = "Symbols Not Available Without A Favorites File";

					string sMessageBody = "The use of Plan View symbols requires a Favorties.plcf file from Image Editor.\n";
					sMessageBody += "Create a Favorites.plcf in Image Editor and copy to the\n";
					sMessageBody += sFolderName;
					sMessageBody += " or a folder on this device.\n";
					sMessageBody += "After download, go to the Design View and create a new design\n";
					sMessageBody += "to fill the Plan View Symbols library.";

					ProPresenter.App.ShowAlertDialog (sMessageTitle, sMessageBody, false);
				}
			}

			// The gallery opens only when it was requested and loading succeeded. A toast is shown
			// first, then AsyncShowSymbolGallery runs 500 ms later from the view's queue.
			if (bShowDlg && b)  {
				// Show plan symbols popover
				Activity.RunOnUiThread (() => {
					Toast.MakeText (this.View.Context, "Opening Symbol Gallery, please wait...", ToastLength.Long).Show ();
				});
				
				this.View.PostDelayed (async () => {
					await AsyncShowSymbolGallery ();
				}, 500);
			}
		}

		/// <summary>
		/// Fills the symbol array.
		/// </summary>
		/// <returns>The symbol array.</returns>
		private Task<bool> FillSymbolArray()
		{
			// The work runs on the thread pool and any exception returns false. Favorites are
			// de-duplicated by ObjectID with a linear scan, so the first occurrence wins. For
			// example, ObjectIDs 3, 8, 3 add entries for 3 and 8 only.
			Task<bool> task = Task.Run (() => {
				try {
					var al = ObjectFinder.Instance.GetFavoriteObjects ();
					// A null or empty favorites list is treated as a failure. One or more entries
					// fill the array.
					if (al != null && al.Count > 0) {
						try {
							for (int nCount = 0; nCount < al.Count; nCount++) {
								bool bFoundItem = false;
								if (dbArray != null && dbArray.ObjectID.Count > 0) {
									for (int nArrayCount = 0; nArrayCount < dbArray.ObjectID.Count; nArrayCount++) {
										if (dbArray.ObjectID [nArrayCount] == al [nCount].ObjectID) {
											bFoundItem = true;
											break;
										}
									}
								}

								// One value is appended to each of the seven parallel lists, so
								// index n describes the same object in all of them. Filled starts
								// at 0.
								if (dbArray != null && !bFoundItem) {
									dbArray.ObjectID.Add (al [nCount].ObjectID);
									dbArray.SymbolID.Add (al [nCount].SymbolID);
									dbArray.Type.Add (al [nCount].nCategoryID);
									dbArray.SymbolName.Add (al [nCount].Name);
									dbArray.Category.Add (al [nCount].Category);
									dbArray.SubCategory.Add (al [nCount].SubCategory);
									dbArray.Filled.Add (0);
								}
							}
						}
						catch  {
							return false;
						}
					}
					else {
						return false;
					}
				}
				catch  {
					return false;
				}

				return true;
			});

			return task;
		}

		/// <summary>
		/// Asyncs the plant symbol popups.
		/// </summary>
		/// <returns>The select symbol dialog.</returns>
		/// <param name="sSymbol">S symbol.</param>
		/// <param name="nObjectID">N object I.</param>
		/// <param name="nType">N row.</param>
		private async Task AsyncSelectSymbolDialog(string sSymbol, int nObjectID, int nType = 1)
		{
			// Awaiting only waits until the dialog call has been posted to the UI thread, not
			// until the dialog closes.
			bool b = await ShowSelectSymbolDialog (sSymbol, nObjectID, nType);
		}

		/// <summary>
		/// Shows the select symbol dialog.
		/// </summary>
		/// <returns>The select symbol dialog.</returns>
		/// <param name="sSymbol">S symbol.</param>
		/// <param name="nObjectID">N object I.</param>
		/// <param name="nType">N row.</param>
		private Task<bool> ShowSelectSymbolDialog(string sSymbol, int nObjectID, int nType = 1) 
		{
			// True means posting SelectSymbolDialog to the UI thread did not throw. Exceptions
			// inside the dialog code itself are not caught here.
			Task<bool> task = Task.Run (() => {
				try {
					Activity.RunOnUiThread (() => {
						SelectSymbolDialog (sSymbol, nObjectID, nType);
					});
				}
				catch  {
					return false;
				}

				return true;
			});

			return task;
		}

		/// <summary>
		/// Async plant database dialog.
		/// </summary>
		/// <returns>The plant database dialog.</returns>
		private async Task AsyncPlantDatabaseDialog()
		{
			bool b = await ShowPlantDatabaseDialog ();
		}

		/// <summary>
		/// Shows the plant database dialog.
		/// </summary>
		/// <returns>The plant database dialog.</returns>
		private Task<bool> ShowPlantDatabaseDialog() 
		{
			// Same pattern as ShowSelectSymbolDialog: the result only reflects whether
			// PlantDatabaseDialog could be posted.
			Task<bool> task = Task.Run (() => {
				try {
					Activity.RunOnUiThread (() => {
						PlantDatabaseDialog ();
					});
				}
				catch  {
					return false;
				}

				return true;
			});

			return task;
		}

		/// <summary>
		/// Async show symbol gallery.
		/// </summary>
		/// <returns>The show symbol gallery.</returns>
		private async Task AsyncShowSymbolGallery()
		{
			bool b = await ShowGalleryDialog ();
		}

		/// <summary>
		/// Shows the gallery dialog task.
		/// </summary>
		/// <returns>The gallery dialog.</returns>
		private Task<bool> ShowGalleryDialog() 
		{
			// The result only reflects whether ShowSymbolGallery could be posted to the UI thread.
			Task<bool> task = Task.Run (() => {
				try {
					Activity.RunOnUiThread (() => {
						ShowSymbolGallery ();
					});
				}
				catch  (Exception ex) {
					string s = ex.Message;
					return false;
				}

				return true;
			});

			return task;
		}
							
		/// <summary>
		/// Shows the symbol gallery.
		/// </summary>
		public void ShowSymbolGallery() {
			// With no symbols loaded, the load runs with bShowDlg true and this call returns. A
			// successful load schedules a new gallery call that then finds the symbols. The second
			// check reports a load that left the array empty.
			if (dbArray == null || dbArray.SymbolID.Count < 1) {
				this.View.Post (async () => {
					try {
						await GetSymbolsFromDatabase (true);
						if (dbArray == null || dbArray.SymbolID.Count < 1) {
							Toast.MakeText(this.View.Context, "Couldn't open symbol gallery - nothing in database\nAdd objects to database in Design view.", ToastLength.Long).Show ();
						}
					}
					catch  {
						Toast.MakeText(this.View.Context, "Couldn't open symbol gallery...", ToastLength.Long).Show ();
					}
				});

				return;
			}

			// The popover and its item list are built only on the first call. Later calls reuse
			// it, and the list shows the symbols loaded at that time.
			if (popover == null) {
				// initiate popover
				DisplayMetrics displayMetrics = Resources.DisplayMetrics;
				int nWidth = (int) (displayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
				int nHeight = (int) (displayMetrics.HeightPixels / Resources.DisplayMetrics.Density);

				// The sizes below use the display's raw pixel width and height.
				nWidth = displayMetrics.WidthPixels;
				nHeight = displayMetrics.HeightPixels;

				List<PlanProduct> ppArray = new List<PlanProduct>();
				// Gallery items are built from every loaded symbol.
				if (dbArray != null && dbArray.SymbolID.Count > 0) {
					try {
						for (int nCount = 0; nCount < dbArray.SymbolID.Count; nCount++) {
							PlanProduct pp = new PlanProduct ();
							pp.Category = dbArray.Category [nCount];
							pp.Name = dbArray.SymbolName [nCount];
							pp.Subcategory = dbArray.SubCategory [nCount];
							pp.nCategoryID = dbArray.Type [nCount];
							pp.nSymbolID = dbArray.SymbolID [nCount];
							pp.nObjectID = dbArray.ObjectID [nCount];

							bool bSvgDoc = false;

							// native too big for popup - scale down
							fGalleryBitmapSize = (float)(nHeight * 0.1375);
							Bitmap bitmap = null;
							// Only symbol IDs above 1000 are rendered directly. Otherwise, or if
							// rendering gives no bitmap, a default for the type is used (1, 2 or
							// 3), with ApSvc as the last fallback. nSymbolID is replaced by the
							// resource actually rendered.
							if (dbArray.SymbolID [nCount] > 1000) {
								bitmap = SvgFactory.GetBitmap (this.View.Context.Resources, dbArray.SymbolID [nCount], (int)fGalleryBitmapSize, (int)fGalleryBitmapSize, ref bSvgDoc);
							}

							if (bitmap == null) {
								if (dbArray.Type [nCount] == 1) {
									bitmap = SvgFactory.GetBitmap (this.View.Context.Resources, Resource.Raw.ApSvc, (int)fGalleryBitmapSize, (int)fGalleryBitmapSize, ref bSvgDoc);
									pp.nSymbolID = Resource.Raw.ApSvc;
								}
								else if (dbArray.Type [nCount] == 2) {
									bitmap = SvgFactory.GetBitmap (this.View.Context.Resources, Resource.Raw.shrub_round_2, (int)fGalleryBitmapSize, (int)fGalleryBitmapSize, ref bSvgDoc);
									pp.nSymbolID = Resource.Raw.shrub_round_2;
								}
								else if (dbArray.Type [nCount] == 3) {
									bitmap = SvgFactory.GetBitmap (this.View.Context.Resources, Resource.Raw.flower_dot_3, (int)fGalleryBitmapSize, (int)fGalleryBitmapSize, ref bSvgDoc);
									pp.nSymbolID = Resource.Raw.flower_dot_3;
								}
							}

							if (bitmap == null) {
								bitmap = SvgFactory.GetBitmap (this.View.Context.Resources, Resource.Raw.ApSvc, (int)fGalleryBitmapSize, (int)fGalleryBitmapSize, ref bSvgDoc);
								pp.nSymbolID = Resource.Raw.ApSvc;
							}

							if (bitmap != null) {
								pp.Image = bitmap;
							}

							ppArray.Add (pp);
						}
					}
					catch (Exception ex) {
						string s = ex.Message;
					}
				}

				popover = new PlanPopoverExpandableListView(this.View.Context, this);
				popover.GetData(ppArray, (int) fGalleryBitmapSize);

				nViewHeight = nHeight;
				float fYOffset = MainActivity._legacybar.Height;

				// The gallery is 27.5% of the screen width, for example 1920 px gives 528 px. It
				// spans the full height and is anchored at the top left.
				fGalleryWidth = (float)(nWidth * 0.275);
				popover.PopoverSize = new Rect(0, 0, (int)fGalleryWidth, nViewHeight);
				popover.arrow = PlanPopover.Arrow.Up;
				popover.Window.Attributes.Alpha = 15;
				popover.Window.Attributes.Gravity = GravityFlags.Left | GravityFlags.Top;
				popover.Window.SetLayout ((int)fGalleryWidth, nViewHeight);
				popover.Window.SetBackgroundDrawableResource (Resource.Drawable.background_with_shadow_new);

				popover.Window.Attributes.X = 0;
				popover.Window.Attributes.Y = 0;

				popover.SetCanceledOnTouchOutside(true);
				popover.SetCancelable(true);

				// A long press selects the product and sets tree, shrub or flower mode by
				// category. It switches to pattern plant drawing, dismisses the gallery and resets
				// zoom on the UI thread, and places the product at 0,0 through AddGalleryObject.
				popover.expandableListView.ItemLongClick += (sender, e) => {
					try {
						PlanProduct pp = null;
						if(popover.iela != null) {
							pp = popover.iela.GetSelectedProduct();
						}
									                   
						if(pp != null) {
							string sName = pp.Name;
							if(!String.IsNullOrEmpty(pp.Subcategory))
								sName += System.Environment.NewLine + pp.Subcategory;

							Toast.MakeText(this.View.Context, sName, ToastLength.Long).Show();

							// This assumes the fragment's view is an HVScrollView whose first
							// child is the plan layer. Anything else is skipped or caught below.
							View view = ((HVScrollView)this.View).GetChildAt(0);
							if(view != null && view.GetType() == typeof(LayerRelativePlanView)) {
								if(pp.nCategoryID == 1) {
									SetTreeMode(pp);								                       
								}

								if(pp.nCategoryID == 2) {
									SetShrubMode(pp);								                       
								}

								if(pp.nCategoryID == 3) {
									SetFlowerMode(pp);								                       
								}

								nDrawMode = DrawModes.plantDraw;
								bPatternMode = true;

								Activity.RunOnUiThread(() => {
									popover.Dismiss();
									ResetZoom();

									MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
									MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
								});

								((LayerRelativePlanView)view).AddGalleryObject(0, 0, pp);
							}
						}
					} 
					catch (Exception ex) {
						string s = ex.Message;
					}
				};

				// A short tap sets the same drawing mode as a long press but places no object and
				// leaves the zoom as it is.
				popover.expandableListView.ChildClick += (sender, e) => {
					try {
						PlanProduct pp = null;
						if(popover.iela != null) {
							pp = popover.iela.GetSelectedProduct();
						}

						if(pp != null) {
							string sName = pp.Name;
							if(!String.IsNullOrEmpty(pp.Subcategory))
								sName += System.Environment.NewLine + pp.Subcategory;

							Toast.MakeText(this.View.Context, sName, ToastLength.Long).Show();

							View view = ((HVScrollView)this.View).GetChildAt(0);
							// The X limit is the gallery width plus one and a half image widths,
							// for example 528 + 165 + 82 = 775 with integer halving.
							float fMaxX = fGalleryWidth + pp.Image.Width + (pp.Image.Width / 2);
							if (fMaxX < fGalleryWidth) {
								fMaxX = fGalleryWidth + 60;
							}

							// Y starts at the tapped row plus half the image height. It is kept at
							// least 60 px below the bar height and at least the image height plus
							// 60 above nViewHeight. For example, a height of 1000 and an image of
							// 165 cap it at 775.
							float fMaxY = e.ClickedView.GetY() + popover.Window.Attributes.Y + (pp.Image.Height / 2);

							if (fMaxY < (fYOffset + 60)) {
								fMaxY = fYOffset + 60;
							}

							if ((fMaxY + pp.Image.Height + 60) > nViewHeight) {
								fMaxY = nViewHeight - (pp.Image.Height + 60);
							}

							if(view != null && view.GetType() == typeof(LayerRelativePlanView)) {
								if(pp.nCategoryID == 1) {
									SetTreeMode(pp);								                       
								}

								if(pp.nCategoryID == 2) {
									SetShrubMode(pp);								                       
								}

								if(pp.nCategoryID == 3) {
									SetFlowerMode(pp);								                       
								}

								nDrawMode = DrawModes.plantDraw;
								bPatternMode = true;

								Activity.RunOnUiThread(() => {
									popover.Dismiss();
									MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
									MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
								});
							}
						}
					} 
					catch (Exception ex) {
						string s = ex.Message;
					}
				};
			}

			if (popover != null) {
				// Calling this while the popover is showing dismisses it, so the gallery command
				// toggles.
				if (popover.Window.IsFloating || popover.Window.IsActive) {
					popover.Dismiss ();
					return;
				}

                // nPopupHeight falls back to the screen height minus the status and action bar
                // heights when MainActivity has no height. nCurrentHeight starts at 0, so the
                // status bar lookup below always runs.
                int nPopupHeight = MainActivity.nViewHeight;
                int nCurrentHeight = 0;
                if (nPopupHeight <= 0) {
                    int nStatusBarHeight = 0;
                    int nActionBarHeight = 0;
                    int nNavigationBarHeight = 0;

                    // The status bar height comes from the platform dimen resource and stays 0
                    // when that resource is not found.
                    int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId > 0)
                    {
                        nStatusBarHeight = Resources.GetDimensionPixelSize(resourceId);
                        nActionBarHeight = Resources.DisplayMetrics.HeightPixels;
                        nNavigationBarHeight = nActionBarHeight - nStatusBarHeight;
                    }

                    nPopupHeight = (int)((float)nNavigationBarHeight - (float)MainActivity._legacybar.Height);
                }

                if (nCurrentHeight <= 0) {
                    int nStatusBarHeight2 = 0;
                    int resourceId2 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId2 > 0) {
                        nStatusBarHeight2 = Resources.GetDimensionPixelSize(resourceId2);
                    }

                    nCurrentHeight = nStatusBarHeight2;
                }

                popover.Window.SetBackgroundDrawableResource (Resource.Drawable.background_with_shadow_new);
				popover.expandableListView.Alpha = 1f;
                // nViewHeight is refreshed to the fragment's height before showing, because the
                // tap handler clamps against this field.
                nViewHeight = this.View.Height;

				popover.Window.SetLayout ((int)fGalleryWidth, this.View.Height);
				// The popover sits just below the bar and status bar, for example 56 + 24 = 80 px
				// from the top.
				popover.Window.Attributes.Y = MainActivity._legacybar.Height + nCurrentHeight;
				popover.Show ();
			}
		}

		/// <summary>
		/// Asyncs the show instant proposal dialog.
		/// </summary>
		/// <returns>The instant proposal.</returns>
		private async Task AsyncShowInstantProposal() {
			// As with the other wrappers, this only waits until ShowInstantProposal has been
			// posted.
			bool b = await ShowPriceQuoteDialog ();
		}
			                
		/// <summary>
		/// Shows the instant proposal quote dialod task.
		/// </summary>
		/// <returns>The instant proposal dialog..</returns>
		private Task<bool> ShowPriceQuoteDialog() 
		{
			Task<bool> task = Task.Run (() => {
				try {
					Activity.RunOnUiThread (() => {
						ShowInstantProposal ();
					});
				}
				catch (Exception ex) {
					string s = ex.Message;
					return false;
				}

				return true;
			});

			return task;
		}

		/// <summary>
		/// Gets the edging total.
		/// </summary>
		/// <returns>The edging total.</returns>
		/// <param name="fTotal">F total.</param>
		private string GetEdgingTotal(out double fTotal) {
			// get line feet / meter
			if(edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0) {
				// Edging is stored as strokes separated by (-1,-1) markers. For example A, B,
				// (-1,-1), C, D splits into [A,B] and [C,D]. A marker in the last position does
				// not start a new stroke.
				float fTmpTotal = 0;

				// divide edging points into segments
				if(edgingPoints.Count > 0) {
					List<PointArray> edgingLineArrays = new List<PointArray>();
					PointArray edgingArray = new PointArray();

					for(int nCount = 0; nCount < edgingPoints.Count; nCount++) {
						if (edgingPoints [nCount].X == -1 && edgingPoints [nCount].Y == -1 && nCount < edgingPoints.Count - 1) {
							PointArray tempArray = new PointArray ();

							for (int nArrayCount = 0; nArrayCount < edgingArray.Points.Count; nArrayCount++) {
								tempArray.Points.Add (edgingArray.Points [nArrayCount]);
							}

							edgingLineArrays.Add (tempArray);
							// The points are copied first because edgingArray is reused for the
							// next stroke.
							edgingArray.Points.RemoveRange (0, edgingArray.Points.Count);
						}
						else {
							if (edgingPoints [nCount].X != -1 && edgingPoints [nCount].Y != -1) {
								edgingArray.Points.Add (edgingPoints [nCount]);
							}

							if (nCount == edgingPoints.Count - 1) {
								edgingLineArrays.Add (edgingArray);
							}
						}
					}

					fTmpTotal = 0;
					List<Android.Graphics.Point> spline = new List<Android.Graphics.Point>();
					List<List<Android.Graphics.Point>> spPoints = new List<List<Android.Graphics.Point>>();
					spPoints.Clear();

					// step through line arrays
					spline.Clear();
					for(int nCount = 0; nCount < edgingLineArrays.Count; nCount++) {
						// Each stroke is smoothed by createSplinePath with 20 before measuring, so
						// the length follows the curve and not the raw clicks.
						edgingPolygon.createSplinePath(20, edgingLineArrays[nCount].Points, out spline);
						spPoints.Add(spline);
					}

					// step through all points and calculate the distance
					for(int nSplineCount = 0; nSplineCount < spPoints.Count; nSplineCount++) {
						float fSplineTotal = 0;
						for(int nCount = 0; nCount < spPoints[nSplineCount].Count - 1; nCount++) {
							Android.Graphics.Point p1 = spPoints[nSplineCount][nCount];
							if(p1.X != -1 || p1.Y != -1) {
								Android.Graphics.Point p2 = spPoints[nSplineCount][nCount + 1];
								if(p2.X != -1 || p2.Y != -1) {
									float fXdiff = (float)(p1.X - p2.X);
									float fYdiff = (float)(p1.Y - p2.Y);

									// Consecutive spline points add their straight-line pixel
									// distance. A pair is skipped only when a point is exactly
									// (-1,-1).
									fSplineTotal += (float)Math.Sqrt((double)((fXdiff * fXdiff) + (fYdiff * fYdiff)));
								}
							}
						}

						fTmpTotal += fSplineTotal;
					}
				}

				// With no measured length the figure stays 0 and the length text stays empty, so
				// only the price part is returned.
				string sRoll = string.Empty;
				float fEdgingTotal = 0;
				if(fTmpTotal > 0) {
					// get scale
					float fScale = 12f;
					if(ProPresenter.App.Settings.Scale1)
						fScale = 24;
					else if(ProPresenter.App.Settings.Scale3)
						fScale = 6;
					else if(ProPresenter.App.Settings.Scale4)
						fScale = 3;

					fTmpTotal = (float)(fTmpTotal / fScale);
					fEdgingTotal = (float)Math.Round(fTmpTotal, 1);
					sRoll = fEdgingTotal.ToString() + "'";

					if(ProPresenter.App.Settings.ShowMetric) {
						fTmpTotal = fTmpTotal * 0.3048f;
						fEdgingTotal = (float)Math.Round(fTmpTotal, 1);

						sRoll = fEdgingTotal.ToString() + "m";
					}
				}

				string sCost = String.Format("{0}", fEdgingTotal);
				string sUnitMeasurement = "linear foot";

				if(ProPresenter.App.Settings.ShowMetric) {
					sUnitMeasurement = "linear meter";
				}

				string sPricePerUnit = string.Format("{0:0.00}", 0.50);
				if (!String.IsNullOrEmpty (ProPresenter.App.Settings.EdgingPrice)) {
					sPricePerUnit = ProPresenter.App.Settings.EdgingPrice;
				}

				string sTotal = sRoll;
				double dEdging = Convert.ToDouble (fEdgingTotal);
				double dPrice = Convert.ToDouble (sPricePerUnit);
				string sCurr = String.Format("{0:C}", dPrice);

				sTotal += " @ " + sCurr + " " + sUnitMeasurement;

				// The cost uses the rounded length, for example 15.2 × 0.50 = 7.6.
				fTotal = (double)(dEdging * Convert.ToDouble(sPricePerUnit));
				return sTotal;
			}

			// Without an edging polygon or points, the cost is 0 and the text is empty.
			fTotal = 0;
			return string.Empty;
		}
	}
}
