/*
 * Builds the plan screen's two floating tool columns and shows them over the canvas each time the
 * fragment starts. OnStart sizes the icons from the display width. It then builds the main column
 * (five layer buttons, then open, save, send and settings buttons) and the plant column (symbol
 * gallery, plant database, current symbol, price quote). Each column is a DialogAdapter list view
 * inside a PopupWindow, built only while its field is still null. The layer buttons share
 * nDrawMode, bPatternMode, nSelectIndex and bSelect with the canvas code, and at most one layer is
 * selected at a time. After a short delay both popups are placed below the status bar and
 * LegacyBar, and the symbols are loaded from the database in the background.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Dialog;
using MonoCross.Droid;
using ProPresenter;


namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        #region Android Lifetycle

        // app resume
        public override void OnStart()
        {
            // Runs on every start of the fragment, not only the first. The popups are built once
            // and reused, while the mode fields are reset at the end of every call. The base call
            // comes first, as Android requires for lifecycle overrides.
            base.OnStart();

            // Publishes this fragment through MainActivity's static planView field, where other
            // code can reach the active plan view.
            MainActivity.planView = this;

            // Starts with the help version of the bar. The layer handlers switch to SetPlanViewBar
            // when a layer is selected and back to this one when it is unselected.
            MainActivity.SetHelpPlanViewBar();

            // Settings are read before any handler can run, because the plant handler tests
            // CurrentID and the current-symbol button shows CurrentName from these values.
            ProPresenter.App.Settings.Read();


            // The icon size is 4.2 percent of the screen width, truncated. A 1920 px wide display
            // gives 80 px, and ntWidth adds 10 px for a popup width of 90 px.
            int i50x50 = (int)(Resources.DisplayMetrics.WidthPixels * .042);
            int ntWidth = i50x50 + 10;
            // This is 0.86 percent of the width, 16 px on a 1920 px display. Tall, dense screens
            // add 6 more further down.
            int i50Border = (int)(Resources.DisplayMetrics.WidthPixels * .0086);

            // The left offset is 2 percent of the width, 38 px at 1920. The delayed show block
            // resets it to 0 before placing the toolbar.
            int nX = (int)(Resources.DisplayMetrics.WidthPixels * .02);
            // Starts at 0 and is filled with the status bar height further down, so both popups
            // are placed beneath the status bar.
            int nY = 0;
            int nIconAdjust = 0;
            // Small but dense screens, at most 720 px tall with a density of 2.0 or more, get
            // icons 10 px smaller. An 80 px icon becomes 70 px in every ImageElement below.
            if (Resources.DisplayMetrics.HeightPixels <= 720 && Resources.DisplayMetrics.Density >= 2.0)
            {
                nIconAdjust = 10;
            }

            // The main toolbar is built only while pop is null. A later OnStart reuses the same
            // popup, elements and click handlers instead of adding them again.
            if (pop == null)
            {
                // setup toolbar
                Section sec = new Section();

                // draw property line
                ImageView Pic2 = new ImageView(View.Context);

                // Each layer button is an ImageView wrapped in an ImageElement sized to the square
                // icon size, then added to the Section that becomes the toolbar list.
                Pic2.SetImageResource(Resource.Drawable.PropertyLineV2);

                // ePropertyLine is a field rather than a local because every other layer handler
                // reads and clears its IsSelected flag.
                ePropertyLine = new ImageElement(Pic2, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);

                sec.Add(ePropertyLine);

                // Property layer toggle. A first tap selects it, clears the other four layers and
                // picks propDraw for an empty outline or propEdit when points exist. A second tap
                // returns to noOp. On both paths any selected point is dropped first.
                ePropertyLine.Click += delegate (object sender, EventArgs e)
                {
                    // mode & record current pattern
                    nSelectIndex = -1;
                    // bSelect goes false together with nSelectIndex -1, so no point stays selected
                    // after the layer changes.
                    bSelect = false;

                    // IsSelected holds the toggle state. It is always set together with
                    // SelectButton or UnSelectButton, here and in every other handler, so the
                    // stored flag and the button stay in step.
                    if (!ePropertyLine.IsSelected)
                    {
                        ePropertyLine.IsSelected = true;
                        ePropertyLine.SelectButton();

                        // Clearing the other four buttons keeps a single layer active. Each layer
                        // handler repeats this for every layer but its own.
                        if (eHouseLine.IsSelected)
                        {
                            eHouseLine.IsSelected = false;
                            eHouseLine.UnSelectButton();
                        }

                        if (ePlant.IsSelected)
                        {
                            ePlant.IsSelected = false;
                            ePlant.UnSelectButton();
                        }

                        if (ePaverLine.IsSelected)
                        {
                            ePaverLine.IsSelected = false;
                            ePaverLine.UnSelectButton();
                        }

                        if (eEdgingLine.IsSelected)
                        {
                            eEdgingLine.IsSelected = false;
                            eEdgingLine.UnSelectButton();
                        }

                        // Draw mode is the default, and the next test switches to edit when the
                        // layer already has points. For example, an outline with 4 points opens in
                        // propEdit.
                        nDrawMode = DrawModes.propDraw;

                        if (propertyPoints != null && propertyPoints.Count > 0)
                        {
                            nDrawMode = DrawModes.propEdit;
                            // The _g icon pair goes with a layer that has points and the _r pair
                            // with an empty one. Every layer handler updates the same two menu
                            // items, Undo and Clear.
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_g);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_clear_playlist_g);
                        }
                        else
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
                        }

                        
                        // bPatternMode marks that a layer is active. pop.Update then re-applies
                        // the popup's current settings while it is shown.
                        bPatternMode = true;
                        pop.Update();

                        // The plan bar replaces the help bar while a layer is active.
                        MainActivity.SetPlanViewBar();

                        if (propertyPoints != null && propertyPoints.Count > 0)
                        {
                            // The toast uses the same point-count test as the mode choice, so its
                            // text matches the mode just set: edit for an existing outline, draw
                            // for a new one.
                            Toast.MakeText(View.Context, "Edit mode selected\nSelect the draw mode icon to add property lines", ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(View.Context, "Touch canvas to draw or edit a property line\nSelect icon again to exit property line layer", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        // Unselecting returns to noOp with bPatternMode false and the help bar.
                        // This is the same state OnStart ends in.
                        ePropertyLine.IsSelected = false;
                        ePropertyLine.UnSelectButton();
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(View.Context, "Property line layer unselected", ToastLength.Short).Show();
                    }

                    // Click handlers run on the UI thread, so this block runs at once, after the
                    // mode change. The plant column is shown only while the plant layer is
                    // selected, focus leaves the toolbar, and the layer polygons are invalidated
                    // so they redraw with the new state.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            HidePlantTools();
                        }

                        // Clearing focus on the list view keeps the toolbar from holding focus
                        // after a tap.
                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            // Outline layers are invalidated only when their polygon exists and
                            // has at least one point, so an empty layer is not redrawn.
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        // plantPolygon has no point-count test, so it redraws whenever it exists,
                        // even with an empty plantArray.
                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });
                };

                // draw house line
                ImageView Pic4 = new ImageView(View.Context);
                // House layer button, built like the property button and added to the same
                // Section.
                Pic4.SetImageResource(Resource.Drawable.HouseLineV2);
                eHouseLine = new ImageElement(Pic4, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);

                sec.Add(eHouseLine);

                // House layer toggle, following the property pattern with houseDraw and houseEdit
                // chosen from housePoints. Selecting it clears the property, plant, paver and
                // edging buttons.
                eHouseLine.Click += delegate (object sender, EventArgs e)
                {
                    // mode & record current pattern
                    nSelectIndex = -1;
                    // Any point selected in another layer is dropped before the mode changes.
                    bSelect = false;

                    if (!eHouseLine.IsSelected)
                    {

                        eHouseLine.IsSelected = true;
                        eHouseLine.SelectButton();

                        if (ePropertyLine.IsSelected)
                        {
                            ePropertyLine.IsSelected = false;
                            ePropertyLine.UnSelectButton();
                        }

                        if (ePlant.IsSelected)
                        {
                            ePlant.IsSelected = false;
                            ePlant.UnSelectButton();
                        }

                        if (ePaverLine.IsSelected)
                        {
                            ePaverLine.IsSelected = false;
                            ePaverLine.UnSelectButton();
                        }

                        if (eEdgingLine.IsSelected)
                        {
                            eEdgingLine.IsSelected = false;
                            eEdgingLine.UnSelectButton();
                        }

                        // With housePoints null or empty the layer opens in houseDraw. Any point
                        // at all switches it to houseEdit and the _g icons.
                        nDrawMode = DrawModes.houseDraw;

                        if (housePoints != null && housePoints.Count > 0)
                        {
                            nDrawMode = DrawModes.houseEdit;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_g);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_clear_playlist_g);
                        }
                        else
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
                        }

                        
                        bPatternMode = true;
                        // bPatternMode and the popup update are set the same way in all five layer
                        // handlers.
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        // The same count test picks the edit or draw hint.
                        if (housePoints != null && housePoints.Count > 0)
                        {
                            Toast.MakeText(View.Context, "Edit mode selected\nSelect the draw mode icon to add house shapes", ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(View.Context, "Touch canvas to draw or edit a house shell\nSelect icon again to exit house shell layer", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        eHouseLine.IsSelected = false;
                        eHouseLine.UnSelectButton();
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        // Unselecting the house layer leaves every layer off, so the canvas
                        // returns to noOp.
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(View.Context, "House shell layer unselected", ToastLength.Short).Show();
                    }

                    // This is the same refresh as the other layer buttons. The plant column is
                    // hidden here unless ePlant is selected.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            HidePlantTools();
                        }

                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });
                };

                // draw plant
                ImageView Pic3 = new ImageView(View.Context);
                // Plant layer button. Unlike the outline layers, its points live in
                // plantArray.Points, and its selection also controls the plant tool column.
                Pic3.SetImageResource(Resource.Drawable.PlantOutlineV2);
                ePlant = new ImageElement(Pic3, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(ePlant);

                // Plant toggle. Edit mode needs both a plantPolygon and at least one point in
                // plantArray. Otherwise plantDraw is chosen and a default symbol may be stored.
                ePlant.Click += delegate (object sender, EventArgs e)
                {
                    // mode & record current pattern
                    nSelectIndex = -1;
                    bSelect = false;

                    if (!ePlant.IsSelected)
                    {
                        ePlant.IsSelected = true;
                        ePlant.SelectButton();

                        if (ePropertyLine.IsSelected)
                        {
                            ePropertyLine.IsSelected = false;
                            ePropertyLine.UnSelectButton();
                        }

                        if (eHouseLine.IsSelected)
                        {
                            eHouseLine.IsSelected = false;
                            eHouseLine.UnSelectButton();
                        }

                        if (ePaverLine.IsSelected)
                        {
                            ePaverLine.IsSelected = false;
                            ePaverLine.UnSelectButton();
                        }

                        if (eEdgingLine.IsSelected)
                        {
                            eEdgingLine.IsSelected = false;
                            eEdgingLine.UnSelectButton();
                        }

                        nDrawMode = DrawModes.plantDraw;

                        // For example, a plantPolygon with an empty plantArray.Points gives
                        // plantDraw, the _r icons and the default-symbol check below.
                        if (plantPolygon != null && plantArray != null && plantArray.Points.Count > 0)
                        {
                            nDrawMode = DrawModes.plantEdit;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_g);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_clear_playlist_g);
                        }
                        else
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
                            // When no symbol has been chosen yet (CurrentID below 1), a default
                            // symbol is stored: ID 1, DrawType 1, a name and the ApSvc raw
                            // resource. This sets a drawing symbol for a new plant layer, and it
                            // runs only in the empty-layer branch.
                            if (ProPresenter.App.Settings.CurrentID < 1)
                            {
                                ProPresenter.App.Settings.DrawType = 1;
                                ProPresenter.App.Settings.CurrentName = "Apple Serviceberry";
                                ProPresenter.App.Settings.CurrentID = 1;
                                ProPresenter.App.Settings.CurrentSymbolID = Resource.Raw.ApSvc;
                                // Write comes after all four assignments, so they are saved
                                // together.
                                ProPresenter.App.Settings.Write();
                            }
                        }

                        
                        bPatternMode = true;
                        // After this update the plant refresh below shows the plant column,
                        // because ePlant is now selected.
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (plantPolygon != null && plantArray != null && plantArray.Points.Count > 0)
                        {
                            // The hint differs from the outline layers: in edit mode it points the
                            // user to the draw icon to add more symbols.
                            Toast.MakeText(View.Context, "Edit mode selected\nSelect the draw mode icon to add plant symbols", ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(View.Context, "Touch canvas to draw or edit a plant object\nSelect icon again to exit plant layer", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ePlant.IsSelected = false;
                        ePlant.UnSelectButton();
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        // Unselecting the plant layer also hides the plant column in the refresh
                        // that follows.
                        Toast.MakeText(View.Context, "Plant layer unselected", ToastLength.Short).Show();
                    }

                    // Here the refresh shows the plant column after a selecting tap and hides it
                    // after an unselecting one.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            HidePlantTools();
                        }

                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });
                };

                // draw paver line
                ImageView Pic5 = new ImageView(View.Context);

                // Paver layer button, shown with the HardscapeV2 drawable.
                Pic5.SetImageResource(Resource.Drawable.HardscapeV2);
                ePaverLine = new ImageElement(Pic5, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(ePaverLine);

                // Paver toggle, with paverDraw and paverEdit chosen from paverPoints. It clears
                // the property, house, plant and edging buttons.
                ePaverLine.Click += delegate (object sender, EventArgs e)
                {
                    // mode & record current pattern
                    nSelectIndex = -1;
                    bSelect = false;

                    if (!ePaverLine.IsSelected)
                    {
                        ePaverLine.IsSelected = true;
                        ePaverLine.SelectButton();

                        if (ePropertyLine.IsSelected)
                        {
                            ePropertyLine.IsSelected = false;
                            ePropertyLine.UnSelectButton();
                        }

                        if (eHouseLine.IsSelected)
                        {
                            eHouseLine.IsSelected = false;
                            eHouseLine.UnSelectButton();
                        }

                        if (ePlant.IsSelected)
                        {
                            ePlant.IsSelected = false;
                            ePlant.UnSelectButton();
                        }

                        if (eEdgingLine.IsSelected)
                        {
                            eEdgingLine.IsSelected = false;
                            eEdgingLine.UnSelectButton();
                        }

                        // An empty or null paverPoints keeps paverDraw, and a single point is
                        // enough for paverEdit.
                        nDrawMode = DrawModes.paverDraw;
                        if (paverPoints != null && paverPoints.Count > 0)
                        {
                            nDrawMode = DrawModes.paverEdit;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_g);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_clear_playlist_g);
                        }
                        else
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
                        }

                        
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        // The same count test picks the edit or draw hint.
                        if (paverPoints != null && paverPoints.Count > 0)
                        {
                            Toast.MakeText(View.Context, "Edit mode selected\nSelect the draw mode icon to add paver shapes", ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(View.Context, "Touch canvas to draw or edit a paver line\nSelect icon again to exit paver layer", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        ePaverLine.IsSelected = false;
                        ePaverLine.UnSelectButton();
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(View.Context, "Paver layer unselected", ToastLength.Short).Show();
                    }

                    // The standard refresh: plant column visibility, focus, then redraw of the
                    // non-empty layers.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            HidePlantTools();
                        }

                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });
                };

                // draw edging line
                ImageView Pic6 = new ImageView(View.Context);

                // Edging layer button, the last of the five mutually exclusive layer toggles.
                Pic6.SetImageResource(Resource.Drawable.EdgingLineV2);
                eEdgingLine = new ImageElement(Pic6, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(eEdgingLine);

                // Edging toggle, with edgeDraw and edgeEdit chosen from edgingPoints. It clears
                // the other four layer buttons.
                eEdgingLine.Click += delegate (object sender, EventArgs e)
                {
                    // mode & record current pattern
                    nSelectIndex = -1;
                    bSelect = false;

                    if (!eEdgingLine.IsSelected)
                    {
                        eEdgingLine.IsSelected = true;
                        eEdgingLine.SelectButton();

                        if (ePropertyLine.IsSelected)
                        {
                            ePropertyLine.IsSelected = false;
                            ePropertyLine.UnSelectButton();
                        }

                        if (eHouseLine.IsSelected)
                        {
                            eHouseLine.IsSelected = false;
                            eHouseLine.UnSelectButton();
                        }

                        if (ePlant.IsSelected)
                        {
                            ePlant.IsSelected = false;
                            ePlant.UnSelectButton();
                        }

                        if (ePaverLine.IsSelected)
                        {
                            ePaverLine.IsSelected = false;
                            ePaverLine.UnSelectButton();
                        }

                        // For example, edgingPoints with 2 entries gives edgeEdit and the _g
                        // icons, while null or 0 entries gives edgeDraw.
                        nDrawMode = DrawModes.edgeDraw;
                        if (edgingPoints != null && edgingPoints.Count > 0)
                        {
                            nDrawMode = DrawModes.edgeEdit;
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_g);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_clear_playlist_g);
                        }
                        else
                        {
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewUndo, Resource.Drawable.ic_menu_undo_r);
                            MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.menu_PlanViewClear, Resource.Drawable.ic_menu_erase_r);
                        }

                        
                        bPatternMode = true;
                        pop.Update();

                        MainActivity.SetPlanViewBar();

                        if (edgingPoints != null && edgingPoints.Count > 0)
                        {
                            Toast.MakeText(View.Context, "Edit mode selected\nSelect the draw mode icon to add edging lines", ToastLength.Short).Show();
                        }
                        else
                        {
                            Toast.MakeText(View.Context, "Touch canvas to draw or edit a Edging line\nSelect icon again to exit edging layer", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        eEdgingLine.IsSelected = false;
                        eEdgingLine.UnSelectButton();
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        Toast.MakeText(View.Context, "Edging layer unselected", ToastLength.Short).Show();
                    }

                    // The same refresh block as the other layer buttons, run at once on the UI
                    // thread.
                    Activity.RunOnUiThread(() =>
                    {
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            HidePlantTools();
                        }

                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null && propertyPoints != null && propertyPoints.Count > 0)
                        {
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null && housePoints != null && housePoints.Count > 0)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null && paverPoints != null && paverPoints.Count > 0)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });
                };


                // An ImageElement with no Click handler, placed between the layer buttons and the
                // file buttons.
                ImageView PicSpacer = new ImageView(View.Context);

                PicSpacer.SetImageResource(Resource.Drawable.ic_menu_erase);

                ImageElement iePicSpacer = new ImageElement(PicSpacer, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(iePicSpacer);


                ImageView PicUndo = new ImageView(View.Context);

                PicUndo.SetImageResource(Resource.Drawable.ic_menu_undo);

                ImageElement iePicUndo = new ImageElement(PicUndo, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(iePicUndo);

                // iePicUndo opens a plan file, after ClearSelectedButtons runs. With unsaved
                // changes (bIsDirty) the user is first asked whether to save. Yes calls
                // SaveAsPlanXml, No calls OpenXmlDialog, and cancelling does neither.
                iePicUndo.Click += delegate (object sender, EventArgs e)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });
                    if (bIsDirty)
                    {
                        // if plan was previously saved
                        var exitDialog = new AlertDialog.Builder(View.Context);
                        // Each dialog button disposes the builder before acting.
                        exitDialog.SetPositiveButton("Yes - Save Existing First", delegate (object a, DialogClickEventArgs b)
                        {
                            exitDialog.Dispose();
                            SaveAsPlanXml();
                        });

                        exitDialog.SetNegativeButton("No - Continue To Open", delegate (object a, DialogClickEventArgs b)
                        {
                            exitDialog.Dispose();
                            OpenXmlDialog();
                        });

                        string msg = "Save work on existing Plan before opening another Plan?";
                        string title = "";
                        // The question text goes in the dialog title.
                        exitDialog.SetTitle(msg);
                        exitDialog.SetMessage(title);
                        // The dialog is cancelable, so back or an outside tap closes it without
                        // saving or opening.
                        exitDialog.SetCancelable(true);
                        exitDialog.Create().Show();
                    }

                    // Show does not block, so this test runs as soon as the dialog is up. bIsDirty
                    // is still set at that point, so OpenXmlDialog is called directly only when
                    // there were no unsaved changes.
                    if (!bIsDirty)
                    {
                        OpenXmlDialog();
                    }
                };



                ImageView PicLoad = new ImageView(View.Context);

                PicLoad.SetImageResource(Resource.Drawable.ic_menu_erase);

                ImageElement iePicLoad = new ImageElement(PicLoad, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(iePicLoad);

                // iePicLoad saves the current plan with SaveAsPlanXml after ClearSelectedButtons.
                iePicLoad.Click += delegate (object sender, EventArgs e)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });
                    SaveAsPlanXml();
                };


                ImageView PicSaveJanus = new ImageView(View.Context);

                PicSaveJanus.SetImageResource(Resource.Drawable.Send);

                ImageElement iePicSaveJanus = new ImageElement(PicSaveJanus, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec.Add(iePicSaveJanus);

                // iePicSaveJanus opens ShowSendPlanDialog after ClearSelectedButtons.
                iePicSaveJanus.Click += delegate (object sender, EventArgs e)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ClearSelectedButtons();
                    });
                    ShowSendPlanDialog();
                };

                // Settings button. Its handler resets every layer and then opens
                // PlanSettingsDialog. It is added to the Section after the handler is attached, as
                // the last row of the column.
                ImageView PicClear = new ImageView(View.Context);
                PicClear.SetImageResource(Resource.Drawable.ic_menu_clear_playlist);
                ImageElement iePicClear = new ImageElement(PicClear, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);

                iePicClear.Click += delegate (object sender, EventArgs e)
                {
                    // clear editing lines
                    Activity.RunOnUiThread(() =>
                    {
                        // cancel all edit buttons
                        ePropertyLine.IsSelected = false;
                        // All five layer buttons are unselected unconditionally, whatever their
                        // state was.
                        ePropertyLine.UnSelectButton();

                        eHouseLine.IsSelected = false;
                        eHouseLine.UnSelectButton();

                        ePlant.IsSelected = false;
                        ePlant.UnSelectButton();

                        ePaverLine.IsSelected = false;
                        ePaverLine.UnSelectButton();

                        eEdgingLine.IsSelected = false;
                        eEdgingLine.UnSelectButton();

                        // show/hide
                        if (ePlant.IsSelected)
                        {
                            ShowPlantTools();
                        }
                        else
                        {
                            // ePlant was unselected just above, so HidePlantTools is the branch
                            // taken.
                            HidePlantTools();
                        }

                        // This is the same end state as unselecting a single layer: noOp, no
                        // pattern mode and the help bar.
                        nDrawMode = DrawModes.noOp;
                        bPatternMode = false;
                        pop.Update();

                        MainActivity.SetHelpPlanViewBar();

                        pop.ContentView.ClearFocus();

                        // repaint
                        if (propertyPolygon != null)
                        {
                            // Unlike the layer handlers, these redraws skip the point-count tests
                            // and invalidate every polygon that exists.
                            propertyPolygon.Invalidate();
                        }

                        if (housePolygon != null)
                        {
                            housePolygon.Invalidate();
                        }

                        if (paverPolygon != null)
                        {
                            paverPolygon.Invalidate();
                        }

                        if (edgingPolygon != null)
                        {
                            edgingPolygon.Invalidate();
                        }

                        if (plantPolygon != null)
                        {
                            plantPolygon.Invalidate();
                        }
                    });

                    // Called after the block. Because the click runs on the UI thread,
                    // RunOnUiThread has already run the reset by this point.
                    PlanSettingsDialog();
                };

                sec.Add(iePicClear);

                // A RootElement with an empty caption holds the single Section. DialogAdapter
                // turns its elements into ListView rows.
                RootElement rt = new RootElement("");
                rt.Add(sec);
                DialogAdapter da = new DialogAdapter(View.Context, rt);

                ListView lv1 = new ListView(View.Context);
                lv1.Adapter = da;
                // ARGB 200, 70, 70, 70 is a dark grey at 200 of 255 opacity, so the canvas shows
                // faintly through the toolbar.
                lv1.SetBackgroundColor(Android.Graphics.Color.Argb(200, 70, 70, 70));

                lv1.Focusable = true;
                // ItemsCanFocus lets the focusable views inside rows take focus, so row content
                // can receive its own input.
                lv1.ItemsCanFocus = true;

                lv1.Adapter = da;

                // Screens taller than 750 px with a density above 2.0 add 6 px to i50Border.
                if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2.0)
                {
                    i50Border += 6;
                }

                // The popup height comes from MainActivity.nViewHeight when that value is
                // positive.
                int nViewHeight = MainActivity.nViewHeight;

                if (nViewHeight <= 0)
                {
                    // Otherwise the height is the screen height minus the status bar minus
                    // LegacyBar. A 1200 px screen with a 48 px status bar and a 96 px bar gives
                    // 1056 px.
                    int result1 = 0;
                    int ySize = 0;
                    int resultHeight = 0;

                    // status_bar_height is the platform dimension resource. GetIdentifier returns
                    // 0 when it is not found, and then result1, ySize and resultHeight stay 0.
                    int resourceId1 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId1 > 0)
                    {
                        result1 = Resources.GetDimensionPixelSize(resourceId1);
                        ySize = Resources.DisplayMetrics.HeightPixels;
                        resultHeight = ySize - result1;
                    }

                    nViewHeight = (int)(resultHeight - MainActivity._legacybar.Height);
                }

                // nY is set to 0 above and not changed before this point, so on the first build
                // this test always passes and stores the status bar height in pixels.
                if (nY <= 0)
                {
                    int result2 = 0;
                    int resourceId2 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId2 > 0)
                    {
                        result2 = Resources.GetDimensionPixelSize(resourceId2);
                    }
                    nY = result2;
                }


                // The popup is ntWidth wide and nViewHeight tall, with lv1 as its content.
                pop = new PopupWindow(lv1, ntWidth, nViewHeight);
                // The popup is not focusable, so focus and keys stay with the activity window.
                // SplitTouchEnabled lets a multi-touch gesture be split between the popup and the
                // window behind it.
                pop.OutsideTouchable = false;
                pop.SplitTouchEnabled = true;
                pop.Touchable = true;
                pop.Focusable = false;
            }        // if (pop == null)

            // The plant column is also built once, while popPlant is null. It reuses the icon
            // sizes and works out its height in the same way.
            if (popPlant == null)
            {
                int nViewHeight = MainActivity.nViewHeight;

                if (nViewHeight <= 0)
                {
                    int result2 = 0;
                    int ySize = 0;
                    int resultHeight = 0;

                    int resourceId2 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId2 > 0)
                    {
                        result2 = Resources.GetDimensionPixelSize(resourceId2);
                        ySize = Resources.DisplayMetrics.HeightPixels;
                        resultHeight = ySize - result2;
                    }
                    nViewHeight = (int)(resultHeight - MainActivity._legacybar.Height);
                }

                // When pop was built in this call and the resource was found, nY is already set.
                // This test therefore matters mainly when pop was reused.
                if (nY <= 0)
                {
                    int result3 = 0;
                    int resourceId3 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                    if (resourceId3 > 0)
                    {
                        result3 = Resources.GetDimensionPixelSize(resourceId3);
                    }
                    nY = result3;
                }

                // Two ImageElements without Click handlers come first in the plant column, before
                // the four plant tools.
                Section sec1 = new Section();
                ImageView PicC1 = new ImageView(View.Context);
                PicC1.SetImageResource(Resource.Drawable.ic_menu_erase);

                ImageElement ieC1Pic = new ImageElement(PicC1, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(ieC1Pic);

                ImageView PicC2 = new ImageView(View.Context);
                PicC2.SetImageResource(Resource.Drawable.ic_menu_erase);

                ImageElement ieC2Pic = new ImageElement(PicC2, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(ieC2Pic);


                ImageView PicSymbol = new ImageView(View.Context);
                PicSymbol.SetImageResource(Resource.Drawable.ic_menu_symbol);
                eSymbol = new ImageElement(PicSymbol, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(eSymbol);

                // Symbol gallery button. If dbArray is null or has no SymbolID entries, the tap
                // only starts GetSymbolsFromDatabase(true) and returns. Once dbArray holds at
                // least one SymbolID, later taps open the gallery.
                eSymbol.Click += delegate (object sender, EventArgs e)
                {
                    if (dbArray == null || dbArray.SymbolID.Count < 1)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Toast ct1 = Toast.MakeText(View.Context, "Gathering Symbols, please wait...", ToastLength.Long);
                            ct1.Show();
                        });

                        // display favorite symbols
                        View.PostDelayed(async () =>
                        {
                            // The load runs 500 ms later on the view's message queue, after the
                            // toast has been shown. A failure is caught and reported with its own
                            // toast.
                            try
                            {
                                await GetSymbolsFromDatabase(true);
                            }
                            catch
                            {
                                Toast ctErr1 = Toast.MakeText(View.Context, "Couldn't open symbol gallery...", ToastLength.Long);
                                ctErr1.Show();
                            }
                        }, 500);

                        // Returning here means the gallery is not opened by this tap.
                        return;
                    }

                    Activity.RunOnUiThread(() =>
                    {
                        Toast ct2 = Toast.MakeText(View.Context, "Opening Symbol Gallery, please wait...", ToastLength.Long);
                        ct2.Show();
                    });
                    
                    // display favorite symbols
                    View.PostDelayed(async () =>
                    {
                        // AsyncShowSymbolGallery is awaited inside the posted callback, which runs
                        // 500 ms after the toast is queued.
                        await AsyncShowSymbolGallery();
                    }, 500);
                };


                ImageView PicEditPlant = new ImageView(View.Context);
                PicEditPlant.SetImageResource(Resource.Drawable.ic_menu_data);
                eEditSymbol = new ImageElement(PicEditPlant, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(eEditSymbol);

                // Plant database button: a toast, then AsyncPlantDatabaseDialog 500 ms later.
                eEditSymbol.Click += delegate (object sender, EventArgs e)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Toast ct3 = Toast.MakeText(View.Context, "Opening Plant Database Dialog, please wait...", ToastLength.Long);
                        ct3.Show();
                    });

                    // display edit plant database
                    View.PostDelayed(async () =>
                    {
                        // Awaited in the posted callback, so the button's click handler returns
                        // right away.
                        await AsyncPlantDatabaseDialog();
                    }, 500);
                };


                ImageView PicPath = new ImageView(View.Context);
                PicPath.SetImageResource(Resource.Drawable.ic_menu_star);
                eCurrentSymbol = new ImageElement(PicPath, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(eCurrentSymbol);

                // Current-symbol button. It always shows a toast with the current symbol name, or
                // a hint to pick one. In plant mode with a selected point it also opens a dialog
                // describing that point's symbol.
                eCurrentSymbol.Click += delegate (object sender, EventArgs e)
                {
                    // display Current Symbol
                    string msg = "Current Drawing Symbol:\n" + ProPresenter.App.Settings.CurrentName;

                    // A toast names the current symbol, or says that none is set.
                    if (String.IsNullOrEmpty(ProPresenter.App.Settings.CurrentName))
                    {
                        // A null or empty CurrentName counts as no symbol selected.
                        msg = "No Current Symbol Selected to Draw\nSelect an object from the Favorites symbol gallery";
                        Toast.MakeText(View.Context, msg, ToastLength.Long).Show();
                    }
                    else
                    {
                        // The toast builds its own text, so msg is reused later only for the
                        // dialog.
                        Toast ctErr1 = Toast.MakeText(View.Context, "Current Drawing Symbol:\n" + ProPresenter.App.Settings.CurrentName, ToastLength.Long);
                        ctErr1.Show();
                    }

                    // show symbol details if a point is selected in plant array
                    if (plantArray != null && plantArray.Points != null && plantArray.Points.Count > 0)
                    {
                        // This needs a point selected (nSelectIndex not -1) while a layer is
                        // active. The next test narrows that to the plant layer.
                        if (nSelectIndex >= 0 && bPatternMode)  // set in plant array select tool
                        {                                       // point selected within the Plant Polygon Array
                            if (nDrawMode == DrawModes.plantDraw || nDrawMode == DrawModes.plantEdit)  // in plant polygon array edit mode
                            {
                                // Bounds check against the point count: with 3 points, indexes 0
                                // to 2 pass and 3 is skipped. Name and Type are read with the same
                                // index, so they are taken as parallel to Points.
                                if (nSelectIndex >= 0 && nSelectIndex <= plantArray.Points.Count - 1)
                                {
                                    string sName = plantArray.Name[nSelectIndex];
                                    int nType = plantArray.Type[nSelectIndex];

                                    var exitDialog = new AlertDialog.Builder(View.Context);
                                    exitDialog.SetPositiveButton("OK", delegate (object a, DialogClickEventArgs b)
                                    {
                                        exitDialog.Dispose();
                                    });

                                    string msg1 = "Symbol: " + sName;
                                    msg = "Selected Symbol: " + sName;
                                    // Types 1, 2 and 3 add Tree, Shrub or Flower. Any other value
                                    // adds no category line. For example, type 2 with the name X
                                    // gives the message "Selected Symbol: X" followed by
                                    // "Category: Shrub".
                                    if (nType == 1)
                                    {
                                        msg += "\nCategory: Tree";
                                    }
                                    else if (nType == 2)
                                    {
                                        msg += "\nCategory: Shrub";
                                    }
                                    else if (nType == 3)
                                    {
                                        msg += "\nCategory: Flower";
                                    }

                                    string title1 = msg;
                                    exitDialog.SetTitle(msg1);
                                    exitDialog.SetMessage(title1);
                                    // The dialog is not cancelable, so it closes only through OK.
                                    exitDialog.SetCancelable(false);
                                    exitDialog.Create().Show();
                                }
                            }
                        }

                    }
                };

                ImageView PicEditPrice = new ImageView(View.Context);
                PicEditPrice.SetImageResource(Resource.Drawable.PriceDollar);

                ePriceQuote = new ImageElement(PicEditPrice, i50x50 - nIconAdjust, i50x50 - nIconAdjust, null);
                sec1.Add(ePriceQuote);

                // Price quote button: a toast, then AsyncShowInstantProposal 500 ms later.
                ePriceQuote.Click += delegate (object sender, EventArgs e)
                {
                    // display built in pricing return
                    Activity.RunOnUiThread(() =>
                    {
                        Toast ct4 = Toast.MakeText(View.Context, "Generating price quote, please wait...", ToastLength.Long);
                        ct4.Show();
                    });

                    View.PostDelayed(async () =>
                    {
                        // Awaited in the posted callback, like the gallery and database buttons.
                        await AsyncShowInstantProposal();
                    }, 500);
                };

                RootElement rt1 = new RootElement("");
                rt1.Add(sec1);
                // The same list and adapter setup as the main toolbar, over the plant Section.
                DialogAdapter da1 = new DialogAdapter(View.Context, rt1);

                ListView lv2 = new ListView(View.Context);
                lv2.Adapter = da1;
                lv2.SetBackgroundColor(Android.Graphics.Color.Argb(200, 70, 70, 70));

                lv2.Focusable = true;
                lv2.ItemsCanFocus = true;

                lv2.Adapter = da1;

                // Unlike pop, no touch or focus flags are set here, so this popup keeps
                // PopupWindow's defaults.
                popPlant = new PopupWindow(lv2, ntWidth, nViewHeight);
                // nPopHeight records the height only when the plant column is built.
                nPopHeight = nViewHeight;
            }        // if (popPlant == null)

            // When both popups were reused, nY is still 0, so the status bar height is looked up
            // here as well.
            if (nY <= 0)
            {
                int resourceId4 = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId4 > 0)
                {
                    nY = Resources.GetDimensionPixelSize(resourceId4);
                }
            }


            // Any exception thrown while scheduling the show is caught and only resets nX.
            try
            {
                if (View != null)
                {
                    // Showing is deferred 200 ms. ShowAtLocation needs the fragment's view
                    // attached to a window, and the delay lets that happen after start.
                    View.PostDelayed(() =>
                    {
                        nX = 0;

                        if (pop != null && View != null)
                        {
                            // The toolbar sits at the left edge, below the status bar and
                            // LegacyBar.
                            pop.ShowAtLocation(View, GravityFlags.NoGravity, nX, MainActivity._legacybar.Height + nY);
                        }

                        if (popPlant != null && View != null)
                        {
                            // The plant column is placed one toolbar width to the right, at the
                            // same y. With a 90 px toolbar, a 96 px bar and a 48 px status bar it
                            // sits at (90, 144).
                            popPlant.ShowAtLocation(View, GravityFlags.NoGravity, ntWidth, MainActivity._legacybar.Height + nY);
                            // Update then sets the same position with a size of 1 by 1 pixel, so
                            // after start the plant column takes almost no room until it is
                            // resized.
                            popPlant.Update(ntWidth, MainActivity._legacybar.Height + nY, 1, 1);
                        }
                    },
                    200);
                }
            }
            catch
            {
                nX = 0;
            }

            // record actual pop width
            nPopWidth = ntWidth;
            // nPopY matches the y used for both popups, LegacyBar height plus status bar height,
            // for example 96 + 48 = 144. nPopWidth matches the toolbar width.
            nPopY = MainActivity._legacybar.Height + nY;
            
            // bDoInitialZoom is cleared before the post, so the scroll happens at most once per
            // time it is set to true.
            if (bDoInitialZoom)
            {
                bDoInitialZoom = false;

                if (View != null)
                {
                    View.PostDelayed(() =>
                    {
                        // The view is scrolled to a quarter of its width, and a quarter of its
                        // height plus the bar height. A 2000 by 1600 px view with a 96 px bar
                        // scrolls to (500, 496). Any exception is ignored.
                        try
                        {
                            // scroll to middle of options
                            View.ScrollTo((View.Width / 4), View.Height / 4 + MainActivity._legacybar.Height);
                        }
                        catch
                        {
                        }
                    }, 200);
                }
            }
            
            // Cleared again outside the test, so it is false after every start whichever branch
            // ran.
            bDoInitialZoom = false;

            // record null selected array & point index
            nSelectIndex = -1;
            // Every start ends with no point selected in any layer.
            bSelect = false;

            // record mode
            nDrawMode = DrawModes.noOp;
            // The mode is reset to noOp with pattern mode off, matching the help bar set at the
            // top of OnStart.
            bPatternMode = false;

            // start timer to do db read
            View.PostDelayed(async () =>
            {
                try
                {
                    // One second after start, the same loader the gallery button uses is called
                    // here with false. Any failure is ignored.
                    await GetSymbolsFromDatabase(false);
                }
                catch
                {
                    // do nothing
                }
            }, 1000);
        }


        #endregion
    }
}
