/*
 * Splits the plan's raw point lists into separate shapes, writes them to a DXF file, and edits
 * entries in the plant symbol list. The property, house, paver and edging lists each hold several
 * shapes separated by (-1,-1) entries. SavePlanDXF rebuilds all four shape lists (Ppa, Hpa, Vpa,
 * Epa) in whatever draw mode is active. Each Build*Array method rebuilds only its own list, and
 * only in its own draw or edit mode, so the two paths write into the same fields. The property,
 * house and paver builders can also compute midpoints of long edges. CopyPlantObject and
 * ChangePlantObject work on the entry at nSelectIndex in plantArray, whose Points list is kept
 * parallel with its Type, Name, ObjectID, ColorID and SymbolID lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Graphics;
using Android.OS;

using MonoCross.Navigation;
using MonoCross.Droid;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Content.PM;
using Android.App;
using Android.Provider;
using Android.Content;
using static Android.Graphics.Paint;
using System.IO;
using Rebex.Net;
using System.Net.Sockets;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using Java.IO;
using Rebex;
using Xamarin.Essentials;
using PortableStorage;
using Android.Content.Res;

using ProPresenter;
using IxMilia.Dxf;
using IxMilia.Dxf.Entities;
using iTextSharp.text;
using iTextSharp.text.pdf;

using ProLandscapeCompanion.Droid;

using Point = Android.Graphics.Point;
using View = Android.Views.View;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MonoCross.Droid.MXFragmentView<InteractivePlan>
    {
        // dxf save plan fix
        public void SavePlanDXF(string sFilename)
        {
            // Any exception while building the shapes or entities lands in the outer catch and
            // shows the same toast as a failed write. In that case no FileStream has been opened,
            // so no file is created or truncated.
            try
            {
                // The whole drawing is built in memory first, with one layer per kind of shape and
                // one entity per shape or plant, and is only written at the end.
                DxfFile dxf_file = new DxfFile();
                dxf_file.Header.SetDefaults();
                dxf_file.ViewPorts.Clear();

                // These header values are the same for every export. The UCS origin Z of 1 matches
                // the Elevation of 1 given to each polyline below.
                dxf_file.Header.DefaultDrawingUnits = DxfUnits.Inches;
                dxf_file.Header.Thickness = 1;
                dxf_file.Header.AlignDirection = true;
                dxf_file.Header.UCSOrigin = new DxfPoint(0, 0, 1);
                dxf_file.Header.Version = DxfAcadVersion.R2000;

                // When propertyPoints has exactly one entry, the list is created here but not
                // rebuilt by the next block. So whatever Ppa already held, or nothing if it was
                // just created, is what gets exported.
                if (propertyPoints != null && propertyPoints.Count > 0 && Ppa == null)
                {
                    Ppa = new List<PointArray>();
                }

                if (propertyPoints != null && propertyPoints.Count > 1 && Ppa != null)
                {
                    Ppa.Clear();

                    // parray collects the points of the shape being read. For example,
                    // [(10,10),(50,10),(50,40),(-1,-1),(100,100),(120,100),(120,130)] yields two
                    // shapes of three points each.
                    PointArray parray = new PointArray();
                    for (int i = 0; i < propertyPoints.Count; i++)
                    {
                        // The test i < Count always holds here, so every (-1,-1) entry ends the
                        // current shape, including a trailing one. After a trailing separator the
                        // else branch never runs at the last index, so no extra shape is added.
                        if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1 && i < (propertyPoints.Count))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < parray.Points.Count; j++)
                            {
                                newpa.Points.Add(parray.Points[j]);
                            }
                            Ppa.Add(newpa);
                            // The points are copied into newpa before parray is cleared. This is
                            // required because parray is reused: storing parray itself and then
                            // clearing it would empty the stored shape.
                            parray.Points.RemoveRange(0, parray.Points.Count);
                        }
                        else
                        {
                            if (propertyPoints[i].X != -1 && propertyPoints[i].Y != -1)
                            {
                                // A point with only one coordinate equal to -1 is neither a
                                // separator nor kept. It is silently dropped from the shape.
                                parray.Points.Add(propertyPoints[i]);
                            }
                            // At the last index the working list itself, not a copy, is appended.
                            // It holds the points read since the last separator.
                            if (i == (propertyPoints.Count - 1))
                            {
                                Ppa.Add(parray);
                            }
                        }
                    }
                }

                // A layer is added only when there is at least one shape. If every shape is empty,
                // the layer exists but holds no entities.
                if (Ppa != null && Ppa.Count > 0)
                {
                    // Layer and entity colours are DXF colour index numbers, so index 1 here and
                    // the indexes used for the other layers are palette entries, not RGB values.
                    dxf_file.Layers.Add(new DxfLayer("propertyline", DxfColor.FromIndex(1)));

                    for (int i = 0; i < Ppa.Count; i++)
                    {
                        // An empty shape, which a leading or doubled separator produces, is
                        // skipped, as the drawing skips it.
                        if (Ppa[i].Points.Count == 0)
                            continue;
                        DxfLwPolyline polygon = new DxfLwPolyline();
                        polygon.IsVisible = true;
                        polygon.Color = DxfColor.FromIndex(1);
                        polygon.Elevation = 1;

                        for (int j = 0; j < Ppa[i].Points.Count; j++)
                        {
                            if (j < (Ppa[i].Points.Count))
                            {
                                DxfLwPolylineVertex vertex = new DxfLwPolylineVertex();
                                vertex.X = Ppa[i].Points[j].X;
                                // Screen Y grows downward while DXF Y grows upward, so each Y is
                                // negated to keep the plan upright. For example, screen point
                                // (120, 40) becomes vertex (120, -40).
                                vertex.Y = -Ppa[i].Points[j].Y;
                                polygon.Vertices.Add(vertex);

                            }
                        }
                        // Repeating the first vertex closes the outline.
                        DxfLwPolylineVertex svertex = new DxfLwPolylineVertex();
                        // Points[0] always exists here because empty shapes were skipped above.
                        svertex.X = Ppa[i].Points[0].X;
                        svertex.Y = -Ppa[i].Points[0].Y;
                        polygon.Vertices.Add(svertex);

                        polygon.Layer = "propertyline";
                        polygon.IsVisible = true;

                        // Property outlines use width and thickness 1. House outlines use 4 so
                        // they stand out, and paver outlines use 1.
                        polygon.ConstantWidth = 1;
                        polygon.Thickness = 1;
                        polygon.Color = DxfColor.FromIndex(1);

                        // Each shape becomes its own polyline entity. Shapes are never merged,
                        // even when they touch.
                        dxf_file.Entities.Add(polygon);
                        polygon = null;
                    }
                }

// *****************************************************************************************************************

                if (housePoints != null && housePoints.Count > 0 && Hpa == null)
                {
                    Hpa = new List<PointArray>();
                }

                // Same splitting rules as the property block: one-point lists are not rebuilt,
                // exact (-1,-1) entries end a shape, and points with a single -1 coordinate are
                // dropped.
                if (housePoints != null && housePoints.Count > 1 && Hpa != null)
                {
                    Hpa.Clear();

                    PointArray Harray = new PointArray();
                    for (int i = 0; i < housePoints.Count; i++)
                    {
                        if (housePoints[i].X == -1 && housePoints[i].Y == -1 && i < (housePoints.Count))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < Harray.Points.Count; j++)
                            {
                                newpa.Points.Add(Harray.Points[j]);
                            }
                            Hpa.Add(newpa);
                            Harray.Points.RemoveRange(0, Harray.Points.Count);
                        }
                        else
                        {
                            if (housePoints[i].X != -1 && housePoints[i].Y != -1)
                            {
                                Harray.Points.Add(housePoints[i]);
                            }
                            if (i == (housePoints.Count - 1))
                            {
                                Hpa.Add(Harray);
                            }
                        }
                    }
                }

                // Same skipping, closing and Y-flip rules as the property outline apply to every
                // house shape.
                if (Hpa != null && Hpa.Count > 0)
                {
                    // add new layer
                    dxf_file.Layers.Add(new DxfLayer("house", DxfColor.FromIndex(0)));
                    // Empty house shapes are skipped, and each remaining shape is closed by
                    // repeating its first vertex.
                    for (int i = 0; i < Hpa.Count; i++)
                    {
                        if (Hpa[i].Points.Count == 0)
                            continue;

                        DxfLwPolyline polygon = new DxfLwPolyline();
                        polygon.IsVisible = true;
                        polygon.Color = DxfColor.FromIndex(1);
                        polygon.Elevation = 1;

                        for (int j = 0; j < Hpa[i].Points.Count; j++)
                        {
                            if (j < (Hpa[i].Points.Count))
                            {
                                DxfLwPolylineVertex vertex = new DxfLwPolylineVertex();
                                vertex.X = Hpa[i].Points[j].X;
                                vertex.Y = -Hpa[i].Points[j].Y;
                                polygon.Vertices.Add(vertex);
                            }
                        }
                        DxfLwPolylineVertex svertex = new DxfLwPolylineVertex();
                        svertex.X = Hpa[i].Points[0].X;
                        svertex.Y = -Hpa[i].Points[0].Y;
                        polygon.Vertices.Add(svertex);

                        polygon.Layer = "house";
                        polygon.IsVisible = true;

                        // The house colour index 0 and width 4 set here replace the colour index 1
                        // given when the polyline was created, so the earlier assignment has no
                        // effect on the output.
                        polygon.ConstantWidth = 4;
                        polygon.Thickness = 4;
                        polygon.Color = DxfColor.FromIndex(0);

                        dxf_file.Entities.Add(polygon);
                        polygon = null;
                    }
                }

// *****************************************************************************************************************

                if (paverPoints != null && paverPoints.Count > 0 && Vpa == null)
                {
                    Vpa = new List<PointArray>();
                }

                // Paver points are split into Vpa with the same separator rules as the other shape
                // kinds.
                if (paverPoints != null && paverPoints.Count > 1 && Vpa != null)
                {
                    Vpa.Clear();

                    PointArray Varray = new PointArray();
                    for (int i = 0; i < paverPoints.Count; i++)
                    {
                        if (paverPoints[i].X == -1 && paverPoints[i].Y == -1 && i < (paverPoints.Count))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < Varray.Points.Count; j++)
                            {
                                newpa.Points.Add(Varray.Points[j]);
                            }
                            Vpa.Add(newpa);
                            Varray.Points.RemoveRange(0, Varray.Points.Count);
                        }
                        else
                        {
                            if (paverPoints[i].X != -1 && paverPoints[i].Y != -1)
                            {
                                Varray.Points.Add(paverPoints[i]);
                            }
                            if (i == (paverPoints.Count - 1))
                            {
                                Vpa.Add(Varray);
                            }
                        }
                    }
                }

                if (Vpa != null && Vpa.Count > 0)
                {
                    // Pavers use colour index 36 for both the layer and each polyline.
                    dxf_file.Layers.Add(new DxfLayer("paver", DxfColor.FromIndex(36)));
                    for (int i = 0; i < Vpa.Count; i++)
                    {
                        if (Vpa[i].Points.Count == 0)
                            continue;

                        DxfLwPolyline polygon = new DxfLwPolyline();
                        polygon.IsVisible = true;
                        polygon.Color = DxfColor.FromIndex(1);
                        polygon.Elevation = 1;

                        for (int j = 0; j < Vpa[i].Points.Count; j++)
                        {
                            if (j < (Vpa[i].Points.Count))
                            {
                                DxfLwPolylineVertex vertex = new DxfLwPolylineVertex();
                                vertex.X = Vpa[i].Points[j].X;
                                vertex.Y = -Vpa[i].Points[j].Y;
                                polygon.Vertices.Add(vertex);
                            }
                        }
                        // The first vertex is added again at the end, so the paver outline closes
                        // just like the property and house outlines.
                        DxfLwPolylineVertex svertex = new DxfLwPolylineVertex();
                        // Closing vertex again.
                        svertex.X = Vpa[i].Points[0].X;
                        svertex.Y = -Vpa[i].Points[0].Y;
                        polygon.Vertices.Add(svertex);

                        polygon.Layer = "paver";
                        polygon.IsVisible = true;

                        polygon.ConstantWidth = 1;
                        polygon.Thickness = 1;
                        polygon.Color = DxfColor.FromIndex(36);

                        dxf_file.Entities.Add(polygon);
                        polygon = null;
                    }
                }


// *****************************************************************************************************************

                // convert edgingPoints to Edge array
                if (edgingPoints != null && edgingPoints.Count > 0 && Epa == null)
                {
                    Epa = new List<PointArray>();
                }

                // Edging is split with the same rules, but unlike the others it is written as an
                // open spline.
                if (edgingPoints != null && edgingPoints.Count > 1 && Epa != null)
                {
                    Epa.Clear();

                    PointArray Earray = new PointArray();
                    for (int i = 0; i < edgingPoints.Count; i++)
                    {
                        if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1 && i < (edgingPoints.Count))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < Earray.Points.Count; j++)
                            {
                                newpa.Points.Add(Earray.Points[j]);
                            }
                            Epa.Add(newpa);
                            Earray.Points.RemoveRange(0, Earray.Points.Count);
                        }
                        else
                        {
                            if (edgingPoints[i].X != -1 && edgingPoints[i].Y != -1)
                            {
                                Earray.Points.Add(edgingPoints[i]);
                            }
                            if (i == (edgingPoints.Count - 1))
                            {
                                Epa.Add(Earray);
                            }
                        }
                    }
                }

                // The edging loop has no empty-shape check, unlike the polygon layers. An empty
                // shape still adds a spline entity with no points.
                if (Epa != null && Epa.Count > 0)
                {
                    // add new layer
                    dxf_file.Layers.Add(new DxfLayer("edging", DxfColor.FromIndex(5)));
                    for (int i = 0; i < Epa.Count; i++)
                    {

                        // Every point is used both as a control point and as a fit point. No
                        // closing point is added, so an edge stays open from its first point to
                        // its last.
                        DxfSpline polygon = new DxfSpline();
                        polygon.IsVisible = true;
                        polygon.Color = DxfColor.FromIndex(5);
                        polygon.Elevation = 1;
                        polygon.Weight = 1;
                        polygon.Layer = "edging";

                        // Tolerances of 3.0 are set for both the fit points and the control
                        // points.
                        polygon.FitTolerance = 3.0d;
                        polygon.ControlPointTolerance = 3.0d;

                        for (int j = 0; j < Epa[i].Points.Count; j++)
                        {
                            if (j < (Epa[i].Points.Count))
                            {
                                // Only an exact (-1,-1) point is left out here. Points produced by
                                // the split never carry a -1 coordinate.
                                if (Epa[i].Points[j].X != -1 || Epa[i].Points[j].Y != -1)
                                {
                                    // Y is negated here as in the polylines, and Z is 0 rather
                                    // than the elevation of 1 used for the polygon layers.
                                    polygon.ControlPoints.Add(new DxfPoint(Epa[i].Points[j].X, -Epa[i].Points[j].Y, 0));
                                    polygon.FitPoints.Add(new DxfPoint(Epa[i].Points[j].X, -Epa[i].Points[j].Y, 0));
                                }
                            }
                        }

                        dxf_file.Entities.Add(polygon);
                        polygon = null;

                    }
                }

                // ******************************

                if (plantArray != null && plantArray.Points.Count > 0)
                {
                    // add new layer
                    dxf_file.Layers.Add(new DxfLayer("plant", DxfColor.FromIndex(86)));
                    // Type[i] is read by the same index as Points[i], so the plant lists must have
                    // equal lengths or this throws and the save is abandoned.
                    for (int i = 0; i < plantArray.Points.Count; i++)
                    {
                        if (i < (plantArray.Points.Count))
                        {
                            // The default radius is 4 * 12 = 48 in drawing units. Type 2 gives 24
                            // and type 3 gives 12; any other type keeps 48.
                            double r = 4 * 12;

                            if (plantArray.Type[i] == 2)
                                r = 2 * 12;
                            else if (plantArray.Type[i] == 3)
                                r = 1 * 12;

                            // The circle is centred on the plant point with Y negated, at Z 0.
                            DxfCircle circle = new DxfCircle(new DxfPoint(plantArray.Points[i].X, -plantArray.Points[i].Y, 0), r);
                            circle.Layer = "plant";
                            circle.IsVisible = true;
                            circle.Thickness = 1;
                            circle.Color = DxfColor.FromIndex(86);
                            dxf_file.Entities.Add(circle);
                        }
                    }
                }


                // This inner try covers only the file write, so a write failure is reported
                // without reaching the outer handler.
                try
                {
                    // FileMode.Create overwrites an existing file of that name. The using block
                    // closes the stream even if Save throws partway through.
                    using (FileStream fs = new FileStream(sFilename, FileMode.Create))
                    {
                        dxf_file.Save(fs, true);
                    }
                }
                catch (Exception e)
                {
                    // The message is the same as the outer one, so the user cannot tell a write
                    // failure from a build failure. The exception details are not shown.
                    Toast.MakeText(View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show();
                }
            }
            catch (Exception e)
            {
                // Reached when building the drawing throws. By then the shape list fields may
                // already have been rebuilt.
                Toast.MakeText(View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Rebuilds Ppa from propertyPoints, and optionally propertyMidPoints. It does nothing
        /// outside the property draw and edit modes.
        /// </summary>
        public void BuildPropertyArray(bool bBuildMidPoints = false)
        {
            // build arrays
            // build property midpoints and convert


            if (nDrawMode == DrawModes.propDraw || nDrawMode == DrawModes.propEdit)
            {
                // The list is created lazily. With a single point it stays as it was, because the
                // rebuild below needs at least two entries.
                if (propertyPoints != null && propertyPoints.Count > 0 && Ppa == null)
                {
                    Ppa = new List<PointArray>();
                }
            }


            if (nDrawMode == DrawModes.propDraw || nDrawMode == DrawModes.propEdit)
            {
                if (propertyPoints != null && propertyPoints.Count > 1 && Ppa != null)
                {
                    Ppa.Clear();

                    PointArray parray = new PointArray();
                    for (int i = 0; i < propertyPoints.Count; i++)
                    {
                        // Unlike the save path, a separator at the last index fails this test and
                        // falls to the else branch. There it is not kept as a point, and the
                        // working list is appended. For example, [(0,0),(10,0),(-1,-1)] yields one
                        // shape of two points.
                        if (propertyPoints[i].X == -1 && propertyPoints[i].Y == -1 && i < (propertyPoints.Count - 1))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < parray.Points.Count; j++)
                            {
                                newpa.Points.Add(parray.Points[j]);
                            }
                            Ppa.Add(newpa);
                            parray.Points.RemoveRange(0, parray.Points.Count);
                        }
                        else
                        {
                            if (propertyPoints[i].X != -1 && propertyPoints[i].Y != -1)
                            {
                                parray.Points.Add(propertyPoints[i]);
                            }
                            if (i == (propertyPoints.Count - 1))
                            {
                                // The working list itself becomes the final shape. Earlier shapes
                                // were stored as copies because the working list was cleared after
                                // each separator.
                                Ppa.Add(parray);
                            }
                        }
                    }
                }
            }

            if (nDrawMode == DrawModes.propDraw || nDrawMode == DrawModes.propEdit)
            {
                if (propertyPoints != null && propertyPoints.Count > 1 && Ppa != null)
                {
                    // When the flag is false, propertyMidPoints is left untouched and may no
                    // longer match the rebuilt Ppa.
                    if (bBuildMidPoints == true)
                    {
                        // The old list is emptied before it is replaced, so any other reference to
                        // it also sees it empty.
                        if (propertyMidPoints != null)
                        {
                            propertyMidPoints.RemoveRange(0, propertyMidPoints.Count);
                            propertyMidPoints.Clear();
                            propertyMidPoints = null;
                        }

                        propertyMidPoints = new List<Point>();

                        if (Ppa != null && Ppa.Count > 0)
                        {
                            for (int i = 0; i < Ppa.Count; i++)
                            {
                                // Each shape is treated as closed. Every edge from point j to j+1
                                // is checked, and at the last point the closing edge back to point
                                // 0 is checked as well.
                                for (int j = 0; j < Ppa[i].Points.Count; j++)
                                {
                                    // This branch handles the edges between consecutive points.
                                    // The last point has no successor and is handled by the next
                                    // branch instead.
                                    if (j < (Ppa[i].Points.Count - 1))
                                    {
                                        Point point_i = Ppa[i].Points[j];
                                        Point point_j = Ppa[i].Points[j + 1];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them

                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        // Only edges longer than 100 get a midpoint. (0,0) to
                                        // (0,150) has length 150 and gets (0,75), while (0,0) to
                                        // (60,80) is exactly 100 and gets none.
                                        if (dist > 100)
                                        {
                                            // Point coordinates are integers, so the halves are
                                            // truncated. For example, (1,0) and (4,0) give (2,0).
                                            propertyMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                        }


                                    }
                                    // The closing edge runs from the last point back to point 0.
                                    // For a one-point shape both ends are the same point, the
                                    // distance is 0, and nothing is added.
                                    if (j == (Ppa[i].Points.Count - 1))
                                    {
                                        bool END_POINT_FORCE_DRAW = true;

                                        // With only two points the closing edge is the same
                                        // segment as the first edge. If it is longer than 100, the
                                        // same midpoint is added twice.
                                        Point point_i = Ppa[i].Points[0];
                                        Point point_j = Ppa[i].Points[j];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them


                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        if (dist > 100)
                                        {
                                            // END_POINT_FORCE_DRAW is always true, so the closing
                                            // edge gets a midpoint whenever its length exceeds
                                            // 100.
                                            if (END_POINT_FORCE_DRAW)
                                            {
                                                propertyMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                            }
                                        }

                                    }

                                } // for j
                            } // for i
                        } // if Ppa, propertyMidPoints


                    } // if bBuildMidPoints

                } // if propertyPoints, Ppa
            } // if nDrawMode == DrawModes.propDraw || nDrawMode == DrawModes.propEdit
     

        } // BuildPropertyArray

// ********************************************************************************************************

        public void BuildHouseArray(bool bBuildMidPoints = false)
        {
            // Same steps as BuildPropertyArray, but for housePoints, Hpa and houseMidPoints, and
            // only in the house draw and edit modes.
            if (nDrawMode == DrawModes.houseDraw || nDrawMode == DrawModes.houseEdit)
            {
                if (housePoints != null && housePoints.Count > 0 && Hpa == null)
                {
                    Hpa = new List<PointArray>();
                }
            }

            if (nDrawMode == DrawModes.houseDraw || nDrawMode == DrawModes.houseEdit)
            {
                if (housePoints != null && housePoints.Count > 1 && Hpa != null)
                {
                    Hpa.Clear();

                    PointArray parray = new PointArray();
                    for (int i = 0; i < housePoints.Count; i++)
                    {
                        // A trailing separator is handled by the else branch, so the last shape is
                        // still appended once.
                        if (housePoints[i].X == -1 && housePoints[i].Y == -1 && i < (housePoints.Count - 1))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < parray.Points.Count; j++)
                            {
                                newpa.Points.Add(parray.Points[j]);
                            }
                            Hpa.Add(newpa);
                            parray.Points.RemoveRange(0, parray.Points.Count);
                        }
                        else
                        {
                            if (housePoints[i].X != -1 && housePoints[i].Y != -1)
                            {
                                parray.Points.Add(housePoints[i]);
                            }
                            if (i == (housePoints.Count - 1))
                            {
                                Hpa.Add(parray);
                            }
                        }
                    }
                }
            }


            if (nDrawMode == DrawModes.houseDraw || nDrawMode == DrawModes.houseEdit)
            {
                if (housePoints != null && housePoints.Count > 1 && Hpa != null)
                {
                    // houseMidPoints is replaced only when requested, and the old list is emptied
                    // first.
                    if (bBuildMidPoints == true)
                    {
                        if (houseMidPoints != null)
                        {
                            houseMidPoints.RemoveRange(0, houseMidPoints.Count);
                            houseMidPoints.Clear();
                            houseMidPoints = null;
                        }

                        houseMidPoints = new List<Point>();

                        if (Hpa != null && Hpa.Count > 0)
                        {
                            for (int i = 0; i < Hpa.Count; i++)
                            {
                                for (int j = 0; j < Hpa[i].Points.Count; j++)
                                {
                                    // Consecutive edges longer than 100 get an integer midpoint,
                                    // as in the property version.
                                    if (j < (Hpa[i].Points.Count - 1))
                                    {
                                        Point point_i = Hpa[i].Points[j];
                                        Point point_j = Hpa[i].Points[j + 1];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them

                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        if (dist > 100)
                                        {
                                            houseMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                        }


                                    }
                                    // The closing edge from the last point back to point 0 gets a
                                    // midpoint under the same distance rule.
                                    if (j == (Hpa[i].Points.Count - 1))
                                    {
                                        bool END_POINT_FORCE_DRAW = true;

                                        Point point_i = Hpa[i].Points[0];
                                        Point point_j = Hpa[i].Points[j];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them


                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        if (dist > 100)
                                        {
                                            if (END_POINT_FORCE_DRAW)
                                            {
                                                houseMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                            }
                                        }

                                    }

                                } // for j
                            } // for i
                        } // if Hpa, houseMidPoints


                    } // if bBuildMidPoints

                } // if housePoints Hpa
            } // if nDrawMode == DrawModes.houseDraw || 4
        } // BuildHouseArray

// ********************************************************************************************************

        public void BuildPaverArray(bool bBuildMidPoints = false)
        {
            // The parameter is overwritten here, so paver midpoints are rebuilt on every call
            // whatever the caller passes.
            bBuildMidPoints = true;

            // Acts only in the paver draw and edit modes. The same lazy creation and one-point
            // rules apply.
            if (nDrawMode == DrawModes.paverDraw || nDrawMode == DrawModes.paverEdit)
            {
                if (paverPoints != null && paverPoints.Count > 0 && Vpa == null)
                {
                    Vpa = new List<PointArray>();
                }
            }

            if (nDrawMode == DrawModes.paverDraw || nDrawMode == DrawModes.paverEdit)
            {
                if (paverPoints != null && paverPoints.Count > 1 && Vpa != null)
                {
                    Vpa.Clear();

                    PointArray parray = new PointArray();
                    for (int i = 0; i < paverPoints.Count; i++)
                    {
                        // Separator handling matches the other builders: a (-1,-1) entry before
                        // the last index ends a shape, and a trailing one is dropped.
                        if (paverPoints[i].X == -1 && paverPoints[i].Y == -1 && i < (paverPoints.Count - 1))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < parray.Points.Count; j++)
                            {
                                newpa.Points.Add(parray.Points[j]);
                            }
                            Vpa.Add(newpa);
                            parray.Points.RemoveRange(0, parray.Points.Count);
                        }
                        else
                        {
                            if (paverPoints[i].X != -1 && paverPoints[i].Y != -1)
                            {
                                parray.Points.Add(paverPoints[i]);
                            }
                            if (i == (paverPoints.Count - 1))
                            {
                                Vpa.Add(parray);
                            }
                        }
                    }
                }
            }

            // Midpoints are computed for every paver shape, using the same more-than-100 rule for
            // consecutive and closing edges.
            if (nDrawMode == DrawModes.paverDraw || nDrawMode == DrawModes.paverEdit)
            {
                if (paverPoints != null && paverPoints.Count > 1 && Vpa != null)
                {
                    if (bBuildMidPoints == true)
                    {
                        if (paverMidPoints != null)
                        {
                            paverMidPoints.RemoveRange(0, paverMidPoints.Count);
                            paverMidPoints.Clear();
                            paverMidPoints = null;
                        }

                        paverMidPoints = new List<Point>();

                        if (Vpa != null && Vpa.Count > 0)
                        {
                            for (int i = 0; i < Vpa.Count; i++)
                            {
                                for (int j = 0; j < Vpa[i].Points.Count; j++)
                                {
                                    if (j < (Vpa[i].Points.Count - 1))
                                    {
                                        Point point_i = Vpa[i].Points[j];
                                        Point point_j = Vpa[i].Points[j + 1];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them

                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        if (dist > 100)
                                        {
                                            paverMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                        }


                                    }
                                    if (j == (Vpa[i].Points.Count - 1))
                                    {
                                        bool END_POINT_FORCE_DRAW = true;

                                        Point point_i = Vpa[i].Points[0];
                                        Point point_j = Vpa[i].Points[j];

                                        float diff_i = point_i.X - point_j.X; // difference in between them
                                        float diff_j = point_i.Y - point_j.Y;// difference in between them


                                        // measure the distance between two points (kind of like pythgorem)
                                        float dist = (float)(Math.Sqrt((diff_i * diff_i) + (diff_j * diff_j)));
                                        if (dist > 100)
                                        {
                                            if (END_POINT_FORCE_DRAW)
                                            {
                                                paverMidPoints.Add(new Point((point_i.X + point_j.X) / 2, (point_i.Y + point_j.Y) / 2));
                                            }
                                        }

                                    }

                                } // for j
                            } // for i
                        } // if Vpa, paverMidPoints


                    } // if bBuildMidPoints

                } // if paverPoints Vpa
            } // if nDrawMode == DrawModes.paverDraw || 10
        } // BuildPaverArray

// ********************************************************************************************************

        public void BuildEdgeArray()
        {
            // convert edgingPoints to Edge array
            if (nDrawMode == DrawModes.edgeDraw || nDrawMode == DrawModes.edgeEdit)
            {
                // Only Epa is rebuilt, and only in the edge draw and edit modes. No midpoints are
                // computed for edging.
                if (edgingPoints != null && edgingPoints.Count > 0 && Epa == null)
                {
                    Epa = new List<PointArray>();
                }
            }

            if (nDrawMode == DrawModes.edgeDraw || nDrawMode == DrawModes.edgeEdit)
            {
                if (edgingPoints != null && edgingPoints.Count > 1 && Epa != null)
                {
                    Epa.Clear();

                    PointArray parray = new PointArray();
                    for (int i = 0; i < edgingPoints.Count; i++)
                    {
                        // A trailing separator is not stored as a point. The working list is
                        // appended once at the last index.
                        if (edgingPoints[i].X == -1 && edgingPoints[i].Y == -1 && i < (edgingPoints.Count - 1))
                        {
                            PointArray newpa = new PointArray();
                            for (int j = 0; j < parray.Points.Count; j++)
                            {
                                newpa.Points.Add(parray.Points[j]);
                            }
                            Epa.Add(newpa);
                            parray.Points.RemoveRange(0, parray.Points.Count);
                        }
                        else
                        {
                            if (edgingPoints[i].X != -1 && edgingPoints[i].Y != -1)
                            {
                                parray.Points.Add(edgingPoints[i]);
                            }
                            if (i == (edgingPoints.Count - 1))
                            {
                                Epa.Add(parray);
                            }
                        }
                    }
                }
            }
        }

//*****************************************************************************************************

        public void CopyPlantObject()
        {
            // nSelectIndex must point at an existing plant. This guard checks Points only, so the
            // parallel lists are assumed to have the same length.
            if (plantPolygon != null && nSelectIndex >= 0 && plantArray != null && nSelectIndex < plantArray.Points.Count)
            {
                if (nDrawMode == DrawModes.plantDraw || nDrawMode == DrawModes.plantEdit)
                {
                    // A new Point is created from the selected coordinates, so the original plant
                    // does not move when the copy is offset.
                    Point rotatePoints = new Point(plantArray.Points[nSelectIndex].X, plantArray.Points[nSelectIndex].Y);
                    int DrawType = plantArray.Type[nSelectIndex];
                    string Name = plantArray.Name[nSelectIndex];
                    int ObjectID = plantArray.ObjectID[nSelectIndex];
                    int ColorID = plantArray.ColorID[nSelectIndex];
                    int SymbolID = plantArray.SymbolID[nSelectIndex];

                    // shift point so person will see it
                    rotatePoints.X += 50;
                    // The copy is placed 50 units right of and below the original. A plant at
                    // (300,200) is copied to (350,250).
                    rotatePoints.Y += 50;

                    // The bounds default to the plant layer's own size. The background image size
                    // replaces them when it is available.
                    int extentW = plantPolygon.Width;
                    int extentH = plantPolygon.Height;

                    // Fix WIDTH and HEIGHT for the plant polygon.
                    View view = ((HVScrollView)this.View).GetChildAt(0);
                    // The check uses exact types, so a subclass of LayerRelativePlanView or
                    // BackImageView would not be matched and the defaults would stay.
                    if (view != null && view.GetType() == typeof(LayerRelativePlanView))
                    {
                        if (((LayerRelativePlanView)view).ChildCount > 0)
                        {
                            View rview = ((LayerRelativePlanView)view).GetChildAt(0);
                            if (rview != null && rview.GetType() == typeof(BackImageView))
                            {
                                // A background that has not been laid out yet has zero size and is
                                // ignored, so it does not shrink the bounds to nothing.
                                if (rview.Width > 0 && rview.Height > 0)
                                {
                                    extentW = rview.Width;
                                    extentH = rview.Height;
                                }
                            }
                        }
                    }

                    // check to make sure that plant his not outside of canvas
                    if (rotatePoints.X > 0 && rotatePoints.Y > 0 && rotatePoints.X < extentW && rotatePoints.Y < extentH)
                    {
                        // The copy must fall strictly inside the bounds. With a background 340
                        // wide, a copy at X = 350 is rejected. Nothing is added to any list before
                        // this check, so a rejection leaves plantArray unchanged.
                        plantArray.Points.Add(rotatePoints);
                    }
                    else
                    {
                        // The method returns without selecting anything. The original plant stays
                        // selected.
                        Toast.MakeText(View.Context, "Plant symbol not copied, symbol is outside of canvas\nMove symbol to copy further inside canvas", ToastLength.Short).Show();
                        return;
                    }

                    // The copied attributes become the current drawing attributes, so the next
                    // plant placed matches the copy.
                    bSelect = true;

                    nDrawType = DrawType;
                    sCurName = Name;
                    nCurObjectID = ObjectID;
                    nColorID = ColorID;
                    nCurSymbolID = SymbolID;

                    // These five appends keep the attribute lists the same length as Points, which
                    // got its entry above.
                    plantArray.Type.Add(DrawType);
                    plantArray.Name.Add(Name);
                    plantArray.ObjectID.Add(ObjectID);
                    plantArray.ColorID.Add(ColorID);
                    plantArray.SymbolID.Add(SymbolID);

                    // The new copy becomes the selection, so a repeated copy steps a further 50
                    // units each time until it leaves the bounds.
                    nSelectIndex = plantArray.Points.Count - 1;

                    // The whole plant list is handed to the plant layer again so it includes the
                    // new entry.
                    plantPolygon.AddPointArray(plantArray);

                    // The redraw is posted to the UI thread, so the copy itself can run off that
                    // thread.
                    Activity.RunOnUiThread(() => plantPolygon.Invalidate());
                }
            }
        }

//*****************************************************************************************************
        public void ChangePlantObject()
        {
            // Applies only to a valid selected plant in the plant draw and edit modes. Otherwise
            // nothing happens.
            if (plantPolygon != null && nSelectIndex >= 0 && plantArray != null && nSelectIndex < plantArray.Points.Count)
            {
                if (nDrawMode == DrawModes.plantDraw || nDrawMode == DrawModes.plantEdit)
                {
                    // Only the name and object ID are replaced with the current settings. Type,
                    // colour and symbol keep their old values, so the symbol's drawn size and
                    // colour do not change.
                    plantArray.Name[nSelectIndex] = App.Settings.CurrentName;
                    plantArray.ObjectID[nSelectIndex] = App.Settings.CurrentID;
                    plantPolygon.AddPointArray(plantArray);
                    // Invalidate is called directly rather than posted, so this method is expected
                    // to run on the UI thread, as the toast also needs.
                    plantPolygon.Invalidate();

                    Toast.MakeText(View.Context, "Selected Symbol Change to Current." + "\n" + App.Settings.CurrentName, ToastLength.Short).Show();
                }
            }
        }
    //*****************************************************************************************************
    }
}
