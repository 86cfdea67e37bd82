/*
 * Removes points and whole shapes from the plan's property, house, plant, paver and edging layers.
 * CancelLastPoint deletes the one point at the shared nSelectIndex from the layer named by its
 * mode argument. Where that layer keeps midpoints, it rebuilds them for segments longer than 100
 * and hands the edited list back to the layer's overlay view. The four Cancel…Line methods for
 * property, house, paver and edging check the selection, ask for confirmation, and on Yes drop the
 * whole shape holding the selected point. They rebuild the flat point list with (-1, -1)
 * separators between the remaining shapes, or detach the overlay and reset nDrawMode once no shape
 * is left. CancelPlantLine instead clears every plant symbol after confirmation.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace ProLandscapeCompanion.Droid
{
    // Description: PlanViewFragment (Android)
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Deletes the point at nSelectIndex from the layer that mode names. Each layer has its own
        /// block, and a block only acts when mode is that layer's draw or edit mode, its point list
        /// is non-empty and its overlay view exists. A layer whose mode matches but has nothing
        /// valid selected gets a "no point selected" toast. The five blocks run in turn with the
        /// shared nSelectIndex, and the method ends by invalidating the whole fragment view.
        /// </summary>
        public void CancelLastPoint (int mode)
        {

            // Records whether the current layer's block deleted a point. It is reset before each
            // later layer, so each "nothing selected" toast reflects only its own layer.
            bool bFlag = false;

            //--------------------------------------------
            //  Property
            //--------------------------------------------

            if (propertyPoints != null && propertyPoints.Count > 0 && propertyPolygon != null)
            {
                // The mode argument, not the nDrawMode field, chooses the layer here, so the
                // caller decides which list is edited.
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    // nSelectIndex is one index shared by every layer, so it is only used once it
                    // is checked against this layer's own list.
                    if (nSelectIndex >= 0 && nSelectIndex < propertyPoints.Count)
                    {
                        // Removes exactly one entry, the selected point. Later points shift down
                        // by one.
                        propertyPoints.RemoveRange (nSelectIndex, 1);
                        // Selection moves to the last remaining point, not to the neighbour of the
                        // deleted one. For example, with five points and index 2 deleted, four
                        // remain and the index becomes 3. An emptied list leaves the index at -1.
                        nSelectIndex = propertyPoints.Count - 1;
                        if (propertyPoints.Count > 0 && nSelectIndex < 0) nSelectIndex = 0;

                        // (-1, -1) marks the break between two shapes in the flat list, the same
                        // marker CancelPropertyLine inserts between shapes. If deleting the last
                        // point of the final shape leaves a marker at the end, it is dropped and
                        // the selection steps back. For example, [A, B, sep, C] with C deleted
                        // becomes [A, B, sep], and then [A, B] with index 1.
                        if (propertyPoints.Count > 0 && propertyPoints[propertyPoints.Count - 1].X == -1 && propertyPoints[propertyPoints.Count - 1].Y == -1)
                        {
                            propertyPoints.RemoveRange (propertyPoints.Count - 1, 1);
                            nSelectIndex--;
                        }

                        // Hands the edited list to the overlay before midpoints are rebuilt. This
                        // runs even when the list has just become empty.
                        propertyPolygon.AddPoints (propertyPoints);
                        // Fewer than two points give no segment. In that case the midpoint list
                        // and BuildPropertyArray are not touched.
                        if (propertyPoints.Count > 1)
                        {
                            if (propertyMidPoints != null)
                            {
                                // Empties the old midpoint list before dropping the reference, so
                                // any other holder of that same list sees it empty rather than
                                // stale.
                                propertyMidPoints.RemoveRange (0, propertyMidPoints.Count);
                                propertyMidPoints.Clear ();
                                propertyMidPoints = null;
                            }
                            propertyMidPoints = new List<Point>();
                            // Walks consecutive pairs (g, g + 1). A pair with a (-1, -1) marker at
                            // either end is skipped, so no midpoint is placed across the gap
                            // between two shapes.
                            for (int g = 0; g < propertyPoints.Count - 1; g++)
                            {
                                Point start = propertyPoints[g];
                                if (start.X != -1 || start.Y != -1)
                                {
                                    Point end = propertyPoints[g + 1];
                                    if (end.X != -1 || end.Y != -1)
                                    {
                                        float dx = start.X - end.X;
                                        float dy = start.Y - end.Y;
                                        // Straight-line segment length. For example, (0, 0) to
                                        // (300, 0) gives 300, which earns a midpoint. (0, 0) to
                                        // (60, 80) gives exactly 100, which does not, because the
                                        // test is strictly greater.
                                        float nLength = (float)Math.Sqrt (dx * dx + dy * dy);
                                        if (nLength > 100.0f)
                                        {
                                            // Point holds ints, so the halves use integer
                                            // division. For example, (0, 0) and (301, 5) give
                                            // (150, 2).
                                            Point mid = new Point (((start.X + end.X) / 2), ((start.Y + end.Y) / 2));
                                            propertyMidPoints.Add (mid);
                                        }
                                    }
                                }
                            }
                            // Rebuilds the property shape data from the edited list, closing
                            // shapes according to the CloseShape setting.
                            BuildPropertyArray (ProPresenter.App.Settings.CloseShape);
                        }
                        propertyPolygon.Invalidate ();
                        // The toast uses View.Context, so this path needs the fragment's view to
                        // exist.
                        Toast.MakeText (View.Context, "Property line point deleted", ToastLength.Short).Show ();
                        bFlag = true;
                    }
                }
            }
            // The failure toast is limited to property modes, so modes for other layers stay
            // silent here.
            if (bFlag == false)
            {
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    Toast.MakeText (View.Context, "No property line point selected to delete", ToastLength.Short).Show ();
                }
            }
            //--------------------------------------------
            //  House
            //--------------------------------------------

            bFlag = false;
            // The house block mirrors the property block on housePoints, houseMidPoints and
            // housePolygon. Its mode check means it acts only when mode names the house layer.
            if (housePoints != null && housePoints.Count > 0 && housePolygon != null)
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < housePoints.Count)
                    {
                        // Removes the selected house point. The selection then jumps to the last
                        // remaining point, or -1 if none remain.
                        housePoints.RemoveRange (nSelectIndex, 1);
                        nSelectIndex = housePoints.Count - 1;
                        if (housePoints.Count > 0 && nSelectIndex < 0) nSelectIndex = 0;

                        // Drops a trailing shape separator left behind when the final point of the
                        // last house shape is deleted. This keeps the list from ending on a
                        // marker.
                        if (housePoints.Count > 0 && housePoints[housePoints.Count - 1].X == -1 && housePoints[housePoints.Count - 1].Y == -1)
                        {
                            housePoints.RemoveRange (housePoints.Count - 1, 1);
                            nSelectIndex--;
                        }

                        // The overlay receives the list before midpoints are recomputed, including
                        // when it is now empty.
                        housePolygon.AddPoints (housePoints);
                        if (housePoints.Count > 1)
                        {
                            if (houseMidPoints != null)
                            {
                                houseMidPoints.RemoveRange (0, houseMidPoints.Count);
                                houseMidPoints.Clear ();
                                houseMidPoints = null;
                            }
                            houseMidPoints = new List<Point>();
                            // Rebuilds house midpoints only for segments whose two ends are real
                            // points. Segments touching a separator are skipped.
                            for (int g = 0; g < housePoints.Count - 1; g++)
                            {
                                Point start = housePoints[g];
                                if (start.X != -1 || start.Y != -1)
                                {
                                    Point end = housePoints[g + 1];
                                    if (end.X != -1 || end.Y != -1)
                                    {
                                        float dx = start.X - end.X;
                                        float dy = start.Y - end.Y;
                                        float nLength = (float)Math.Sqrt (dx * dx + dy * dy);
                                        // Only segments longer than 100 get a midpoint. For
                                        // example, (10, 10) to (10, 200) is 190 long and adds (10,
                                        // 105).
                                        if (nLength > 100.0f)
                                        {
                                            Point mid = new Point (((start.X + end.X) / 2), ((start.Y + end.Y) / 2));
                                            houseMidPoints.Add (mid);
                                        }
                                    }
                                }
                            }
                            // Regenerates the house shape data with the configured CloseShape
                            // flag, after the midpoints are ready.
                            BuildHouseArray (ProPresenter.App.Settings.CloseShape);
                        }
                        housePolygon.Invalidate ();
                        Toast.MakeText (View.Context, "House line point deleted", ToastLength.Short).Show ();
                        bFlag = true;
                    }
                }
            }
            if (bFlag == false)
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    Toast.MakeText (View.Context, "No house line point selected to delete", ToastLength.Short).Show ();
                }
            }
            //--------------------------------------------
            //  Plant
            //--------------------------------------------

            bFlag = false;
            // Plant symbols are stored in plantArray as parallel lists (Points, Type, Name,
            // ObjectID, ColorID, SymbolID) that share one index per symbol.
            if (plantArray != null && plantArray.Points != null && plantArray.Points.Count > 0 && plantPolygon != null)
            {
                if (mode == DrawModes.plantDraw || mode == DrawModes.plantEdit)
                {
                    // nSelectIndex must fall within plantArray.Points. The other parallel lists
                    // are checked one by one below.
                    if (nSelectIndex >= 0 && nSelectIndex < plantArray.Points.Count)
                    {
                        // Removes the symbol's point, then the same index from each parallel list.
                        // Each of those removals is skipped when that list is too short to hold
                        // the index.
                        plantArray.Points.RemoveRange (nSelectIndex, 1);
                        if (nSelectIndex < plantArray.Type.Count) { plantArray.Type.RemoveRange (nSelectIndex, 1); }
                        if (nSelectIndex < plantArray.Name.Count) { plantArray.Name.RemoveRange (nSelectIndex, 1); }
                        if (nSelectIndex < plantArray.ObjectID.Count) { plantArray.ObjectID.RemoveRange (nSelectIndex, 1); }
                        if (nSelectIndex < plantArray.ColorID.Count) { plantArray.ColorID.RemoveRange (nSelectIndex, 1); }
                        if (nSelectIndex < plantArray.SymbolID.Count) { plantArray.SymbolID.RemoveRange (nSelectIndex, 1); }
                        // As with the line layers, the selection moves to the last remaining
                        // symbol, or -1 when none are left.
                        nSelectIndex = plantArray.Points.Count - 1;
                        if (plantArray.Points.Count > 0 && nSelectIndex < 0) nSelectIndex = 0;

                        // A trailing (-1, -1) entry is removed along with the last entry of every
                        // parallel list. This keeps the six lists the same length, as long as they
                        // were equal before.
                        if (plantArray.Points.Count > 0 && plantArray.Points[plantArray.Points.Count - 1].X == -1 && plantArray.Points[plantArray.Points.Count - 1].Y == -1)
                        {
                            plantArray.Points.RemoveRange (plantArray.Points.Count - 1, 1);
                            plantArray.Type.RemoveRange (plantArray.Type.Count - 1, 1);
                            plantArray.Name.RemoveRange (plantArray.Name.Count - 1, 1);
                            plantArray.ObjectID.RemoveRange (plantArray.ObjectID.Count - 1, 1);
                            plantArray.ColorID.RemoveRange (plantArray.ColorID.Count - 1, 1);
                            plantArray.SymbolID.RemoveRange (plantArray.SymbolID.Count - 1, 1);
                            nSelectIndex--;
                        }

                        // Plants have no midpoints. The whole edited plantArray is handed back to
                        // the overlay in one call.
                        plantPolygon.AddPointArray (plantArray);
                        plantPolygon.Invalidate ();
                        Toast.MakeText (View.Context, "Plant symbol deleted", ToastLength.Short).Show ();
                        bFlag = true;
                    }
                }
            }
            if (bFlag == false)
            {
                if (mode == DrawModes.plantDraw || mode == DrawModes.plantEdit)
                {
                    Toast.MakeText (View.Context, "No plant symbol selected to delete", ToastLength.Short).Show ();
                }
            }
            //--------------------------------------------
            //  Paver
            //--------------------------------------------

            bFlag = false;
            // The paver block follows the same steps as property and house, on paverPoints,
            // paverMidPoints and paverPolygon.
            if (paverPoints != null && paverPoints.Count > 0 && paverPolygon != null)
            {
                if (mode == DrawModes.paverDraw || mode == DrawModes.paverEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < paverPoints.Count)
                    {
                        // Removes the selected paver point. The selection then becomes the last
                        // index of the shortened list.
                        paverPoints.RemoveRange (nSelectIndex, 1);
                        nSelectIndex = paverPoints.Count - 1;
                        if (paverPoints.Count > 0 && nSelectIndex < 0) nSelectIndex = 0;

                        // Strips a trailing separator so the paver list never ends between shapes.
                        // The selection index steps back with it.
                        if (paverPoints.Count > 0 && paverPoints[paverPoints.Count - 1].X == -1 && paverPoints[paverPoints.Count - 1].Y == -1)
                        {
                            paverPoints.RemoveRange (paverPoints.Count - 1, 1);
                            nSelectIndex--;
                        }

                        paverPolygon.AddPoints (paverPoints);
                        // Midpoints and the paver array are rebuilt only when at least two paver
                        // points remain.
                        if (paverPoints.Count > 1)
                        {
                            if (paverMidPoints != null)
                            {
                                paverMidPoints.RemoveRange (0, paverMidPoints.Count);
                                paverMidPoints.Clear ();
                                paverMidPoints = null;
                            }
                            paverMidPoints = new List<Point>();
                            // Pairs that begin or end at a (-1, -1) separator are skipped, so
                            // midpoints stay within one paver shape.
                            for (int g = 0; g < paverPoints.Count - 1; g++)
                            {
                                Point start = paverPoints[g];
                                if (start.X != -1 || start.Y != -1)
                                {
                                    Point end = paverPoints[g + 1];
                                    if (end.X != -1 || end.Y != -1)
                                    {
                                        float dx = start.X - end.X;
                                        float dy = start.Y - end.Y;
                                        float nLength = (float)Math.Sqrt (dx * dx + dy * dy);
                                        // Segments of 100 or less get no midpoint. For example,
                                        // (0, 0) to (80, 60) is exactly 100 and is skipped.
                                        if (nLength > 100.0f)
                                        {
                                            Point mid = new Point (((start.X + end.X) / 2), ((start.Y + end.Y) / 2));
                                            paverMidPoints.Add (mid);
                                        }
                                    }
                                }
                            }
                            // Rebuilds the paver shape data from the edited list using the
                            // CloseShape setting.
                            BuildPaverArray (ProPresenter.App.Settings.CloseShape);
                        }
                        paverPolygon.Invalidate ();
                        Toast.MakeText (View.Context, "Paver line point deleted", ToastLength.Short).Show ();
                        bFlag = true;
                    }
                }
            }
            if (bFlag == false)
            {
                if (mode == DrawModes.paverDraw || mode == DrawModes.paverEdit)
                {
                    Toast.MakeText (View.Context, "No paver line point selected to delete", ToastLength.Short).Show ();
                }
            }
            //--------------------------------------------
            //  Edging
            //--------------------------------------------

            bFlag = false;
            // The edging block handles only the point list and its overlay. It keeps no midpoints
            // and calls no array builder.
            if (edgingPoints != null && edgingPoints.Count > 0 && edgingPolygon != null)
            {
                if (mode == DrawModes.edgeDraw || mode == DrawModes.edgeEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < edgingPoints.Count)
                    {
                        // Removes the selected edging point. The selection then moves to the last
                        // remaining point, or -1 when the list is empty.
                        edgingPoints.RemoveRange (nSelectIndex, 1);
                        nSelectIndex = edgingPoints.Count - 1;
                        if (edgingPoints.Count > 0 && nSelectIndex < 0) nSelectIndex = 0;

                        // Removes a trailing separator so the edging list does not end on a shape
                        // break.
                        if (edgingPoints.Count > 0 && edgingPoints[edgingPoints.Count - 1].X == -1 && edgingPoints[edgingPoints.Count - 1].Y == -1)
                        {
                            edgingPoints.RemoveRange (edgingPoints.Count - 1, 1);
                            nSelectIndex--;
                        }

                        // The overlay is given the edited list and redrawn. Unlike the other line
                        // layers, no midpoint or array rebuild follows.
                        edgingPolygon.AddPoints (edgingPoints);
                        edgingPolygon.Invalidate ();
                        Toast.MakeText (View.Context, "Edging line point deleted", ToastLength.Short).Show ();
                        bFlag = true;
                    }
                }
            }
            if (bFlag == false)
            {
                if (mode == DrawModes.edgeDraw || mode == DrawModes.edgeEdit)
                {
                    Toast.MakeText (View.Context, "No edging line point selected to delete", ToastLength.Short).Show ();
                }
            }

            //--------------------------------------------
            //  refresh
            //--------------------------------------------

            View.Invalidate ();
        }

        /// <summary>
        /// Deletes the whole property shape that holds the selected point, after a Yes/Cancel
        /// dialog. It shows a toast instead when there are no property points, no overlay, no
        /// property mode in nDrawMode, or no valid selection. The work happens in the Yes handler,
        /// which runs later on the UI thread and reads the fields as they are at that moment.
        /// </summary>
        public void CancelPropertyLine ()
        {
            if (propertyPoints != null && propertyPoints.Count > 0 && propertyPolygon != null)
            {
                // Unlike CancelLastPoint, this reads the current nDrawMode field rather than
                // taking a mode argument.
                if (nDrawMode == DrawModes.propDraw || nDrawMode == DrawModes.propEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < propertyPoints.Count)
                    {
                        // The dialog is built on the fragment view's context, so the view must
                        // exist when this is called.
                        Android.App.AlertDialog.Builder builderInner = new Android.App.AlertDialog.Builder (View.Context);
                        builderInner.SetPositiveButton ("Yes", (sender, e) =>
                        {
                            // Regenerates Ppa without closing shapes. The search below then treats
                            // each Ppa entry's Points as one shape.
                            BuildPropertyArray (false);
                            if (Ppa != null && Ppa.Count > 0)
                            {
                                // The selected point is read from the flat list before that list
                                // is cleared by the rebuild below.
                                Point selPt = propertyPoints[nSelectIndex];
                                for (int g = 0; g < Ppa.Count; g++)
                                {
                                    for (int h = 0; h < Ppa[g].Points.Count; h++)
                                    {
                                        Point pt = Ppa[g].Points[h];
                                        // The first shape that contains the selected point is the
                                        // one deleted.
                                        if (selPt == pt)
                                        {
                                            Ppa[g].Points.Clear ();
                                            Ppa.RemoveAt (g);
                                            // The flat list is rebuilt from the remaining shapes
                                            // in order. For example, shapes [A, B], [C, D], [E, F]
                                            // with C selected become [A, B, sep, E, F].
                                            propertyPoints.Clear ();
                                            if (Ppa.Count > 0)
                                            {
                                                for (int i = 0; i < Ppa.Count; i++)
                                                {
                                                    for (int j = 0; j < Ppa[i].Points.Count; j++)
                                                    {
                                                        propertyPoints.Add (Ppa[i].Points[j]);
                                                    }
                                                    // A separator goes after every shape except the
                                                    // last. It is skipped when the list's last point
                                                    // already has X or Y equal to -1.
                                                    if (Ppa.Count > 0 && i < Ppa.Count - 1)
                                                    {
                                                        if (propertyPoints.Count > 0 && propertyPoints[propertyPoints.Count - 1].X != -1 && propertyPoints[propertyPoints.Count - 1].Y != -1)
                                                        {
                                                            propertyPoints.Add (new Point (-1, -1));
                                                        }
                                                    }
                                                }
                                            }
                                            // g is moved past the end, so break ends both
                                            // loops and only this shape is removed.
                                            g = Ppa.Count;
                                            break;
                                        }
                                    }
                                }
                            }
                            // This branch handles the case where no shape is left after the
                            // deletion, or Ppa could not be built.
                            if (propertyPolygon != null)
                            {
                                if (Ppa == null || Ppa.Count < 1)
                                {
                                    //  Clear
                                    if (propertyPoints != null)
                                    {
                                        // Each list is emptied before its field is nulled, so
                                        // other holders of the same list also see it empty.
                                        propertyPoints.RemoveRange (0, propertyPoints.Count);
                                        propertyPoints.Clear ();
                                        propertyPoints = null;
                                    }
                                    if (propertyMidPoints != null)
                                    {
                                        propertyMidPoints.RemoveRange (0, propertyMidPoints.Count);
                                        propertyMidPoints.Clear ();
                                        propertyMidPoints = null;
                                    }
                                    if (Ppa != null)
                                    {
                                        Ppa.Clear ();
                                        Ppa = null;
                                    }
                                    // Runs with the point, midpoint and Ppa fields already null,
                                    // so the array is rebuilt from an empty layer.
                                    BuildPropertyArray (ProPresenter.App.Settings.CloseShape);
                                    propertyPolygon.Invalidate ();
                                    ((ViewGroup)View).RemoveView (propertyPolygon);
                                    // The overlay is detached from the fragment's ViewGroup and
                                    // forgotten. The property guards then fail until a new overlay
                                    // is created.
                                    propertyPolygon = null;
                                    // Drawing resets to property draw mode, and the two action bar
                                    // icons are set as shown.
                                    nDrawMode = DrawModes.propDraw;
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_add, Resource.Drawable.ic_flag_white_24dp);
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_starthouse, Resource.Drawable.ic_crop_square_white_24dp);
                                }
                            }
                            // Reached with a live overlay only when shapes remain. It rebuilds the
                            // closed or open shape data from the edited flat list.
                            if (propertyPolygon != null)
                            {
                                BuildPropertyArray (ProPresenter.App.Settings.CloseShape);
                                propertyPolygon.Invalidate ();
                            }
                            View.Invalidate ();
                        });
                        // Cancel, like dismissing the dialog, which SetCancelable(true) allows,
                        // leaves every list unchanged.
                        builderInner.SetNegativeButton ("Cancel", (sender, e) =>
                        {
                            // Do nothing...
                        });
                        string sMsg = "Delete Selected Property Shape";
                        string sTxt = "Are you sure you want to delete selected property shape?";
                        builderInner.SetTitle (sMsg);
                        builderInner.SetMessage (sTxt);
                        builderInner.SetCancelable (true);
                        builderInner.Create ().Show ();
                        // Returning here means the toast below is shown only when a guard failed,
                        // not when the dialog was shown.
                        return;
                    }
                }
            }
            // Explains the failure when the dialog could not be offered, for example when no point
            // on a property shape is selected.
            Toast.MakeText (View.Context, "No property shape selected to delete.\nSelect a point on the shape to delete first.", ToastLength.Short).Show ();
        }

        /// <summary>
        /// House counterpart of CancelPropertyLine. After confirmation it removes the house shape
        /// holding the selected point, rebuilds housePoints from Hpa with separators, or tears down
        /// the house overlay when no shape remains.
        /// </summary>
        public void CancelHouseLine ()
        {
            if (housePoints != null && housePoints.Count > 0 && housePolygon != null)
            {
                if (nDrawMode == DrawModes.houseDraw || nDrawMode == DrawModes.houseEdit)
                {
                    // The selection must index housePoints when the dialog is shown. The Yes
                    // handler reads nSelectIndex again when it runs.
                    if (nSelectIndex >= 0 && nSelectIndex < housePoints.Count)
                    {
                        Android.App.AlertDialog.Builder builderInner = new Android.App.AlertDialog.Builder (View.Context);
                        builderInner.SetPositiveButton ("Yes", (sender, e) =>
                        {
                            // Hpa is regenerated unclosed before it is searched for the shape that
                            // contains the selected point.
                            BuildHouseArray (false);
                            if (Hpa != null && Hpa.Count > 0)
                            {
                                Point selPt = housePoints[nSelectIndex];
                                for (int g = 0; g < Hpa.Count; g++)
                                {
                                    for (int h = 0; h < Hpa[g].Points.Count; h++)
                                    {
                                        Point pt = Hpa[g].Points[h];
                                        if (selPt == pt)
                                        {
                                            Hpa[g].Points.Clear ();
                                            Hpa.RemoveAt (g);
                                            // Remaining house shapes are copied back in order,
                                            // with one (-1, -1) marker between consecutive shapes.
                                            housePoints.Clear ();
                                            if (Hpa.Count > 0)
                                            {
                                                for (int i = 0; i < Hpa.Count; i++)
                                                {
                                                    for (int j = 0; j < Hpa[i].Points.Count; j++)
                                                    {
                                                        housePoints.Add (Hpa[i].Points[j]);
                                                    }
                                                    if (Hpa.Count > 0 && i < Hpa.Count - 1)
                                                    {
                                                        if (housePoints.Count > 0 && housePoints[housePoints.Count - 1].X != -1 && housePoints[housePoints.Count - 1].Y != -1)
                                                        {
                                                            housePoints.Add (new Point (-1, -1));
                                                        }
                                                    }
                                                }
                                            }
                                            // Ends both loops, so only this shape is removed.
                                            g = Hpa.Count;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (housePolygon != null)
                            {
                                // With no house shapes left, the lists are released, the array is
                                // rebuilt empty and the overlay is removed.
                                if (Hpa == null || Hpa.Count < 1)
                                {
                                    //  Clear
                                    if (housePoints != null)
                                    {
                                        housePoints.RemoveRange (0, housePoints.Count);
                                        housePoints.Clear ();
                                        housePoints = null;
                                    }
                                    if (houseMidPoints != null)
                                    {
                                        houseMidPoints.RemoveRange (0, houseMidPoints.Count);
                                        houseMidPoints.Clear ();
                                        houseMidPoints = null;
                                    }
                                    if (Hpa != null)
                                    {
                                        Hpa.Clear ();
                                        Hpa = null;
                                    }
                                    BuildHouseArray (ProPresenter.App.Settings.CloseShape);
                                    housePolygon.Invalidate ();
                                    ((ViewGroup)View).RemoveView (housePolygon);
                                    housePolygon = null;
                                    // Drawing resets to house draw mode, so the next tap starts a
                                    // new house shape.
                                    nDrawMode = DrawModes.houseDraw;
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_add, Resource.Drawable.ic_flag_white_24dp);
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_starthouse, Resource.Drawable.ic_crop_square_white_24dp);
                                }
                            }
                            // When shapes remain, the house array is rebuilt with the CloseShape
                            // setting and the overlay is redrawn.
                            if (housePolygon != null)
                            {
                                BuildHouseArray (ProPresenter.App.Settings.CloseShape);
                                housePolygon.Invalidate ();
                            }
                            View.Invalidate ();
                        });
                        builderInner.SetNegativeButton ("Cancel", (sender, e) =>
                        {
                            // Do nothing...
                        });
                        string sMsg = "Delete Selected House Shape";
                        string sTxt = "Are you sure you want to delete selected house shape?";
                        builderInner.SetTitle (sMsg);
                        builderInner.SetMessage (sTxt);
                        builderInner.SetCancelable (true);
                        builderInner.Create ().Show ();
                        return;
                    }
                }
            }
            Toast.MakeText (View.Context, "No house shape selected to delete.\nSelect a point on the house shape to delete first.", ToastLength.Short).Show ();
        }

        /// <summary>
        /// Paver counterpart of CancelPropertyLine. After confirmation it removes a paver shape
        /// containing the selected point from Vpa, rebuilds paverPoints with separators, or removes
        /// the paver overlay once Vpa is empty.
        /// </summary>
        public void CancelPaverLine ()
        {
            if (paverPoints != null && paverPoints.Count > 0 && paverPolygon != null)
            {
                if (nDrawMode == DrawModes.paverDraw || nDrawMode == DrawModes.paverEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < paverPoints.Count)
                    {
                        Android.App.AlertDialog.Builder builderInner = new Android.App.AlertDialog.Builder (View.Context);
                        builderInner.SetPositiveButton ("Yes", (sender, e) =>
                        {
                            // Vpa is regenerated unclosed before the shape search runs against it.
                            BuildPaverArray (false);
                            if (Vpa != null && Vpa.Count > 0)
                            {
                                // The selected point is captured from paverPoints before that list
                                // is cleared and refilled.
                                Point selPt = paverPoints[nSelectIndex];
                                for (int g = 0; g < Vpa.Count; g++)
                                {
                                    for (int h = 0; h < Vpa[g].Points.Count; h++)
                                    {
                                        Point pt = Vpa[g].Points[h];
                                        if (selPt == pt)
                                        {
                                            Vpa[g].Points.Clear ();
                                            Vpa.RemoveAt (g);
                                            paverPoints.Clear ();
                                            if (Vpa.Count > 0)
                                            {
                                                for (int i = 0; i < Vpa.Count; i++)
                                                {
                                                    for (int j = 0; j < Vpa[i].Points.Count; j++)
                                                    {
                                                        paverPoints.Add (Vpa[i].Points[j]);
                                                    }
                                                    if (Vpa.Count > 0 && i < Vpa.Count - 1)
                                                    {
                                                        if (paverPoints.Count > 0 && paverPoints[paverPoints.Count - 1].X != -1 && paverPoints[paverPoints.Count - 1].Y != -1)
                                                        {
                                                            paverPoints.Add (new Point (-1, -1));
                                                        }
                                                    }
                                                }
                                            }
                                            // This break leaves only the loop over the current
                                            // shape's points. The outer loop then continues at g +
                                            // 1 over the shortened Vpa, and the flat list is
                                            // rebuilt again on any further match.
                                            break;
                                        }
                                    }
                                }
                            }
                            if (paverPolygon != null)
                            {
                                // No paver shape left: the paver lists are released, the array is
                                // rebuilt and the overlay is detached.
                                if (Vpa == null || Vpa.Count < 1)
                                {
                                    //  Clear
                                    if (paverPoints != null)
                                    {
                                        paverPoints.RemoveRange (0, paverPoints.Count);
                                        paverPoints.Clear ();
                                        paverPoints = null;
                                    }
                                    if (paverMidPoints != null)
                                    {
                                        paverMidPoints.RemoveRange (0, paverMidPoints.Count);
                                        paverMidPoints.Clear ();
                                        paverMidPoints = null;
                                    }
                                    if (Vpa != null)
                                    {
                                        Vpa.Clear ();
                                        Vpa = null;
                                    }
                                    BuildPaverArray (ProPresenter.App.Settings.CloseShape);
                                    paverPolygon.Invalidate ();
                                    ((ViewGroup)View).RemoveView (paverPolygon);
                                    paverPolygon = null;
                                    // Drawing resets to paver draw mode, and the action bar icons
                                    // are set the same way as for the other layers.
                                    nDrawMode = DrawModes.paverDraw;
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_add, Resource.Drawable.ic_flag_white_24dp);
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_starthouse, Resource.Drawable.ic_crop_square_white_24dp);
                                }
                            }
                            // When paver shapes remain, the array is rebuilt with CloseShape and
                            // the overlay is redrawn.
                            if (paverPolygon != null)
                            {
                                BuildPaverArray (ProPresenter.App.Settings.CloseShape);
                                paverPolygon.Invalidate ();
                            }
                            View.Invalidate ();
                        });
                        builderInner.SetNegativeButton ("Cancel", (sender, e) =>
                        {
                            // Do nothing...
                        });
                        string sMsg = "Delete Selected Paver shape";
                        string sTxt = "Are you sure you want to delete selected paver shape?";
                        builderInner.SetTitle (sMsg);
                        builderInner.SetMessage (sTxt);
                        builderInner.SetCancelable (true);
                        builderInner.Create ().Show ();
                        return;
                    }
                }
            }
            Toast.MakeText (View.Context, "No paver shape selected to delete.\nSelect a point on the paver shape to delete first.", ToastLength.Short).Show ();
        }

        /// <summary>
        /// Edging counterpart of CancelPropertyLine. BuildEdgeArray takes no close flag, and the
        /// edging layer has no midpoint list to clear.
        /// </summary>
        public void CancelEdgingLine ()
        {
            if (edgingPoints != null && edgingPoints.Count > 0 && edgingPolygon != null)
            {
                if (nDrawMode == DrawModes.edgeDraw || nDrawMode == DrawModes.edgeEdit)
                {
                    if (nSelectIndex >= 0 && nSelectIndex < edgingPoints.Count)
                    {
                        Android.App.AlertDialog.Builder builderInner = new Android.App.AlertDialog.Builder (View.Context);
                        builderInner.SetPositiveButton ("Yes", (sender, e) =>
                        {
                            // Epa is regenerated before the shape search, here without any close
                            // argument.
                            BuildEdgeArray ();
                            if (Epa != null && Epa.Count > 0)
                            {
                                // The selected edging point is taken before edgingPoints is
                                // cleared for the rebuild.
                                Point selPt = edgingPoints[nSelectIndex];
                                for (int g = 0; g < Epa.Count; g++)
                                {
                                    for (int h = 0; h < Epa[g].Points.Count; h++)
                                    {
                                        Point pt = Epa[g].Points[h];
                                        if (selPt == pt)
                                        {
                                            Epa[g].Points.Clear ();
                                            Epa.RemoveAt (g);
                                            edgingPoints.Clear ();
                                            if (Epa.Count > 0)
                                            {
                                                for (int i = 0; i < Epa.Count; i++)
                                                {
                                                    for (int j = 0; j < Epa[i].Points.Count; j++)
                                                    {
                                                        edgingPoints.Add (Epa[i].Points[j]);
                                                    }
                                                    if (Epa.Count > 0 && i < Epa.Count - 1)
                                                    {
                                                        if (edgingPoints.Count > 0 && edgingPoints[edgingPoints.Count - 1].X != -1 && edgingPoints[edgingPoints.Count - 1].Y != -1)
                                                        {
                                                            edgingPoints.Add (new Point (-1, -1));
                                                        }
                                                    }
                                                }
                                            }
                                            // As in the paver version, only the inner point loop
                                            // ends here, and the search goes on over the remaining
                                            // Epa entries.
                                            break;
                                        }
                                    }
                                }
                            }
                            if (edgingPolygon != null)
                            {
                                // No edging shape left: the point list and Epa are released, the
                                // array is rebuilt and the overlay is removed.
                                if (Epa == null || Epa.Count < 1)
                                {
                                    //  Clear
                                    if (edgingPoints != null)
                                    {
                                        edgingPoints.RemoveRange (0, edgingPoints.Count);
                                        edgingPoints.Clear ();
                                        edgingPoints = null;
                                    }
                                    if (Epa != null)
                                    {
                                        Epa.Clear ();
                                        Epa = null;
                                    }
                                    BuildEdgeArray ();
                                    edgingPolygon.Invalidate ();
                                    ((ViewGroup)View).RemoveView (edgingPolygon);
                                    edgingPolygon = null;
                                    // Drawing resets to edging draw mode, so the next tap starts a
                                    // new edging line.
                                    nDrawMode = DrawModes.edgeDraw;
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_add, Resource.Drawable.ic_flag_white_24dp);
                                    MainActivity._legacybar.SetActionAtMenuIdIcon (Resource.Id.action_starthouse, Resource.Drawable.ic_crop_square_white_24dp);
                                }
                            }
                            // When edging shapes remain, BuildEdgeArray regenerates them from the
                            // rebuilt flat list before redrawing.
                            if (edgingPolygon != null)
                            {
                                BuildEdgeArray ();
                                edgingPolygon.Invalidate ();
                            }
                            View.Invalidate ();
                        });
                        builderInner.SetNegativeButton ("Cancel", (sender, e) =>
                        {
                            // Do nothing...
                        });
                        string sMsg = "Delete Selected Edging shape";
                        string sTxt = "Are you sure you want to delete selected edging shape?";
                        builderInner.SetTitle (sMsg);
                        builderInner.SetMessage (sTxt);
                        builderInner.SetCancelable (true);
                        builderInner.Create ().Show ();
                        return;
                    }
                }
            }
            Toast.MakeText (View.Context, "No edging shape selected to delete.\nSelect a point on the edging shape to delete first.", ToastLength.Short).Show ();
        }

        /// <summary>
        /// Deletes every plant symbol at once after confirmation, whatever nSelectIndex holds. The
        /// overlay view stays attached and only its point and symbol data are cleared.
        /// </summary>
        public void CancelPlantLine ()
        {
            // At least one plant point, the plant array and the overlay must exist, and nDrawMode
            // must be a plant mode. Otherwise only the toast is shown.
            if (plantArray != null && plantArray.Points != null && plantPolygon != null && plantArray.Points.Count > 0)
            {
                if (nDrawMode == DrawModes.plantDraw || nDrawMode == DrawModes.plantEdit)
                {
                    Android.App.AlertDialog.Builder builderInner = new Android.App.AlertDialog.Builder (View.Context);
                    builderInner.SetPositiveButton ("Yes", (sender, e) =>
                    {
                        // The six parallel lists are all emptied together, so they stay aligned at
                        // zero length.
                        if (plantArray != null)
                        {
                            plantArray.ColorID.Clear ();
                            plantArray.Name.Clear ();
                            plantArray.ObjectID.Clear ();
                            plantArray.Points.Clear ();
                            plantArray.Type.Clear ();
                            plantArray.SymbolID.Clear ();
                        }
                        if (plantPolygon != null)
                        {
                            // The overlay's own point and symbol collections are cleared as well
                            // as plantArray, and the overlay is redrawn.
                            plantPolygon.ClearPointArray ();
                            plantPolygon.ClearSymbolArray ();
                            plantPolygon.Invalidate ();
                        }
                    });
                    builderInner.SetNegativeButton ("Cancel", (sender, e) =>
                    {
                        // Do nothing...
                    });
                    string sMsg = "Delete All Plant Symbols";
                    string sTxt = "Are you sure you want to delete all plant symbols?";
                    builderInner.SetTitle (sMsg);
                    builderInner.SetMessage (sTxt);
                    builderInner.SetCancelable (true);
                    builderInner.Create ().Show ();
                    return;
                }
            }
            // Shown when there are no plant symbols, no plant overlay, or the current mode is not
            // a plant mode.
            Toast.MakeText (View.Context, "No plant symbols to delete.", ToastLength.Short).Show ();
        }
    }
}
