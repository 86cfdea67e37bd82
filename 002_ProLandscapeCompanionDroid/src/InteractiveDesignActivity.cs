/*
 * Shows a design as an editable picture: a background photograph with one touchable image view per
 * shown design item, all held in one RelativeLayout layer that takes the touches. DesignLayerView
 * turns touches into selection and drags through HitTest, SelectView and MoveBackground, while
 * DesignObjectView keeps each DesignItem's position in step with its view. Saving packs
 * layout.xml, the background, item images and any .db files into a password-protected zip, then
 * writes a thumbnail from BuildDesignImage. The b…Pressed flags record where the user was heading
 * when the save prompt opened; ContinueExit acts on them after a save or No, and Cancel clears
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Dialog;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using ICSharpCode.SharpZipLib.Zip;
using MonoCross.Droid;
using ProPresenter;
using Xamarin.Essentials;
using Path = System.IO.Path;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The design view, view of "InteractiveDesigns/{DesignName}" (a fragment despite its name):
    /// the background photograph with one view per design item. Items are selected and moved by
    /// touch; saving writes the design back as a .plcd archive the design controller reads.
    /// </summary>
    public partial class InteractiveDesignActivity : MXFragmentView<InteractiveDesign>
    {
        /// <summary>
        /// Set by any background or object move, rotation or new background, and cleared by a save
        /// or by ContinueExit; emailing or sharing the .plcd is refused while it is set.
        /// </summary>
        public bool bIsDirty = false;
        /// <summary>
        /// True after the save prompt was cancelled, so the pending exit should not go on; reset
        /// when the prompt opens and by every successful save.
        /// </summary>
        public bool bCancelExit = false;
        /// <summary>
        /// The four flags below record where the user was heading when the save prompt opened;
        /// ContinueExit reads them, and the prompt's cancel path clears them.
        /// </summary>
        public bool bHomePressed = false;
        public bool bShowPressed = false;
        public bool bPlanPressed = false;
        public bool bBackKey = false;
        public bool bBackKeyPressed = false;
        /// <summary>
        /// When true, drags on empty space and the settings checkbox leave the background where it
        /// is; objects can still be moved.
        /// </summary>
        public bool bLockBackground = false;
        /// <summary>
        /// True while the model is the untitled "New Design"; hides the plain Save button and
        /// blocks emailing or sharing until a Save As.
        /// </summary>
        public bool bNewDesign = false;

        public DesignObjectView selectedView = null;
        public DesignLayerView designLayer = null;
        public ImageView backgroundView = null;
        public List<DesignObjectView> objectViews = new List<DesignObjectView>();

        private Bitmap bmBackground = null;
        /// <summary>
        /// Layer scale, stepped by DoZoom through 1.0, 1.5 and 2.0 before wrapping back to 1.0.
        /// </summary>
        private float fZoom = 1.0f;

        /// <summary>
        /// The password the design controller unpacks a .plcd archive with.
        /// </summary>
        private const string DesignArchivePassword = "COMPANION_ARCHIVE_PASSWORD";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layer is the fragment's whole view; the background is added to it first, so it
            // draws beneath every object view added later.
            designLayer = new DesignLayerView(container.Context, this);
            designLayer.SetBackgroundColor(Color.Gray);

            backgroundView = new ImageView(container.Context);
            backgroundView.SetScaleType(ImageView.ScaleType.FitXy);
            designLayer.AddView(backgroundView);

            // The view can be rebuilt for the same fragment, so earlier object views are dropped
            // before items are added again.
            objectViews.Clear();
            if (Model != null)
            {
                bNewDesign = Model.Title == "New Design";

                string sBackground = null;
                // The photograph is found as BaseDirectory/BasePhotograph.Image; a missing,
                // unreadable or undecodable file leaves bmBackground null and falls through to the
                // blank picture below.
                if (!string.IsNullOrEmpty(Model.BaseDirectory) && Model.BasePhotograph != null && !string.IsNullOrEmpty(Model.BasePhotograph.Image))
                {
                    sBackground = Path.Combine(Model.BaseDirectory, Model.BasePhotograph.Image);
                }
                if (sBackground != null && File.Exists(sBackground))
                {
                    bmBackground = BitmapFactory.DecodeFile(sBackground);
                }

                foreach (DesignItem item in Model.Items)
                {
                    // Hidden items get no view, so they cannot be hit or dragged, but they stay in
                    // Model.Items and are still written on save.
                    if (item.IsHidden == 0)
                    {
                        AddItemView(item);
                    }
                }
            }
            if (bmBackground == null)
            {
                // Without a photograph the background is a white bitmap the size of the display,
                // so objects still have an area to sit on.
                bmBackground = GraphicsUtility.CreateBlankBitmap(HostWidth(), HostHeight(), Color.White, true);
            }
            SetBackgroundBitmap(bmBackground);

            return designLayer;
        }

        private int HostWidth()
        {
            return Resources.DisplayMetrics.WidthPixels;
        }

        private int HostHeight()
        {
            return Resources.DisplayMetrics.HeightPixels;
        }

        private void SetBackgroundBitmap(Bitmap bm)
        {
            bmBackground = bm;
            // The image view is sized to the bitmap in pixels, and FitXy makes the picture fill
            // exactly that box; rotation and new photos resize it through here.
            backgroundView.LayoutParameters = new RelativeLayout.LayoutParams(bm.Width, bm.Height);
            backgroundView.SetImageBitmap(bm);
        }

        /// <summary>
        /// Where a new object of this size goes: centred on the background photograph as shown.
        /// </summary>
        private System.Drawing.PointF NewItemPosition(System.Drawing.SizeF size)
        {
            // Integer halves of the bitmap plus the background's current offset. Example:
            // background at (50,20), bitmap 800x600, object 100x80 gives x = 50+400-50 = 400, y =
            // 20+300-40 = 280.
            return new System.Drawing.PointF(backgroundView.GetX() + bmBackground.Width / 2 - size.Width / 2, backgroundView.GetY() + bmBackground.Height / 2 - size.Height / 2);
        }

        private DesignObjectView AddItemView(DesignItem item)
        {
            // Each view is added after every earlier one, so it is drawn above them, and HitTest
            // searches objectViews from the end to match that order.
            DesignObjectView v = new DesignObjectView(designLayer.Context, item);
            designLayer.AddView(v);
            v.Place();
            objectViews.Add(v);
            return v;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Registers this fragment as the current design view and puts drop-down entry 2 on the
            // bar, the entry ContinueExit steps away from.
            MainActivity.designView = this;
            MainActivity.SetDesignViewBar();
            MainActivity._legacybar.Title = Model != null ? Model.Title : "PRO Landscape Companion";
            MainActivity._legacybar.DropDownSelectedItemPosition = 2;
            MainActivity._legacybar.Invalidate();

            App.DisposeLoadingView();
        }

        public override void OnStop()
        {
            DismissToolsDialog();
            // Unregisters only if no other design view has registered since, so a newer view is
            // not cleared.
            if (MainActivity.designView == this)
            {
                MainActivity.designView = null;
            }
            MainActivity._legacybar.Title = "PRO Landscape Companion";
            base.OnStop();
        }

        public override void Render()
        {
        }

        #region Selection and touch

        /// <summary>
        /// Selects a design object (null deselects) and shows or hides the object tools.
        /// </summary>
        public void SelectView(DesignObjectView v)
        {
            // Reselecting the current view, or null when nothing is selected, does nothing, which
            // saves a redraw on every touch down.
            if (v == selectedView)
                return;

            if (selectedView != null)
            {
                selectedView.SetBackgroundColor(Color.Transparent);
            }
            selectedView = v;
            if (selectedView != null)
            {
                // A translucent blue tint (alpha 60 of 255) marks the selection; the old view was
                // set back to transparent above.
                selectedView.SetBackgroundColor(Color.Argb(60, 0, 0, 255));
                MainActivity.ShowObjectIcon();
            }
            else
            {
                MainActivity.HideObjectIcon();
            }
            designLayer.Invalidate();
        }

        /// <summary>
        /// The top-most shown object under the point (layer coordinates), or null.
        /// </summary>
        public DesignObjectView HitTest(float x, float y)
        {
            // Walks from the last-added view down, so where objects overlap the one drawn on top
            // wins. The test uses each view's unrotated X, Y, Width and Height, edges included.
            for (int i = objectViews.Count - 1; i >= 0; i--)
            {
                DesignObjectView v = objectViews[i];
                if (x >= v.GetX() && x <= v.GetX() + v.Width && y >= v.GetY() && y <= v.GetY() + v.Height)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the background photograph unless it is locked.
        /// </summary>
        public void MoveBackground(float dx, float dy)
        {
            if (bLockBackground)
                return;

            // Only the background moves; objects keep their layer positions, so their place on the
            // photograph changes, and BuildLayoutXml records that by subtracting the background
            // offset.
            backgroundView.SetX(backgroundView.GetX() + dx);
            backgroundView.SetY(backgroundView.GetY() + dy);
            bIsDirty = true;
        }

        public void SetBackgroundLock(bool bLock)
        {
            bLockBackground = bLock;
            // Reports the new state in a toast; the settings checkbox sets bLockBackground
            // directly and shows no toast.
            Toast.MakeText(View.Context, bLock ? "Background locked" : "Background unlocked", ToastLength.Short).Show();
        }

        public void InvalidateDesignView()
        {
            if (View != null)
            {
                View.Invalidate();
            }
        }

        #endregion

        #region Background

        /// <summary>
        /// Turns the background photograph a quarter: 3 to the left, 6 to the right.
        /// </summary>
        public void RotateBackground(int nDirection)
        {
            Matrix matrix = new Matrix();
            // Any direction other than 3 turns clockwise. A 4000x3000 photo becomes 3000x4000, and
            // SetBackgroundBitmap resizes the image view to match.
            matrix.PostRotate(nDirection == 3 ? -90 : 90);
            SetBackgroundBitmap(Bitmap.CreateBitmap(bmBackground, 0, 0, bmBackground.Width, bmBackground.Height, matrix, true));
            bIsDirty = true;
            InvalidateDesignView();
        }

        /// <summary>
        /// Takes a new background photograph from the gallery (the picked picture).
        /// </summary>
        public void ShowCameraDialog()
        {
            // The picker is started from the main thread; PickBackground is async void, so its
            // failures are handled inside it.
            MainThread.BeginInvokeOnMainThread(PickBackground);
        }

        private async void PickBackground()
        {
            try
            {
                var result = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = "Select a Background Photo"
                });
                // Null means the picker was closed without a choice, and the current background is
                // kept.
                if (result == null)
                    return;

                // The picked stream is copied to a cache file because BitmapFactory.DecodeFile
                // reads from a path; the copy is deleted once decoded.
                string sTemp = Path.Combine(App.cacheDir, "picked_" + Path.GetFileName(result.FileName));
                using (var stream = await result.OpenReadAsync())
                {
                    using (var output = File.Create(sTemp))
                    {
                        await stream.CopyToAsync(output);
                    }
                }
                Bitmap bm = BitmapFactory.DecodeFile(sTemp);
                File.Delete(sTemp);
                if (bm == null)
                {
                    App.ShowAlertDialog("Unable to Use Photo", "The picked file is not a picture.", false);
                    return;
                }
                // A new photo starts at the layer's origin, whatever offset the old one had been
                // dragged to.
                backgroundView.SetX(0);
                backgroundView.SetY(0);
                SetBackgroundBitmap(bm);
                bIsDirty = true;
                InvalidateDesignView();
            }
            catch
            {
                // Any failure while picking, copying or decoding ends here with a single alert,
                // and the old background stays.
                App.ShowAlertDialog("Unable to Start Camera/Gallery", "Please restart and try again.", false);
            }
        }

        #endregion

        #region Zoom, gallery, settings

        /// <summary>
        /// Zooms the design in, back to 1:1 after the largest step.
        /// </summary>
        public void DoZoom(bool bFromPinch)
        {
            // Steps of 0.5 up to 2.0; one more step from 2.0 returns to 1.0. bFromPinch does not
            // change the result.
            fZoom = fZoom >= 2.0f ? 1.0f : fZoom + 0.5f;
            designLayer.ScaleX = fZoom;
            designLayer.ScaleY = fZoom;
            Toast.MakeText(View.Context, "Zoom " + fZoom.ToString("0.0") + "x", ToastLength.Short).Show();
            InvalidateDesignView();
        }

        /// <summary>
        /// Offers the favourite objects (App.ModelFavorites); a tapped one is added to the design.
        /// </summary>
        public void ShowGallery()
        {
            if (App.ModelFavorites == null || App.ModelFavorites.Items.Count == 0)
            {
                App.ShowAlertDialog("No Favorite Objects", "The favorites file holds no objects.", false);
                return;
            }

            List<DesignItem> favorites = App.ModelFavorites.Items;
            // Labels use the common name, or Name when it is empty; the tapped index maps back
            // into favorites in the same order.
            string[] items = favorites.Select(f => string.IsNullOrEmpty(f.Common) ? f.Name : f.Common).ToArray();
            ShowListDialog(View.Context, "Favorites", items, (n) =>
            {
                DesignItem fav = favorites[n];
                // The favourite is copied field by field into a new item that starts shown and
                // unlocked, centred on the background as it sits now.
                DesignItem item = new DesignItem
                {
                    Name = fav.Name,
                    ImageFileName = fav.ImageFileName,
                    ImageDirectory = fav.ImageDirectory,
                    Type = fav.Type,
                    Position = NewItemPosition(fav.Size),
                    Size = fav.Size,
                    Angle = fav.Angle,
                    IsPattern = fav.IsPattern,
                    IsHidden = 0,
                    IsLocked = 0,
                    PictureIndex = fav.PictureIndex,
                    Var1 = fav.Var1,
                    Var2 = fav.Var2,
                    ObjectID = fav.ObjectID,
                    Common = fav.Common,
                    Botanical = fav.Botanical,
                    Spanish = fav.Spanish
                };
                AddNewItem(item);
            });
        }

        public void ShowSettingsDialog()
        {
            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);

            Section sect = new Section("Design Settings");
            CheckboxElement eLock = new CheckboxElement("Lock background photograph", bLockBackground, "", 2);
            eLock.Changed += (sender, e) =>
            {
                // Keeps the lock flag and the bar's lock icon in step whenever the checkbox
                // changes.
                bLockBackground = eLock.Value;
                MainActivity._legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lock, bLockBackground ? Resource.Drawable.lockicon : Resource.Drawable.unlockicon);
            };
            sect.Add(eLock);
            sect.Add(new ButtonElement("Close", (o, e) =>
            {
                dialog.Dismiss();
            }));

            ShowElementDialog(dialog, "Settings", new RootElement("Settings") { sect });
        }

        /// <summary>
        /// Shows the elements as the dialog's list, under the title.
        /// </summary>
        private void ShowElementDialog(Dialog dialog, string sTitle, RootElement root)
        {
            ListView lv = new ListView(this.View.Context);
            // MonoDroid.Dialog's DialogAdapter renders the element tree as rows of the list.
            lv.Adapter = new DialogAdapter(this.View.Context, root, null);

            dialog.SetTitle(sTitle);
            dialog.SetContentView(lv);
            dialog.SetCancelable(true);
            dialog.Show();
        }

        /// <summary>
        /// A full-screen list of choices; a tap closes it and runs the choice. Also the help menu's.
        /// </summary>
        public static void ShowListDialog(Context context, string sTitle, string[] items, Action<int> choice)
        {
            // Full-screen platform theme; any number of rows can be offered.
            Dialog dialog = new Dialog(context, Android.Resource.Style.Theme);
            ListView listView = new ListView(context);
            ArrayAdapter<string> adapter =
                new ArrayAdapter<string>(
                    context,
                    Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, items);
            listView.Adapter = adapter;
            listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                // The list closes before the choice runs, so a choice may open a dialog of its
                // own.
                dialog.Dismiss();
                choice(e.Position);
            };
            dialog.SetTitle(sTitle);
            dialog.SetContentView(listView);
            dialog.SetCancelable(true);
            dialog.Show();
        }

        #endregion

        #region Save

        public void ShowSaveDialog()
        {
            ShowSaveDesignDialog(true);
        }

        public void ShowSaveChoiceDialog()
        {
            ShowSaveDesignDialog(false);
        }

        /// <summary>
        /// Save / Save As with a name checked against invalid characters; on leaving (bOnExit) also
        /// No, which goes on without saving. Cancel stays on the design.
        /// </summary>
        private void ShowSaveDesignDialog(bool bOnExit)
        {
            // Reset on every prompt, so a cancel from an earlier prompt does not carry over.
            bCancelExit = false;

            string sTitle = Model != null ? Model.Title : "";
            // The plain Save button is offered only for a titled design whose .plcd already
            // exists; otherwise only Save As.
            bool bExisting = !bNewDesign && File.Exists(Path.Combine(App.documentDir, sTitle + ".plcd"));

            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);
            // Cancel, back or a touch outside stays on the design and forgets where the user was heading.
            Action cancelExit = () =>
            {
                bCancelExit = true;
                bHomePressed = false;
                bShowPressed = false;
                bPlanPressed = false;
                bBackKeyPressed = false;
            };

            Section sectHeader = new Section();
            // Entry starts empty for a new design and holds the current title otherwise.
            EntryElement fileName = new EntryElement("Design Name:", bNewDesign ? "" : sTitle, 17);
            fileName.Hint = "Design Name";
            sectHeader.Add(fileName);

            Section sectSave = new Section();
            ButtonElement saveButton = new ButtonElement("Save Design", (o, e) =>
            {
                dialog.Dismiss();
                // Saves under the current title; only a successful save on the leaving path goes
                // on to ContinueExit.
                if (SaveDesign(sTitle) && bOnExit)
                {
                    ContinueExit();
                }
            });

            ButtonElement saveAsButton = new ButtonElement("Save Design As", (o, e) =>
            {
                var design_name = fileName.Value;
                // An empty name or one with an invalid character shows an alert and returns before
                // Dismiss, so the prompt stays open for another try.
                if (string.IsNullOrEmpty(design_name))
                {
                    App.ShowAlertDialog("No Design Name Entered.", "Please enter a Design name to save the design.", false);
                    return;
                }
                var inds = design_name.IndexOfAny(GraphicsUtility.GetInvalidFileNameCharacters());
                if (inds >= 0)
                {
                    App.ShowAlertDialog("Invalid File Name.  The name has an invalid character of: \"" + design_name[inds].ToString() + "\"", "Please re-enter file name without invalid characters.", false);
                    return;
                }

                dialog.Dismiss();
                // Overwrite confirmation is asked only when saving under a different name onto an
                // existing file; saving under the current title overwrites silently.
                if (design_name != sTitle && File.Exists(Path.Combine(App.documentDir, design_name + ".plcd")))
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this.View.Context);
                    builder.SetPositiveButton("Yes", (a, b) =>
                    {
                        if (SaveDesign(design_name) && bOnExit)
                        {
                            ContinueExit();
                        }
                    });
                    builder.SetNegativeButton("Cancel", (a, b) =>
                    {
                        // Declining the overwrite cancels the pending exit, since the save prompt
                        // was already dismissed.
                        cancelExit();
                    });
                    builder.SetTitle("Design Name '" + design_name + "' Already Exists");
                    builder.SetMessage("Overwrite Design '" + design_name + "'?");
                    builder.SetCancelable(true);
                    builder.Create().Show();
                    return;
                }
                if (SaveDesign(design_name) && bOnExit)
                {
                    ContinueExit();
                }
            });

            ButtonElement noButton = new ButtonElement("No", (o, e) =>
            {
                dialog.Dismiss();
                // Leaves without saving; ContinueExit clears bIsDirty, so afterwards the design no
                // longer counts as changed.
                ContinueExit();
            });

            ButtonElement cancelButton = new ButtonElement("Cancel", (o, e) =>
            {
                cancelExit();
                dialog.Dismiss();
            });
            // Dismiss in the buttons above does not raise CancelEvent; only back or a touch
            // outside does, and both cancel the pending exit.
            dialog.CancelEvent += (o, e) => cancelExit();

            // Buttons are added in display order: Save if the file exists, Save As, No only when
            // leaving, then Cancel.
            if (bExisting)
                sectSave.Add(saveButton);
            sectSave.Add(saveAsButton);
            if (bOnExit)
                sectSave.Add(noButton);
            sectSave.Add(cancelButton);

            ShowPanelDialog(dialog, bOnExit ? "Before Leaving Save? \" " + sTitle + " \"" : "Save \" " + sTitle + " \"",
                new RootElement("Save Design") { sectHeader, sectSave }, Resources);
        }

        /// <summary>
        /// Shows the elements as a grey list on the left half of the screen, as the save and the
        /// account dialogs are.
        /// </summary>
        public static void ShowPanelDialog(Dialog dialog, string sTitle, RootElement root, Android.Content.Res.Resources resources)
        {
            ListView lv = new ListView(dialog.Context);
            lv.Adapter = new DialogAdapter(dialog.Context, root, null);
            // Light grey at alpha 235 of 255, so the design shows faintly through the panel.
            lv.SetBackgroundColor(Color.Argb(235, 200, 200, 200));

            dialog.SetTitle(sTitle);
            // The window itself is made transparent so the list's own translucent grey is what
            // shows.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            // Half the display width and the full height, anchored top-left by the gravity below.
            dialog.Window.SetLayout(resources.DisplayMetrics.WidthPixels / 2, resources.DisplayMetrics.HeightPixels);
            dialog.SetContentView(lv);
            dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);
            dialog.Show();
        }

        /// <summary>
        /// Goes on where the user was heading when asked to save: back, or the drop-down page.
        /// </summary>
        private void ContinueExit()
        {
            bIsDirty = false;
            bCancelExit = false;

            // The back key wins over the bar flags, and its flag is cleared before OnBackPressed
            // runs.
            if (bBackKeyPressed)
            {
                bBackKeyPressed = false;
                Activity.OnBackPressed();
                return;
            }

            int nPosition = -1;
            // Plan, then Show, then Home take priority in that order; the numbers are their
            // drop-down positions, and the design view itself is position 2.
            if (bPlanPressed)
                nPosition = 3;
            else if (bShowPressed)
                nPosition = 1;
            else if (bHomePressed)
                nPosition = 0;

            bHomePressed = false;
            bShowPressed = false;
            bPlanPressed = false;

            // With no flag set (after a Save that was not part of leaving), the drop-down is not
            // touched.
            if (nPosition >= 0)
            {
                MainActivity._legacybar.DropDownSelectedItemPosition = nPosition;
                MainActivity._legacybar.Invalidate();
            }
        }

        /// <summary>
        /// Writes the design to documentDir/name.plcd the way the design controller reads it
        /// (layout.xml, background and item images under the .plcd password) and its thumbnail to
        /// thumbnailDir.
        /// </summary>
        public bool SaveDesign(string sName)
        {
            try
            {
                string sFile = Path.Combine(App.documentDir, sName + ".plcd");
                // The archive is built in a .tmp file and copied over the real one only after it
                // is complete, so an exception while writing leaves any existing .plcd as it was.
                string sTemp = sFile + ".tmp";
                // Used as the background's entry name when the model has no photograph name.
                string sBackgroundName = "Layer1.png";
                if (Model.BasePhotograph != null && !string.IsNullOrEmpty(Model.BasePhotograph.Image))
                {
                    sBackgroundName = Model.BasePhotograph.Image;
                }

                using (FileStream fs = File.Create(sTemp))
                {
                    using (ZipOutputStream zip = new ZipOutputStream(fs))
                    {
                        // With Password set, SharpZipLib encrypts the entries written after it.
                        zip.Password = DesignArchivePassword;

                        PutEntry(zip, sName + "/layout.xml", BuildLayoutXml(sBackgroundName));

                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The background is stored as a lossless PNG of the bitmap as it
                            // stands now, rotations included.
                            bmBackground.Compress(Bitmap.CompressFormat.Png, 100, ms);
                            PutEntry(zip, sName + "/" + sBackgroundName, ms.ToArray());
                        }

                        // Names already in the archive, seeded with the background's, so an item
                        // image with the same name or an image shared by several items is written
                        // only once.
                        HashSet<string> added = new HashSet<string>();
                        added.Add(sBackgroundName);
                        foreach (DesignItem item in Model.Items)
                        {
                            // An item whose image file is missing is skipped here but still listed
                            // in layout.xml.
                            string sImage = Path.Combine(item.ImageDirectory ?? "", item.ImageFileName);
                            if (File.Exists(sImage) && added.Add(item.ImageFileName))
                            {
                                // Zip entry names use forward slashes, so any backslash in the
                                // stored file name is turned into one.
                                PutEntry(zip, sName + "/" + item.ImageFileName.Replace('\\', '/'), File.ReadAllBytes(sImage));
                            }
                        }

                        if (!string.IsNullOrEmpty(Model.BaseDirectory) && Directory.Exists(Model.BaseDirectory))
                        {
                            // Every .db file directly in the base directory is carried along under
                            // the design's folder.
                            foreach (string sDb in Directory.GetFiles(Model.BaseDirectory, "*.db"))
                            {
                                PutEntry(zip, sName + "/" + Path.GetFileName(sDb), File.ReadAllBytes(sDb));
                            }
                        }
                    }
                }
                File.Copy(sTemp, sFile, true);
                File.Delete(sTemp);

                // Runs after the .plcd is in place; SaveThumbnail swallows its own errors, so a
                // thumbnail failure never fails the save.
                SaveThumbnail(sName);

                // The saved name becomes the title, so a later plain Save writes to the same file.
                Model.Title = sName;
                bNewDesign = false;
                bIsDirty = false;
                bCancelExit = false;
                MainActivity._legacybar.Title = sName;
                Toast.MakeText(View.Context, "Design \"" + sName + "\" saved", ToastLength.Short).Show();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure shows the exception message and returns false, and callers then stay
                // on the design instead of continuing the exit.
                App.ShowAlertDialog("Unable to Save Design", ex.Message, false);
                return false;
            }
        }

        private static void PutEntry(ZipOutputStream zip, string sEntry, byte[] data)
        {
            ZipEntry entry = new ZipEntry(sEntry);
            // Each entry is stamped with the time of the save.
            entry.DateTime = DateTime.Now;
            zip.PutNextEntry(entry);
            zip.Write(data, 0, data.Length);
            zip.CloseEntry();
        }

        /// <summary>
        /// layout.xml with the Background element and one Item element per design item, with
        /// every attribute the controller parses. Positions are relative to the background.
        /// </summary>
        private byte[] BuildLayoutXml(string sBackgroundName)
        {
            // Item positions are kept in layer coordinates; the background's offset is subtracted
            // to make them relative to the photo. Example: item at (400,280), background at
            // (50,20) gives x=350, y=260.
            float bx = backgroundView.GetX();
            float by = backgroundView.GetY();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // UTF-8 without a byte-order mark.
            settings.Encoding = new UTF8Encoding(false);
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter w = XmlWriter.Create(ms, settings))
                {
                    w.WriteStartElement("Design");
                    w.WriteStartElement("Background");
                    w.WriteAttributeString("image", sBackgroundName);
                    w.WriteEndElement();
                    // Hidden items are included, so saving keeps them in the design.
                    foreach (DesignItem item in Model.Items)
                    {
                        w.WriteStartElement("Item");
                        w.WriteAttributeString("image", item.ImageFileName);
                        // Invariant culture keeps a full stop as decimal separator, so 12.5 is
                        // written as "12.5" under any device locale.
                        w.WriteAttributeString("x", (item.Position.X - bx).ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("y", (item.Position.Y - by).ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("width", item.Size.Width.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("height", item.Size.Height.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("angle", item.Angle.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("ispattern", item.IsPattern.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("ishidden", item.IsHidden.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("islocked", item.IsLocked.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("pictureindex", item.PictureIndex.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("var1", item.Var1.ToString(CultureInfo.InvariantCulture));
                        // Null strings become empty attributes, because WriteAttributeString needs
                        // a value.
                        w.WriteAttributeString("var2", item.Var2 ?? "");
                        w.WriteAttributeString("objectid", item.ObjectID.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("common", item.Common ?? "");
                        w.WriteAttributeString("botanical", item.Botanical ?? "");
                        w.WriteAttributeString("spanish", item.Spanish ?? "");
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The design as one picture: the background with the shown items drawn on it.
        /// </summary>
        public Bitmap BuildDesignImage()
        {
            // The picture is exactly the background's size; anything outside the photo is cut off.
            // Rgb565 has no alpha channel.
            Bitmap image = Bitmap.CreateBitmap(bmBackground.Width, bmBackground.Height, Bitmap.Config.Rgb565);
            Canvas canvas = new Canvas(image);
            // The layer is drawn with the background at the picture's origin.
            float bx = backgroundView.GetX();
            float by = backgroundView.GetY();
            // Example: background at (30,-10) shifts every view by (-30,10) so the photo lands at
            // (0,0) on the canvas; the finally block moves them back even if drawing throws.
            ShiftViews(-bx, -by);
            try
            {
                // Draws the layer with all its children, including any selection tint, onto the
                // picture.
                designLayer.Draw(canvas);
            }
            finally
            {
                ShiftViews(bx, by);
            }
            return image;
        }

        private void ShiftViews(float dx, float dy)
        {
            // The background and every object view move together, so their placement relative to
            // each other is kept.
            backgroundView.SetX(backgroundView.GetX() + dx);
            backgroundView.SetY(backgroundView.GetY() + dy);
            foreach (DesignObjectView v in objectViews)
            {
                v.SetX(v.GetX() + dx);
                v.SetY(v.GetY() + dy);
            }
        }

        private void SaveThumbnail(string sName)
        {
            try
            {
                // JPEG at quality 60, named after the design; errors are ignored so saving goes
                // on.
                WriteDesignImage(Path.Combine(App.thumbnailDir, sName + ".jpg"), Bitmap.CompressFormat.Jpeg, 60);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the design picture (BuildDesignImage) to the file.
        /// </summary>
        private void WriteDesignImage(string sPath, Bitmap.CompressFormat format, int nQuality)
        {
            Bitmap image = BuildDesignImage();
            using (FileStream stream = new FileStream(sPath, FileMode.Create, FileAccess.Write))
            {
                // The image is recycled once written and cannot be used afterwards.
                image.Compress(format, nQuality, stream);
            }
            image.Recycle();
        }

        #endregion

        #region Leaving, sending

        /// <summary>
        /// The bar's home button: leaves the design as the back key does.
        /// </summary>
        public void DoBackKey()
        {
            // Same path as the hardware back key, so any save prompt for leaving is handled there.
            Activity.OnBackPressed();
        }

        public void ShowSendDesignDialog()
        {
            string[] items = { "Email Image of Design", "Email Companion Design File", "Save Image of Design to Gallery", "Cancel" };
            ShowListDialog(View.Context, "Send Design", items, (n) =>
            {
                string sTitle = Model.Title;
                // Index 3, Cancel, matches no case and does nothing beyond closing the list.
                switch (n)
                {
                    case 0:
                        {
                            // Writes DCIM/Designs/<title>.jpg at quality 60 and attaches it; a
                            // null path means the write failed and a toast has already been shown.
                            string thePath = SaveDesignImage(Android.OS.Environment.DirectoryDcim, sTitle + ".jpg", Bitmap.CompressFormat.Jpeg, 60);
                            if (thePath != null)
                            {
                                EmailFile(sTitle, sTitle + " Design", thePath);
                            }
                            break;
                        }
                    case 1:
                        {
                            string theFile = Path.Combine(App.documentDir, sTitle + ".plcd");
                            // Only a saved file that matches the design can be sent: a new design,
                            // unsaved changes or a missing file stop it.
                            if (bNewDesign || bIsDirty || !File.Exists(theFile))
                            {
                                Toast.MakeText(View.Context, "Please Save Companion Design File Before Emailing", ToastLength.Long).Show();
                                break;
                            }
                            EmailFile(sTitle, sTitle + " Companion Design File", theFile);
                            break;
                        }
                    case 2:
                        {
                            // Lossless PNG for the gallery copy.
                            string thePath = SaveDesignImage(Android.OS.Environment.DirectoryDcim, sTitle + ".png", Bitmap.CompressFormat.Png, 100);
                            if (thePath != null)
                            {
                                Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(thePath));
                                // The media-scan broadcast makes the new file visible in gallery
                                // apps without waiting for a rescan.
                                View.Context.SendBroadcast(new Intent(Intent.ActionMediaScannerScanFile, uri));
                                Toast.MakeText(View.Context, "Design image \"" + Path.GetFileName(thePath) + "\" saved to gallery in folder DCIM\\Designs", ToastLength.Short).Show();
                            }
                            break;
                        }
                }
            });
        }

        private static void EmailFile(string sSubject, string sBody, string sPath)
        {
            var message = new EmailMessage
            {
                Subject = sSubject,
                Body = sBody,
            };
            message.Attachments.Add(new EmailAttachment(sPath));
            // Xamarin.Essentials opens the user's mail app with the message filled in; the user
            // sends it from there.
            Email.ComposeAsync(message);
        }

        /// <summary>
        /// Writes the design picture into the public folder's Designs subfolder; returns its path.
        /// </summary>
        private string SaveDesignImage(string sPublicFolder, string sFileName, Bitmap.CompressFormat format, int nQuality)
        {
            try
            {
                // The Designs subfolder of the public folder is created with any missing parents
                // the first time.
                Java.IO.File dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(sPublicFolder), "Designs");
                if (!dir.Exists())
                {
                    dir.Mkdirs();
                }
                string thePath = Path.Combine(dir.AbsolutePath, sFileName);
                WriteDesignImage(thePath, format, nQuality);
                return thePath;
            }
            catch (Exception ex)
            {
                // Errors become a toast and a null result, which every caller checks before using
                // the path.
                Toast.MakeText(View.Context, "Couldn't create the design image: " + ex.Message, ToastLength.Long).Show();
                return null;
            }
        }

        /// <summary>
        /// Hands the saved .plcd file to the share sheet.
        /// </summary>
        public async void CreateShareIntent()
        {
            string theFile = Path.Combine(App.documentDir, Model.Title + ".plcd");
            // Same requirement as emailing: the .plcd must exist and match the design as shown.
            if (bNewDesign || bIsDirty || !File.Exists(theFile))
            {
                Toast.MakeText(View.Context, "Please Save Companion Design File Before Sharing", ToastLength.Long).Show();
                return;
            }
            var shareRequest = new ShareFileRequest
            {
                Title = "Share File",
                File = new ShareFile(theFile)
            };
            // Xamarin.Essentials shows the system share sheet for the file.
            await Share.RequestAsync(shareRequest);
        }

        #endregion

        /// <summary>
        /// Bitmap and file-name helpers, shared with the plan view.
        /// </summary>
        public static class GraphicsUtility
        {
            /// <summary>
            /// A width x height bitmap filled with one colour.
            /// </summary>
            public static Bitmap CreateBlankBitmap(int width, int height, Color color, bool bOpaque)
            {
                // Rgb565 bitmap filled with the colour by one full-size rectangle; bOpaque does
                // not change the result.
                Bitmap bm = Bitmap.CreateBitmap(width, height, Bitmap.Config.Rgb565);
                Canvas canvas = new Canvas(bm);
                Paint paint = new Paint();
                paint.Color = color;
                paint.SetStyle(Paint.Style.Fill);
                canvas.DrawRect(0, 0, width, height, paint);
                return bm;
            }

            /// <summary>
            /// Characters a design or plan name may not hold, on any system the files travel to.
            /// </summary>
            public static char[] GetInvalidFileNameCharacters()
            {
                // The platform's list joined with the characters Windows forbids; Union drops
                // duplicates, so each character appears once.
                return Path.GetInvalidFileNameChars().Union(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            }
        }
    }

    /// <summary>
    /// The design view's layer: holds the background and the object views, and takes the touches:
    /// an object is selected and dragged (unless locked), an empty spot deselects and drags the
    /// background (unless locked).
    /// </summary>
    public class DesignLayerView : RelativeLayout
    {
        private InteractiveDesignActivity _ida;
        /// <summary>
        /// The view under the finger at touch down, or null for empty space; kept until the finger
        /// lifts.
        /// </summary>
        private DesignObjectView dragView = null;
        /// <summary>
        /// Point of the previous touch event, updated on every event so each Move is measured from
        /// the last one.
        /// </summary>
        private float fLastX = 0;
        private float fLastY = 0;

        public DesignLayerView(Context context, InteractiveDesignActivity ida) : base(context)
        {
            _ida = ida;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            float x = e.GetX();
            float y = e.GetY();

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Touch down both selects and picks the drag target; empty space deselects.
                    dragView = _ida.HitTest(x, y);
                    _ida.SelectView(dragView);
                    break;
                case MotionEventActions.Move:
                    // Example: down at (100,100), then move to (110,95), gives dx=10, dy=-5.
                    float dx = x - fLastX;
                    float dy = y - fLastY;
                    if (dragView != null)
                    {
                        // A locked item is selected but stays put, and because dragView is set,
                        // the background does not move either.
                        if (dragView.Item.IsLocked == 0)
                        {
                            // MoveBy updates the item's Position as well as the view, so a later
                            // save writes the dragged position.
                            dragView.MoveBy(dx, dy);
                            _ida.bIsDirty = true;
                            _ida.Relight();
                        }
                    }
                    else
                    {
                        // Dragging from empty space moves the photograph, which MoveBackground
                        // ignores while the background is locked.
                        _ida.MoveBackground(dx, dy);
                    }
                    break;
                case MotionEventActions.Up:
                    dragView = null;
                    break;
            }
            fLastX = x;
            fLastY = y;
            Invalidate();
            // Returning true claims the gesture, so the Move and Up events that follow come to
            // this view.
            return true;
        }
    }

    /// <summary>
    /// The view of one design item: its picture at the item's position, size and angle.
    /// </summary>
    public class DesignObjectView : ImageView
    {
        public DesignItem Item;
        public Bitmap Image = null;

        public DesignObjectView(Context context, DesignItem item) : base(context)
        {
            Item = item;

            // Null directory or file name become empty strings so Path.Combine does not throw; a
            // missing or undecodable file leaves Image null.
            string sImage = Path.Combine(item.ImageDirectory ?? "", item.ImageFileName ?? "");
            if (File.Exists(sImage))
            {
                Image = BitmapFactory.DecodeFile(sImage);
            }
            if (Image == null)
            {
                Image = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(Math.Max(1, (int)item.Size.Width), Math.Max(1, (int)item.Size.Height), Color.LightGray, true);
            }
            SetScaleType(ImageView.ScaleType.FitXy);
            SetImageBitmap(Image);
            // The layout box takes the item's size, and FitXy stretches the picture to fill it.
            LayoutParameters = new RelativeLayout.LayoutParams((int)item.Size.Width, (int)item.Size.Height);
        }

        public void Place()
        {
            // Position is in layer coordinates and Angle in degrees, applied as the view's
            // rotation.
            SetX(Item.Position.X);
            SetY(Item.Position.Y);
            Rotation = Item.Angle;
        }

        public void MoveBy(float dx, float dy)
        {
            // The model is updated first and the view set from it, so the two cannot drift apart.
            Item.Position = new System.Drawing.PointF(Item.Position.X + dx, Item.Position.Y + dy);
            SetX(Item.Position.X);
            SetY(Item.Position.Y);
        }

        /// <summary>
        /// The item's names, size, position and object id.
        /// </summary>
        public void ShowObjectInfoDialog()
        {
            string sMsg = "Name: " + Item.Name + System.Environment.NewLine;
            sMsg += "Common Name: " + Item.Common + System.Environment.NewLine;
            sMsg += "Botanical Name: " + Item.Botanical + System.Environment.NewLine;
            sMsg += "Spanish Name: " + Item.Spanish + System.Environment.NewLine;
            sMsg += "Type: " + Item.Type + System.Environment.NewLine;
            // Size and position are rounded to whole numbers for display.
            sMsg += "Size: " + Item.Size.Width.ToString("0") + " x " + Item.Size.Height.ToString("0") + System.Environment.NewLine;
            sMsg += "Position: " + Item.Position.X.ToString("0") + ", " + Item.Position.Y.ToString("0") + System.Environment.NewLine;
            sMsg += "Object ID: " + Item.ObjectID.ToString("0");
            App.ShowAlertDialog("Object Info", sMsg, false);
        }
    }
}
