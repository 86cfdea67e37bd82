/*
 * Carries out the design view's object actions on state shared across the partial class:
 * selectedView, objectViews, designLayer, Model.Items and bIsDirty. An outline runs from
 * PresentScissorOptions through touches on ScissorView into AddOutlinePoint, then MakeBeforeObject
 * writes a PNG and hands a new DesignItem to AddNewItem. The image library runs from
 * ShowImageLibraryDialogWithProgress to ShowImageLibraryDialog, FindLibraryObjects and
 * ShowImageGrid, and ends in AddLibraryObject, which also calls AddNewItem. Lighting draws a dark
 * overlay and glows as extra views in designLayer. Relight rebuilds them after any object is
 * added, hidden or shown again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Dialog;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Microsoft.Data.Sqlite;
using ProPresenter;
using Path = System.IO.Path;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The design view's objects: the object tools, lock, hide and select; patterns and cut-outs
    /// outlined by touch; lighting; the image library of the mobile database; the proposal.
    /// </summary>
    public partial class InteractiveDesignActivity
    {
        public bool bLightingMode = false;
        /// <summary>
        /// ScissorView reads this flag to decide whether it takes touches. MakeBeforeObject turns
        /// it back on whenever it rejects an outline, so outlining can go on.
        /// </summary>
        public bool bScissorMode = false;

        /// <summary>
        /// Only one tool bar exists at a time, because ShowToolsDialog always dismisses the
        /// previous one first.
        /// </summary>
        private PopupWindow toolsPopup = null;

        private ScissorView scissorView = null;
        /// <summary>
        /// Outline points are in ScissorView's coordinates, which MakeBeforeObject compares against
        /// backgroundView's position in designLayer.
        /// </summary>
        private List<PointF> outlinePoints = new List<PointF>();
        private bool bMakePattern = false;
        /// <summary>
        /// This is the object whose picture tiles a pattern; it is null for a cut-out.
        /// </summary>
        private DesignObjectView patternSource = null;

        private View nightView = null;
        private List<View> glowViews = new List<View>();
        /// <summary>
        /// Darkness is a percentage from 0 to 100, which SetLightingMode turns into overlay alpha.
        /// </summary>
        private int nDarkness = 60;

        private const string NoResults = "No results found";

        #region Objects: info, lock, hide, select

        /// <summary>
        /// The object tools of the selected object, in a bar above the design.
        /// </summary>
        public void ShowToolsDialog()
        {
            // Dismissing first keeps a rebuild from stacking popups; with no selection the bar
            // simply stays closed.
            DismissToolsDialog();
            if (selectedView == null || View == null)
                return;

            LinearLayout tools = new LinearLayout(View.Context);
            tools.Orientation = Orientation.Horizontal;
            tools.SetBackgroundColor(Color.WhiteSmoke);

            Button btnInfo = new Button(View.Context);
            btnInfo.Text = "Object Info";
            // The handler checks the selection again, because it can change while the bar is open.
            btnInfo.Click += (o, e) => { if (selectedView != null) selectedView.ShowObjectInfoDialog(); };
            tools.AddView(btnInfo);

            Button btnLock = new Button(View.Context);
            // Any nonzero IsLocked counts as locked. ShowLockDialog rebuilds the bar, so this
            // label flips after each toggle.
            btnLock.Text = selectedView.Item.IsLocked != 0 ? "Unlock Object" : "Lock Object";
            btnLock.Click += (o, e) => ShowLockDialog();
            tools.AddView(btnLock);

            Button btnHide = new Button(View.Context);
            btnHide.Text = "Hide Object";
            btnHide.Click += (o, e) => ShowHideDialog();
            tools.AddView(btnHide);

            toolsPopup = new PopupWindow(tools, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            toolsPopup.Focusable = false;
            toolsPopup.OutsideTouchable = true;
            toolsPopup.ShowAtLocation(View, GravityFlags.Top | GravityFlags.Right, 0, 0);
        }

        public void DismissToolsDialog()
        {
            if (toolsPopup != null)
            {
                toolsPopup.Dismiss();
                toolsPopup = null;
            }
        }

        /// <summary>
        /// Locks the selected object in place (it can't be dragged), or unlocks it.
        /// </summary>
        public void ShowLockDialog()
        {
            if (selectedView == null)
            {
                Toast.MakeText(View.Context, "Please select an object first", ToastLength.Short).Show();
                return;
            }
            DesignItem item = selectedView.Item;
            // Nonzero becomes 0 and 0 becomes 1, so a stored value of 2 also unlocks.
            item.IsLocked = item.IsLocked == 0 ? 1 : 0;
            bIsDirty = true;
            Toast.MakeText(View.Context, item.IsLocked != 0 ? "Object locked" : "Object unlocked", ToastLength.Short).Show();
            // Rebuilding the bar updates the lock button's label.
            ShowToolsDialog();
        }

        /// <summary>
        /// Hides the selected object; it stays in the design and comes back through Unhide.
        /// </summary>
        public void ShowHideDialog()
        {
            if (selectedView == null)
            {
                Toast.MakeText(View.Context, "Please select an object first", ToastLength.Short).Show();
                return;
            }
            // The view is kept before SelectView(null) clears selectedView.
            DesignObjectView v = selectedView;
            SelectView(null);
            v.Item.IsHidden = 1;
            // The view leaves objectViews and the layer, but the item stays in Model.Items with
            // IsHidden set to 1. It is therefore still saved, and ShowSelectDialog still lists it.
            objectViews.Remove(v);
            designLayer.RemoveView(v);
            bIsDirty = true;
            // Relighting removes the glow of a hidden light.
            Relight();
            InvalidateDesignView();
        }

        /// <summary>
        /// Lists the design's objects; a tapped one is shown again if hidden, and selected.
        /// </summary>
        public void ShowSelectDialog()
        {
            List<DesignItem> items = Model.Items;
            // The names line up with Model.Items, so the tapped index n maps straight back to
            // items[n]. Common is shown when it is set, and Name otherwise.
            string[] names = items.Select(i => (string.IsNullOrEmpty(i.Common) ? i.Name : i.Common) + (i.IsHidden != 0 ? " (hidden)" : "")).ToArray();
            ShowListDialog(View.Context, "Select Object", names, (n) =>
            {
                DesignItem item = items[n];
                // An item with no view was hidden, so its view is created again and it is marked
                // as shown.
                DesignObjectView v = objectViews.FirstOrDefault(o => o.Item == item);
                if (v == null)
                {
                    item.IsHidden = 0;
                    v = AddItemView(item);
                    bIsDirty = true;
                    Relight();
                }
                SelectView(v);
            });
        }

        #endregion

        #region Patterns and cut-outs

        /// <summary>
        /// Offers a pattern (the selected object's picture filling an outlined region) or a
        /// cut-out (the outlined region of the photo as an object in front); the outline is then
        /// touched point by point on the photo.
        /// </summary>
        public void PresentScissorOptions()
        {
            string[] items = { "Create Pattern From Selected Object", "Cut Out Object From Photo", "Cancel" };
            ShowListDialog(View.Context, "Pattern / Cut-out", items, (n) =>
            {
                // Index 0 is pattern, 1 is cut-out, and 2 (Cancel) returns without starting an
                // outline.
                if (n == 0)
                {
                    if (selectedView == null)
                    {
                        App.ShowAlertDialog("No Object Selected", "Please select the object whose picture fills the pattern.", false);
                        return;
                    }
                    patternSource = selectedView;
                    bMakePattern = true;
                }
                else if (n == 1)
                {
                    patternSource = null;
                    bMakePattern = false;
                }
                else
                {
                    return;
                }
                // Selection and any earlier points are cleared before a new outline starts.
                SelectView(null);
                outlinePoints.Clear();
                scissorView = new ScissorView(View.Context, this);
                // The layer is made as large as the larger of the host size and the photo size, so
                // every part of the photo can be touched.
                scissorView.LayoutParameters = new RelativeLayout.LayoutParams(Math.Max(HostWidth(), bmBackground.Width), Math.Max(HostHeight(), bmBackground.Height));
                designLayer.AddView(scissorView);
                bScissorMode = true;
                MainActivity.ShowPatternIcons();
                Toast.MakeText(View.Context, "Touch the photo point by point to outline the " + (bMakePattern ? "pattern" : "cut-out") + "; touch the first point to finish", ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// A touch on the outline layer: the next point, or, on the first point, the end of the
        /// outline.
        /// </summary>
        public void AddOutlinePoint(float x, float y)
        {
            // The outline closes only with at least 3 points and a touch within 20 px of the first
            // point on both axes. With a first point at (100,100), a touch at (112,95) closes it,
            // while a touch at (125,100) adds a fourth point.
            if (outlinePoints.Count >= 3 && Math.Abs(x - outlinePoints[0].X) < 20 && Math.Abs(y - outlinePoints[0].Y) < 20)
            {
                // Scissor mode is turned off before the object is built; MakeBeforeObject turns it
                // back on if it rejects the outline.
                bScissorMode = false;
                MakeBeforeObject(bMakePattern, true);
                return;
            }
            outlinePoints.Add(new PointF(x, y));
            scissorView.Invalidate();
        }

        /// <summary>
        /// Makes the design object from the outline: a pattern (bPattern) filled with the picture
        /// of the selected object, else a cut-out of the photo that stands in front. bClose tells
        /// that the outline was closed on its first point rather than by the bar.
        /// </summary>
        public void MakeBeforeObject(bool bPattern, bool bClose)
        {
            // This can be called from the bar with no outline started, so the missing outline
            // layer is caught here.
            if (scissorView == null)
            {
                Toast.MakeText(View.Context, "Use Import to outline a pattern or cut-out first", ToastLength.Short).Show();
                return;
            }
            if (outlinePoints.Count < 3)
            {
                bScissorMode = true;
                Toast.MakeText(View.Context, "The outline needs at least 3 points", ToastLength.Short).Show();
                return;
            }

            // A cut-out takes only what of the outline lies on the photo.
            float bx = backgroundView.GetX();
            float by = backgroundView.GetY();
            // A cut-out, or a pattern with no source object, takes its pixels from the photo, so
            // its bounds are clipped to the photo's rectangle. For a pattern the float extremes
            // leave the bounds unclipped. For example, with the photo at bx=50 and width 400,
            // points spanning x 20..300 give left=50 and right=300.
            bool bPhoto = !(bPattern && patternSource != null);
            int left = (int)Math.Max(outlinePoints.Min(p => p.X), bPhoto ? bx : float.MinValue);
            int top = (int)Math.Max(outlinePoints.Min(p => p.Y), bPhoto ? by : float.MinValue);
            int right = (int)Math.Min(outlinePoints.Max(p => p.X), bPhoto ? bx + bmBackground.Width : float.MaxValue);
            int bottom = (int)Math.Min(outlinePoints.Max(p => p.Y), bPhoto ? by + bmBackground.Height : float.MaxValue);
            // A box under 2 px on either side is rejected; an outline lying wholly off the photo
            // gives right below left here.
            if (right - left < 2 || bottom - top < 2)
            {
                bScissorMode = true;
                Toast.MakeText(View.Context, "The outline must lie on the photo", ToastLength.Short).Show();
                return;
            }
            int w = right - left;
            int h = bottom - top;

            Bitmap fill;
            if (!bPhoto)
            {
                // The source picture is tiled from the box's top-left corner by the Repeat shader
                // below.
                fill = patternSource.Image;
            }
            else
            {
                // The photo is drawn into a box-sized bitmap, offset so that the photo pixel at
                // (left,top) lands at (0,0). With bx=50 and left=80, the photo is drawn at x=-30.
                fill = GraphicsUtility.CreateBlankBitmap(w, h, Color.White, true);
                new Canvas(fill).DrawBitmap(bmBackground, bx - left, by - top, null);
            }

            // The points are shifted by (left,top) into the bitmap's coordinates, and Close joins
            // the last point back to the first.
            Android.Graphics.Path outline = new Android.Graphics.Path();
            outline.MoveTo(outlinePoints[0].X - left, outlinePoints[0].Y - top);
            for (int i = 1; i < outlinePoints.Count; i++)
            {
                outline.LineTo(outlinePoints[i].X - left, outlinePoints[i].Y - top);
            }
            outline.Close();

            // A new ARGB_8888 bitmap starts transparent, so only the area inside the path gets
            // pixels; the PNG keeps that transparency.
            Bitmap image = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.SetStyle(Paint.Style.Fill);
            paint.SetShader(new BitmapShader(fill, Shader.TileMode.Repeat, Shader.TileMode.Repeat));
            new Canvas(image).DrawPath(outline, paint);

            // As the design controller reads items back: the name is the picture's file name, the
            // type its folder.
            string sKind = bPattern ? "Pattern" : "Cutout";
            // Ticks make each name distinct from one call to the next, and the name is also the
            // file name.
            string sName = sKind + "_" + DateTime.Now.Ticks;
            string sFile = Path.Combine(sKind, sName + ".png");
            string sDir = Path.Combine(App.appdataDir, "Cutouts");
            // This creates Cutouts/Pattern or Cutouts/Cutout under appdataDir if the folder is
            // missing.
            Directory.CreateDirectory(Path.Combine(sDir, sKind));
            using (FileStream stream = new FileStream(Path.Combine(sDir, sFile), FileMode.Create, FileAccess.Write))
            {
                image.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }

            DesignItem item = new DesignItem
            {
                Name = sName,
                ImageFileName = sFile,
                ImageDirectory = sDir,
                Type = sKind,
                Position = new System.Drawing.PointF(left, top),
                Size = new System.Drawing.SizeF(w, h),
                IsPattern = bPattern ? 1 : 0,
                Common = bPattern && patternSource != null ? patternSource.Item.Common : ""
            };

            // CancelPattern clears patternSource, so it runs only after the item has read it. It
            // also removes the outline layer before the new view is added.
            CancelPattern();
            AddNewItem(item);
            Toast.MakeText(View.Context, (bPattern ? "Pattern" : "Cut-out object") + " added" + (bClose ? "; outline closed" : ""), ToastLength.Short).Show();
        }

        /// <summary>
        /// Ends outlining without making an object.
        /// </summary>
        public void CancelPattern()
        {
            // This can be called when no outline is active; the pattern icons are hidden only if
            // an outline layer existed.
            bScissorMode = false;
            outlinePoints.Clear();
            patternSource = null;
            if (scissorView != null)
            {
                designLayer.RemoveView(scissorView);
                scissorView = null;
                MainActivity.HidePatternIcons();
            }
        }

        public void CancelLastPoint()
        {
            if (outlinePoints.Count == 0)
            {
                Toast.MakeText(View.Context, "No outline point to remove", ToastLength.Short).Show();
                return;
            }
            // Points exist only while scissorView does, because CancelPattern clears both
            // together.
            outlinePoints.RemoveAt(outlinePoints.Count - 1);
            scissorView.Invalidate();
        }

        /// <summary>
        /// The outline being touched: its points and the lines between them.
        /// </summary>
        public class ScissorView : View
        {
            private InteractiveDesignActivity _ida;

            public ScissorView(Context context, InteractiveDesignActivity ida) : base(context)
            {
                _ida = ida;
            }

            public override bool OnTouchEvent(MotionEvent e)
            {
                // Returning false when not outlining lets touches reach the views beneath. Only
                // Down adds a point, so a drag adds just one.
                if (!_ida.bScissorMode)
                    return false;
                if (e.Action == MotionEventActions.Down)
                {
                    _ida.AddOutlinePoint(e.GetX(), e.GetY());
                }
                return true;
            }

            protected override void OnDraw(Canvas canvas)
            {
                Paint paint = new Paint();
                paint.AntiAlias = true;
                // Each point is drawn as a red dot of radius 6, joined to the previous point; the
                // closing segment isn't drawn.
                paint.Color = Color.Argb(255, 255, 0, 0);
                paint.StrokeWidth = 3;
                List<PointF> points = _ida.outlinePoints;
                for (int i = 0; i < points.Count; i++)
                {
                    canvas.DrawCircle(points[i].X, points[i].Y, 6, paint);
                    if (i > 0)
                    {
                        canvas.DrawLine(points[i - 1].X, points[i - 1].Y, points[i].X, points[i].Y, paint);
                    }
                }
            }
        }

        #endregion

        #region Lighting

        /// <summary>
        /// Lighting mode darkens the design as at night; lights (objects whose type, the folder
        /// of their picture or their category, names lights) shine with a glow above the dark.
        /// </summary>
        public void SetLightingMode(bool bSet)
        {
            bLightingMode = bSet;

            // The old overlay and glows are removed first, so repeated calls such as Relight don't
            // stack layers.
            if (nightView != null)
            {
                designLayer.RemoveView(nightView);
                nightView = null;
            }
            foreach (View g in glowViews)
            {
                designLayer.RemoveView(g);
            }
            glowViews.Clear();

            if (bSet)
            {
                nightView = new View(View.Context);
                // The overlay covers only the photo, placed at the photo's position.
                nightView.LayoutParameters = new RelativeLayout.LayoutParams(bmBackground.Width, bmBackground.Height);
                nightView.SetX(backgroundView.GetX());
                nightView.SetY(backgroundView.GetY());
                // Alpha comes from the percentage: 60 gives 153, 0 gives a transparent overlay and
                // 100 gives 255.
                nightView.SetBackgroundColor(Color.Argb(nDarkness * 255 / 100, 0, 0, 20));
                designLayer.AddView(nightView);

                // Lights are objects whose Type contains "Light" in any case. ToList takes a copy
                // first because the loop reorders the layer's views.
                foreach (DesignObjectView v in objectViews.Where(o => (o.Item.Type ?? "").IndexOf("Light", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
                {
                    GlowView glow = new GlowView(View.Context);
                    // The glow is three times the object's size and shifted by one width and one
                    // height, so the object sits at its centre. A 40×30 light at (100,200) gets a
                    // 120×90 glow at (60,170).
                    glow.LayoutParameters = new RelativeLayout.LayoutParams(v.Width * 3, v.Height * 3);
                    glow.SetX(v.GetX() - v.Width);
                    glow.SetY(v.GetY() - v.Height);
                    designLayer.AddView(glow);
                    glowViews.Add(glow);
                    // Re-adding the light puts it above both the overlay and its glow, while other
                    // objects stay under the overlay and look darkened.
                    designLayer.RemoveView(v);
                    designLayer.AddView(v);
                }
            }
            InvalidateDesignView();
        }

        /// <summary>
        /// Lights the lights again where they now are, when lighting mode is on.
        /// </summary>
        public void Relight()
        {
            // With lighting off there is nothing to redraw.
            if (bLightingMode)
            {
                SetLightingMode(true);
            }
        }

        /// <summary>
        /// The lights: lighting mode on or off and how dark the night is.
        /// </summary>
        public void ShowLightDialog2()
        {
            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);

            Section sect = new Section("Landscape Lighting");
            CheckboxElement eMode = new CheckboxElement("Lighting Mode", bLightingMode);
            sect.Add(eMode);
            EntryElement eDark = new EntryElement("Darkness (%):", nDarkness.ToString(), 17);
            sect.Add(eDark);
            sect.Add(new ButtonElement("Apply", (o, e) =>
            {
                int n;
                // A non-number or a value outside 0..100 keeps the dialog open and changes
                // nothing.
                if (!int.TryParse(eDark.Value, out n) || n < 0 || n > 100)
                {
                    App.ShowAlertDialog("Invalid Darkness", "Please enter a darkness from 0 to 100.", false);
                    return;
                }
                nDarkness = n;
                // The mode and darkness apply together, and the icon follows the resulting mode.
                dialog.Dismiss();
                SetLightingMode(eMode.Value);
                MainActivity.ChangeLightingIcon(bLightingMode);
            }));
            sect.Add(new ButtonElement("Cancel", (o, e) =>
            {
                dialog.Dismiss();
            }));

            ShowElementDialog(dialog, "Lights", new RootElement("Lights") { sect });
        }

        /// <summary>
        /// The glow of a light in lighting mode.
        /// </summary>
        public class GlowView : View
        {
            public GlowView(Context context) : base(context)
            {
            }

            protected override void OnDraw(Canvas canvas)
            {
                Paint paint = new Paint();
                paint.AntiAlias = true;
                paint.Color = Color.Argb(110, 255, 230, 140);
                // A translucent warm circle fills the smaller side of the view.
                canvas.DrawCircle(Width / 2f, Height / 2f, Math.Min(Width, Height) / 2f, paint);
            }
        }

        #endregion

        #region Image library

        /// <summary>
        /// Opens the image library once the mobile database is here (else its download is
        /// offered, and the library opens after it).
        /// </summary>
        public void ShowImageLibraryDialogWithProgress()
        {
            App.ShowLoadingView("Loading Image Library\nPlease wait...", View.Context);
            // ShowImageLibraryDialog disposes the loading view shown above.
            if (MainActivity.GetMobileDatabase(Activity, View, this, false))
            {
                ShowImageLibraryDialog(false);
            }
        }

        private static SqliteConnection OpenMobileDatabase()
        {
            // The database is opened read-only with pooling off, so disposing the connection
            // closes the file rather than keeping it in a pool.
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(App.appdataDir, App.DBFile), Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The categories of the mobile database: a subcategory opens its objects, the search
        /// field a name search.
        /// </summary>
        public void ShowImageLibraryDialog(bool bDownloaded)
        {
            App.DisposeLoadingView();

            List<HttpCategories> list = new List<HttpCategories>();
            try
            {
                using (SqliteConnection connection = OpenMobileDatabase())
                {
                    SqliteCommand command = connection.CreateCommand();
                    // Sorting by Category puts each category's rows next to each other, so a new
                    // group starts only when the category changes. A NULL category becomes "", and
                    // a NULL subcategory adds the category with no child.
                    command.CommandText = "SELECT DISTINCT Category, SubCategory FROM Objects ORDER BY Category, SubCategory";
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string sCategory = reader.IsDBNull(0) ? "" : reader.GetString(0);
                            if (list.Count == 0 || list[list.Count - 1].Name != sCategory)
                            {
                                list.Add(new HttpCategories { Name = sCategory });
                            }
                            if (!reader.IsDBNull(1))
                            {
                                list[list.Count - 1].SubCategories.Add(reader.GetString(1));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any read failure shows this alert and returns before a dialog opens.
                App.ShowAlertDialog("Image Library Not Available", "The mobile database can't be read.\nPlease download it again with Upload.", false);
                return;
            }
            if (bDownloaded)
            {
                Toast.MakeText(View.Context, "Mobile database downloaded", ToastLength.Short).Show();
            }

            HttpImageExpandableListView dlg = new HttpImageExpandableListView(View.Context, this);
            dlg.GetData(list, 60);
            dlg.exitButton.Click += (o, e) => dlg.Dismiss();
            dlg.expandableListView.ChildClick += (o, e) =>
            {
                // The dialog was given this same list, so group and child positions index it
                // directly.
                HttpCategories cat = list[e.GroupPosition];
                string sSub = cat.SubCategories[e.ChildPosition];
                ShowImageGrid(dlg, FindLibraryObjects(cat.Name, sSub, null), sSub, null);
            };
            dlg.searchView.Click += (o, e) => ShowLibrarySearch(dlg);
            dlg.Show();
        }

        /// <summary>
        /// Asks for the name to search.
        /// </summary>
        private void ShowLibrarySearch(HttpImageExpandableListView categories)
        {
            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);
            Section sect = new Section();
            EntryElement eName = new EntryElement("Name:", "", 17);
            eName.Hint = "Object name";
            sect.Add(eName);
            sect.Add(new ButtonElement("Search", (o, e) =>
            {
                string sSearch = (eName.Value ?? "").Trim();
                if (sSearch.Length == 0)
                    return;
                dialog.Dismiss();
                ShowImageGrid(categories, FindLibraryObjects(null, null, sSearch), null, sSearch);
            }));
            sect.Add(new ButtonElement("Cancel", (o, e) => dialog.Dismiss()));

            ShowElementDialog(dialog, "Name Search", new RootElement("Search") { sect });
        }

        /// <summary>
        /// The objects of a subcategory, or those whose names hold the search text; a single
        /// "No results found" when none.
        /// </summary>
        private List<LandscapeObject> FindLibraryObjects(string sCategory, string sSubCategory, string sSearch)
        {
            List<LandscapeObject> list = new List<LandscapeObject>();
            try
            {
                using (SqliteConnection connection = OpenMobileDatabase())
                {
                    SqliteCommand command = connection.CreateCommand();
                    // The query is built only from fixed fragments, and the entered text goes in
                    // as a parameter. The search is wrapped in %, so "oak" matches any name
                    // containing oak.
                    command.CommandText = "SELECT * FROM Objects WHERE ";
                    if (sSearch != null)
                    {
                        command.CommandText += "Name LIKE $search";
                        command.Parameters.AddWithValue("$search", "%" + sSearch + "%");
                    }
                    else
                    {
                        command.CommandText += "Category = $category AND SubCategory = $sub";
                        command.Parameters.AddWithValue("$category", sCategory);
                        command.Parameters.AddWithValue("$sub", sSubCategory);
                    }
                    command.CommandText += " ORDER BY Name";
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        // The copy that comes with the favourites has no pictures (no ImageURL).
                        int nUrl = Enumerable.Range(0, reader.FieldCount).FirstOrDefault(i => reader.GetName(i) == "ImageURL", -1);
                        while (reader.Read())
                        {
                            list.Add(new LandscapeObject
                            {
                                ObjectID = Convert.ToInt32(reader["ObjectID"]),
                                Name = Convert.ToString(reader["Name"]),
                                Category = Convert.ToString(reader["Category"]),
                                SubCategory = Convert.ToString(reader["SubCategory"]),
                                ImageURL = nUrl < 0 || reader.IsDBNull(nUrl) ? null : reader.GetString(nUrl)
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failed read gives an empty list, which turns into the placeholder below.
                list.Clear();
            }
            if (list.Count == 0)
            {
                // The placeholder has ObjectID 0 and the fixed name, which ShowImageGrid checks to
                // ignore taps on it.
                list.Add(new LandscapeObject { Name = NoResults });
            }
            return list;
        }

        /// <summary>
        /// The objects found; a tapped one is added to the design and the library closes.
        /// </summary>
        private void ShowImageGrid(HttpImageExpandableListView categories, List<LandscapeObject> list, string sCategory, string sSearch)
        {
            HttpImageGridView grid = new HttpImageGridView(View.Context, this);
            grid.GetData(list, sCategory, sSearch);
            grid.httpexitButton.Click += (o, e) => grid.Dismiss();
            // Cancel closes both dialogs, while exit closes only the grid and returns to the
            // categories.
            grid.httpcancelButton.Click += (o, e) =>
            {
                grid.Dismiss();
                categories.Dismiss();
            };
            grid.gridView.ItemClick += (o, e) =>
            {
                LandscapeObject obj = list[e.Position];
                // Both fields are checked, so a real object that happens to carry the same name
                // can still be added.
                if (obj.ObjectID == 0 && obj.Name == NoResults)
                    return;
                grid.Dismiss();
                categories.Dismiss();
                AddLibraryObject(obj);
            };
            grid.Show();
        }

        /// <summary>
        /// Adds a library object to the design, its picture fetched from its URL into appdataDir.
        /// </summary>
        private void AddLibraryObject(LandscapeObject obj)
        {
            // As the design controller reads items back: the name is the picture's file name, the
            // type its folder.
            string sType = string.IsNullOrEmpty(obj.Category) ? "Items" : obj.Category;
            char[] invalid = GraphicsUtility.GetInvalidFileNameCharacters();
            // Characters not allowed in file names become '_', so the name can serve as the
            // picture's file name.
            string sName = new string(obj.Name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            string sFile = Path.Combine(sType, sName + ".png");
            string sDir = Path.Combine(App.appdataDir, "Images");
            Directory.CreateDirectory(Path.Combine(sDir, sType));
            // This 150×150 size is used when no picture can be read.
            System.Drawing.SizeF size = new System.Drawing.SizeF(150, 150);
            try
            {
                // A picture already on disk is reused. Otherwise it is downloaded with a 10 s
                // timeout, and Result blocks until it arrives. Any failure shows a toast, but the
                // item is still added with the default size.
                if (!File.Exists(Path.Combine(sDir, sFile)) && !string.IsNullOrEmpty(obj.ImageURL))
                {
                    using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        File.WriteAllBytes(Path.Combine(sDir, sFile), client.GetByteArrayAsync(obj.ImageURL).Result);
                    }
                }
                // DecodeFile gives null when the file is missing or unreadable, and the size then
                // stays at its default.
                Bitmap bm = BitmapFactory.DecodeFile(Path.Combine(sDir, sFile));
                if (bm != null)
                {
                    size = new System.Drawing.SizeF(bm.Width, bm.Height);
                }
            }
            catch (Exception)
            {
                Toast.MakeText(View.Context, "The picture of " + obj.Name + " couldn't be loaded", ToastLength.Short).Show();
            }

            AddNewItem(new DesignItem
            {
                Name = sName,
                ImageFileName = sFile,
                ImageDirectory = sDir,
                Type = sType,
                Position = NewItemPosition(size),
                Size = size,
                ObjectID = obj.ObjectID,
                Common = obj.Name
            });
        }

        /// <summary>
        /// Adds a new item to the design and selects it; in lighting mode its light is lit too.
        /// </summary>
        private void AddNewItem(DesignItem item)
        {
            // The item is added to the model first, then its view is created and selected. The
            // design is marked changed, and relighting gives a new light its glow.
            Model.Items.Add(item);
            SelectView(AddItemView(item));
            bIsDirty = true;
            Relight();
        }

        #endregion

        #region Proposal

        /// <summary>
        /// The proposal: the design's shown objects counted by name, with size and price from the
        /// favourites database, and the total.
        /// </summary>
        public void ShowInstantProposalWithProgress(InteractiveDesignActivity ida)
        {
            // Only shown items with a library ObjectID count; outline items are made without an
            // ObjectID, so they are left out.
            List<DesignItem> items = ida.Model.Items.Where(i => i.IsHidden == 0 && i.ObjectID != 0).ToList();
            if (items.Count == 0)
            {
                Toast.MakeText(ida.View.Context, "To generate a proposal\nAdd some objects to the design", ToastLength.Long).Show();
                return;
            }
            App.ShowLoadingView("Creating Proposal\nPlease wait...", ida.View.Context);

            List<string> lines = new List<string>();
            double fQuoteTotal = 0;
            try
            {
                // Items are grouped by Name, so there is one price lookup per name. Three oaks at
                // 25 give the line "Oak: 3 - $25.00 … = $75.00" in the current culture's currency
                // format.
                foreach (var group in items.GroupBy(i => i.Name))
                {
                    DesignItem first = group.First();
                    ObjectsDataItem o = new ObjectsDataItem();
                    ObjectFinder.Instance.GetObjectData(o, (int)first.ObjectID, first.Name);
                    int nCount = group.Count();
                    // An empty price counts as 0, while a price that won't parse throws into the
                    // catch below.
                    double fPrice = string.IsNullOrEmpty(o.Price) ? 0 : System.Convert.ToDouble(o.Price);
                    double fTotal = nCount * fPrice;
                    fQuoteTotal += fTotal;
                    string sName = string.IsNullOrEmpty(first.Common) ? first.Name : first.Common;
                    lines.Add(sName + ": " + nCount + " - " + string.Format("{0:C}", fPrice) + " " + o.Size + " = " + string.Format("{0:C}", fTotal));
                }
            }
            catch
            {
                // Any failure drops the whole quote, closing the loading view before the alert.
                App.DisposeLoadingView();
                App.ShowAlertDialog("Problem Building Price Quote", "Please restart and try again or try a different design file.", false);
                return;
            }

            Dialog dlg = new Dialog(ida.View.Context, Android.Resource.Style.Theme);
            LinearLayout layout = new LinearLayout(ida.View.Context);
            layout.Orientation = Orientation.Vertical;
            layout.SetBackgroundColor(Color.WhiteSmoke);

            TextView title = new TextView(ida.View.Context);
            title.Text = "Proposal: " + ida.Model.Title;
            title.SetTextColor(Color.Black);
            title.TextSize = 18;
            layout.AddView(title);

            ListView list = new ListView(ida.View.Context);
            list.Adapter = new ArrayAdapter<string>(ida.View.Context, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, lines.ToArray());
            layout.AddView(list);

            TextView total = new TextView(ida.View.Context);
            total.Text = "Total: " + string.Format("{0:C}", fQuoteTotal);
            total.SetTextColor(Color.Black);
            total.TextSize = 18;
            layout.AddView(total);

            Button btnExit = new Button(ida.View.Context);
            btnExit.Text = "Exit";
            btnExit.Click += (o, e) => dlg.Dismiss();
            layout.AddView(btnExit);

            dlg.SetTitle("Proposal");
            dlg.SetContentView(layout);
            dlg.SetCancelable(true);
            // The loading view is closed only once the proposal is ready to show.
            App.DisposeLoadingView();
            dlg.Show();
        }

        #endregion
    }
}
