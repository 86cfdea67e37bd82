/*
 * The Account page: it builds a plain vertical page of three text lines, registers itself as
 * MainActivity.homeView while started, and on the first start either runs FirstRun on a worker
 * thread or asks for the missing permissions. FirstRun seeds favourites, reads the device ids,
 * starts licensing and ends in CheckLicence, which sets App.bCanRun and the licence text and then
 * refreshes the page. The licence wrapper and the licence text are static, so every instance
 * shares them and dialogs opened later show the last answer. AccountDialog and LicenseKeyDialog
 * edit settings and drive licence actions, each re-running CheckLicence after a change;
 * PresentHelpOptions opens the bundled help PDFs.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Dialog;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxsaLin;
using MonoCross.Droid;
using ProPresenter;
using Path = System.IO.Path;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The Account page, view of the "HomeView" route. It shows the account and the licence
    /// state, and it is where licensing starts: FirstRun asks the licence wrapper, and only a valid
    /// licence lets the other pages open (App.bCanRun).
    /// </summary>
    public class HomeViewFragment : MXFragmentView<HomeInfo>
    {
        public static int _retries = 0;
        public static int _daysleft = 0;

        /// <summary>
        /// Static, so the state and the wrapper outlive a recreated fragment; the text stays "Not
        /// Activated" until CheckLicence or a failed initialisation replaces it.
        /// </summary>
        private static MelneLin licence = new MelneLin();
        private static string sLicenceState = "Not Activated";

        /// <summary>
        /// Null until OnCreateView runs; ShowAccountState returns early while they are null, so a
        /// call before the view exists does nothing.
        /// </summary>
        private TextView tvAccount = null;
        private TextView tvLicence = null;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            LinearLayout layout = new LinearLayout(container.Context);
            layout.Orientation = Orientation.Vertical;
            layout.SetBackgroundColor(Color.White);

            // TextView.TextSize is in scaled pixels, so the title is 28sp and the two lines below
            // it are 18sp.
            AddLine(layout, 28.0f).Text = "PRO Landscape Companion";
            tvAccount = AddLine(layout, 18.0f);
            tvLicence = AddLine(layout, 18.0f);

            return layout;
        }

        /// <summary>
        /// A centred black text line added to the page.
        /// </summary>
        private static TextView AddLine(LinearLayout layout, float fSize)
        {
            TextView tv = new TextView(layout.Context);
            tv.TextSize = fSize;
            tv.SetTextColor(Color.Black);
            tv.Gravity = GravityFlags.Center;
            layout.AddView(tv);
            return tv;
        }

        public override void OnStart()
        {
            base.OnStart();

            MainActivity.homeView = this;
            MainActivity._legacybar.Title = "PRO Landscape Companion";
            MainActivity.SetHomeViewBar();

            ShowAccountState();

            // The first start asks for the permissions that are missing; their answer runs
            // FirstRun (MainActivity.OnRequestPermissionsResult). When all are held already
            // nothing is asked, so FirstRun runs from here.
            if (App.bFirstRun && !App.bPermissionsRun)
            {
                // Camera is needed on every version; from API 33 on only it is checked, below 33
                // the two storage permissions must be held as well, so on API 30 all three must be
                // granted for FirstRun to start from here.
                bool bHeld = Activity.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted;
                if ((int)Build.VERSION.SdkInt < 33)
                {
                    bHeld = bHeld && Activity.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted &&
                        Activity.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted;
                }
                if (bHeld)
                {
                    // Set before queuing, so a second OnStart before FirstRun has cleared
                    // App.bFirstRun does not queue it twice.
                    App.bPermissionsRun = true;
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            // Any exception from FirstRun is caught here; an unhandled exception
                            // on a thread-pool thread would end the process.
                            FirstRun();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                else
                {
                    // The permission request is started on the UI thread; FirstRun then follows
                    // from the permission answer, not from here.
                    Activity.RunOnUiThread(async () =>
                    {
                        await MainActivity.GetPermissionFirst();
                    });
                }
            }
        }

        public override void OnStop()
        {
            // Cleared only if it still points to this instance, so a newer page that already
            // registered itself is not unset by an older one stopping.
            if (MainActivity.homeView == this)
            {
                MainActivity.homeView = null;
            }
            base.OnStop();
        }

        public override void Render()
        {
        }

        /// <summary>
        /// Shows the account name and company and the licence state on the page.
        /// </summary>
        private void ShowAccountState()
        {
            if (Activity == null || tvAccount == null)
                return;

            // FirstRun reaches here on a worker thread through CheckLicence, so the views are only
            // touched on the UI thread; the settings are read again each time so a saved account
            // shows at once.
            Activity.RunOnUiThread(() =>
            {
                App.Settings.Read();
                string sAccount = App.Settings.Name;
                // The company goes on a second line only when it is set; with no company the line
                // shows the name alone.
                if (!string.IsNullOrEmpty(App.Settings.Company))
                    sAccount += System.Environment.NewLine + App.Settings.Company;
                tvAccount.Text = sAccount;
                tvLicence.Text = "License: " + sLicenceState;
            });
        }

        /// <summary>
        /// Runs once after the first permission answer: seeds the default favourites, then starts
        /// licensing with the device id and checks the licence. Called on a worker thread.
        /// </summary>
        public void FirstRun()
        {
            // Cleared first, so the OnStart guard no longer passes once this has begun.
            App.bFirstRun = false;

            MainActivity.CopyDefaultFavorites();

            // The MAC id feeds licence initialisation here and is shown as the Device ID in
            // AccountDialog; until FirstRun has run that caption has no id.
            MainActivity.sMacID = App.GetMACID((Activity)App._lastcontext, true);
            MainActivity.sSecureID = licence.GetDeviceID();

            string sError = licence.InitializeLicenseSpring(MainActivity.sMacID);
            if (!string.IsNullOrEmpty(sError))
            {
                sLicenceState = sError;
            }

            CheckLicence();
        }

        /// <summary>
        /// Asks the licence wrapper; App.bCanRun follows its answer.
        /// </summary>
        private void CheckLicence()
        {
            MelneLin.LICENSESPRING_CHECK check;
            bool bActive = licence.IsLicenseActive(out check);

            // Both must hold: a licence that is active but answers LICENSE_PAST7DAYSCHECK leaves
            // bCanRun false and shows the seven-day message.
            App.bCanRun = bActive && check == MelneLin.LICENSESPRING_CHECK.LICENSE_VALID;

            // Every branch sets the text, so any message set by FirstRun is replaced; an unlisted
            // answer shows its enum name in brackets.
            if (App.bCanRun)
                sLicenceState = "Activated";
            else if (check == MelneLin.LICENSESPRING_CHECK.LICENSE_NOT_FOUND)
                sLicenceState = "Not Activated";
            else if (check == MelneLin.LICENSESPRING_CHECK.LICENSE_PAST7DAYSCHECK)
                sLicenceState = "Not checked for more than 7 days, please connect";
            else if (check == MelneLin.LICENSESPRING_CHECK.LICENSE_NOT_ACTIVE)
                sLicenceState = "Not Active";
            else
                sLicenceState = "Not Activated (" + check.ToString() + ")";

            // Refreshes the page so the new state is seen without restarting the fragment.
            ShowAccountState();
        }

        /// <summary>
        /// The account dialog: the account fields (saved to the settings), the licence state, and
        /// the licence actions activate, product details and deactivate.
        /// </summary>
        public void AccountDialog()
        {
            App.Settings.Read();

            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);

            Section sectAccount = new Section("Account");
            EntryElement eName = new EntryElement("Name:", App.Settings.Name, 17);
            EntryElement eCompany = new EntryElement("Company:", App.Settings.Company, 17);
            EntryElement eAddress1 = new EntryElement("Address 1:", App.Settings.Address1, 17);
            EntryElement eAddress2 = new EntryElement("Address 2:", App.Settings.Address2, 17);
            EntryElement eCity = new EntryElement("City:", App.Settings.City, 17);
            EntryElement eState = new EntryElement("State:", App.Settings.State, 17);
            EntryElement eZip = new EntryElement("Zip:", App.Settings.Zip, 17);
            EntryElement ePhone = new EntryElement("Phone:", App.Settings.Phone, 17);
            EntryElement eSalesperson = new EntryElement("Salesperson:", App.Settings.Salesperson, 17);
            sectAccount.Add(eName);
            sectAccount.Add(eCompany);
            sectAccount.Add(eAddress1);
            sectAccount.Add(eAddress2);
            sectAccount.Add(eCity);
            sectAccount.Add(eState);
            sectAccount.Add(eZip);
            sectAccount.Add(ePhone);
            sectAccount.Add(eSalesperson);

            // All nine fields are copied back, then Write persists them, then the page is
            // refreshed from the settings.
            ButtonElement saveButton = new ButtonElement("Save Account", (o, e) =>
            {
                App.Settings.Name = eName.Value;
                App.Settings.Company = eCompany.Value;
                App.Settings.Address1 = eAddress1.Value;
                App.Settings.Address2 = eAddress2.Value;
                App.Settings.City = eCity.Value;
                App.Settings.State = eState.Value;
                App.Settings.Zip = eZip.Value;
                App.Settings.Phone = ePhone.Value;
                App.Settings.Salesperson = eSalesperson.Value;
                App.Settings.Write();
                ShowAccountState();
                Toast.MakeText(this.View.Context, "Account saved", ToastLength.Short).Show();
            });
            sectAccount.Add(saveButton);

            // Files of an older version: the user picks its folder, then they are copied over
            // (MainActivity.OnActivityResult, MigrateOldFiles).
            ButtonElement migrateButton = new ButtonElement("Migrate Old Files", (o, e) =>
            {
                // The dialog is closed first so the folder browser opens over the page, not over
                // the dialog.
                dialog.Dismiss();
                MainActivity.StartBrowser();
            });
            sectAccount.Add(migrateButton);

            // The caption holds the licence text as it was when the dialog opened; it is not
            // updated while the dialog stays open.
            Section sectLicence = new Section("License: " + sLicenceState + "   Device ID: " + MainActivity.sMacID);

            ButtonElement activateButton = new ButtonElement("Activate License", (o, e) =>
            {
                dialog.Dismiss();
                LicenseKeyDialog();
            });
            sectLicence.Add(activateButton);

            ButtonElement detailsButton = new ButtonElement("Product Details", (o, e) =>
            {
                string sResult = licence.GetProductDetails();
                App.ShowAlertDialog("Product Details", sResult, false);
            });
            sectLicence.Add(detailsButton);

            ButtonElement deactivateButton = new ButtonElement("Deactivate License", (o, e) =>
            {
                // Deactivation is called with an empty string; CheckLicence then recomputes
                // App.bCanRun and the text before the result is shown.
                string sResult = licence.DeActivateLicense("");
                MainActivity.DeactivatePLCRForPlus();
                CheckLicence();
                dialog.Dismiss();
                App.ShowAlertDialog("License Deactivation", sResult, false);
            });
            sectLicence.Add(deactivateButton);

            ButtonElement closeButton = new ButtonElement("Close", (o, e) =>
            {
                dialog.Dismiss();
            });
            sectLicence.Add(closeButton);

            // Both sections go into one root, so account fields and licence buttons appear in a
            // single scrolling panel.
            InteractiveDesignActivity.ShowPanelDialog(dialog, "Account", new RootElement("Account") { sectAccount, sectLicence }, Resources);
        }

        /// <summary>
        /// Takes a licence key and asks the licence server to activate it; its answer is shown.
        /// </summary>
        private void LicenseKeyDialog()
        {
            Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);

            Section sect = new Section("License: " + sLicenceState);
            EntryElement eKey = new EntryElement("License Key:", "", 17);
            eKey.Hint = "License Key";
            sect.Add(eKey);

            sect.Add(new ButtonElement("Activate", (o, e) =>
            {
                // The key is sent exactly as typed; CheckLicence runs after it, so a successful
                // activation sets App.bCanRun before the answer is shown.
                string sResult = licence.ActivateLicense(eKey.Value);
                CheckLicence();
                dialog.Dismiss();
                App.ShowAlertDialog("License Activation", sResult, false);
            }));
            sect.Add(new ButtonElement("Cancel", (o, e) =>
            {
                dialog.Dismiss();
            }));

            RootElement root = new RootElement("Activate License") { sect };
            // Built directly on a ListView instead of ShowPanelDialog, with its own title and a
            // background of alpha 235, a nearly opaque grey.
            DialogAdapter adapter = new DialogAdapter(this.View.Context, root, null);
            ListView lv = new ListView(this.View.Context);
            lv.Adapter = adapter;
            lv.SetBackgroundColor(Color.Argb(235, 200, 200, 200));

            dialog.SetTitle("Activate License");
            dialog.SetContentView(lv);
            // Cancelable, so the back key closes it without an activation attempt.
            dialog.SetCancelable(true);
            dialog.Show();
        }

        /// <summary>
        /// Offers the help documents; a choice copies its PDF from the assets into the documents
        /// folder when it is not there yet, then opens it (MainActivity.ShowHelpFile).
        /// </summary>
        public void PresentHelpOptions()
        {
            // Four labels against three files: "Cancel" has index 3, which is not below
            // files.Length, so it returns without opening anything.
            string[] items = { "User Guide", "Contractor Zones Guide", "About Contractor", "Cancel" };
            string[] files = { App.helpFile, App.helpFileContractorZones, App.helpFileContractorAbout };
            InteractiveDesignActivity.ShowListDialog(this.View.Context, "Help", items, (n) =>
            {
                if (n >= files.Length)
                    return;

                string sPath = Path.Combine(App.documentDir, files[n]);
                try
                {
                    // Copied only when missing, so a file already in the documents folder is kept
                    // as it is.
                    if (!File.Exists(sPath))
                    {
                        using (Stream input = this.Activity.Assets.Open(files[n]))
                        {
                            using (FileStream output = File.Create(sPath))
                            {
                                input.CopyTo(output);
                            }
                        }
                    }
                }
                catch
                {
                }
                // Reached even when the copy failed; the index is passed one-based, so "Contractor
                // Zones Guide" (n = 1) opens help file 2.
                MainActivity.ShowHelpFile(n + 1);
            });
        }
    }
}
