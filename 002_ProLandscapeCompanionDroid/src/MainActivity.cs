/*
 * Runs the app's launcher activity. It builds the LegacyBar toolbar with every action the screens
 * use, turns MonoCross navigation into fragment transactions, and routes drop-down picks, toolbar
 * presses and Back to whichever screen the static designView, designList, presentationList,
 * planView or homeView fields reference. A screen switch nulls those fields, flags _fragMgr to
 * reset the back stack and calls MXContainer.Navigate, which ends in FragmentHandler on the UI
 * thread. Screens with unsaved work block the switch with their save dialogs. Static helpers cover
 * permissions, migrating files from a picked storage-access folder, the FTP mobile database and
 * free-space text, and they use App._lastcontext, which OnCreate sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Text;

using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using LegacyBar.Library.BarBase;

using MonoCross;
using MonoCross.Navigation;

using AndroidX.Core.App;

using PortableStorage;
using PortableStorage.Droid;

using ProPresenter;
using Rebex;
using Rebex.Net;

using Xamarin.Essentials;

using AndroidApp = Android.App.Application;
using Environment = System.Environment;
using File = System.IO.File;
using Path = System.IO.Path;
using Stream = System.IO.Stream;

using Android;
using System.Net.NetworkInformation;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// ConfigurationChanges for orientation and screen size make Android deliver rotations to
    /// OnConfigurationChanged instead of destroying and recreating the activity. That way the
    /// static screen references and the toolbar built in OnCreate survive a rotation. MainLauncher
    /// makes this the entry activity of the app.
    /// </summary>
    [Activity(Label = "PRO Landscape Companion", Icon = "@drawable/pagearrowdownadjust", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
    )]

    public class MainActivity : LegacyBarActivity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        public MainActivity()
        {
        }

        //***************************************************************************

        private static IMenu _menu;
        public static LegacyBar.Library.Bar.LegacyBar _legacybar;

        //***************************************************************************

        public static InteractiveDesignListActivity designList = null;
        /// <summary>
        /// designView, like the other screen fields around it, holds the live instance of one
        /// screen or null. This class reads them to find the active screen and to route toolbar
        /// items and Back. It clears them before navigating, so only the destination screen stays
        /// referenced.
        /// </summary>
        public static InteractiveDesignActivity designView = null;
        public static HomeViewFragment homeView = null;
        public static PresentationListFragement presentationList = null;
        public static PlanViewFragment planView = null;

        private static bool bIsRemovingTabs = false;
        /// <summary>
        /// Counts Back presses on the home entry while the fragment back stack is empty.
        /// OnBackPressed shows its exit hint when the count is 1 and sets it to 0 when it closes
        /// the app.
        /// </summary>
        private static int nHomeAndBackPressed = 0;

        //***************************************************************************

        private FragementStateManager _fragMgr = new FragementStateManager();

        public static string sMacID = string.Empty;
        /// <summary>
        /// sSecureID goes into the feedback e-mail body as the user ID. It is assigned outside this
        /// class and stays empty until then.
        /// </summary>
        public static string sSecureID = string.Empty;

        //***************************************************************************

        public static Uri StorageUri
        {
            // Reads the storage-access URI that OnActivityResult saves under the "LastUri"
            // preference key. It returns null until a folder has been picked, so callers must
            // handle null before building storage from it.
            get
            {
                string uriStr = Preferences.Get("LastUri", null);
                if (uriStr == null)
                    return null;

                return new Uri(uriStr);
            }
            // The setter stores the URI's string form, so the value must not be null. The getter
            // reads the same key back, including on later launches.
            set => Preferences.Set("LastUri", value.ToString());
        }

        /// <summary>
        /// Wraps the storage-access tree at path in a StorageRoot through SafStorgeProvider, using
        /// App._lastcontext as the Android context. The returned root is what MigrateOldFiles
        /// enumerates.
        /// </summary>
        private static StorageRoot GetTempStorage(Uri path, StorageOptions options = null)
        {
            StorageRoot storage = SafStorgeProvider.CreateStorage(App._lastcontext, path, null);
            return storage;
        }

        //***************************************************************************

        private const int openfolderRequest = 10101;

        /// <summary>
        /// Opens the system folder picker (ACTION_OPEN_DOCUMENT_TREE) on the external-storage
        /// documents provider, starting at the app's old folder. The choice comes back to
        /// OnActivityResult under request code openfolderRequest. The method is static and launches
        /// from App._lastcontext, so that context must be an Activity.
        /// </summary>
        public static void StartBrowser()
        {
            using (var intent = new Intent(Intent.ActionOpenDocumentTree))
            {
                intent.PutExtra("android.content.extra.SHOW_ADVANCED", true);
                intent.PutExtra("android.content.extra.FANCY", true);

                // These are the authority of the external-storage documents provider and the
                // document ID of the starting folder on primary storage. Together they form the
                // initial URI the picker opens at.
                string uriStr = "com.android.externalstorage.documents";
                string starterFolder = "primary:PRO Landscape Companion";

                // The first guess is the old folder at the root of external storage. If it is not
                // there but exists under Documents, the starting document ID is switched to the
                // Documents path.
                string sTempMount = Android.OS.Environment.ExternalStorageDirectory.ToString();
                string sExtDir = Path.Combine(sTempMount, App.sdcardFolder);
                // Any file-system exception while probing is swallowed, which leaves the
                // root-level starting folder in place.
                try
                {
                    if (!Directory.Exists(sExtDir))
                    {
                        sTempMount = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path;
                        sExtDir = Path.Combine(sTempMount, App.sdcardFolder);

                        if (Directory.Exists(sExtDir))
                        {
                            starterFolder = "primary:/Documents/PRO Landscape Companion";
                        }
                    }
                }
                catch
                {
                }

                // Builds the document URI from the authority and document ID and hands it to the
                // picker as its initial location.
                Android.Net.Uri uri = Android.Provider.DocumentsContract.BuildDocumentUri(uriStr, starterFolder);
                intent.PutExtra(Android.Provider.DocumentsContract.ExtraInitialUri, uri);

                ((Activity)App._lastcontext).StartActivityForResult(intent, openfolderRequest);
            }
        }

        /// <summary>
        /// Copies design files from the folder saved in StorageUri into App.documentDir, then
        /// copies thumbnails and symbols from the old external-storage folder with plain file I/O.
        /// Existing files are kept, except favourites and .db files, which a larger source
        /// replaces. It runs on the caller's thread and reports through toasts. Any exception ends
        /// the whole migration with a failure toast.
        /// </summary>
        public static void MigrateOldFiles()
        {
            try
            {
                Toast.MakeText(App._lastcontext, "Migrating design files, please wait...", ToastLength.Long).Show();

                // Resolves the old external folder the same way StartBrowser does: the root of
                // external storage first, Documents as the fallback. This path is used only for
                // the thumbnail and symbol copies below.
                string sTempMount = Android.OS.Environment.ExternalStorageDirectory.ToString();
                string sExtDir = Path.Combine(sTempMount, App.sdcardFolder);

                if (!Directory.Exists(sExtDir))
                {
                    sTempMount = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).Path;
                    sExtDir = Path.Combine(sTempMount, App.sdcardFolder);
                }

                // Design files are read through the storage-access tree the user granted, not
                // through file paths.
                StorageRoot tempStorage = GetTempStorage(StorageUri);
                // Only the folder's direct entries are examined. Subfolders are not walked, and
                // entries that are not streams are skipped below.
                StorageEntry[] firstLevelFolders = tempStorage.GetStreamEntries();
                if (firstLevelFolders.Length > 0)
                {
                    bool bMoved = false;
                    for (int i = 0; i < firstLevelFolders.Length; i++)
                    {
                        StorageEntry v = firstLevelFolders[i];
                        if (v != null && v.IsStream == true)
                        {
                            // GetFileName drops any directory part of the entry name, so every
                            // file lands flat in App.documentDir under its own name.
                            string file_name = Path.GetFileName(v.Name);

                            string sPath = Path.Combine(App.documentDir, file_name);

                            if (File.Exists(sPath))
                            {
                                // The check is a case-insensitive substring match on the whole
                                // destination path. A strictly larger source wins: an existing
                                // 40,000-byte favourites file is replaced by a 52,000-byte one,
                                // but kept against a 40,000-byte or 30,000-byte one.
                                if (sPath.ToLower().Contains("favorites.plcf") || sPath.ToLower().Contains(".db"))
                                {
                                    FileInfo f = new FileInfo(sPath);
                                    if (v.Size > f.Length)
                                    {
                                        // Fall-through
                                    }
                                    else
                                    {
                                        // Don't overwrite if we already have and the new one is the same size or smaller
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Don't overwrite existing
                                    continue;
                                }
                            }

                            // GetFreeSpace returns whole kilobytes, so multiplying by 1024 gives
                            // bytes rounded down to a kilobyte. The copy requires 25% headroom
                            // over the file size: an 8,000,000-byte file needs 10,000,000 bytes
                            // free.
                            long lBytes = GetFreeSpace(App.documentDir) * 1024;
                            long lNeeds = (long)(v.Size * 1.25f);
                            // When space runs short, the user is warned and the loop stops, so
                            // later files in the folder are not tried. bMoved keeps whatever value
                            // earlier copies gave it.
                            if (lBytes < lNeeds)
                            {
                                string sLow = GetFreeSpaceString(App.documentDir);
                                string sTitle = "Low on device storage space, may not be able to open or save designs";
                                string sMsg = "This device has only ";
                                sMsg += sLow;
                                sMsg += " free for opening and saving designs.\n";
                                sMsg += "Please consider freeing space by deleting old designs or other unused data from your device.";
                                App.ShowAlertDialog(sTitle, sMsg);
                                break;
                            }

                            // Marks that at least one file is being copied, which selects the
                            // success toast after the loop.
                            bMoved = true;
                            // FileMode.Create truncates an existing destination. That is how a
                            // larger favourites or database file replaces the old copy.
                            using (FileStream dstStream = new FileStream(sPath, FileMode.Create))
                            {
                                using (BinaryWriter dstWriter = new BinaryWriter(dstStream))
                                {
                                    using (BinaryReader reader = new BinaryReader(v.OpenStreamRead()))
                                    {
                                        try
                                        {
                                            // Streams the source in 8,192-byte blocks until
                                            // ReadBytes returns an empty array at end of stream,
                                            // so a large design is never held in memory whole.
                                            byte[] bytes = reader.ReadBytes(8192);
                                            while (bytes.Length != 0)
                                            {
                                                dstWriter.Write(bytes);
                                                bytes = reader.ReadBytes(8192);
                                            }
                                        }
                                        finally
                                        {
                                            // The writer, stream and reader are closed here and
                                            // again when their using blocks dispose them. Closing
                                            // an already closed stream, reader or writer is
                                            // allowed.
                                            if (dstWriter != null)
                                            {
                                                dstWriter.Close();
                                            }
                                            if (dstStream != null)
                                            {
                                                dstStream.Close();
                                            }
                                            if (reader != null)
                                            {
                                                reader.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached only when the folder had at least one entry. An empty folder
                    // produces no toast at this point and goes straight to the thumbnail and
                    // symbol copies.
                    if (bMoved)
                    { 
                        Toast.MakeText(App._lastcontext, "Companion Files Successfully Migrated", ToastLength.Long).Show(); 
                    }
                    else
                    { 
                        Toast.MakeText(App._lastcontext, "No New Files Found To Migrate", ToastLength.Long).Show(); 
                    }
                }

                // Also copy thumbnails
                string sThumbBase = Path.Combine(sExtDir, App.thumbFolder);
                // Thumbnails are copied only when the old folder has them and App.thumbnailDir
                // already exists. This method never creates the destination folder.
                if (Directory.Exists(sThumbBase))
                {
                    string[] stringParts = Directory.GetFiles(sThumbBase);

                    if (Directory.Exists(App.thumbnailDir) && stringParts.Length > 0)
                    {
                        // Only names ending in lower-case ".jpg" are copied, because EndsWith is
                        // case-sensitive here. Existing thumbnails are never overwritten.
                        foreach (var item in stringParts.Where(i => i.EndsWith(".jpg")))
                        {
                            // Copy old files
                            string file_name = Path.GetFileName(item);
                            string sPath = Path.Combine(App.thumbnailDir, file_name);
                            if (!File.Exists(sPath))
                            {
                                File.Copy(item, sPath, false);
                            }
                        }
                    }
                }

                // Also copy symbols
                string sSymbolBase = Path.Combine(sExtDir, App.symbolFolder);
                // Symbols follow the same rule as thumbnails, except that every file type is
                // copied. They go only into an existing App.symbolDir.
                if (Directory.Exists(sSymbolBase))
                {
                    string[] stringParts = Directory.GetFiles(sSymbolBase);

                    if (Directory.Exists(App.symbolDir) && stringParts.Length > 0)
                    {
                        foreach (var item in stringParts)
                        {
                            // Copy old files
                            string file_name = Path.GetFileName(item);
                            string sPath = Path.Combine(App.symbolDir, file_name);
                            if (!File.Exists(sPath))
                            {
                                File.Copy(item, sPath, false);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string sError = e.Message;
                Toast.MakeText(App._lastcontext, "Unable to migrate Companion Files", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Called instead of recreating the activity, because of the ConfigurationChanges in the
        /// Activity attribute. The orientation request is applied again so the screen stays in
        /// either landscape direction after any configuration change.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            this.RequestedOrientation = ScreenOrientation.SensorLandscape;
        }

        /// <summary>
        /// Handles the folder-picker result started by StartBrowser. Other request codes only reach
        /// the base class, and a cancelled pick does nothing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == openfolderRequest)
            {
                // Any exception in this path is swallowed. StorageUri is written only after the
                // persistable permission has been taken, so a failure before that leaves the
                // stored folder as it was.
                try
                {
                    if (requestCode == openfolderRequest && resultCode == Result.Ok)
                    {
                        Android.Net.Uri treeUri = data.Data;
                        // The picked tree is accepted only when its URI text contains both
                        // "landscape" and "companion" in any letter case, which is how the old app
                        // folder is recognised. A tree for the Downloads folder, for example, is
                        // rejected.
                        if (treeUri.ToString().ToLower().Contains("landscape") && treeUri.ToString().ToLower().Contains("companion"))
                        {
                            // Keeps only the read and write grant bits from the result intent and
                            // makes them persistable. This keeps the URI usable after a restart,
                            // so StorageUri can be reopened later.
                            ActivityFlags takeFlags = data.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                            App._lastcontext.ContentResolver.TakePersistableUriPermission(treeUri, takeFlags);

                            // Converts the tree URI into the document URI of the tree's root,
                            // which is the form GetTempStorage later receives through StorageUri.
                            Android.Net.Uri docUri = Android.Provider.DocumentsContract.BuildDocumentUriUsingTree(treeUri,
                                Android.Provider.DocumentsContract.GetTreeDocumentId(treeUri));
                            StorageUri = new Uri(docUri.ToString());

                            // The migration is posted to the main looper one second later instead
                            // of running inline. It starts after this callback has returned, and
                            // it then runs on the UI thread.
                            Handler handler = new Handler(Looper.MainLooper);
                            handler.PostDelayed(() =>
                            {
                                MigrateOldFiles();
                            }, 1000);
                        }
                        else
                        {
                            // Any other folder brings up a Yes/No dialog. Yes reopens the picker;
                            // No leaves StorageUri unchanged and migrates nothing.
                            string sTitle = "PRO Landscape Companion Folder Not Selected";
                            string sMsg = "Please select the 'PRO Landscape Companion' folder,\nand select 'Use This Folder' to migrate old design files to the new location.\nContinue?";

                            AlertDialog.Builder dlg = new AlertDialog.Builder(App._lastcontext);
                            if (dlg != null)
                            {
                                dlg.SetPositiveButton("Yes", (sender, e) =>
                                {
                                    StartBrowser();
                                });
                                dlg.SetNegativeButton("No", (sender, e) =>
                                {
                                });
                                dlg.SetTitle(sTitle);
                                dlg.SetMessage(sMsg);
                                dlg.Create().Show();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string sError = ex.Message;
                }
            }
        }

        /// <summary>
        /// Receives results for the requests PermissionRequester makes. Any refused permission, or
        /// an empty result, brings up a dialog that either asks again or ends the process. Only
        /// when everything was granted does it mark permissions as handled and start the home
        /// screen's first-run work.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            bool bDenied = false;

            if (grantResults == null || grantResults.Length < 1)
            {
                bDenied = true;
            }
            else
            {
                // Pairs each grant with its permission name, but only the grant is tested. A
                // single refusal among the requested permissions is enough to count as denied.
                foreach (var result in grantResults.Zip(permissions, (grant, permission) => Tuple.Create(grant, permission)))
                {
                    if (result.Item1 != Permission.Granted)
                    {
                        bDenied = true;
                    }
                }
            }

            if (bDenied)
            {
                // The dialog is built on this activity and offers exactly two ways out, so a
                // refused permission never leads to the normal screens from here.
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("Permissions Needed");
                alert.SetMessage("PRO Landscape Companion needs special permissions allowed to function.\nWithout access to Camera\\Gallery to use images and Read\\Write To create designs, the application cannot run.");
                // Asking again goes through GetPermissionFirst on the UI thread. That repeats the
                // whole check-and-request path and so comes back to this callback.
                alert.SetPositiveButton("Request Permissions", (senderAlert, args) =>
                {
                    ((Android.App.Activity)App._lastcontext).RunOnUiThread(async () =>
                    {
                        await GetPermissionFirst();
                    });
                });
                // Closing finishes the activity and kills the process outright, so no further
                // lifecycle work runs.
                alert.SetNegativeButton("Close Application", (senderAlert, args) =>
                {
                    Toast.MakeText(this, "Closed!", ToastLength.Short).Show();
                    this.Finish();
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                });

                Dialog dialog = alert.Create();
                dialog.Show();
                return;
            }

            // Set only after every requested permission was granted. Other parts of the app read
            // it to know the permission round has finished.
            App.bPermissionsRun = true;

            // FirstRun runs on a thread-pool thread. bFirstRun is checked again inside the work
            // item because it may change between queuing and running, and any exception there is
            // dropped.
            if (homeView != null && App.bFirstRun)
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        if (App.bFirstRun)
                        {
                            homeView.FirstRun();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        //***************************************************************************
        //***************************************************************************
        //***************************************************************************

        private sealed class PermissionRequester
        {
            public int RequestLocationId;
            public string[] PermissionsGroup;

            /// <summary>
            /// Requests PermissionsGroup only when a key permission is missing. Below API 23
            /// nothing is requested. From 23 to 32 the check covers storage read, storage write and
            /// camera; from 33 on only the camera is checked. The answer arrives later in
            /// OnRequestPermissionsResult with RequestLocationId as its code.
            /// </summary>
            internal async Task RequestMissingPermissionsAsync()
            {
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    return;
                }

                if ((int)Build.VERSION.SdkInt < 33)
                {
                    // All three must be granted to skip the request. If even one is missing, the
                    // full PermissionsGroup is requested, not just the missing entry.
                    if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                        App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted &&
                        App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                    {
                        return;
                    }
                }
                else if ((int)Build.VERSION.SdkInt >= 33)
                {
                    // From API 33 the storage pair is not checked, so a granted camera alone skips
                    // the request.
                    if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                    {
                        return;
                    }
                }

                // RequestPermissions is issued from a thread-pool task. The await completes once
                // the request has been handed over, not when the user answers.
                await Task.Run(() => { ActivityCompat.RequestPermissions((Android.App.Activity)App._lastcontext, PermissionsGroup, RequestLocationId); });
            }
        }

        /// <summary>
        /// Chooses the permission list for the running API level and passes it to
        /// PermissionRequester with request code 0. API 33 asks for ReadMediaImages in place of the
        /// storage pair, and above 33 no media permission is listed at all.
        /// </summary>
        private static async Task TryToGetPermissions()
        {
            var v = new PermissionRequester();
            v.RequestLocationId = 0;
            v.PermissionsGroup = new string[]
            { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage,
                Manifest.Permission.Camera, Manifest.Permission.Internet, Manifest.Permission.AccessWifiState,
                Manifest.Permission.AccessNetworkState};

            // This matches API 33 exactly. Level 34 and higher skip it and fall to the next block,
            // which replaces the list again.
            if ((int)Android.OS.Build.VERSION.SdkInt == (int)BuildVersionCodes.Tiramisu)       // 33
            {
                v.PermissionsGroup = new string[]
                { Manifest.Permission.Camera, Android.Manifest.Permission.ReadMediaImages, Android.Manifest.Permission.Internet, 
                    Android.Manifest.Permission.AccessWifiState, Android.Manifest.Permission.AccessNetworkState};
            }
            if ((int)Android.OS.Build.VERSION.SdkInt > (int)BuildVersionCodes.Tiramisu)       // 33
            {
                // Above 33 the list shrinks to the camera and the three network permissions.
                v.PermissionsGroup = new string[]
                { Manifest.Permission.Camera,Android.Manifest.Permission.Internet, 
                    Android.Manifest.Permission.AccessWifiState, Android.Manifest.Permission.AccessNetworkState};
            }

            // This version test lets API 19 through, but RequestMissingPermissionsAsync returns
            // early below 23, so nothing is requested on levels 19 to 22.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)      // KitKat version
            {
                await v.RequestMissingPermissionsAsync();
            }
        }

        /// <summary>
        /// Public entry used by the retry dialog and the drop-down handler. Those callers post it
        /// with RunOnUiThread and do not wait for the user's answer.
        /// </summary>
        public static async Task GetPermissionFirst()
        {
            await TryToGetPermissions();
        }
        
        //***************************************************************************
        //***************************************************************************
        //***************************************************************************

        protected override void OnCreate(Bundle bundle)
        {
            // The order in OnCreate matters. Essentials is initialised before any of its APIs are
            // used. The navigation handler and view mappings are registered before the first
            // Navigate call at the end. The toolbar is built before that home navigation, which
            // reconfigures it.
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);

            // Starts analytics and crash reporting with the app's key before the UI is built.
            Microsoft.AppCenter.AppCenter.Start("<APP_CENTER_SECRET>",
                typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            // Enables Essentials features marked experimental: file attachments on composed
            // e-mails and sharing of files.
            ExperimentalFeatures.Enable(
                ExperimentalFeatures.EmailAttachments_Experimental,
                ExperimentalFeatures.ShareFileRequest_Experimental);

            // Locks the activity to landscape while still following the sensor between the two
            // landscape directions. OnResume and OnConfigurationChanged set this again.
            RequestedOrientation = ScreenOrientation.SensorLandscape;

            // Keeps the display on while this activity is visible.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            // MonoCross calls FragmentHandler for every Navigate, so the handler has to be in
            // place before MXContainer is initialised and navigated.
            MonoCross.Droid.MXDroidContainer.NavigationHandler = FragmentHandler;
            MXContainer.Initialize(new App());
            // Maps each model type to the class that shows it. FragmentHandler creates these
            // classes with Activator.CreateInstance and casts them to Android.App.Fragment, so
            // every type registered here needs a parameterless constructor and must derive from
            // that class.
            MXContainer.AddView<HomeInfo>(typeof(HomeViewFragment));
            MXContainer.AddView<PresentationList>(typeof(PresentationListFragement));
            MXContainer.AddView<InteractiveDesignList>(typeof(InteractiveDesignListActivity));
            MXContainer.AddView<InteractiveDesign>(typeof(InteractiveDesignActivity));
            MXContainer.AddView<InteractivePlan>(typeof(PlanViewFragment));

            // The layout must contain both the legacy_bar view used below and the mainfragment
            // container that FragmentHandler fills.
            SetContentView(Resource.Layout.legacy_bar_view);

            // Set up the legacyBar. Which will be used to set up the toolbar.
            LegacyBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.legacy_bar);
            LegacyBar.SetHomeLogo(Resource.Drawable.pagearrowdownadjust);
            LegacyBar.SetHorizontalGravity(GravityFlags.Left);
            // LightIcons is assigned twice during setup, and the later true assignment is the one
            // in effect.
            LegacyBar.LightIcons = false;
            LegacyBar.Title = "PRO Landscape Companion";
            LegacyBar.TitleColor = Android.Graphics.Color.Black;
            LegacyBar.SetVerticalGravity(GravityFlags.Left);
            LegacyBar.Theme = LegacyBarTheme.HoloGray;
            LegacyBar.LightIcons = true;
            LegacyBar.SetOverflowIconColor(false);
            // MenuId names menu_legacy, the same resource that OnCreateOptionsMenu inflates.
            MenuId = Resource.Menu.menu_legacy;
            _legacybar = LegacyBar;

            //***************************************************************************

            MenuItemLegacyBarAction ObjectInfoAction = new MenuItemLegacyBarAction(this, Resource.Id.action_objectinfo,
                Resource.Drawable.objecticon, Resource.String.title_action_objectinfo);
            // Each IfRoom action is added to the bar and hidden at once. The per-screen Set*Bar
            // methods show the ones their screen uses, and every menu ID registered here has a
            // case in OnOptionsItemSelected.
            ObjectInfoAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(ObjectInfoAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_objectinfo);

            MenuItemLegacyBarAction GalleryAction = new MenuItemLegacyBarAction(this, Resource.Id.action_gallery,
                Resource.Drawable.galleryicon, Resource.String.title_action_gallery);
            GalleryAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(GalleryAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_gallery);

            MenuItemLegacyBarAction PresentAction = new MenuItemLegacyBarAction(this, Resource.Id.action_present,
                Resource.Drawable.slideshowicon, Resource.String.title_action_present);
            PresentAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(PresentAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_present);

            // action_camera carries the lights icon and opens the lighting dialog in
            // OnOptionsItemSelected. The camera itself is reached through action_photo.
            MenuItemLegacyBarAction CameraAction = new MenuItemLegacyBarAction(this, Resource.Id.action_camera,
                Resource.Drawable.lightsicon, Resource.String.title_action_camera);
            CameraAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(CameraAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_camera);

            MenuItemLegacyBarAction LightingAction = new MenuItemLegacyBarAction(this, Resource.Id.action_lighting,
                Resource.Drawable.bulbwhiteicon, Resource.String.title_action_lighting);
            LightingAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(LightingAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_lighting);

            MenuItemLegacyBarAction LockAction = new MenuItemLegacyBarAction(this, Resource.Id.action_lock,
                Resource.Drawable.unlockicon, Resource.String.title_action_lock);
            LockAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(LockAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_lock);

            MenuItemLegacyBarAction ZoomInAction = new MenuItemLegacyBarAction(this, Resource.Id.action_zoomin,
                Resource.Drawable.zoomicon, Resource.String.title_action_zoomin);
            ZoomInAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(ZoomInAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_zoomin);

            MenuItemLegacyBarAction PhotoAction = new MenuItemLegacyBarAction(this, Resource.Id.action_photo,
                Resource.Drawable.cameraicon, Resource.String.title_action_photo);
            PhotoAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(PhotoAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_photo);

            MenuItemLegacyBarAction HelpAction = new MenuItemLegacyBarAction(this, Resource.Id.action_help,
                Resource.Drawable.helpicon, Resource.String.title_action_help);
            HelpAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(HelpAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_help);

            MenuItemLegacyBarAction DeviceAction = new MenuItemLegacyBarAction(this, Resource.Id.action_device,
                Resource.Drawable.deviceicon, Resource.String.title_action_device);
            DeviceAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(DeviceAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_device);

            MenuItemLegacyBarAction NewAction = new MenuItemLegacyBarAction(this, Resource.Id.action_new,
                Resource.Drawable.newicon, Resource.String.title_action_new);
            NewAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(NewAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_new);

            MenuItemLegacyBarAction CancelPatternAction = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelpoint2,
                Resource.Drawable.cancelpatternicon, Resource.String.title_action_cancelpoint2);
            CancelPatternAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(CancelPatternAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);

            MenuItemLegacyBarAction CancelAction2 = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelaction,
                Resource.Drawable.cancelicon, Resource.String.title_action_cancelaction);
            CancelAction2.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(CancelAction2);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_cancelaction);

            MenuItemLegacyBarAction SaveAction = new MenuItemLegacyBarAction(this, Resource.Id.action_save,
                Resource.Drawable.saveicon, Resource.String.title_action_save);
            SaveAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(SaveAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_save);

            MenuItemLegacyBarAction FTPAction2 = new MenuItemLegacyBarAction(this, Resource.Id.action_ftp2,
                Resource.Drawable.cloudicon, Resource.String.title_action_ftp2);
            FTPAction2.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(FTPAction2);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_ftp2);

            MenuItemLegacyBarAction FTPAction3 = new MenuItemLegacyBarAction(this, Resource.Id.action_ftp3,
                Resource.Drawable.cloudicon, Resource.String.title_action_ftp3);
            FTPAction3.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(FTPAction3);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_ftp3);

            MenuItemLegacyBarAction ChangeAction = new MenuItemLegacyBarAction(this, Resource.Id.action_change,
                Resource.Drawable.deleteicon, Resource.String.title_action_change);
            // action_change and action_collect both use the delete icon. They put the presentation
            // list and the design list into delete mode.
            ChangeAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(ChangeAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_change);

            MenuItemLegacyBarAction CollectAction = new MenuItemLegacyBarAction(this, Resource.Id.action_collect,
                Resource.Drawable.deleteicon, Resource.String.title_action_collect);
            CollectAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(CollectAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_collect);

            MenuItemLegacyBarAction EmailAction = new MenuItemLegacyBarAction(this, Resource.Id.action_email,
                Resource.Drawable.mailicon, Resource.String.title_action_email);
            EmailAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(EmailAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_email);

            MenuItemLegacyBarAction DrawAction = new MenuItemLegacyBarAction(this, Resource.Id.action_draw,
                Resource.Drawable.edit_line, Resource.String.title_action_draw);
            DrawAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(DrawAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_draw);

            MenuItemLegacyBarAction DrawAction2 = new MenuItemLegacyBarAction(this, Resource.Id.action_draw2,
                Resource.Drawable.draw_line2, Resource.String.title_action_draw2);
            DrawAction2.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(DrawAction2);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_draw2);

            MenuItemLegacyBarAction AddAction = new MenuItemLegacyBarAction(this, Resource.Id.action_add,
                Resource.Drawable.closeshapeicon, Resource.String.title_action_add);
            AddAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(AddAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_add);

            MenuItemLegacyBarAction AppendAction2 = new MenuItemLegacyBarAction(this, Resource.Id.action_append2,
                Resource.Drawable.addshapeicon, Resource.String.title_action_append2);
            AppendAction2.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(AppendAction2);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_append2);

            MenuItemLegacyBarAction ClearAction = new MenuItemLegacyBarAction(this, Resource.Id.action_clear,
                Resource.Drawable.undoicon, Resource.String.title_action_clear);
            ClearAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(ClearAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_clear);

            MenuItemLegacyBarAction DeleteAction = new MenuItemLegacyBarAction(this, Resource.Id.action_delete,
                Resource.Drawable.trashcanicon, Resource.String.title_action_delete);
            DeleteAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(DeleteAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_delete);

            MenuItemLegacyBarAction PasteAction = new MenuItemLegacyBarAction(this, Resource.Id.action_paste,
                Resource.Drawable.copyicon, Resource.String.title_action_paste);
            PasteAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(PasteAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_paste);

            MenuItemLegacyBarAction CenterAction = new MenuItemLegacyBarAction(this, Resource.Id.action_center,
                Resource.Drawable.centericon, Resource.String.title_action_center);
            CenterAction.ActionType = ActionType.IfRoom;
            LegacyBar.AddAction(CenterAction);
            LegacyBar.HideActionAtMenuId(Resource.Id.action_center);

            MenuItemLegacyBarAction LockAction2 = new MenuItemLegacyBarAction(this, Resource.Id.action_lock2,
                Resource.Drawable.lockobjecticon, Resource.String.title_action_lock2);
            // Never actions go into the overflow menu instead of the bar. Only SetDesignViewBar
            // shows that overflow, so these items can be reached only from the design screen.
            LockAction2.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(LockAction2);

            MenuItemLegacyBarAction HideAction = new MenuItemLegacyBarAction(this, Resource.Id.action_hide,
                Resource.Drawable.hideicon, Resource.String.title_action_hide);
            HideAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(HideAction);

            MenuItemLegacyBarAction UnhideAction = new MenuItemLegacyBarAction(this, Resource.Id.action_unhide,
                Resource.Drawable.showicon, Resource.String.title_action_unhide);
            UnhideAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(UnhideAction);

            MenuItemLegacyBarAction CancelAction = new MenuItemLegacyBarAction(this, Resource.Id.action_cancelpoint,
                Resource.Drawable.markerminusicon, Resource.String.title_action_cancelpoint);
            CancelAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(CancelAction);

            MenuItemLegacyBarAction ImportAction = new MenuItemLegacyBarAction(this, Resource.Id.action_import,
                Resource.Drawable.menuicon, Resource.String.title_action_import);
            ImportAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(ImportAction);

            MenuItemLegacyBarAction DXFAction = new MenuItemLegacyBarAction(this, Resource.Id.action_dxf,
                Resource.Drawable.sendicon, Resource.String.title_action_dxf);
            DXFAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(DXFAction);

            MenuItemLegacyBarAction FTPAction = new MenuItemLegacyBarAction(this, Resource.Id.action_ftp,
                Resource.Drawable.menuicon, Resource.String.title_action_ftp);
            FTPAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(FTPAction);

            MenuItemLegacyBarAction AppendAction = new MenuItemLegacyBarAction(this, Resource.Id.action_append,
                Resource.Drawable.menuicon, Resource.String.title_action_append);
            AppendAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(AppendAction);

            MenuItemLegacyBarAction LeftAction = new MenuItemLegacyBarAction(this, Resource.Id.action_rotateleft,
                Resource.Drawable.menuicon, Resource.String.title_action_rotateleft);
            LeftAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(LeftAction);

            MenuItemLegacyBarAction RightAction = new MenuItemLegacyBarAction(this, Resource.Id.action_rotateright,
                Resource.Drawable.menuicon, Resource.String.title_action_rotateright);
            RightAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(RightAction);

            MenuItemLegacyBarAction UploadAction = new MenuItemLegacyBarAction(this, Resource.Id.action_upload,
                Resource.Drawable.menuicon, Resource.String.title_action_upload);
            UploadAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(UploadAction);

            MenuItemLegacyBarAction ExportAction = new MenuItemLegacyBarAction(this, Resource.Id.action_export,
                Resource.Drawable.settingsicon, Resource.String.title_action_export);
            ExportAction.ActionType = ActionType.Never;
            LegacyBar.AddActionToOverflow(ExportAction);

            // The Home action uses Android's own Home ID, so it arrives in OnOptionsItemSelected
            // as Android.Resource.Id.Home. It is cleared at once, and only SetDesignViewBar
            // restores it, where it acts as Back for the design screen.
            MenuItemLegacyBarAction HomeAction = new MenuItemLegacyBarAction(this, Android.Resource.Id.Home,
                Resource.Drawable.pagearrowdownadjust, Android.Resource.Id.Home);
            HomeAction.ActionType = ActionType.IfRoom;
            LegacyBar.SetHomeAction(HomeAction);
            LegacyBar.ClearHomeAction();

            // The overflow starts hidden because the first screen is home.
            LegacyBar.HideOverflow();

            // This only shows a warning; the actual request comes later through
            // GetPermissionFirst. Storage write is tested because from API 33 on it is no longer
            // requested.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && (int)Android.OS.Build.VERSION.SdkInt < 33)      // Marshmallow to before 33
            {
                if (this.LegacyBar.Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    RunOnUiThread(() => { Toast.MakeText(this, "Permissions required to run this application, please allow to continue", ToastLength.Long).Show(); });
                }
            }

            // The drop-down entries are positional. DropDownSelected treats 0 as account/home, 1
            // as presentations, 2 as designs and 3 as plan, so reordering this array needs the
            // same change in that switch.
            LegacyBar.SetDropDown(this, new string[] { "Account", "Presentation", "Design", "Plan" }, DropDownSelected);

            // Many static helpers cast App._lastcontext to Activity or MainActivity, so it must be
            // set before they run. The cache and files directories feed App.libraryDir, which
            // OnLowMemory and OnDestroy delete, and App.regDir, which DeactivatePLCRForPlus
            // searches.
            App.SetLastContext(this);
            App.cacheDir = this.CacheDir.AbsolutePath;
            App.libraryDir = Path.Combine(this.CacheDir.AbsolutePath, "Library");

            App.baseDir = this.FilesDir.AbsolutePath;
            App.regDir = Path.Combine(this.FilesDir.AbsolutePath, "Reg");

            // The reset flag keeps FragmentHandler from putting the home fragment on the back
            // stack. It is changed under the lock, like every other access to _fragMgr.
            lock (_fragMgr)
            {
                _fragMgr.ResetStackOnNextNavigation();
            }
            MXContainer.Navigate("HomeView");

            // Assembles App.sMagicPassword from its three stored parts.
            App.sMagicPassword = App.sMagicP1 + App.sMagicP2 + App.sMagicP3;

            // Installs a VM policy built from an empty builder. It has no checks enabled and
            // replaces any policy set earlier for the process.
            Android.OS.StrictMode.VmPolicy.Builder builder = new Android.OS.StrictMode.VmPolicy.Builder();
            Android.OS.StrictMode.SetVmPolicy(builder.Build());
        }

        /// <summary>
        /// Lets other classes switch screens as if the user had picked drop-down entry nItem. It
        /// passes synthetic selection arguments (no parent or view, id equal to the position) to
        /// the activity held in App._lastcontext. Any exception is ignored, including one from a
        /// context that is not a MainActivity.
        /// </summary>
        public static void SelectDropDownItem(int nItem)
        {
            try
            {
                AdapterView.ItemSelectedEventArgs tmp = new AdapterView.ItemSelectedEventArgs(null, null, nItem, nItem);
                ((MainActivity)App._lastcontext).DropDownSelected(null, tmp);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Height of the last visible screen's root view, recorded on every drop-down selection
        /// before the switch. The checks run in a fixed order, so when several screens still have
        /// views, the plan view's height wins.
        /// </summary>
        public static int nViewHeight = 0;

        /// <summary>
        /// Central screen switcher for the drop-down. It records the current height and blocks
        /// every entry except home while the app is not activated. For each entry it then either
        /// defers to a dirty screen's save dialog, or checks permissions, clears the screen
        /// references, resets the stack and navigates.
        /// </summary>
        private void DropDownSelected(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            try
            {
                // A screen's View is null before it is created and after it is destroyed, so only
                // screens with a live view contribute a height.
                if (homeView != null && homeView.View != null)
                {
                    nViewHeight = homeView.View.Height;
                }
                if (designView != null && designView.View != null)
                {
                    nViewHeight = designView.View.Height;
                }
                if (designList != null && designList.View != null)
                {
                    nViewHeight = designList.View.Height;
                }
                if (presentationList != null && presentationList.View != null)
                {
                    nViewHeight = presentationList.View.Height;
                }
                if (planView != null && planView.View != null)
                {
                    nViewHeight = planView.View.Height;
                }

                // Position 0 is always allowed. For any other entry, an app that is not activated
                // gets its drop-down put back on 0 and an explanation, with no navigation, so the
                // current screen stays.
                if (args.Position > 0)
                {
                    if (App.bCanRun == false)
                    {
                        lock (_fragMgr)
                        {
                            _fragMgr.ResetStackOnNextNavigation();
                        }
                        _legacybar.DropDownSelectedItemPosition = 0;
                        _legacybar.Invalidate();

                        string sMsg = "PRO Landscape Companion must be activated before using";
                        sMsg += System.Environment.NewLine;
                        sMsg += System.Environment.NewLine;
                        sMsg += "This app can only be used by registered users of our PRO Landscape design software.";
                        sMsg += System.Environment.NewLine;
                        sMsg += System.Environment.NewLine;
                        sMsg += "If you are a landscape professional or serious gardener looking for a standalone landscape or garden design app please be sure to download our PRO Landscape Contractor app.";

                        App.ShowAlertDialog("PRO Landscape Companion Not Activated", sMsg, false);
                        return;
                    }
                }

                // Every case returns the drop-down to the screen still showing when it declines to
                // switch, so the bar never names a screen that is not displayed.
                switch (args.Position)
                {
                    case 0:
                        {
                            try
                            {
                                // An open design with unsaved changes, or one that asks to confirm
                                // exit, takes over. It is told home was requested, shows its save
                                // dialog, and the drop-down goes back to 2 so it matches the
                                // screen still showing.
                                if (designView != null && designView.GetType() == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit == true || designView.bIsDirty == true)
                                    {
                                        designView.bHomePressed = true;
                                        designView.ShowSaveDialog();
                                        _legacybar.DropDownSelectedItemPosition = 2;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }
                                // The plan view follows the same rule but puts the drop-down back
                                // on 3, its own entry.
                                if (planView != null && planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit == true || planView.bIsDirty == true)
                                    {
                                        planView.bHomePressed = true;
                                        planView.ShowSaveAsDialog(true);
                                        _legacybar.DropDownSelectedItemPosition = 3;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }

                                // homeView is kept because home is the destination. All other
                                // references are dropped before navigating.
                                designView = null;
                                designList = null;
                                presentationList = null;
                                planView = null;

                                lock (_fragMgr)
                                {
                                    _fragMgr.ResetStackOnNextNavigation();
                                }
                                MXContainer.Navigate("HomeView");
                            }
                            catch
                            {
                            }
                            break;
                        }
                    case 1:
                        {
                            try
                            {
                                // This is the same dirty-screen check as for home, but
                                // bShowPressed records that presentations were requested.
                                if (designView != null && designView.GetType() == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit == true || designView.bIsDirty == true)
                                    {
                                        designView.bShowPressed = true;
                                        designView.ShowSaveDialog();
                                        _legacybar.DropDownSelectedItemPosition = 2;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }
                                if (planView != null && planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit == true || planView.bIsDirty == true)
                                    {
                                        planView.bShowPressed = true;
                                        planView.ShowSaveAsDialog(true);
                                        _legacybar.DropDownSelectedItemPosition = 3;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }

                                // On API 23 to 32, a missing storage-read grant first produces a
                                // toast. On every level from 23, the permission request is then
                                // posted to the UI thread without waiting.
                                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                                {
                                    if ((int)Android.OS.Build.VERSION.SdkInt < 33)     // Not Tiramisu version (Android 13)
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            RunOnUiThread(() => { Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show(); });
                                        }
                                    }
                                    ((Android.App.Activity)App._lastcontext).RunOnUiThread(async () =>
                                    {
                                        await GetPermissionFirst();
                                    });

                                    // The request above is only posted, so this check sees the
                                    // grants as they were before the user answers. On API 24 to
                                    // 32, a missing read grant sends the user back to home with a
                                    // toast instead of opening presentations. API 23 itself skips
                                    // this check.
                                    if ((int)Android.OS.Build.VERSION.SdkInt > 23 && (int)Android.OS.Build.VERSION.SdkInt < 33)      // Marshmallow to before 33
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            _legacybar.DropDownSelectedItemPosition = 0;
                                            _legacybar.Invalidate();

                                            lock (_fragMgr)
                                            {
                                                _fragMgr.ResetStackOnNextNavigation();
                                            }
                                            MXContainer.Navigate("HomeView");
                                            RunOnUiThread(() => { Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show(); });
                                            return;
                                        }
                                    }
                                }

                                // All five references are cleared, homeView included, because home
                                // is being left.
                                homeView = null;
                                designView = null;
                                designList = null;
                                presentationList = null;
                                planView = null;

                                lock (_fragMgr)
                                {
                                    _fragMgr.ResetStackOnNextNavigation();
                                }
                                MXContainer.Navigate("Presentations");
                            }
                            catch
                            {
                            }
                            break;
                        }
                    case 2:
                        {
                            try
                            {
                                // When the design screen is already open with unsaved work, the
                                // selection is ignored and no dialog appears.
                                if (designView != null && designView.GetType() == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit == true || designView.bIsDirty == true)
                                    {
                                        break;
                                    }
                                }
                                if (planView != null && planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit == true || planView.bIsDirty == true)
                                    {
                                        // bDesignPressed records that designs were requested from
                                        // a plan with unsaved work.
                                        planView.bDesignPressed = true;
                                        planView.ShowSaveAsDialog(true);
                                        _legacybar.DropDownSelectedItemPosition = 3;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }

                                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                                {
                                    if ((int)Android.OS.Build.VERSION.SdkInt < 33)     // Not Tiramisu version (Android 13)
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            RunOnUiThread(() => { Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show(); });
                                        }
                                    }
                                    ((Android.App.Activity)App._lastcontext).RunOnUiThread(async () =>
                                    {
                                        await GetPermissionFirst();
                                    });

                                    if ((int)Android.OS.Build.VERSION.SdkInt > 23 && (int)Android.OS.Build.VERSION.SdkInt < 33)      // Marshmallow to before 33
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            _legacybar.DropDownSelectedItemPosition = 0;
                                            _legacybar.Invalidate();

                                            lock (_fragMgr)
                                            {
                                                _fragMgr.ResetStackOnNextNavigation();
                                            }
                                            MXContainer.Navigate("HomeView");
                                            RunOnUiThread(() => { Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show(); });
                                            return;
                                        }
                                    }
                                }

                                // The loading view is shown before navigating. This method removes
                                // it only when MXContainer reports that the navigation did not go
                                // ahead.
                                if (App._lastcontext != null)
                                {
	                                ((Android.App.Activity)App._lastcontext).RunOnUiThread(() =>
	        	                    {
			                            ProPresenter.App.ShowLoadingView("Finding existing designs, please wait...", App._lastcontext);
	        	                    });
	                            }

                                homeView = null;
                                designView = null;
                                designList = null;
                                presentationList = null;
                                planView = null;

                                lock (_fragMgr)
                                {
                                    _fragMgr.ResetStackOnNextNavigation();
                                }
                                // Navigation is posted to the UI thread. The permission test is
                                // repeated there and returns before navigating when read access is
                                // still missing on API 24 to 32.
                                if (App._lastcontext != null)
                                {
                                    ((Android.App.Activity)App._lastcontext).RunOnUiThread(() =>
                                    {
                                        if ((int)Android.OS.Build.VERSION.SdkInt > 23 && (int)Android.OS.Build.VERSION.SdkInt < 33)      // Marshmallow to before 33
                                        {
                                            if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                            {
                                                RunOnUiThread(() => { Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show(); });
                                                return;
                                            }
                                        }

                                        MXContainer.Navigate("InteractiveDesigns");
                                        // bValidNavigate is read right after Navigate. A false
                                        // value means the design list was not opened, so the
                                        // loading view is disposed here.
                                        if (MXContainer.bValidNavigate == false)
                                        {
                                            ProPresenter.App.DisposeLoadingView();
                                        }
                                    });
                                }
                            }
                            catch
                            {

                            }
                            break;
                        }
                    case 3:
                        {
                            try
                            {
                                // This mirrors the design case. A dirty plan ignores its own
                                // entry, while a dirty design shows its save dialog with
                                // bPlanPressed set and keeps the drop-down on 2.
                                if (planView != null && planView.GetType() == typeof(PlanViewFragment))
                                {
                                    if (planView.bCancelExit == true || planView.bIsDirty == true)
                                    {
                                        break;
                                    }
                                }
                                if (designView != null && designView.GetType() == typeof(InteractiveDesignActivity))
                                {
                                    if (designView.bCancelExit == true || designView.bIsDirty == true)
                                    {
                                        designView.bPlanPressed = true;
                                        designView.ShowSaveDialog();
                                        _legacybar.DropDownSelectedItemPosition = 2;
                                        _legacybar.Invalidate();
                                        break;
                                    }
                                }

                                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                                {
                                    if ((int)Android.OS.Build.VERSION.SdkInt < 33)     // Not Tiramisu version (Android 13)
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            RunOnUiThread(() => { Toast.MakeText(this, "Permissions required for this action, please allow to continue", ToastLength.Long).Show(); });
                                        }
                                    }
                                    ((Android.App.Activity)App._lastcontext).RunOnUiThread(async () =>
                                    {
                                        await GetPermissionFirst();
                                    });

                                    if ((int)Android.OS.Build.VERSION.SdkInt > 23 && (int)Android.OS.Build.VERSION.SdkInt < 33)      // Marshmallow to before 33
                                    {
                                        if (App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                                        {
                                            _legacybar.DropDownSelectedItemPosition = 0;
                                            _legacybar.Invalidate();

                                            lock (_fragMgr)
                                            {
                                                _fragMgr.ResetStackOnNextNavigation();
                                            }
                                            MXContainer.Navigate("HomeView");
                                            RunOnUiThread(() => { Toast.MakeText(this, "Defaulting to Account Page", ToastLength.Long).Show(); });
                                            return;
                                        }
                                    }
                                }

                                homeView = null;
                                designView = null;
                                designList = null;
                                presentationList = null;
                                planView = null;

                                lock (_fragMgr)
                                {
                                    _fragMgr.ResetStackOnNextNavigation();
                                }
                                MXContainer.Navigate("PlanView");
                            }
                            catch
                            {
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // The outer catch drops any exception, leaving the drop-down and screen as they
                // were when the failure happened.
                string sError = e.Message;
            }
        }

        //***************************************************************************
        //***************************************************************************
        // for menu stuff

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Rebuilds the toolbar for the first non-null screen, in the order design view, design
            // list, presentation list, plan view, home. The plan view gets SetHelpPlanViewBar,
            // which shows only the centre action; SetPlanViewBar, with the drawing tools, is not
            // used here.
            MenuInflater.Inflate(Resource.Menu.menu_legacy, menu);
            _menu = menu;

            if (designView != null)
            {
                SetDesignViewBar();
            }
            else if (designList != null)
            {
                SetDesignListBar();
            }
            else if (presentationList != null)
            {
                SetPresentationListBar();
            }
            else if (planView != null)
            {
                SetHelpPlanViewBar();
            }
            else if ((homeView != null) ||
                (designView == null && homeView == null && planView == null))
            {
                SetHomeViewBar();
            }

            // Returning true lets the menu be shown.
            return true;
        }

        /// <summary>
        /// Dispatches toolbar and overflow items to the active screen. Each case returns false when
        /// its screen is not open, which leaves the item unhandled. Handled items return true, and
        /// unknown IDs go to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        // Home exists only on the design screen's bar, and there it acts like that
                        // screen's Back key.
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.DoBackKey();
                        }
                        break;
                    }
                case Resource.Id.action_gallery:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowGallery();
                        }
                        break;
                    }
                case Resource.Id.action_lock:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        // Toggles the background lock and swaps the icon to match: lockicon while
                        // locked, unlockicon while free.
                        designView.bLockBackground = !designView.bLockBackground;
                        if (designView.bLockBackground)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lock, Resource.Drawable.lockicon);
                            designView.SetBackgroundLock(true);
                        }
                        if (!designView.bLockBackground)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lock, Resource.Drawable.unlockicon);
                            designView.SetBackgroundLock(false);
                        }
                        break;
                    }
                case Resource.Id.action_camera:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        // The lighting dialog is offered only with the Plus subscription flag.
                        // Without it, the user gets both a toast and an alert.
                        if (App.Settings.IsValidPlus)
                        {
                            if (designView.GetType() == typeof(InteractiveDesignActivity))
                            {
                                designView.ShowLightDialog2();
                            }
                        }
                        else
                        {
                            string sLightsMessage = "Landscape Lighting feature is only available\nwith PRO Landscape+ Subscription";
                            Toast.MakeText(this, sLightsMessage, ToastLength.Long).Show();
                            App.ShowAlertDialog("PRO Landscape+ Lighting", sLightsMessage);
                        }
                        break;
                    }
                case Resource.Id.action_lighting:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (App.Settings.IsValidPlus)
                        {
                            // The tip appears only when the setting asks for tips and lighting
                            // mode is about to be switched on, not when it is switched off.
                            if (App.Settings.TipLighting && !designView.bLightingMode)
                            {
                                string sTitle = "Lighting Mode";
                                string sTip = "Lighting Mode slows dragging";
                                sTip += Environment.NewLine;
                                sTip += "and sizing of all design objects.";
                                sTip += Environment.NewLine;
                                sTip += "Suggested operation in Lighting Mode";
                                sTip += Environment.NewLine;
                                sTip += "is to position light objects without";
                                sTip += Environment.NewLine;
                                sTip += "Lighting Mode enabled and enable when";
                                sTip += Environment.NewLine;
                                sTip += "finished creating a lighting design.";

                                App.ShowTipMessage(sTitle, sTip, (this), 10);
                            }

                            // While lighting mode is on, the icon shows the "off" bulb, and the
                            // design view is told the new state.
                            designView.bLightingMode = !designView.bLightingMode;
                            if (designView.bLightingMode)
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lighting, Resource.Drawable.bulbwhiteiconoff);
                                designView.SetLightingMode(true);
                            }
                            if (!designView.bLightingMode)
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lighting, Resource.Drawable.bulbwhiteicon);
                                designView.SetLightingMode(false);
                            }
                        }
                        else
                        {
                            string sLightsMessage = "Landscape Lighting feature is only available\nwith PRO Landscape+ Subscription";
                            Toast.MakeText(this, sLightsMessage, ToastLength.Long).Show();
                            App.ShowAlertDialog("PRO Landscape+ Lighting", sLightsMessage);
                        }
                        break;
                    }
                case Resource.Id.action_zoomin:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.DoZoom(false);
                        }
                        break;
                    }
                case Resource.Id.action_photo:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        // On API 23 and later, the camera grant is checked at the moment of the
                        // press. Without it, the press is refused with a toast and left unhandled.
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 23 &&
                            App._lastcontext.CheckSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                        {
                            RunOnUiThread(() => { Toast.MakeText(this, "Permissions required for this action, please allow Camera in App settings to continue", ToastLength.Long).Show(); });
                            return false;
                        }
                        try
                        {
                            if (designView.GetType() == typeof(InteractiveDesignActivity))
                            {
                                // Lighting mode is switched off (flag, icon and view) before the
                                // camera dialog opens.
                                if (App.Settings.IsValidPlus && designView.bLightingMode)
                                {
                                    designView.bLightingMode = false;
                                    _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lighting, Resource.Drawable.bulbwhiteicon);
                                    designView.SetLightingMode(false);
                                }
                                designView.ShowCameraDialog();
                            }
                        }
                        catch
                        {
                            // Any exception while opening the dialog becomes a suggestion to
                            // restart.
                            App.ShowAlertDialog("Unable to Start Camera/Gallery", "Please restart and try again.", false);
                        }
                        break;
                    }
                case Resource.Id.action_device:
                    {
                        if (homeView == null)
                        {
                            return false;
                        }
                        // Device, e-mail and help are shown only on the home bar, so each of them
                        // checks homeView instead of designView.
                        if (homeView.GetType() == typeof(HomeViewFragment))
                        {
                            homeView.AccountDialog();
                        }
                        break;
                    }
                case Resource.Id.action_email:
                    {
                        if (homeView == null)
                        {
                            return false;
                        }
                        if (homeView.GetType() == typeof(HomeViewFragment))
                        {
                            // The body lists the name and company from settings, sSecureID, the
                            // manufacturer, model and Android release, and a fixed version string.
                            string sDevice = Build.Manufacturer + ", " + Build.Model + ", " + Build.VERSION.Release;
                            string sMsg = App.Settings.Name + Environment.NewLine + App.Settings.Company + Environment.NewLine +
                                "User ID = " + sSecureID + Environment.NewLine +
                                "Device = " + sDevice + Environment.NewLine +
                                "Version = 3.0.1";

                            // Composing is pushed to the main thread and not awaited, so failures
                            // inside ComposeAsync do not reach this method.
                            MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                var message = new EmailMessage
                                {
                                    Subject = "PRO Landscape Companion Feedback",
                                    Body = sMsg,
                                    To = new List<string> { "feedback@designapp.example" }
                                };
                                await Email.ComposeAsync(message);
                            });
                        }
                        break;
                    }
                case Resource.Id.action_help:
                    {
                        if (homeView == null)
                        {
                            return false;
                        }
                        // The first press on a device without the help file copies the bundled
                        // file out of the assets and opens it directly through ShowHelpFile(1).
                        // Once the file exists, later presses show the help options instead.
                        int nHelpChoice = 1;
                        string sHelpPath = Path.Combine(App.documentDir, App.helpFile);
                        if (File.Exists(sHelpPath))
                        {
                            if (homeView.GetType() == typeof(HomeViewFragment))
                            {
                                RunOnUiThread(() =>
                                {
                                    try
                                    {
                                        homeView.PresentHelpOptions();
                                    }
                                    catch
                                    {
                                    }
                                });
                            }
                        }
                        else
                        {
                            try
                            {
                                if (!File.Exists(sHelpPath))
                                {
                                    // Copies the asset into App.documentDir only when it is
                                    // absent, then asks the media scanner to index the copied
                                    // file. Copy failures are swallowed, and ShowHelpFile still
                                    // runs afterwards.
                                    using (Stream input = this.Assets.Open(App.helpFile))
                                    {
                                        using (FileStream output = File.Create(sHelpPath))
                                        {
                                            if (input != null)
                                            {
                                                input.CopyTo(output);
                                            }
                                        }
                                    }
                                }

                                if (File.Exists(sHelpPath) && App._lastcontext != null)
                                {
                                    Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(sHelpPath));
                                    App._lastcontext.SendBroadcast(new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile, uri));
                                }
                            }
                            catch
                            {
                            }
                            ShowHelpFile(nHelpChoice);
                        }
                        break;
                    }
                case Resource.Id.action_send:
                    {
                        // action_send is consumed with no action whenever a design is open.
                        if (designView == null)
                        {
                            return false;
                        }
                        break;
                    }
                case Resource.Id.action_objectinfo:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        // Object info needs a selected object. With none, the press is consumed
                        // and nothing appears.
                        if (designView.GetType() == typeof(InteractiveDesignActivity) && designView.selectedView != null)
                        {
                            designView.selectedView.ShowObjectInfoDialog();
                        }
                        break;
                    }
                case Resource.Id.action_lock2:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowLockDialog();
                        }
                        break;
                    }
                case Resource.Id.action_hide:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowHideDialog();
                        }
                        break;
                    }
                case Resource.Id.action_unhide:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowSelectDialog();
                        }
                        break;
                    }
                case Resource.Id.action_present:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowImageLibraryDialogWithProgress();
                        }
                        break;
                    }
                case Resource.Id.action_append:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            // The design view is passed in as both the receiver and the argument.
                            designView.ShowInstantProposalWithProgress(designView);
                        }
                        break;
                    }
                case Resource.Id.action_rotateleft:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            // Rotation values are passed as given: 3 for left and 6 for right.
                            designView.RotateBackground(3);
                        }
                        break;
                    }
                case Resource.Id.action_rotateright:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.RotateBackground(6);
                        }
                        break;
                    }
                case Resource.Id.action_upload:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            // Upload forces a fresh download of the mobile database through
                            // GetMobileDatabase, which asks for confirmation first.
                            GetMobileDatabase(this, designView.View, designView, true);
                        }
                        break;
                    }
                case Resource.Id.action_export:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowSettingsDialog();
                        }
                        break;
                    }
                case Resource.Id.action_cancelpoint:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            // Scissor mode is left before MakeBeforeObject(false, false) runs.
                            designView.bScissorMode = false;
                            designView.MakeBeforeObject(false, false);
                        }
                        break;
                    }
                case Resource.Id.action_import:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            // Import cancels any pattern in progress and leaves scissor mode
                            // before showing the scissor options.
                            designView.bScissorMode = false;
                            designView.CancelPattern();
                            designView.PresentScissorOptions();
                        }
                        break;
                    }
                case Resource.Id.action_cancelaction:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.CancelLastPoint();
                        }
                        break;
                    }
                case Resource.Id.action_cancelpoint2:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Cancel Pattern Operation", ToastLength.Short).Show();
                            }

                            // The pattern is cancelled at once, and the design is redrawn 100 ms
                            // later through a post on the design view's own view.
                            designView.CancelPattern();
                            designView.View.PostDelayed(() =>
                            {
                                designView.InvalidateDesignView();
                            }, 100);
                        }
                        break;
                    }
                case Resource.Id.action_save:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowSaveChoiceDialog();
                        }
                        break;
                    }
                case Resource.Id.action_dxf:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.ShowSendDesignDialog();
                        }
                        break;
                    }
                case Resource.Id.action_ftp:
                    {
                        if (designView == null)
                        {
                            return false;
                        }
                        if (designView.GetType() == typeof(InteractiveDesignActivity))
                        {
                            designView.CreateShareIntent();
                        }
                        break;
                    }
                case Resource.Id.action_new:
                    {
                        if (designList == null)
                        {
                            return false;
                        }
                        if (designList.GetType() == typeof(InteractiveDesignListActivity))
                        {
                            designList.NewDesign();
                        }
                        break;
                    }
                case Resource.Id.action_collect:
                    {
                        if (designList == null)
                        {
                            return false;
                        }
                        if (designList.GetType() == typeof(InteractiveDesignListActivity))
                        {
                            // Delete mode is entered first, and then an alert explains how
                            // deleting works.
                            designList.SetDeleteMode();
                            string sMsgTitle = "** Design List Is In Delete Mode **";
                            string sMsg = "To permanently delete a design,\nselect the desired design in the list.\nYou will be prompted to confirm the delete.";
                            sMsg += "\n\nDeleting a design is also possible\nby press and holding the design in the list.";
                            App.ShowAlertDialog(sMsgTitle, sMsg);
                        }
                        break;
                    }
                case Resource.Id.action_ftp2:
                    {
                        if (designList == null)
                        {
                            return false;
                        }
                        if (designList.GetType() == typeof(InteractiveDesignListActivity))
                        {
                            designList.StartDropBox();
                        }
                        break;
                    }
                case Resource.Id.action_change:
                    {
                        if (presentationList == null)
                        {
                            return false;
                        }
                        if (presentationList.GetType() == typeof(PresentationListFragement))
                        {
                            // The presentation list uses the same pattern: delete mode first, then
                            // the explanatory alert.
                            presentationList.SetDeleteMode();
                            string sMsgTitle = "** Presentation List Is In Delete Mode **";
                            string sMsg = "To permanently delete a presentation file,\npress and hold the desired presentation\nfile in the list.\n\nYou will be prompted to confirm the delete.";
                            sMsg += "\n\nDeleting a Presentation file is also possible\nby press and holding the Presentation file in the list.";
                            App.ShowAlertDialog(sMsgTitle, sMsg);
                        }
                        break;
                    }
                case Resource.Id.action_ftp3:
                    {
                        if (presentationList == null)
                        {
                            return false;
                        }
                        if (presentationList.GetType() == typeof(PresentationListFragement))
                        {
                            presentationList.StartDropBox();
                        }
                        break;
                    }

                case Resource.Id.action_draw:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        // The noOp and Unknown modes have nothing to toggle, so the press is left
                        // unhandled.
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }

                        // Each shape family (property, house, paver, edging, plant) has a Draw and
                        // an Edit mode. A press flips between them and sets both toolbar icons to
                        // match. The families do not overlap, and each block changes the mode only
                        // within its own family, so at most one block below acts per press.
                        if (planView.nDrawMode == DrawModes.propDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);
                            planView.nDrawMode = DrawModes.propEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);

                            if (App._lastcontext != null && planView.propertyPolygon != null && planView.propertyPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.propEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            planView.nDrawMode = DrawModes.propDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        // Edit on a line-based family needs at least two points. With no polygon
                        // or fewer than two points, the mode is forced back to Draw. For example,
                        // propDraw with one point becomes propEdit, shows no toast because the
                        // count is 1, and then returns to propDraw here.
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            if (planView.propertyPolygon != null)
                                planView.propertyPolygon.Invalidate();

                            if (planView.propertyPolygon == null || (planView.propertyPolygon != null && planView.propertyPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.propDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            }
                        }


                        // ****************************

                        if (planView.nDrawMode == DrawModes.houseDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);
                            planView.nDrawMode = DrawModes.houseEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);

                            if (App._lastcontext != null && planView.housePolygon != null && planView.housePoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.houseEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            planView.nDrawMode = DrawModes.houseDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            if (planView.housePolygon != null)
                                planView.housePolygon.Invalidate();

                            // The house family keeps the same two-point rule for staying in Edit
                            // mode.
                            if (planView.housePolygon == null || (planView.housePolygon != null && planView.housePoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.houseDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            }
                        }

                        // ****************************

                        if (planView.nDrawMode == DrawModes.paverDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);
                            planView.nDrawMode = DrawModes.paverEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);

                            if (App._lastcontext != null && planView.paverPolygon != null && planView.paverPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.paverEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            planView.nDrawMode = DrawModes.paverDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.paverDraw || planView.nDrawMode == DrawModes.paverEdit)
                        {
                            if (planView.paverPolygon != null)
                                planView.paverPolygon.Invalidate();

                            // The paver family keeps the same two-point rule.
                            if (planView.paverPolygon == null || (planView.paverPolygon != null && planView.paverPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.paverDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            }
                        }

                        // ****************************

                        if (planView.nDrawMode == DrawModes.edgeDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);
                            planView.nDrawMode = DrawModes.edgeEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);

                            if (App._lastcontext != null && planView.edgingPolygon != null && planView.edgingPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            planView.nDrawMode = DrawModes.edgeDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.edgeDraw || planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            if (planView.edgingPolygon != null)
                                planView.edgingPolygon.Invalidate();

                            // The edging family keeps the same two-point rule.
                            if (planView.edgingPolygon == null || (planView.edgingPolygon != null && planView.edgingPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.edgeDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            }
                        }

                        // ****************************

                        if (planView.nDrawMode == DrawModes.plantDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);
                            planView.nDrawMode = DrawModes.plantEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);

                            // Plant mode has no point-count rule. Only a missing plant polygon
                            // forces Draw, and the edit toast needs nothing but the polygon.
                            if (App._lastcontext != null && planView.plantPolygon != null)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.plantEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            planView.nDrawMode = DrawModes.plantDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.plantDraw || planView.nDrawMode == DrawModes.plantEdit)
                        {
                            if (planView.plantPolygon != null)
                                planView.plantPolygon.Invalidate();

                            if (planView.plantPolygon == null)
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.plantDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            }
                        }
                        break;
                    }
                case Resource.Id.action_draw2:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }

                        // Performs the same Draw/Edit flip as action_draw and sets the same icons.
                        // The difference is that a refused switch to Edit also shows a toast
                        // saying nothing of that kind has been drawn yet.
                        if (planView.nDrawMode == DrawModes.propEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.propDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.propDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);
                            planView.nDrawMode = DrawModes.propEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);

                            if (App._lastcontext != null && planView.propertyPolygon != null && planView.propertyPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            if (planView.propertyPolygon != null)
                                planView.propertyPolygon.Invalidate();

                            if (planView.propertyPolygon == null || (planView.propertyPolygon != null && planView.propertyPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.propDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                                Toast.MakeText(App._lastcontext, "Edit Mode not available if no property lines are drawn", ToastLength.Long).Show();
                            }
                        }

                        // ****************************

                        if (planView.nDrawMode == DrawModes.houseEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.houseDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.houseDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);
                            planView.nDrawMode = DrawModes.houseEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);

                            if (App._lastcontext != null && planView.housePolygon != null && planView.housePoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            if (planView.housePolygon != null)
                                planView.housePolygon.Invalidate();

                            if (planView.housePolygon == null || (planView.housePolygon != null && planView.housePoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.houseDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                                Toast.MakeText(App._lastcontext, "Edit Mode not available if no house lines are drawn", ToastLength.Long).Show();
                            }
                        }

                        // ****************************
                        if (planView.nDrawMode == DrawModes.paverEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.paverDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.paverDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);
                            planView.nDrawMode = DrawModes.paverEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);

                            if (App._lastcontext != null && planView.paverPolygon != null && planView.paverPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.paverDraw || planView.nDrawMode == DrawModes.paverEdit)
                        {
                            if (planView.paverPolygon != null)
                                planView.paverPolygon.Invalidate();

                            if (planView.paverPolygon == null || (planView.paverPolygon != null && planView.paverPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.paverDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                                Toast.MakeText(App._lastcontext, "Edit Mode not available if no paver lines are drawn", ToastLength.Long).Show();
                            }
                        }

                        // ****************************
                        if (planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.edgeDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.edgeDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);
                            planView.nDrawMode = DrawModes.edgeEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);

                            if (App._lastcontext != null && planView.edgingPolygon != null && planView.edgingPoints.Count > 1)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.edgeDraw || planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            if (planView.edgingPolygon != null)
                                planView.edgingPolygon.Invalidate();

                            if (planView.edgingPolygon == null || (planView.edgingPolygon != null && planView.edgingPoints.Count < 2))
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.edgeDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                                Toast.MakeText(App._lastcontext, "Edit Mode not available if no edging lines are drawn", ToastLength.Long).Show();
                            }
                        }

                        // ****************************

                        if (planView.nDrawMode == DrawModes.plantEdit)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.plantDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                            if (App._lastcontext != null)
                            {
                                Toast.MakeText(App._lastcontext, "Draw Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        else if (planView.nDrawMode == DrawModes.plantDraw)
                        {
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.edit_line2);
                            planView.nDrawMode = DrawModes.plantEdit;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.edit_line);

                            if (App._lastcontext != null && planView.plantPolygon != null)
                            {
                                Toast.MakeText(App._lastcontext, "Edit Mode Selected", ToastLength.Short).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.plantDraw || planView.nDrawMode == DrawModes.plantEdit)
                        {
                            if (planView.plantPolygon != null)
                                planView.plantPolygon.Invalidate();

                            // For plants, only a missing polygon refuses Edit, and the toast then
                            // names symbols instead of lines.
                            if (planView.plantPolygon == null)
                            {
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                                planView.nDrawMode = DrawModes.plantDraw;
                                _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);

                                Toast.MakeText(App._lastcontext, "Edit Mode not available if no symbols are drawn", ToastLength.Long).Show();
                            }
                        }

                        break;
                    }

                case Resource.Id.action_add:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }
                        // Close is applied only to property and house shapes. For the other
                        // families the press is consumed with no change.
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            planView.CloseShape(planView.nDrawMode);
                            if (planView.propertyPolygon != null)
                                planView.propertyPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            planView.CloseShape(planView.nDrawMode);
                            if (planView.housePolygon != null)
                                planView.housePolygon.Invalidate();
                        }
                        break;
                    }
                case Resource.Id.action_append2:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }
                        // Starts a new shape in the current family and returns that family to Draw
                        // mode with matching icons. Plant mode is not handled, and the press is
                        // still consumed.
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            planView.AddNewShape(planView.nDrawMode);
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.propDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            if (planView.propertyPolygon != null)
                                planView.propertyPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            planView.AddNewShape(planView.nDrawMode);
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.houseDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            if (planView.housePolygon != null)
                                planView.housePolygon.Invalidate();
                        }

                        // ************

                        if (planView.nDrawMode == DrawModes.paverDraw || planView.nDrawMode == DrawModes.paverEdit)
                        {
                            planView.AddNewShape(planView.nDrawMode);
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.paverDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            if (planView.paverPolygon != null)
                                planView.paverPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.edgeDraw || planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            planView.AddNewShape(planView.nDrawMode);
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw2, Resource.Drawable.draw_line2);
                            planView.nDrawMode = DrawModes.edgeDraw;
                            _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_draw, Resource.Drawable.draw_line);
                            if (planView.edgingPolygon != null)
                                planView.edgingPolygon.Invalidate();
                        }
                        break;
                    }
                case Resource.Id.action_clear:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }
                        // Removes the last point in whichever family is active, plants included,
                        // and redraws that family's polygon.
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            planView.CancelLastPoint(planView.nDrawMode);
                            if (planView.propertyPolygon != null)
                                planView.propertyPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            planView.CancelLastPoint(planView.nDrawMode);
                            if (planView.housePolygon != null)
                                planView.housePolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.paverDraw || planView.nDrawMode == DrawModes.paverEdit)
                        {
                            planView.CancelLastPoint(planView.nDrawMode);
                            if (planView.paverPolygon != null)
                                planView.paverPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.edgeDraw || planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            planView.CancelLastPoint(planView.nDrawMode);
                            if (planView.edgingPolygon != null)
                                planView.edgingPolygon.Invalidate();
                        }
                        if (planView.nDrawMode == DrawModes.plantDraw || planView.nDrawMode == DrawModes.plantEdit)
                        {
                            planView.CancelLastPoint(planView.nDrawMode);
                            if (planView.plantPolygon != null)
                                planView.plantPolygon.Invalidate();
                        }
                        break;
                    }
                case Resource.Id.action_delete:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        if (planView.nDrawMode == DrawModes.noOp || planView.nDrawMode == DrawModes.Unknown)
                        {
                            return false;
                        }
                        // Deletes the active family's line, or shows a toast when that family has
                        // no polygon yet.
                        if (planView.nDrawMode == DrawModes.propDraw || planView.nDrawMode == DrawModes.propEdit)
                        {
                            if (planView.propertyPolygon != null)
                                planView.CancelPropertyLine();
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No property lines to delete", ToastLength.Long).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.houseDraw || planView.nDrawMode == DrawModes.houseEdit)
                        {
                            if (planView.housePolygon != null)
                                planView.CancelHouseLine();
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No house shapes to delete", ToastLength.Long).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.paverDraw || planView.nDrawMode == DrawModes.paverEdit)
                        {
                            if (planView.paverPolygon != null)
                                planView.CancelPaverLine();
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No paver shapes to delete", ToastLength.Long).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.edgeDraw || planView.nDrawMode == DrawModes.edgeEdit)
                        {
                            if (planView.edgingPolygon != null)
                                planView.CancelEdgingLine();
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No edging shapes to delete", ToastLength.Long).Show();
                            }
                        }
                        if (planView.nDrawMode == DrawModes.plantDraw || planView.nDrawMode == DrawModes.plantEdit)
                        {
                            if (planView.plantPolygon != null)
                                planView.CancelPlantLine();
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No plant symbols to delete", ToastLength.Long).Show();
                            }
                        }
                        break;
                    }
                case Resource.Id.action_paste:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        // Copies only when a plant polygon exists and nSelectIndex is a valid
                        // index into plantArray.Points. With 4 points, indices 0 to 3 copy, while
                        // -1 or 4 produce the "nothing selected" toast.
                        if (planView.nDrawMode == DrawModes.plantDraw || planView.nDrawMode == DrawModes.plantEdit)
                        {
                            if (planView.plantPolygon != null &&
                                planView.nSelectIndex >= 0 &&
                                planView.plantArray != null &&
                                planView.nSelectIndex < planView.plantArray.Points.Count)
                            {
                                planView.CopyPlantObject();
                            }
                            else
                            {
                                Toast.MakeText(App._lastcontext, "No plant symbols selected to copy", ToastLength.Long).Show();
                            }
                        }
                        break;
                    }
                case Resource.Id.action_center:
                    {
                        if (planView == null)
                        {
                            return false;
                        }
                        // Recentres and resets the zoom to 1:1 whatever the draw mode is.
                        planView.ResetZoom();
                        Toast.MakeText(App._lastcontext, "Drawing canvas centered and reset to 1:1 zoom", ToastLength.Long).Show();
                        break;
                    }
                default:
                    // IDs not listed above are left to the base activity.
                    return base.OnOptionsItemSelected(item);
            }
            return true;
        }

        /// <summary>
        /// Opens a help file with the system viewer, and only while the home screen is open. Choice
        /// 1 is the main help file, 2 the zones file and 3 the about file. Choices 2 and 3 fall
        /// back to the main file when their own file is missing, and any other choice opens the
        /// main file.
        /// </summary>
        public static void ShowHelpFile(int nHelpChoice)
        {
            try
            {
                if (homeView != null && homeView.GetType() == typeof(HomeViewFragment))
                {
                    string file = Path.Combine(App.documentDir, App.helpFile);
                    if (nHelpChoice == 2)
                    {
                        file = Path.Combine(App.documentDir, App.helpFileContractorZones);
                        if (!File.Exists(file))
                        {
                            file = Path.Combine(App.documentDir, App.helpFile);
                        }
                    }
                    if (nHelpChoice == 3)
                    {
                        file = Path.Combine(App.documentDir, App.helpFileContractorAbout);
                        if (!File.Exists(file))
                        {
                            file = Path.Combine(App.documentDir, App.helpFile);
                        }
                    }

                    try
                    {
                        // OpenAsync is started and not awaited, so the inner catch shows its toast
                        // only for exceptions raised while starting the call.
                        Launcher.OpenAsync(new OpenFileRequest()
                        {
                            File = new ReadOnlyFile(file)
                        });
                    }
                    catch
                    {
                        Toast.MakeText(App._lastcontext, "Could not start PDF viewer.", ToastLength.Long).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(App._lastcontext, "Could not start help viewer.", ToastLength.Long).Show();
            }
        }

        //***************************************************************************

        public static void SetHomeViewBar()
        {
            // Home bar: help, device and e-mail are shown, every other bar action is hidden, the
            // home/up action is cleared and the overflow is hidden. Nothing changes until homeView
            // is set.
            if (homeView != null)
            {
                _legacybar.ClearHomeAction();

                _legacybar.ShowActionAtMenuId(Resource.Id.action_help);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_device);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_email);

                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);
                _legacybar.HideActionAtMenuId(Resource.Id.action_collect);
                _legacybar.HideActionAtMenuId(Resource.Id.action_change);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp3);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                _legacybar.HideActionAtMenuId(Resource.Id.action_append2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_clear);
                _legacybar.HideActionAtMenuId(Resource.Id.action_delete);
                _legacybar.HideActionAtMenuId(Resource.Id.action_paste);
                _legacybar.HideActionAtMenuId(Resource.Id.action_center);

                _legacybar.HideOverflow();
            }
        }

        /// <summary>
        /// Design bar: restores the home action, which is handled as the design screen's Back, and
        /// shows the design tools and the overflow holding the Never actions. Object info stays
        /// hidden until ShowObjectIcon, and the list, plan and pattern actions are hidden.
        /// </summary>
        public static void SetDesignViewBar()
        {
            if (designView != null)
            {
                _legacybar.RestoreHomeAction();

                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);

                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_present);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_lock);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_camera);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_photo);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_save);

                _legacybar.HideActionAtMenuId(Resource.Id.action_collect);
                _legacybar.HideActionAtMenuId(Resource.Id.action_change);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp3);

                _legacybar.HideActionAtMenuId(Resource.Id.action_draw);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                _legacybar.HideActionAtMenuId(Resource.Id.action_append2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_clear);
                _legacybar.HideActionAtMenuId(Resource.Id.action_delete);

                _legacybar.HideActionAtMenuId(Resource.Id.action_paste);
                _legacybar.HideActionAtMenuId(Resource.Id.action_center);

                _legacybar.ShowOverflow();
            }
        }

        /// <summary>
        /// Design list bar: shows new design, delete mode (action_collect) and action_ftp2, which
        /// calls designList.StartDropBox. Everything else is hidden, including the overflow.
        /// </summary>
        public static void SetDesignListBar()
        {
            if (designList != null)
            {
                _legacybar.ClearHomeAction();

                _legacybar.ShowActionAtMenuId(Resource.Id.action_new);

                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_collect);
                _legacybar.HideActionAtMenuId(Resource.Id.action_change);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_ftp2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp3);

                _legacybar.HideActionAtMenuId(Resource.Id.action_draw);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                _legacybar.HideActionAtMenuId(Resource.Id.action_append2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_clear);
                _legacybar.HideActionAtMenuId(Resource.Id.action_delete);

                _legacybar.HideActionAtMenuId(Resource.Id.action_paste);
                _legacybar.HideActionAtMenuId(Resource.Id.action_center);

                _legacybar.HideOverflow();
            }
        }

        /// <summary>
        /// Presentation list bar: shows delete mode (action_change) and action_ftp3, which calls
        /// presentationList.StartDropBox. Everything else is hidden.
        /// </summary>
        public static void SetPresentationListBar()
        {
            if (presentationList != null)
            {
                _legacybar.ClearHomeAction();

                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);
                _legacybar.HideActionAtMenuId(Resource.Id.action_collect);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_change);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp2);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_ftp3);

                _legacybar.HideActionAtMenuId(Resource.Id.action_draw);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                _legacybar.HideActionAtMenuId(Resource.Id.action_append2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_clear);
                _legacybar.HideActionAtMenuId(Resource.Id.action_delete);

                _legacybar.HideActionAtMenuId(Resource.Id.action_paste);
                _legacybar.HideActionAtMenuId(Resource.Id.action_center);

                _legacybar.HideOverflow();
            }
        }

        //***************************************************************************

        public static void ShowObjectIcon()
        {
            // Shows the object-info action on the design screen and opens the tools dialog. When
            // the menu has visible items, its first item is also made visible and always shown
            // with text. Exceptions are captured and dropped.
            try
            {
                if (designView != null)
                {
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_objectinfo);
                }
                // HasVisibleItems is checked first, so GetItem(0) is only called on a menu that
                // has items.
                if (designView != null && _menu != null && _menu.HasVisibleItems)
                {
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_objectinfo);
                    _menu.GetItem(0).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);
                    _menu.GetItem(0).SetVisible(true);
                }
                if (designView != null)
                {
                    designView.ShowToolsDialog();
                }
            }
            catch (Exception e)
            {
                string sError = e.Message;
            }
        }

        /// <summary>
        /// Reverses ShowObjectIcon: hides the action and the menu's first item, and dismisses the
        /// tools dialog. Exceptions from any of these steps are captured and dropped.
        /// </summary>
        public static void HideObjectIcon()
        {
            try
            {
                if (designView != null)
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                }
                if (designView != null && _menu != null && _menu.HasVisibleItems)
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                    _menu.GetItem(0).SetVisible(false);
                }
                if (designView != null)
                {
                    designView.DismissToolsDialog();
                }
            }
            catch (Exception e)
            {
                string sError = e.Message;
            }
        }

        /// <summary>
        /// While a pattern is being placed, the normal design tools and the overflow are hidden,
        /// and only the two cancel actions (whole pattern and last point) are shown.
        /// </summary>
        public static void ShowPatternIcons()
        {
            if (designView != null)
            {
                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);
                _legacybar.HideOverflow();

                _legacybar.ShowActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_cancelaction);
            }
        }

        /// <summary>
        /// Restores the bar by rebuilding the whole design bar, so the object-info action ends up
        /// hidden even if it was showing before the pattern started.
        /// </summary>
        public static void HidePatternIcons()
        {
            SetDesignViewBar();
        }

        /// <summary>
        /// Plan drawing bar: the other screens' actions are hidden, and the draw toggles, clear,
        /// delete and centre are shown. Close, add-shape and copy depend on what is selected.
        /// </summary>
        public static void SetPlanViewBar()
        {
            if (planView != null)
            {
                _legacybar.ClearHomeAction();

                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);
                _legacybar.HideActionAtMenuId(Resource.Id.action_collect);
                _legacybar.HideActionAtMenuId(Resource.Id.action_change);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp3);

                _legacybar.HideOverflow();

                _legacybar.ShowActionAtMenuId(Resource.Id.action_draw);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_draw2);

                // Close shape is offered only when no plant, paver or edging item is selected and
                // the CloseShape setting is off. With the setting on, it is always hidden.
                if (!planView.IsPlantSelected() && !planView.IsPaverSelected() && !planView.IsEdgingSelected())
                {
                    if (App.Settings.CloseShape)
                    {
                        _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                    }
                    else
                    {
                        _legacybar.ShowActionAtMenuId(Resource.Id.action_add);
                    }
                }
                else
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                }

                // Adding a new shape is offered for everything except plants, and copy only for
                // plants, matching the modes that OnOptionsItemSelected handles for these IDs.
                if (!planView.IsPlantSelected())
                {
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_append2);
                }
                else
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_append2);
                }

                _legacybar.ShowActionAtMenuId(Resource.Id.action_clear);
                _legacybar.ShowActionAtMenuId(Resource.Id.action_delete);

                if (planView.IsPlantSelected())
                {
                    _legacybar.ShowActionAtMenuId(Resource.Id.action_paste);
                }
                else
                {
                    _legacybar.HideActionAtMenuId(Resource.Id.action_paste);
                }

                _legacybar.ShowActionAtMenuId(Resource.Id.action_center);
            }
        }

        /// <summary>
        /// Reduced plan bar used by OnCreateOptionsMenu: every plan drawing action is hidden and
        /// only the centre action is left.
        /// </summary>
        public static void SetHelpPlanViewBar()
        {
            if (planView != null)
            {
                _legacybar.ClearHomeAction();

                _legacybar.HideActionAtMenuId(Resource.Id.action_objectinfo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_help);
                _legacybar.HideActionAtMenuId(Resource.Id.action_device);
                _legacybar.HideActionAtMenuId(Resource.Id.action_new);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelpoint2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_cancelaction);
                _legacybar.HideActionAtMenuId(Resource.Id.action_email);
                _legacybar.HideActionAtMenuId(Resource.Id.action_gallery);
                _legacybar.HideActionAtMenuId(Resource.Id.action_present);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lock);
                _legacybar.HideActionAtMenuId(Resource.Id.action_lighting);
                _legacybar.HideActionAtMenuId(Resource.Id.action_camera);
                _legacybar.HideActionAtMenuId(Resource.Id.action_zoomin);
                _legacybar.HideActionAtMenuId(Resource.Id.action_photo);
                _legacybar.HideActionAtMenuId(Resource.Id.action_save);
                _legacybar.HideActionAtMenuId(Resource.Id.action_collect);
                _legacybar.HideActionAtMenuId(Resource.Id.action_change);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp2);
                _legacybar.HideActionAtMenuId(Resource.Id.action_ftp3);

                _legacybar.HideOverflow();

                _legacybar.HideActionAtMenuId(Resource.Id.action_draw);
                _legacybar.HideActionAtMenuId(Resource.Id.action_draw2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_add);
                _legacybar.HideActionAtMenuId(Resource.Id.action_append2);

                _legacybar.HideActionAtMenuId(Resource.Id.action_clear);
                _legacybar.HideActionAtMenuId(Resource.Id.action_delete);

                _legacybar.HideActionAtMenuId(Resource.Id.action_paste);

                _legacybar.ShowActionAtMenuId(Resource.Id.action_center);
            }
        }

        /// <summary>
        /// Lets other code set the lighting icon outside the toolbar handler, using the "off" bulb
        /// while lighting is on. It is ignored when no design is open.
        /// </summary>
        public static void ChangeLightingIcon(bool bSet)
        {
            if (designView != null)
            {
                if (bSet)
                {
                    _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lighting, Resource.Drawable.bulbwhiteiconoff);
                }
                if (!bSet)
                {
                    _legacybar.SetActionAtMenuIdIcon(Resource.Id.action_lighting, Resource.Drawable.bulbwhiteicon);
                }
            }
        }

        //***************************************************************************

        private static void DownloadMobileDatabase(InteractiveDesignActivity ida, bool bForce = false)
        {
            // Deletes the local database before downloading, so a download that produces nothing
            // leaves no older file behind. The loading view is disposed whatever happens. After a
            // non-forced download that produced a file, the image library dialog opens on ida.
            string sFile = Path.Combine(App.appdataDir, App.DBFile);

            if (File.Exists(sFile))
            {
                File.Delete(sFile);
            }

            try
            {
                // Exceptions from the download are not caught here. They reach the caller after
                // the finally block has run.
                App.DownloadDBFromFTP(App.appdataDir, App.DBFile, App.DBFile, bForce);
            }
            finally
            {
                ProPresenter.App.DisposeLoadingView();
            }
            if (!bForce)
            {
                if (File.Exists(sFile))
                {
                    ida.ShowImageLibraryDialog(true);
                }
            }
        }

        // bForce = "download" action from FTP choice
        public static bool GetMobileDatabase(Activity act, View v, InteractiveDesignActivity ida, bool bForce = false)    // Dialog for Download
        {
            // Returns true when the caller can use the local database now, and false when a
            // download dialog has been shown and the caller must wait. Non-forced calls download
            // only when the file is missing or the server copy is more than six hours newer;
            // forced calls always ask. Any exception returns true.
            try
            {
                string sFile = Path.Combine(App.appdataDir, App.DBFile);
                bool bDownload = false;
                if (!bForce)
                {
                    // The server date is checked only when a local copy exists and a reachability
                    // test passes. The server date minus six hours is compared with the local
                    // creation time: a server time of 12:00 gives 06:00, so a copy created at
                    // 05:00 is downloaded again, while one created at 07:00 is kept.
                    if (File.Exists(sFile) && App.IsReachable("google.com", (Activity)App._lastcontext))
                    {
                        FileInfo f = new FileInfo(sFile);
                        if (f != null)
                        {
                            DateTime dtm = f.CreationTime;

                            string sFileName = App.DBFile;
                            if (App.CheckDBFileDateFTP(sFileName).AddHours(-6.0) > dtm)
                            {
                                bDownload = true;
                            }
                        }
                    }
                }
                if (!File.Exists(sFile))
                {
                    if (!Directory.Exists(App.appdataDir))
                    {
                        // A missing file forces a download, and its folder is created first so the
                        // download has somewhere to write.
                        Directory.CreateDirectory(App.appdataDir);
                    }

                    bDownload = true;
                }
                if (bForce)
                {
                    bDownload = true;
                }

                if (!bDownload)
                {
                    // Do not download, use local copy
                    return true;
                }

                // The dialog is built on the given view's context, so that view must still be
                // attached when this runs.
                AlertDialog.Builder dlg = new AlertDialog.Builder(v.Context);

                // OK disposes the current loading view and shows a download one. After a
                // one-second delay, which gives the dialog time to close, it runs the download on
                // the UI thread and disposes the loading view when done.
                dlg.SetPositiveButton("OK", (sender, e) =>
                {
                    try
                    {
                        act.RunOnUiThread(() =>
                        {
                            try
                            {
                                ProPresenter.App.DisposeLoadingView();
                                v.Invalidate();
                            }
                            catch
                            {
                            }
                        });

                        v.PostDelayed(() =>
                        {
                        },1000);

                        act.RunOnUiThread(() =>
                        {
                            try
                            {
                                ProPresenter.App.ShowLoadingView("Downloading Mobile Database\nPlease wait...", v.Context);
                            }
                            catch
                            {
                            }

                        });

                        // Wait a second for the dlg to close
                        v.PostDelayed(() =>
                        {
                            try
                            {
                                DownloadMobileDatabase(ida, bForce);
                            }
                            finally
                            {
                                ProPresenter.App.DisposeLoadingView();
                            }
                        }, 1000);
                    }
                    catch
                    {
                    }
                });

                // Cancel only removes any loading view. The local database, if there is one, stays
                // as it is.
                dlg.SetNegativeButton("Cancel", (sender, e) =>
                {
                    try
                    {
                        ProPresenter.App.DisposeLoadingView();
                    }
                    catch
                    {
                    }
                });

                // Show the alert dialog to the user and wait for response.
                string msg = "Press OK To download The current mobile database file." + Environment.NewLine + Environment.NewLine + "Depending on your wireless speed, downloading the new\ndatabase file may take several minutes.";
                // Forced downloads add a note that routine downloads happen by themselves.
                if (bForce)
                {
                    msg += Environment.NewLine + Environment.NewLine + "PRO Landscape Companion automatically downloads the latest database.\nDownload the current mobile image library database only if issues with the existing database.";
                }

                string sTitle = "PRO Landscape Companion";
                dlg.SetTitle(sTitle);
                dlg.SetMessage(msg);
                dlg.SetCancelable(true);
                dlg.Show();

                // The dialog does not block. Returning false tells the caller to wait for the OK
                // path.
                return false; // We need to wait        
            }
            catch
            {
                return true; // Exit as we cannot do this
            }
        }

        //***************************************************************************

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Back first lets a dirty design or plan show its save dialog, and stops there. From the
        /// presentation list, design list or plan, Back resets the stack and puts the drop-down on
        /// home. On home with no screen open it ends the process; otherwise the press is counted,
        /// the references are cleared, or the base class handles it.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                // Any loading view is dismissed before deciding what Back does.
                App.DisposeLoadingView();

                if (designView != null && designView.GetType() == typeof(InteractiveDesignActivity))
                {
                    // bBackKey is set on every Back while a design is open, dirty or not.
                    // bBackKeyPressed is set only when the save dialog is shown.
                    designView.bBackKey = true;
                    if (designView.bCancelExit == true || designView.bIsDirty == true)
                    {
                        designView.bBackKeyPressed = true;
                        designView.ShowSaveDialog();
                        return;
                    }
                }
                if (planView != null && planView.GetType() == typeof(PlanViewFragment))
                {
                    planView.bBackKey = true;
                    if (planView.bCancelExit == true || planView.bIsDirty == true)
                    {
                        planView.bBackKeyPressed = true;
                        planView.ShowSaveAsDialog(true);
                        return;
                    }
                }

                // These screens do not pop the back stack. Instead the drop-down is moved to entry
                // 0 and invalidated, and no Navigate call is made here.
                if ((presentationList != null) || (designList != null) || planView != null)
                {
                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation();
                    }
                    _legacybar.DropDownSelectedItemPosition = 0;
                    _legacybar.Invalidate();
                    return;
                }

                // With the drop-down on home and no screen reference at all, Back closes the app:
                // the counter is reset, the activity finishes and the process is killed.
                if (_legacybar.DropDownSelectedItemPosition == 0 && presentationList == null && designList == null && designView == null &&
                    planView == null)
                {
                    nHomeAndBackPressed = 0;
                    base.OnBackPressed();
                    this.Finish();
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    return;
                }

                // The hint appears on the press after the count has reached 1. The count grows
                // only while the fragment back stack is empty.
                if (_legacybar.DropDownSelectedItemPosition == 0 && nHomeAndBackPressed == 1)
                {
                    RunOnUiThread(() => { Toast.MakeText(this, "Pess again to exit", ToastLength.Long).Show(); });
                }
                if (_legacybar.DropDownSelectedItemPosition == 0 && this.FragmentManager.BackStackEntryCount == 0)    // Home Command
                {
                    nHomeAndBackPressed++;
                }

                // With home selected but fragments still on the back stack, the references are
                // cleared and the reset flag is set instead of popping.
                if (_legacybar.DropDownSelectedItemPosition == 0 && this.FragmentManager.BackStackEntryCount > 0)    // Home Command
                {
                    designView = null;
                    designList = null;
                    presentationList = null;
                    planView = null;

                    lock (_fragMgr)
                    {
                        _fragMgr.ResetStackOnNextNavigation();
                    }
                    _legacybar.DropDownSelectedItemPosition = 0;
                    _legacybar.Invalidate();
                    return;
                }

                base.OnBackPressed();
            }
            catch
            {
                // If anything above throws, Back falls back to the default behaviour.
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Frees memory by recursively deleting the Library cache folder under the cache directory
        /// and requesting a garbage collection. The base handler runs exactly once, whether or not
        /// the delete throws.
        /// </summary>
        public override void OnLowMemory()
        {
            try
            {
                if (Directory.Exists(App.libraryDir))
                {
                    Directory.Delete(App.libraryDir, true);
                }

                GC.Collect();
            }
            catch
            {
                base.OnLowMemory();
                return;
            }

            base.OnLowMemory();
        }

        /// <summary>
        /// Landscape is requested again each time the activity resumes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            this.RequestedOrientation = ScreenOrientation.SensorLandscape;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Only logs to the console; no state is saved here.
            Console.WriteLine("OnPause called");
        }

        /// <summary>
        /// Deletes the Library cache folder when the activity is destroyed, so its contents do not
        /// outlive the activity. The base call runs once on both paths.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                if (Directory.Exists(App.libraryDir))
                {
                    Directory.Delete(App.libraryDir, true);
                }
            }
            catch
            {
                base.OnDestroy();
                return;
            }

            base.OnDestroy();
        }

        //***************************************************************************

        public static string floatForm(double d)
        {
            // Java DecimalFormat with "#.##" keeps at most two decimals and drops trailing zeros:
            // 1.5 gives "1.5", 2.0 gives "2" and 1.236 gives "1.24". The decimal separator follows
            // the device locale.
            return new DecimalFormat("#.##").Format(d);
        }

        /// <summary>
        /// Picks the largest of byte, Kb, MB and GB that the size reaches, using steps of 1024. For
        /// example, 512 gives "512 byte", 1,536 gives "1.5 Kb" and 5,368,709,120 gives "5 GB".
        /// Sizes beyond a terabyte still print in GB, and a negative size prints as bytes.
        /// </summary>
        public static string bytesToHuman(long size)
        {
            long Kb = 1 * 1024;
            long Mb = Kb * 1024;
            long Gb = Mb * 1024;
            long Tb = Gb * 1024;

            if (size < Kb) return floatForm(size) + " byte";
            if (size >= Kb && size < Mb) return floatForm((double)size / Kb) + " Kb";
            if (size >= Mb && size < Gb) return floatForm((double)size / Mb) + " MB";
            if (size >= Gb) return floatForm((double)size / Gb) + " GB";

            return "???";
        }

        /// <summary>
        /// Returns the free bytes on the volume holding path as available blocks times block size,
        /// using the long-valued StatFs members from API 18. If StatFs throws, for example for a
        /// path that does not exist, a fixed 1,750,000 bytes is returned instead.
        /// </summary>
        public static long FreeSDMemory(string path)
        {
            try
            {
                StatFs stat = new StatFs(path);
                long blockSize;
                long availableBlocks;
                if ((int)Build.VERSION.SdkInt >= 18)
                {
                    blockSize = stat.BlockSizeLong;
                    availableBlocks = stat.AvailableBlocksLong;
                }
                else
                {
                    blockSize = (long)stat.BlockSize;
                    availableBlocks = stat.AvailableBlocks;
                }
                // Both factors are long, so the product does not overflow on large volumes.
                return (long)availableBlocks * blockSize;
            }
            catch
            {
                return 1750000L;
            }
        }

        /// <summary>
        /// Human-readable free space for the low-storage message, such as "1.5 GB".
        /// </summary>
        public static string GetFreeSpaceString(string path)
        {
            long lBytes = FreeSDMemory(path);
            string sRet = bytesToHuman(lBytes);

            return sRet;
        }

        /// <summary>
        /// Free space in whole kilobytes, rounded down: 10,000 bytes gives 9.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            long lRet = FreeSDMemory(path);

            return lRet / 1024;            // KBytes
        }

        //***************************************************************************

        public static void CopyDefaultFavorites()
        {
            // Seeds App.documentDir with the bundled favourites file only when none exists, so a
            // user's file is never overwritten. The copy is announced to the media scanner, and
            // any failure is ignored.
            string sPath = Path.Combine(App.documentDir, "Favorites.plcf");
            if (!File.Exists(sPath))
            {
                // Start the knowledge DB file if not existing
                try
                {
                    if (!File.Exists(sPath))
                    {
                        using (Stream input = App._lastcontext.Assets.Open("Favorites.plcf"))
                        {
                            using (FileStream output = File.Create(sPath))
                            {
                                if (input != null)
                                {
                                    input.CopyTo(output);
                                }
                            }
                        }
                    }

                    if (File.Exists(sPath) && App._lastcontext != null)
                    {
                        Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(sPath));
                        App._lastcontext.SendBroadcast(new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile, uri));
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Deletes one file from the app's FTP server. It connects with Rebex, logs in with the
        /// account constants, deletes "/" plus the name if the file is present, and disconnects.
        /// FTP errors and all other exceptions are swallowed, so callers get no sign of failure.
        /// </summary>
        public static void DeleteFromFTP(string SourceFilePath)
        {
            string sHOST = "ftp.designapp.example";
            string sUSER = "<FTP_USER>";
            string sPASS = "<FTP_PASSWORD>";
            // Path.Combine with "/" turns a bare name such as "x.plcr" into "/x.plcr", a path from
            // the server root.
            string sDestPath = Path.Combine("/", SourceFilePath);

            try
            {
                using (Rebex.Net.Ftp ftp = new Rebex.Net.Ftp())
                {
                    try
                    {
                        ftp.Connect(sHOST);

                        // Login, lookup and delete happen only after a successful connect.
                        if (ftp.IsConnected)
                        {
                            ftp.Login(sUSER, sPASS);

                            // Is the file present
                            if (ftp.FileExists(sDestPath))
                            {
                                ftp.DeleteFile(sDestPath);
                            }

                            ftp.Disconnect();
                        }
                    }
                    catch (FtpException exception)
                    {
                        string sError = exception.Message;
                    }
                }
            }
            catch (Exception e)
            {
                string sError = e.Message;
            }
        }

        /// <summary>
        /// Finds the device's .plcr file, first in App.regDir and then in App.documentDir. It
        /// deletes the file locally and on the FTP server, and sets the home fragment's _retries
        /// and _daysleft counters to 0. Nothing is done when neither file exists.
        /// </summary>
        public static void DeactivatePLCRForPlus()
        {
            try
            {
                // The local sMacID shadows the static field of the same name, which stays
                // unchanged.
                string sMacID = App.GetMACID((Activity)ProPresenter.App._lastcontext, true);

                string sPath = Path.Combine(App.regDir, sMacID + ".plcr");
                if (!File.Exists(sPath) && Directory.Exists(App.documentDir))
                {
                    sPath = Path.Combine(App.documentDir, sMacID + ".plcr");
                }
                if (File.Exists(sPath))
                {
                    // The local file is deleted before the server copy. A server failure is
                    // swallowed inside DeleteFromFTP, so the local deletion stands either way.
                    File.Delete(sPath);

                    // Remove from ftp server
                    string sSourceFilePath = sMacID + ".plcr";
                    DeleteFromFTP(sSourceFilePath);

                    if (homeView != null)
                    {
                        // The counters are reset only when a home view exists.
                        HomeViewFragment._retries = 0;
                        HomeViewFragment._daysleft = 0;
                    }

                }
            }
            catch
            {
            }
        }

        //***************************************************************************
        //***************************************************************************
        //***************************************************************************

        /// <summary>
        /// Handles navigation to a fragment view.
        /// </summary>
        /// <param name="viewType"></param>
        private void FragmentHandler(Type viewType)
        {
            // Runs on the UI thread for every MonoCross navigation. If the container has no view
            // instance yet, a new one of viewType replaces the content of mainfragment, and the
            // transaction goes on the back stack unless a reset was requested. If an instance
            // exists, the whole back stack is popped and the fragment in the container is removed.
            const int targetFragment = Resource.Id.mainfragment;

            RunOnUiThread(() =>
            {
                // Initialize the desired view class
                MXViewPerspective mxViewPerspective = null;
                IMXView view = null;

                try
                {
                    mxViewPerspective = MXContainer.Instance.Views.GetViewPerspectiveForViewType(viewType);
                    view = MXContainer.Instance.Views.GetView(mxViewPerspective);
                }
                catch (Exception ex)
                {
                    // Lookup failures are rethrown only for the bare IMXView type. For concrete
                    // types they are logged and treated as "no instance yet", so a new fragment is
                    // created.
                    if (viewType == typeof(IMXView))
                    {
                        throw ex;
                    }
                    else
                    {
                        string s = string.Format("{0} view caused expected exception in FragmentHandler:\r\n{1}", viewType, ex);
                        System.Console.WriteLine(s);
                    }
                }

                Android.Views.View fview = FindViewById<Android.Views.View>(targetFragment);

                if (view == null)
                {
                    FragmentTransaction ft = FragmentManager.BeginTransaction();

                    if (fview != null)
                    {
                        ft.SetTransition(FragmentTransit.FragmentOpen);
                        bool Setting = false;
                        // The reset flag is read under the same lock that every writer uses. When
                        // it is set, the new fragment replaces the old one without a back-stack
                        // entry, so Back cannot return to the previous screen.
                        lock (_fragMgr)
                        {
                            Setting = _fragMgr.GetResetStatus();
                        }
                        if (!Setting)
                            ft.AddToBackStack(null);

                    }
                    // The type needs a public parameterless constructor, and the instance must be
                    // an Android.App.Fragment or the cast throws.
                    object newf = System.Activator.CreateInstance(viewType);
                    ft.Replace(targetFragment, (Android.App.Fragment)newf);
                    try
                    {
                        // A failed commit is ignored, leaving the previous fragment in place.
                        ft.Commit();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Popping with a null name and the Inclusive flag removes every back-stack
                    // entry.
                    FragmentManager.PopBackStackImmediate(null, PopBackStackFlags.Inclusive);
                    if (fview != null)
                    {
                        FragmentTransaction ft = FragmentManager.BeginTransaction();
                        // Removes whatever fragment currently fills the container, leaving it
                        // empty.
                        ft.Remove(FragmentManager.FindFragmentById(targetFragment));
                        ft.Commit();
                    }
                }
            });
        }

        //***************************************************************************

    }
}
