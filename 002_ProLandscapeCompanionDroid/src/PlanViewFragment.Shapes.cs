/*
 * Handles the plan fragment's shape editing: it closes property and house outlines, starts new
 * sub-shapes for property, house, paver and edging lines, shows or hides the plant tool popup, and
 * renders the plan to a bitmap. Each outline is a shared point list whose sub-shapes are split by
 * a (-1,-1) separator entry. AddNewShape appends that separator. CloseShape later rebuilds the
 * list so every sub-shape ends on its own first point. After changing a list, the code passes it
 * to the matching polygon view with AddPoints and then calls Invalidate so the view redraws.
 */
using System;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MonoCross.Droid;
using MonoCross.Navigation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Views;
using Android.Dialog;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Only the block whose draw or edit mode matches `mode` does any work. The property block
        /// and the house block have the same steps but use different fields. When the outline's
        /// first and last entries differ, it closes the outline, then rebuilds the edge midpoints
        /// and the property or house array, and then shows a toast.
        /// </summary>
        public void CloseShape(int mode)
        {
            // This scratch list is filled only in the branches that have separators, and the house
            // block below uses the same list.
            List<Point> aNewShapPoints = new List<Point>();
            // At least two points and a polygon view are needed; otherwise the method only shows a
            // toast, and only when in property mode.
            if (propertyPoints != null && propertyPoints.Count > 1 && propertyPolygon != null)
            {
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    // An outline whose last entry already equals its first is not closed again,
                    // but its midpoints and array are still rebuilt below.
                    if (propertyPoints[0] != propertyPoints[propertyPoints.Count - 1])
                    {
                        // A separator entry anywhere means the list holds more than one sub-shape,
                        // and each sub-shape must be closed on its own.
                        bool hole = false;
                        for (int i = 0; i < propertyPoints.Count; i++)
                        {
                            if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1)
                            {
                                hole = true;
                            }
                        }
                        if (!hole)
                        {
                            // With a single shape, appending the first point closes the ring.
                            propertyPoints.Add(propertyPoints[0]);
                            propertyPolygon.AddPoints(propertyPoints);
                        }
                        else
                        {
                            // lastShapePoint holds the first point of the sub-shape being walked;
                            // each sub-shape is closed back to this point.
                            Point lastShapePoint = propertyPoints[0];
                            for (int i = 0; i < propertyPoints.Count; i++)
                            {
                                // For example, A,B,C,(-1,-1),D,E becomes A,B,C,A,(-1,-1),D,E,D: C
                                // is followed by the inserted A before the separator, and the
                                // final E is followed by D.
                                if (propertyPoints[i].X != -1 || propertyPoints[i].Y != -1)
                                {
                                    // The final point is kept and, unless it already is the start
                                    // of its sub-shape, followed by that start to close the last one.
                                    if (i == (propertyPoints.Count - 1))
                                    {
                                        aNewShapPoints.Add(propertyPoints[i]);
                                        if (propertyPoints[i] != lastShapePoint)
                                        {
                                            aNewShapPoints.Add(lastShapePoint);
                                        }
                                    }
                                    else
                                    {
                                        aNewShapPoints.Add(propertyPoints[i]);
                                    }
                                }
                                else if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1)
                                {
                                    // At a separator the previous sub-shape is closed by inserting
                                    // its start unless it already ends there. This reads index
                                    // i-1, so it relies on a separator never being the first
                                    // entry; AddNewShape only appends one when the list has two or
                                    // more points.
                                    if (propertyPoints[i - 1] != lastShapePoint)
                                    {
                                        aNewShapPoints.Add(lastShapePoint);
                                    }
                                    // The entry after the separator begins the next sub-shape. For
                                    // a trailing separator there is no next entry, so the start is
                                    // left unchanged and nothing follows the separator.
                                    if (i + 1 < propertyPoints.Count)
                                    {
                                        lastShapePoint = propertyPoints[i + 1];
                                    }
                                    // The separator is copied through so the sub-shapes stay split
                                    // in the rebuilt list.
                                    aNewShapPoints.Add(propertyPoints[i]);
                                }
                            }
                            // The field keeps its existing list object, and only its contents are
                            // replaced with the rebuilt sequence.
                            propertyPoints.Clear();
                            for (int i = 0; i < aNewShapPoints.Count; i++)
                            {
                                propertyPoints.Add(aNewShapPoints[i]);
                            }
                            propertyPolygon.AddPoints(propertyPoints);
                        }
                    }

                    // The midpoints are rebuilt from scratch after closing, because closing can
                    // add new edges.
                    if (propertyPoints.Count > 1)
                    {
                        if (propertyMidPoints != null)
                        {
                            propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                            propertyMidPoints.Clear();
                            propertyMidPoints = null;
                        }
                        propertyMidPoints = new List<Point>();
                        // Adjacent pairs that include a separator are skipped, so no midpoint is
                        // placed between two sub-shapes.
                        for (int i = 0; i < propertyPoints.Count - 1; i++)
                        {
                            Point currentPoint = propertyPoints[i];
                            if (currentPoint.X != -1 || currentPoint.Y != -1)
                            {
                                Point nextPoint = propertyPoints[i + 1];
                                if (nextPoint.X != -1 || nextPoint.Y != -1)
                                {
                                    float dis = currentPoint.X - nextPoint.X;
                                    float diy = currentPoint.Y - nextPoint.Y;
                                    float dist = (float)Math.Sqrt(dis * dis + diy * diy);
                                    // Only edges longer than 100 units get a midpoint. For
                                    // example, (0,0) to (120,50) has length 130, which gives the
                                    // midpoint (60,25); the coordinates are ints, so an odd sum is
                                    // truncated, as in (0+3)/2 = 1.
                                    if (dist > 100)
                                    {
                                        propertyMidPoints.Add(new Point((currentPoint.X + nextPoint.X) / 2, (currentPoint.Y + nextPoint.Y) / 2));
                                    }
                                }
                            }
                        }
                        // This is called only after the new midpoints are in place.
                        BuildPropertyArray(App.Settings.CloseShape);
                    }
                    // The redraw runs even when the outline was already closed and the list was
                    // not changed.
                    propertyPolygon.Invalidate();

                    Toast.MakeText(View.Context, "Property line points closed", ToastLength.Short).Show();
                }
            }
            else
            {
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    Toast.MakeText(View.Context, "No property lines to close", ToastLength.Short).Show();
                }
            }

            // The same closing, midpoint and array steps run for the house outline, using the
            // house fields and BuildHouseArray.
            if (housePoints != null && housePoints.Count > 1 && housePolygon != null)
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    // A house outline whose last entry already equals its first is left as it is.
                    if (housePoints[0] != housePoints[housePoints.Count - 1])
                    {
                        bool hole = false;
                        for (int i = 0; i < housePoints.Count; i++)
                        {
                            if (housePoints[i].X == -1 && housePoints[i].Y == -1)
                            {
                                hole = true;
                            }
                        }
                        if (!hole)
                        {
                            housePoints.Add(housePoints[0]);
                            housePolygon.AddPoints(housePoints);
                        }
                        else
                        {
                            // Each house sub-shape is closed back to its own first point, as in
                            // the property walk above.
                            Point lastShapePoint = housePoints[0];
                            for (int i = 0; i < housePoints.Count; i++)
                            {
                                if (housePoints[i].X != -1 || housePoints[i].Y != -1)
                                {
                                    if (i == (housePoints.Count - 1))
                                    {
                                        aNewShapPoints.Add(housePoints[i]);
                                        if (housePoints[i] != lastShapePoint)
                                        {
                                            aNewShapPoints.Add(lastShapePoint);
                                        }
                                    }
                                    else
                                    {
                                        aNewShapPoints.Add(housePoints[i]);
                                    }
                                }
                                else if (housePoints[i].X == -1 && housePoints[i].Y == -1)
                                {
                                    // This inserts the house sub-shape's start before the
                                    // separator; it also needs the separator not to be the first
                                    // entry.
                                    if (housePoints[i - 1] != lastShapePoint)
                                    {
                                        aNewShapPoints.Add(lastShapePoint);
                                    }
                                    if (i + 1 < housePoints.Count)
                                    {
                                        lastShapePoint = housePoints[i + 1];
                                    }
                                    aNewShapPoints.Add(housePoints[i]);
                                }
                            }
                            housePoints.Clear();
                            for (int i = 0; i < aNewShapPoints.Count; i++)
                            {
                                housePoints.Add(aNewShapPoints[i]);
                            }
                            housePolygon.AddPoints(housePoints);
                        }
                    }

                    // The house midpoints are rebuilt using the same 100-unit edge threshold.
                    if (housePoints.Count > 1)
                    {
                        if (houseMidPoints != null)
                        {
                            houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                            houseMidPoints.Clear();
                            houseMidPoints = null;
                        }
                        houseMidPoints = new List<Point>();
                        for (int i = 0; i < housePoints.Count - 1; i++)
                        {
                            Point currentPoint = housePoints[i];
                            if (currentPoint.X != -1 || currentPoint.Y != -1)
                            {
                                Point nextPoint = housePoints[i + 1];
                                if (nextPoint.X != -1 || nextPoint.Y != -1)
                                {
                                    float dis = currentPoint.X - nextPoint.X;
                                    float diy = currentPoint.Y - nextPoint.Y;
                                    float dist = (float)Math.Sqrt(dis * dis + diy * diy);
                                    if (dist > 100)
                                    {
                                        houseMidPoints.Add(new Point((currentPoint.X + nextPoint.X) / 2, (currentPoint.Y + nextPoint.Y) / 2));
                                    }
                                }
                            }
                        }
                        BuildHouseArray(App.Settings.CloseShape);
                    }
                    housePolygon.Invalidate();

                    Toast.MakeText(View.Context, "House line points closed", ToastLength.Short).Show();
                }
            }
            else
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    Toast.MakeText(View.Context, "No house lines to close", ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// For the matching kind of line, this switches nDrawMode to that kind's draw mode, so an
        /// edit mode becomes a draw mode. When the list already has two or more points and a
        /// polygon view, it appends a (-1,-1) separator so the next touch begins a new sub-shape.
        /// Paver and edging lines are handled here, but CloseShape does not close them.
        /// </summary>
        public void AddNewShape(int mode)
        {
            if (propertyPoints != null && propertyPoints.Count > 1 && propertyPolygon != null)
            {
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    nDrawMode = DrawModes.propDraw;

                    View.Invalidate();

                    // A separator is added only when neither coordinate of the last entry is -1,
                    // so pressing twice does not stack two separators.
                    if (propertyPoints[propertyPoints.Count - 1].X != -1 && propertyPoints[propertyPoints.Count - 1].Y != -1)
                    {
                        propertyPoints.Add(new Point(-1, -1));
                        // The whole list, separator included, is passed again so the polygon view
                        // sees the split.
                        propertyPolygon.AddPoints(propertyPoints);
                    }
                    propertyPolygon.Invalidate();

                    Toast.MakeText(View.Context, "Touch to start a new property line", ToastLength.Short).Show();
                }
            }
            else
            {
                // With fewer than two points or no polygon view, only the mode changes and no
                // separator is added, because the next point simply starts the first shape.
                if (mode == DrawModes.propDraw || mode == DrawModes.propEdit)
                {
                    nDrawMode = DrawModes.propDraw;

                    View.Invalidate();

                    Toast.MakeText(View.Context, "Start a new property line", ToastLength.Short).Show();
                }
            }

            if (housePoints != null && housePoints.Count > 1 && housePolygon != null)
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    nDrawMode = DrawModes.houseDraw;

                    View.Invalidate();

                    // The house shell follows the same rule: a separator is added only when the
                    // last entry is not already one.
                    if (housePoints[housePoints.Count - 1].X != -1 && housePoints[housePoints.Count - 1].Y != -1)
                    {
                        housePoints.Add(new Point(-1, -1));
                        housePolygon.AddPoints(housePoints);
                    }
                    housePolygon.Invalidate();

                    Toast.MakeText(View.Context, "Touch to start a new house shell", ToastLength.Short).Show();
                }
            }
            else
            {
                if (mode == DrawModes.houseDraw || mode == DrawModes.houseEdit)
                {
                    nDrawMode = DrawModes.houseDraw;

                    View.Invalidate();

                    Toast.MakeText(View.Context, "Start a new house shell", ToastLength.Short).Show();
                }
            }

            if (paverPoints != null && paverPoints.Count > 1 && paverPolygon != null)
            {
                if (mode == DrawModes.paverDraw || mode == DrawModes.paverEdit)
                {
                    nDrawMode = DrawModes.paverDraw;

                    View.Invalidate();

                    // The paver line gets a separator under the same rule.
                    if (paverPoints[paverPoints.Count - 1].X != -1 && paverPoints[paverPoints.Count - 1].Y != -1)
                    {
                        paverPoints.Add(new Point(-1, -1));
                        paverPolygon.AddPoints(paverPoints);
                    }
                    paverPolygon.Invalidate();

                    Toast.MakeText(View.Context, "Touch to start a new paver line", ToastLength.Short).Show();
                }
            }
            else
            {
                if (mode == DrawModes.paverDraw || mode == DrawModes.paverEdit)
                {
                    nDrawMode = DrawModes.paverDraw;

                    View.Invalidate();

                    Toast.MakeText(View.Context, "Start a new paver line", ToastLength.Short).Show();
                }
            }

            if (edgingPoints != null && edgingPoints.Count > 1 && edgingPolygon != null)
            {
                if (mode == DrawModes.edgeDraw || mode == DrawModes.edgeEdit)
                {
                    nDrawMode = DrawModes.edgeDraw;

                    View.Invalidate();

                    // The edging line gets a separator under the same rule.
                    if (edgingPoints[edgingPoints.Count - 1].X != -1 && edgingPoints[edgingPoints.Count - 1].Y != -1)
                    {
                        edgingPoints.Add(new Point(-1, -1));
                        edgingPolygon.AddPoints(edgingPoints);
                    }
                    edgingPolygon.Invalidate();

                    Toast.MakeText(View.Context, "Touch to start a new edging line", ToastLength.Short).Show();
                }
            }
            else
            {
                if (mode == DrawModes.edgeDraw || mode == DrawModes.edgeEdit)
                {
                    nDrawMode = DrawModes.edgeDraw;

                    View.Invalidate();

                    Toast.MakeText(View.Context, "Start a new edging line", ToastLength.Short).Show();
                }
            }
        }

        public void ResetZoom()
        {
            // Any exception, such as the view not being an HVScrollView or being null, is
            // swallowed, so the call then does nothing.
            try
            {
                ((HVScrollView) View).ResetView();
            }
            catch
           {}
        }

        public void HidePlantTools()
        {
            // The popup is hidden by shrinking it to 1 by 1 at the same position, not by
            // dismissing it, so ShowPlantTools can restore it. The null checks run inside the
            // posted action because the view may be gone by the time it runs on the UI thread.
            Activity.RunOnUiThread(() => 
            {
                if (popPlant != null && View != null)
                {
                    // The popup is placed at x = nPopWidth, and the final false means the update
                    // is not forced.
                    popPlant.Update(nPopWidth, nPopY, 1, 1, false);
                    popPlant.ContentView.ClearFocus();
                } 
            });
        }

        public void ShowPlantTools()
        {
            Activity.RunOnUiThread(() => 
            {
                if(popPlant != null && View !=null) 
                {
                    // The full size is restored first, and ShowAtLocation then displays the popup
                    // at the same position relative to the fragment's view.
                    popPlant.Update(nPopWidth, nPopY, nPopWidth, nPopHeight, true);
                    popPlant.ShowAtLocation(View, GravityFlags.NoGravity, nPopWidth, nPopY);
                }
            });
        }

        public bool IsPlantSelected()
        {
            // With no plant it returns false, not a null error.
            if (ePlant == null)
                return false;
            return ePlant.IsSelected;
        }

        public bool IsPaverSelected()
        {
            // With no paver line it returns false.
            if (ePaverLine == null)
                return false;
            return ePaverLine.IsSelected;
        }

        public bool IsEdgingSelected()
        {
            // With no edging line it returns false.
            if (eEdgingLine == null)
                return false;
            return eEdgingLine.IsSelected;
        }

        /// <summary>
        /// Renders the background image and every line and plant layer into one bitmap the size of
        /// the background. It returns null when the view tree does not match the expected layout,
        /// the size is zero, or any exception is thrown.
        /// </summary>
        public Bitmap BuildPlanImage()
        {
            try
            {
                Android.Views.View backView = ((HVScrollView)View).GetChildAt(0);

                // The type checks use exact GetType equality, so a subclass of
                // LayerRelativePlanView does not pass.
                if (backView != null && backView.GetType() == typeof(LayerRelativePlanView) && ((LayerRelativePlanView)backView).ChildCount > 0)
                {
                    Android.Views.View childView = ((LayerRelativePlanView)backView).GetChildAt(0);
                    // Child 0 must be the background image view with a positive size, because it
                    // sets the bitmap's dimensions.
                    if (childView != null && childView.GetType() == typeof(BackImageView) && childView.Width > 0 && childView.Height > 0)
                    {
                        // Rgb565 has no alpha channel, so the image is fully opaque and any
                        // transparent parts come out black unless drawn over.
                        Bitmap pngImage = Bitmap.CreateBitmap(childView.Width, childView.Height, Bitmap.Config.Rgb565);
                        if (pngImage != null && pngImage.Width > 0 && pngImage.Height > 0)
                        {
                            Canvas pngCanvas = new Canvas(pngImage);
                            if (pngCanvas == null)
                                return null;
                            // The background is drawn first, and the loop below starts at child 1
                            // so that it is not drawn twice.
                            childView.Draw(pngCanvas);
                            for (int i = 1; i < ((LayerRelativePlanView)backView).ChildCount; i++)
                            {
                                Android.Views.View childView1 = ((LayerRelativePlanView)backView).GetChildAt(i);
                                if (childView1 != null)
                                {
                                    // Only the five polygon layer types are drawn, in child order,
                                    // so later children paint over earlier ones. Any other child
                                    // view is skipped.
                                    if (childView1.GetType() == typeof(PropertyLinePolygon) || childView1.GetType() == typeof(HouseLinePolygon) ||
                                        childView1.GetType() == typeof(PlantLayerPolygon) || childView1.GetType() == typeof(PaverLinePolygon) || childView1.GetType() == typeof(EdgingLinePolygon))
                                    {
                                        childView1.Draw(pngCanvas);
                                    }
                                }
                            }
                            return pngImage;
                        }
                        return null;
                    }
                }
                return null;
            }
            catch
            {
                // Any failure while building the image is reported to the caller as null rather
                // than as an exception.
                return null;
            }
        }
    }
}
