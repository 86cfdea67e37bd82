/*
 * Shows the saved designs as a list fragment bound to an InteractiveDesignList model, drawing each
 * row through a private adapter that loads thumbnails from App.thumbnailDir. OnActivityCreated
 * builds the adapter once. OnStart registers the fragment with MainActivity, reloads the list from
 * disk through a new InteractiveDesignListController and hooks the long press, and OnStop
 * unregisters it. Taps, long presses and the static delete flag choose between navigating to the
 * design route and a delete confirmation. Deletion and cloud import both end in RebuildFileList,
 * so the rows match the directory; import runs an optional tip dialog, then the picker on the main
 * thread, then an overwrite prompt, then the copy.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using MonoCross.Navigation;
using ProPresenter;
using Xamarin.Essentials;
using Path = System.IO.Path;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The design list, view of the "InteractiveDesigns" route: the .plcd designs of
    /// App.documentDir with their thumbnails. A tap opens the design, a long press or a tap in
    /// delete mode asks before deleting it, and cloud import copies a picked design into
    /// documentDir.
    /// </summary>
    public class InteractiveDesignListActivity : MXListFragmentView<InteractiveDesignList>
    {
        /// <summary>
        /// Delete mode lasts for one tap; it is reset whenever the list is shown again.
        /// </summary>
        public static bool bDeleteMode;

        /// <summary>
        /// Created in OnActivityCreated only when no adapter is attached yet; RebuildFileList uses
        /// it directly, so it must exist before that method runs.
        /// </summary>
        private DesignListAdapter _adapter;
        /// <summary>
        /// Remembers the ListView that already carries the long-press handler, so OnStart, which
        /// runs every time the fragment is shown, adds no second handler to the same view; a new
        /// ListView gets its own.
        /// </summary>
        private ListView longClickList = null;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The flag is static, so it is cleared here to keep a value left by an earlier
            // instance from arming delete mode.
            bDeleteMode = false;

            SetHasOptionsMenu(true);

            // An adapter that is already attached is kept; only when there is none is a new one
            // built over the current Model.
            if (ListAdapter == null)
            {
                _adapter = new DesignListAdapter(Activity, 0, Model);
                ListAdapter = _adapter;
            }
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);

            // Positions outside Model are ignored, so a tap on a row that has no model entry does
            // nothing.
            if (position < 0 || position >= Model.Count)
                return;

            // Delete mode, armed by SetDeleteMode, is used up by this tap before the dialog opens,
            // so the next tap opens a design again whether or not the user confirms.
            if (bDeleteMode)
            {
                bDeleteMode = false;
                AskDelete(position);
            }
            else
            {
                // The route takes only the file name; for example, an Image of ".../Garden.plcd"
                // navigates with "Garden.plcd".
                OpenDesign(Path.GetFileName(Model[position].BasePhotograph.Image));
            }
        }

        /// <summary>
        /// Opens the named design (file name with its extension, or "NEW") in the design view.
        /// </summary>
        private void OpenDesign(string sDesign)
        {
            // The loading view stays up after a successful navigation. Here it is removed only
            // when MXContainer.bValidNavigate reports a failed navigation, and OnStart disposes it
            // when the list is shown again.
            App.ShowLoadingView("Opening design, please wait...", App._lastcontext);
            MXContainer.Navigate(InteractiveDesignController.Uri(sDesign));
            if (MXContainer.bValidNavigate == false)
            {
                App.DisposeLoadingView();
            }
        }

        private void AskDelete(int position)
        {
            // The file path and title are captured now, so the Yes handler deletes the design the
            // dialog named even if Model is rebuilt before the answer.
            var design = Model[position];
            var sFile = design.BasePhotograph.Image;
            var sName = design.Title;

            var dialog = new AlertDialog.Builder(App._lastcontext);
            dialog.SetPositiveButton("Yes", (sender, e) =>
            {
                // Errors while deleting are swallowed, and the list is rebuilt either way, so a
                // file that could not be deleted still shows.
                try
                {
                    if (File.Exists(sFile))
                    {
                        File.Delete(sFile);
                    }
                    // The thumbnail is found by title, the same name GetView loads it by; for
                    // example, title Garden maps to thumbnailDir/Garden.jpg.
                    var sThumb = Path.Combine(App.thumbnailDir, sName + ".jpg");
                    if (File.Exists(sThumb))
                    {
                        File.Delete(sThumb);
                    }
                }
                catch
                {
                }
                RebuildFileList();
            });
            dialog.SetNegativeButton("No", (sender, e) =>
            {
                bDeleteMode = false;
            });
            dialog.SetTitle("Delete: " + sName + "?");
            dialog.SetMessage("Do you want to permanently delete:\n" + sName + "?");
            dialog.SetCancelable(true);
            dialog.Show();
        }

        /// <summary>
        /// Count and GetView both read Items rather than the ArrayAdapter's own storage, so the
        /// list is refreshed by replacing Items and calling NotifyDataSetChanged.
        /// </summary>
        private class DesignListAdapter : ArrayAdapter<InteractiveDesignList>
        {
            public InteractiveDesignList Items { get; set; }

            public DesignListAdapter(Context context, int textViewResourceId, InteractiveDesignList items) : base(context, textViewResourceId, items.Count)
            {
                Items = items;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A recycled row is reused with only its texts and image overwritten; a row is
                // inflated from PresentationListRow only when none is passed in.
                View v = convertView;
                try
                {
                    if (v == null)
                    {
                        var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                        v = inflater.Inflate(Resource.Layout.PresentationListRow, null);
                    }

                    var design = Items[position];
                    if (design != null)
                    {
                        var tt = v.FindViewById(Resource.Id.toptext) as TextView;
                        var bt = v.FindViewById(Resource.Id.bottomtext) as TextView;
                        var iv = v.FindViewById(Resource.Id.icon) as ImageView;

                        tt.SetTypeface(null, TypefaceStyle.Bold);
                        tt.SetText(design.Title, TextView.BufferType.Normal);
                        tt.TextSize = 20f;
                        bt.SetText("Design", TextView.BufferType.Normal);

                        // The thumbnail saved with the design, else a blank placeholder.
                        Bitmap thumb = null;
                        var sThumb = Path.Combine(App.thumbnailDir, design.Title + ".jpg");
                        if (File.Exists(sThumb))
                        {
                            thumb = BitmapFactory.DecodeFile(sThumb);
                        }
                        // A missing file and a file BitmapFactory cannot decode, which returns
                        // null, both get the 64x48 white placeholder.
                        if (thumb == null)
                        {
                            thumb = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(64, 48, Color.White, true);
                        }
                        iv.SetImageBitmap(thumb);
                    }
                    return v;
                }
                catch
                {
                    // Any failure while filling the row returns the view as it stands instead of
                    // letting the exception reach the list.
                    return v;
                }
            }

            public override int Count => Items.Count;
        }

        public override void Render()
        {
        }

        public override void OnViewModelChanged(object model)
        {
            // Changes are ignored until the adapter exists; after that the new model replaces the
            // adapter's Items and the list redraws.
            if (_adapter == null || model == null)
                return;
            _adapter.Items = (InteractiveDesignList)model;
            _adapter.NotifyDataSetChanged();
        }

        public override void OnStart()
        {
            base.OnStart();

            // MainActivity holds this fragment while it is started; OnStop clears the reference
            // only if it still points to this instance.
            MainActivity.designList = this;
            MainActivity.SetDesignListBar();
            App.DisposeLoadingView();

            MainActivity._legacybar.DropDownSelectedItemPosition = 2;
            MainActivity._legacybar.Invalidate();

            // Back from the design view the list is read again, with what was saved there.
            if (_adapter != null)
            {
                RebuildFileList();
            }

            // The long press is hooked once per list view.
            if (longClickList == ListView)
                return;
            longClickList = ListView;
            ListView.LongClickable = true;
            // The long press opens the confirmation directly, without delete mode, and clears any
            // delete mode armed before it.
            ListView.ItemLongClick += (o, e) =>
            {
                if (e == null || Model == null) return;
                if (e.Position < 0 || e.Position >= Model.Count) return;
                AskDelete(e.Position);
                bDeleteMode = false;
            };
        }

        public override void OnStop()
        {
            if (MainActivity.designList == this)
                MainActivity.designList = null;
            // Cleared so that delete mode armed but never used does not carry into the next
            // showing of the list.
            bDeleteMode = false;
            base.OnStop();
        }

        public void NewDesign()
        {
            OpenDesign("NEW");
        }

        public void SetDeleteMode()
        {
            bDeleteMode = true;
        }

        /// <summary>
        /// Lists the .plcd files of documentDir again, as the design list controller reads them.
        /// </summary>
        public void RebuildFileList()
        {
            // A null Model is replaced with an empty list before it is filled.
            if (Model == null) Model = new InteractiveDesignList();

            // A new controller's Load(null) reads the directory, and its results are copied into
            // the existing Model in place, so the fragment keeps the same list object.
            InteractiveDesignListController controller = new InteractiveDesignListController();
            controller.Load(null);
            Model.Clear();
            Model.AddRange(controller.Model);
            _adapter.Items = Model;
            _adapter.NotifyDataSetChanged();
        }

        public void StartDropBox()
        {
            // The tip appears only while TipDropbox is set. Both buttons continue to the picker,
            // and Turn Off Tip writes the setting first so the tip is not shown again.
            if (App.Settings.TipDropbox)
            {
                var title = "PRO Landscape Companion";
                var message = "The Share with Cloud feature is used for transferring files\nfrom your personal computer and mobile device.";
                message += System.Environment.NewLine + System.Environment.NewLine;
                message += "You'll need a Dropbox, GoogleDrive, OneDrive";
                message += System.Environment.NewLine + "or other Cloud account to access files remotely.";

                var dialog = new AlertDialog.Builder(App._lastcontext);
                dialog.SetPositiveButton("OK", (sender, e) =>
                {
                    StartCloudPicker();
                });
                dialog.SetNegativeButton("Turn Off Tip", (sender, e) =>
                {
                    App.Settings.TipDropbox = false;
                    App.Settings.Write();
                    StartCloudPicker();
                });
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                // The dialog cannot be cancelled, so it closes only through one of its two
                // buttons, each of which starts the picker.
                dialog.SetCancelable(false);
                dialog.Show();
            }
            else
                StartCloudPicker();
        }

        private void StartCloudPicker()
        {
            // The picker runs on the main thread; PickCloudFile is async void, so it handles its
            // own errors.
            MainThread.BeginInvokeOnMainThread(PickCloudFile);
        }

        private async void PickCloudFile()
        {
            try
            {
                var result = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = "Select a Design File"
                });

                if (result == null)
                    return;

                // Matching uses the lower-cased name, so "Garden.PLCD" passes; the three
                // favourites names are accepted only as whole names.
                string sName = result.FileName.ToLower();
                bool bFavorites = sName == "favorites.plcf" || sName == "favorites.plct" || sName == "favorites.plcs";
                if (!sName.EndsWith(".plcd") && !bFavorites)
                {
                    App.ShowAlertDialog("Not a PRO Landscape Companion Compatible File", "You can download a .plcd design file\nor a favorites file.", false);
                    return;
                }

                // Favourites go where the design controller reads them.
                string sDir = App.documentDir;
                // When App.bIsHome is set, favourites go to App.regDir instead of documentDir.
                if (bFavorites && App.bIsHome)
                {
                    sDir = App.regDir;
                }
                // A favourites file is saved under a fixed name that keeps only its extension, so
                // "favorites.plct" becomes "Favorites.plct"; a design keeps the picked file name
                // as it was given.
                var sFilePath = Path.Combine(sDir, bFavorites ? "Favorites" + Path.GetExtension(sName) : result.FileName);

                // An existing target is replaced only after the user agrees; No leaves it
                // untouched.
                if (File.Exists(sFilePath))
                {
                    var dlg = new AlertDialog.Builder(View.Context);
                    dlg.SetPositiveButton("Yes", async (sender, e) =>
                    {
                        await CopyPicked(result, sFilePath);
                    });
                    dlg.SetNegativeButton("No", (sender, e) =>
                    {
                    });
                    dlg.SetTitle("Overwrite Existing File?");
                    dlg.SetMessage(result.FileName + " already exists on device,\noverwrite?");
                    dlg.Show();
                }
                else
                {
                    await CopyPicked(result, sFilePath);
                }
            }
            catch (Exception)
            {
                // Any failure in picking, or in copying when there is no overwrite prompt, ends
                // here: the loading view is cleared and a toast reports it.
                App.DisposeLoadingView();
                Toast.MakeText(View.Context, "Unable to download file, please try again", ToastLength.Long).Show();
            }
        }

        private async System.Threading.Tasks.Task CopyPicked(FileResult result, string sFilePath)
        {
            using (var resultstream = await result.OpenReadAsync())
            {
                // File.OpenWrite does not truncate, so a non-empty import first removes the old
                // file to leave no bytes of a longer one; an empty stream leaves the old file as
                // it was.
                if (resultstream.Length > 0 && File.Exists(sFilePath))
                {
                    File.Delete(sFilePath);
                }
                using (var newStream = File.OpenWrite(sFilePath))
                    await resultstream.CopyToAsync(newStream);
            }

            // The list is rebuilt after the copy so an imported design shows at once.
            RebuildFileList();
            Toast.MakeText(View.Context, result.FileName + " downloaded...", ToastLength.Long).Show();
        }
    }
}
