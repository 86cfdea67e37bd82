/*
 * Shows the MP4 and PDF files in the app's documents folder as rows of an Android list, opens a
 * tapped file in an external viewer, and deletes a file after a Yes/No dialog on a long press or
 * on the next tap after SetDeleteMode. New files arrive through StartDropBox, then
 * StartCloudPicker, then PickCloudFile, which copies the picked file into App.documentDir and
 * calls RebuildFileList to refill Model and refresh the adapter. Shared state is the static
 * bDeleteMode flag and the MainActivity.presentationList reference, which OnStart sets and OnStop
 * and OnDestroy clear. OnActivityCreated must build the adapter before RebuildFileList or any
 * delete runs, because both call into _adapter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ICSharpCode.SharpZipLib.Zip;
using MonoCross.Droid;
using MonoCross.Navigation;
using MonoCross.Utilities;
using ProPresenter;
using Xamarin.Essentials;
using Debug = System.Diagnostics.Debug;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// List fragment whose Model is a PresentationList of PresentationItem rows, drawn by the
    /// nested DesignListAdapter.
    /// </summary>
    public class PresentationListFragement : MXListFragmentView<PresentationList>
    {
        /// <summary>
        /// Static, so every instance of this fragment shares it; it is a one-shot switch that the
        /// next single tap consumes.
        /// </summary>
        public static bool bDeleteMode; // used to change single click to "open file"

        /// <summary>
        /// Created only in OnActivityCreated; RebuildFileList and both delete dialogs dereference
        /// it without a null check.
        /// </summary>
        private DesignListAdapter _adapter;
        private EventHandler<AdapterView.ItemLongClickEventArgs> _itemLongClick; // added in OnStart, removed in OnStop

        /// <summary>
        /// Registers the view with MXContainer, turns on the options menu and binds the adapter to
        /// the current Model.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Starts each new activity in open mode, so a tap opens a file until SetDeleteMode is
            // called.
            bDeleteMode = false;

            try
            {
                // Any exception from registration is swallowed, so the fragment still builds its
                // list if the view is already registered.
                MXContainer.AddView<PresentationList>(this);
            }
            catch (Exception)
            {
            }

            SetHasOptionsMenu(true);

            // An adapter already attached is kept, and _adapter is only assigned when this branch
            // creates one.
            if (ListAdapter == null)
            {
                _adapter = new DesignListAdapter(Activity, 0, Model); // Create an instance of the DesignListAdapter class
                ListAdapter = _adapter;
            }
        }

        /// <summary>
        /// Chooses between the delete dialog and opening the file, depending on bDeleteMode at the
        /// moment of the tap.
        /// </summary>
        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            base.OnListItemClick(l, v, position, id);
            var sFile = Model[position].FullFileName; // this is the file to open

            if (bDeleteMode)  // user clicked the Delete File command button
            {
                // Cleared before the dialog is even built, so delete mode covers exactly one tap
                // whichever button is pressed.
                bDeleteMode = false;

                var sFileName = Model[position].PresentationName; // list name

                // Built on App._lastcontext rather than this fragment's context; position and
                // sFile are captured by the Yes handler below.
                var dialog = new AlertDialog.Builder(App._lastcontext);
                dialog.SetPositiveButton("Yes", (sender, e) =>
                {
                    // Removes the row from the adapter's list and redraws it before touching the
                    // disk, so the row disappears even if the file is missing.
                    var oPresent = _adapter.Items[position];
                    _adapter.Items.Remove(oPresent);
                    _adapter.NotifyDataSetChanged();

                    // remove local file (our copy)
                    var localFilename = Path.Combine(App.documentDir, Path.GetFileName(sFile));
                    // The delete goes to the item's full path, and the existence check keeps
                    // File.Delete off a file that is already gone.
                    if (File.Exists(sFile))
                    {
                        File.Delete(sFile);
                    }
                });
                dialog.SetNegativeButton("No", (sender, e) =>
                {
                    bDeleteMode = false; // change back to single click opens file
                });
                var title = "Delete: " + sFileName + "?";
                var message = "Do you want to permanently delete:\n" + sFileName + "?";
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                // Cancelable, so back or an outside touch dismisses it with nothing removed.
                dialog.SetCancelable(true);
                dialog.Show();
                bDeleteMode = false;
            }
            else
            {
                // open the file for editing
                try
                {
                    // Open the specified file.
                    Xamarin.Essentials.Launcher.OpenAsync(
                        new Xamarin.Essentials.OpenFileRequest
                        {
                            File = new Xamarin.Essentials.ReadOnlyFile(sFile),
                        });
                }
                catch
                {
                    // something bad happened when trying to open a PDF
                    Toast.MakeText(View.Context, "Could not start viewer.", ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Adapter that reads rows straight from a PresentationList and inflates
        /// PresentationListRow for each one.
        /// </summary>
        private class DesignListAdapter : ArrayAdapter<PresentationList>
        {
            private PresentationList _items;

            public PresentationList Items
            {
                get { return _items; }
                set { _items = value; }
            }

            /// <summary>
            /// The list is kept in _items, and Count and GetView read it directly instead of the
            /// base array.
            /// </summary>
            public DesignListAdapter(Context context, int textViewResourceId, PresentationList items) : base(context, textViewResourceId, items.Count)
            {
                _items = items;
            }

            /// <summary>
            /// Reuses convertView when Android passes a recycled row and inflates a new one only
            /// when it is null.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View v = null;
                try
                {
                    v = convertView;
                    if (v == null)
                    {
                        var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                        v = inflater.Inflate(Resource.Layout.PresentationListRow, null);
                    }

                    var iPresentation = Items[position];

                    // A null item leaves the row as it came, which for a recycled view means
                    // showing the previous row's text.
                    if (iPresentation != null)
                    {
                        var tt = v.FindViewById(Resource.Id.toptext) as TextView;  // PresentationName
                        var bt = v.FindViewById(Resource.Id.bottomtext) as TextView;  // Playlist TYpe
                        var iv = v.FindViewById(Resource.Id.icon) as ImageView;  // Track Icon

                        tt.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                        tt.SetText(iPresentation.PresentationName, TextView.BufferType.Normal);
                        bt.SetText(iPresentation.TypeOfPresentation.ToString(), TextView.BufferType.Normal);

                        // set fontsize
                        tt.TextSize = 20f;

                        var sFile = iPresentation.FullFileName;
                        // Lowercased so the extension test below is case-insensitive.
                        sFile = sFile.ToLower();

                        // Contains, not EndsWith: a name such as "plan.pdf.mp4" lowercases to a
                        // string holding ".pdf" and gets the PDF icon; anything else gets the
                        // video icon.
                        if (sFile.Contains(".pdf"))
                        {
                            iv.SetImageResource(Resource.Drawable.PDFicon);
                        }
                        else
                        {
                            iv.SetImageResource(Resource.Drawable.videoIconFile2);
                        }
                    }
                    return v;
                }
                catch
                {
                    // Any failure while filling the row returns whatever view exists so far, which
                    // may be null if inflation failed.
                    return v;
                }
            }

            /// <summary>
            /// Row count follows Items, so replacing or refilling Items plus NotifyDataSetChanged
            /// is enough to change what is shown.
            /// </summary>
            public override int Count => Items.Count;

        }
        /// <summary>
        /// Rows are drawn entirely by the adapter, so Render has no work of its own.
        /// </summary>
        public override void Render()
        {
        }

        /// <summary>
        /// Swaps in the new list and redraws; before OnActivityCreated the change is ignored.
        /// </summary>
        public override void OnViewModelChanged(object model)
        {
            if (_adapter == null) return; // OnActivityCreated builds it with Model
            _adapter.Items = (PresentationList)model;
            _adapter.NotifyDataSetChanged();
        }

        #region button events

        /// <summary>
        /// Registers this fragment with MainActivity, selects entry 1 in the legacy bar's dropdown
        /// and attaches the long-press delete handler.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            MainActivity.presentationList = this;
            MainActivity.SetPresentationListBar();

            MainActivity._legacybar.DropDownSelectedItemPosition = 1;
            MainActivity._legacybar.Invalidate();

            ListView.LongClickable = true;
            // The handler is stored in _itemLongClick so OnStop can detach the same delegate;
            // without that, each restart would add another handler and one long press would open
            // several dialogs.
            ListView.ItemLongClick += _itemLongClick = (o, e) =>
            {
                // delete the item clicked
                try
                {
                    if (e == null) return;
                    if (Model == null) return;

                    // Position and Model.Count are checked before indexing, and any failure ends
                    // in the catch with no dialog shown.
                    var nPos = e.Position;
                    if (nPos < 0) return; // should never happen
                    if (nPos >= Model.Count) return; // should never happen

                    var sFile = Model[nPos].FullFileName; // this is the file to open
                    var sFileName = Model[nPos].PresentationName; // list name

                    var dialog = new AlertDialog.Builder(App._lastcontext);
                    // The Yes handler works on nPos as captured at the long press, removing that
                    // adapter row, redrawing and deleting the file at sFile, with errors
                    // swallowed.
                    dialog.SetPositiveButton("Yes", (sender, ev) =>
                    {
                        try
                        {
                            var oPresent = _adapter.Items[nPos];
                            _adapter.Items.Remove(oPresent);
                            _adapter.NotifyDataSetChanged();

                            // remove local file (our copy)
                            var localFilename = Path.Combine(App.documentDir, Path.GetFileName(sFile));
                            if (File.Exists(sFile))
                            {
                                File.Delete(sFile);
                            }
                        }
                        catch
                        {
                        }
                    });
                    dialog.SetNegativeButton("No", (sender, evv) =>
                    {
                        bDeleteMode = false; // change back to single click opens file
                    });
                    var title = "Delete: " + sFileName + "?";
                    var message = "Do you want to permanently delete:\n" + sFileName + "?";
                    dialog.SetTitle(title);
                    dialog.SetMessage(message);
                    dialog.SetCancelable(true);
                    dialog.Show();
                    // Long press does not depend on delete mode, but it still clears the flag so a
                    // pending delete-mode tap does not also fire.
                    bDeleteMode = false;
                }
                catch (Exception ex)
                {
                    var sEx = ex.Message;
                }
            };
        }

        /// <summary>
        /// Drops the static reference so MainActivity no longer points at a destroyed fragment.
        /// </summary>
        public override void OnDestroy()
        {
            MainActivity.presentationList = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Undoes OnStart: detaches the long-press handler, clears the MainActivity reference and
        /// leaves delete mode.
        /// </summary>
        public override void OnStop()
        {
            ListView.ItemLongClick -= _itemLongClick;
            MainActivity.presentationList = null;
            bDeleteMode = false;
            base.OnStop();
        }

        /// <summary>
        /// Arms delete mode so the next row tap in OnListItemClick asks to delete that row instead
        /// of opening it.
        /// </summary>
        public void SetDeleteMode()
        {
            bDeleteMode = true;
        }

        #endregion

        /// <summary>
        /// Posts the picker to the main thread, since it may be reached from a dialog button
        /// handler.
        /// </summary>
        private void StartCloudPicker()
        {
            MainThread.BeginInvokeOnMainThread(PickCloudFile);
        }

        /// <summary>
        /// Lets the user pick an MP4 or PDF, copies it into App.documentDir under the same file
        /// name, then rebuilds the list; if the name already exists, the copy waits for an
        /// overwrite confirmation.
        /// </summary>
        private async void PickCloudFile()
        {
            // The picker is filtered by MIME type on Android only.
            var customFileType =
                new FilePickerFileType(
                    new Dictionary<DevicePlatform, IEnumerable<string>>
                    {
                        {DevicePlatform.Android, new[] {"video/mp4", "application/pdf"}}
                    });

            try
            {
                var result = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = "Select a PDF or MP4 File",
                    FileTypes = customFileType
                });

                if (result != null)
                {
                    // The name is checked again by extension, case-insensitively, so only names
                    // ending in .mp4 or .pdf are copied, whatever the picker returned.
                    if (!result.FileName.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) &&
                        !result.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            App.ShowAlertDialog("Not a PRO Landscape Companion Compatible File", "You can download a .mp4 video or\na .pdf file.", false);
                        });
                        return;
                    }
                    // The destination is the picked file's bare name inside documentDir, so
                    // picking a file with the same name replaces the local copy.
                    var sFilePath = Path.Combine(App.documentDir, result.FileName);

                    if (File.Exists(sFilePath))
                    {
                        // file already exists in documents directory, ask to overwrite it
                        var message = result.FileName + " already exists on device,\noverwrite?";

                        var dlg = new Android.App.AlertDialog.Builder(View.Context);
                        // Any loading view still showing is closed before the question appears.
                        App.DisposeLoadingView();

                        if (dlg != null)
                        {
                            // On Yes the same copy sequence as the new-file branch runs, with its
                            // own catch, because this handler runs after PickCloudFile has
                            // returned.
                            dlg.SetPositiveButton("Yes", async (sender, e) =>
                            {
                                try
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        App.ShowLoadingView("Downloading file\nPlease wait...", View.Context);
                                    });
                                    Toast.MakeText(View.Context, "Downloading file, please wait...", ToastLength.Long).Show();

                                    using (var resultstream = await result.OpenReadAsync())
                                    {
                                        // File.OpenWrite does not truncate an existing file, so
                                        // the old copy is deleted first; otherwise a shorter new
                                        // file would keep the old file's trailing bytes. With a
                                        // null or empty stream the old file is left in place.
                                        if (resultstream != null && resultstream.Length > 0 &&
                                            File.Exists(sFilePath))
                                        {
                                            File.Delete(sFilePath);
                                        }

                                        using (var newStream = File.OpenWrite(sFilePath))
                                            await resultstream.CopyToAsync(newStream);
                                    }

                                    // Refreshes the list from disk so the new file shows up as a
                                    // row.
                                    RebuildFileList();

                                    App.DisposeLoadingView();
                                    Toast.MakeText(View.Context, result.FileName + " downloaded...", ToastLength.Long).Show();
                                }
                                catch (Exception)
                                {
                                    // Reading or writing failed after the question was answered
                                    App.DisposeLoadingView();
                                    Toast.MakeText(View.Context, "Unable to download file, please try again", ToastLength.Long).Show();
                                }
                            });
                            // No leaves the existing file untouched.
                            dlg.SetNegativeButton("No", (sender, e) =>
                            {
                            });
                            dlg.SetTitle("Overwrite Existing File?");
                            dlg.SetMessage(message);
                            dlg.Show();
                        }
                    }
                    else
                    {
                        // The loading view is posted to the UI thread, while the copy continues
                        // here without waiting for it.
                        Activity.RunOnUiThread(() =>
                        {
                            App.ShowLoadingView("Downloading file\nPlease wait...", View.Context);
                        });

                        using (var resultstream = await result.OpenReadAsync())
                        {
                            if (resultstream != null && resultstream.Length > 0 &&
                                File.Exists(sFilePath))
                            {
                                File.Delete(sFilePath);
                            }

                            using (var newStream = File.OpenWrite(sFilePath))
                                await resultstream.CopyToAsync(newStream);
                        }

                        RebuildFileList();

                        App.DisposeLoadingView();
                        Toast.MakeText(View.Context, result.FileName + " downloaded...", ToastLength.Long).Show();
                    }
                }
            }
            catch (Exception)
            {
                // The user canceled or something went wrong
                App.DisposeLoadingView();
                Toast.MakeText(View.Context, "Unable to download file, please try again", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Entry point for importing from cloud storage; it shows an explanatory tip first while
        /// App.Settings.TipDropbox is set, otherwise it goes straight to the picker.
        /// </summary>
        public void StartDropBox()
        {
            if (App.Settings.TipDropbox)
            {

                // let's tell them how this works!

                var title = "PRO Landscape Companion";
                var message = "The Share with Cloud feature is used for transferring files\nfrom your personal computer and mobile device.";
                message += System.Environment.NewLine + System.Environment.NewLine;
                message += "You'll need a Dropbox, GoogleDrive, OneDrive";
                message += System.Environment.NewLine + "or other Cloud account to access files remotely.";
                message += System.Environment.NewLine + "If no active Cloud accounts are configured on this device,";
                message += System.Environment.NewLine + "You may be prompted to download the associated Cloud application.";
                message += System.Environment.NewLine + System.Environment.NewLine + "Once a Dropbox, Google Drive, OneDrive or other Cloud accounts";
                message += System.Environment.NewLine + "are configured on this device with access to your cloud files,";
                message += System.Environment.NewLine + "your shared files should display in the Cloud File Picker.";

                // Not cancelable, so the user must press one of the two buttons, and both go on to
                // the picker.
                var dialog = new Android.App.AlertDialog.Builder(App._lastcontext);
                dialog.SetPositiveButton("OK", (sender, e) =>
                {
                    StartCloudPicker();
                });
                dialog.SetNegativeButton("Turn Off Tip", (sender, e) =>
                {
                    // Saved before the picker starts, so the tip stays off on later calls.
                    App.Settings.TipDropbox = false;
                    App.Settings.Write();

                    // now continue
                    StartCloudPicker();

                });

                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetCancelable(false);
                dialog.Show();
            }
            else
                StartCloudPicker();
        }

        /// <summary>
        /// Refills Model in place from the documents folder with one PresentationItem per .mp4 or
        /// .pdf file, matched case-insensitively, then tells the adapter to redraw.
        /// </summary>
        public void RebuildFileList()
        {
            if (Model == null) Model = new PresentationList();

            if (Model != null)
            {
                // Cleared in place, so the list object OnActivityCreated gave the adapter sees the
                // new contents.
                Model.Clear();
                
                // Each entry must be a full path that starts with App.documentDir plus one
                // separator, because PresentationName strips exactly that prefix.
                string[] directories = MXDevice.File.GetFileNames(App.documentDir);

                // look for files in device's documentDir
                foreach (var sDir in directories)
                {
                    // only return mp4 and pdf!
                    if (sDir.ToLower().EndsWith(".mp4"))
                    {
                        // For documentDir "/docs" (5 characters) and entry "/docs/Yard.mp4",
                        // Substring(6) gives the display name "Yard.mp4".
                        Model.Add(new PresentationItem
                        {
                            TypeOfPresentation = PresentionType.MP4,
                            FullFileName = sDir,
                            PresentationName = sDir.Substring(App.documentDir.Length + 1)
                        }); ;
                    }
                    else if (sDir.ToLower().EndsWith(".pdf"))
                    {
                        Model.Add(new PresentationItem
                        {
                            TypeOfPresentation = PresentionType.PDF,
                            FullFileName = sDir,
                            PresentationName = sDir.Substring(App.documentDir.Length + 1)
                        }); ;
                    }
                }
                // Requires OnActivityCreated to have created _adapter; before that this call would
                // throw.
                _adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Only passes the result to the base class; this fragment handles no request codes itself.
        /// </summary>
        public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
