/*
 * Drives the app's start and its Account page through the simulated Android host, one job per
 * test. Each test calls Launch, which starts MainActivity through AppRun and waits until a secure
 * id appears. It then acts through Host with menus, clicks, typing, list picks, folder picks and
 * Back. It checks three things: the screen dump, the tagged lines the stubs write to AppRun.Output
 * ([dialog], [open], [email], [toast], [intent], [process]), and files under AppRun.Root together
 * with static fields of App, MainActivity and HomeViewFragment. Those statics outlive a single
 * test, which is why Launch clears sSecureID before starting.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using FluentFTP;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 4: the start and the Account page, each job driven from the launch of MainActivity.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Polls up to 40 times with a 50 ms sleep and a Host.Settle between checks, so about 2
        /// seconds at most. The final assert carries AppRun.Output as its message, so a timeout
        /// shows what the app printed.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 40 && !done(); i++)
            {
                Thread.Sleep(50);
                Host.Settle();
            }
            Assert.True(done(), AppRun.Output);
        }

        static void Launch(bool activated = false)
        {
            // The field is static, so a value left by an earlier launch would satisfy the wait at
            // once; clearing it makes WaitFor see only this launch's id.
            MainActivity.sSecureID = string.Empty;
            // activated: true is what lets BackReturnsToAccountThenExits open Presentation, which
            // OtherPagesNeedActivation shows is closed without a licence.
            AppRun.Start(activated);
            WaitFor(() => MainActivity.sSecureID != string.Empty);
        }

        static string Screen()
        {
            return Host.Dump();
        }

        static void AccountButton(string text)
        {
            // The account buttons live in the dialog that the action_device menu opens, so each
            // press opens that dialog first.
            Host.Menu("action_device");
            Host.Click(text);
        }

        static string Old(string name = "PRO Landscape Companion")
        {
            // Creates the folder under the simulated sdcard in AppRun.Root. The default name is
            // the one migration accepts; MigrateRefusesWrongFolderAndLowStorage passes another
            // name to get the refusal.
            string dir = Path.Combine(AppRun.Root, "sdcard", name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void Migrate(string folder)
        {
            // The folder is handed to Host.PickFile before the button is pressed. Advance(1000)
            // and Settle then let the work the migration schedules run before the caller checks
            // files.
            Host.PickFile(folder);
            AccountButton("Migrate Old Files");
            Host.Advance(1000);
            Host.Settle();
        }

        // Job 1: the Account page with its bar; the permissions asked for on the first start are answered and FirstRun runs.
        [Fact]
        public void LaunchShowsAccountPageAndRunsFirstRun()
        {
            Launch();

            // Checks the whole bar text: the title, the drop-down with Account selected ahead of
            // Presentation, Design and Plan, and the three action ids.
            Assert.Contains("LegacyBar #legacy_bar \"PRO Landscape Companion | drop-down: [Account] Presentation Design Plan | actions: action_help action_device action_email\"", Screen());
            Assert.IsType<HomeViewFragment>(MainActivity.homeView);
            // Camera appearing among the granted permissions shows that the first-start permission
            // request was made and answered.
            Assert.Contains(Android.Manifest.Permission.Camera, Host.Granted);
            Assert.True(App.bPermissionsRun);
            Assert.False(App.bFirstRun);
            // The id must equal the trimmed contents of the device-id file under AppRun.Root.
            Assert.Equal(File.ReadAllText(Path.Combine(AppRun.Root, "device-id")).Trim(), MainActivity.sMacID);
            // A fresh start has no licence, so the app cannot run its other pages and the Account
            // page reports Not Activated.
            Assert.False(App.bCanRun);
            Assert.Contains("License: Not Activated", Screen());
        }

        // Job 2: Presentation, Design and Plan stay closed without a licence.
        [Fact]
        public void OtherPagesNeedActivation()
        {
            Launch();

            // Indexes 1 to 3 follow the drop-down order shown in Job 1: Presentation, Design,
            // Plan. Each pick must raise the dialog and leave Account selected, and OK closes it
            // before the next pick.
            for (int page = 1; page <= 3; page++)
            {
                Host.PickItem("legacy_bar", page);
                Assert.Contains("dialog: PRO Landscape Companion Not Activated / PRO Landscape Companion must be activated before using", Screen());
                Assert.Contains("drop-down: [Account]", Screen());
                Assert.IsType<HomeViewFragment>(MainActivity.homeView);
                Host.DialogButton("OK");
            }
            // None of the locked pages ever had a fragment created.
            Assert.Null(MainActivity.presentationList);
            Assert.Null(MainActivity.designList);
            Assert.Null(MainActivity.planView);
        }

        // Job 3: the account is kept; a key is refused by the licence server and its message shown.
        [Fact]
        public void AccountDialogSavesAccountAndShowsRefusedKey()
        {
            Launch();

            Host.Menu("action_device");
            Host.Type("Name:", "Alice Green");
            Host.Type("Company:", "Green Gardens");
            Host.Type("Address 1:", "1 Main St");
            Host.Click("Save Account");
            // settings.txt holds one Key=Value line per field; the Address 1 field is stored as
            // Address1.
            Assert.Contains("Company=Green Gardens", File.ReadAllLines(Path.Combine(AppRun.Root, "settings.txt")));
            Assert.Contains("Address1=1 Main St", File.ReadAllLines(Path.Combine(AppRun.Root, "settings.txt")));
            // The account summary shows the name and the company on two lines.
            Assert.Contains("TextView \"Alice Green\\nGreen Gardens\"", Screen());

            Host.Click("Activate License");
            Host.Type("License Key:", "KEY-1234");
            Host.Click("Activate");

            // No licence server answers here, so activation is refused with that message and the
            // app stays unlicensed.
            Assert.Contains("[dialog] License Activation / License activation refused: the license server is not available / OK", AppRun.Output);
            Assert.False(App.bCanRun);
        }

        // Job 3, error paths: an empty key, and deactivating with nothing to deactivate.
        [Fact]
        public void EmptyKeyAndNothingToDeactivate()
        {
            Launch();

            AccountButton("Activate License");
            // Activate is pressed with the key field left empty.
            Host.Click("Activate");
            Assert.Contains("[dialog] License Activation / Unsuccessful Activation / OK", AppRun.Output);

            // The first dialog is closed before deactivation opens its own.
            Host.DialogButton("OK");
            AccountButton("Deactivate License");
            Assert.Contains("[dialog] License Deactivation / No License Found to Deactivate / OK", AppRun.Output);
            Assert.False(App.bCanRun);
        }

        // Job 3: the registration file goes, here and on the FTP server (FTP_SERVER).
        [Fact]
        public void DeactivateDeletesRegistrationFile()
        {
            Launch();
            // The registration file is named after the MAC id with the .plcr extension and sits in
            // App.regDir.
            string name = MainActivity.sMacID + ".plcr";
            Directory.CreateDirectory(App.regDir);
            File.WriteAllText(Path.Combine(App.regDir, name), "registration");
            // With FTP_SERVER set, the same file is uploaded to the server root so its deletion
            // there can be checked too. This test needs the setting as host:port, since it reads
            // Split(':')[1].
            string server = HostEnv.Setting("FTP_SERVER");
            FtpClient ftp = null;
            if (server != null)
            {
                ftp = new FtpClient(server.Split(':')[0], "<FTP_USER>", "<FTP_PASSWORD>", int.Parse(server.Split(':')[1]));
                ftp.Connect();
                ftp.UploadBytes(new byte[] { 1 }, "/" + name);
            }
            // Starting the counter at 3 means the later assert for 0 shows that deactivation reset
            // it.
            HomeViewFragment._retries = 3;

            AccountButton("Deactivate License");

            Assert.False(File.Exists(Path.Combine(App.regDir, name)));
            Assert.Equal(0, HomeViewFragment._retries);
            if (ftp != null)
            {
                Assert.False(ftp.FileExists("/" + name));
                ftp.Dispose();
            }
        }

        // Job 4: the user guide is copied from the assets and opened; later the help choices open the others.
        [Fact]
        public void HelpCopiesAndOpensGuides()
        {
            Launch();

            // The first press copies the guide byte for byte from the app's Assets into
            // documentDir and opens it as a PDF.
            Host.Menu("action_help");
            string guide = Path.Combine(App.documentDir, App.helpFile);
            Assert.Equal(File.ReadAllBytes(Path.Combine(HostEnv.AppDir, "Assets", App.helpFile)), File.ReadAllBytes(guide));
            Assert.Contains("[open] " + guide + " application/pdf", AppRun.Output);

            Host.Menu("action_help");
            Assert.Contains("dialog: Help", Screen());
            Host.Click("Contractor Zones Guide");
            // Choosing the zones guide from the Help dialog copies that file into documentDir as
            // well before opening it.
            string zones = Path.Combine(App.documentDir, App.helpFileContractorZones);
            Assert.True(File.Exists(zones));
            Assert.Contains("[open] " + zones + " application/pdf", AppRun.Output);
        }

        // Job 5: the feedback e-mail carries the account's name and company.
        [Fact]
        public void FeedbackEmailCarriesAccount()
        {
            Launch();
            // The account is set directly on App.Settings rather than through the dialog, so only
            // the mail composition is under test.
            App.Settings.Name = "Alice Green";
            App.Settings.Company = "Green Gardens";

            Host.Menu("action_email");

            // Single fails unless exactly one mail was composed. The Email stub writes the body's
            // line breaks as \n, which is why the expected body reads Name\nCompany\nUser ID = id.
            string mail = AppRun.Output.Split('\n').Single(l => l.StartsWith("[email]"));
            Assert.StartsWith("[email] to=feedback@designapp.example subject=PRO Landscape Companion Feedback body=Alice Green\\nGreen Gardens\\nUser ID = " + MainActivity.sSecureID, mail);
        }

        // Job 6: the old folder is picked and its files, thumbnails and symbols are copied over.
        [Fact]
        public void MigrateOldFolder()
        {
            Launch();
            string old = Old();
            File.WriteAllText(Path.Combine(old, "Yard.plcd"), "design");
            Directory.CreateDirectory(Path.Combine(old, "Thumbnails"));
            File.WriteAllText(Path.Combine(old, "Thumbnails", "Yard.jpg"), "jpg");
            // A file that is not .jpg in Thumbnails is expected to stay behind.
            File.WriteAllText(Path.Combine(old, "Thumbnails", "notes.txt"), "txt");
            Directory.CreateDirectory(Path.Combine(old, "Symbols"));
            File.WriteAllText(Path.Combine(old, "Symbols", "Oak.svg"), "svg");
            // The existing Favorites.plcf is longer than the old folder's one, and the migration
            // must leave it unchanged.
            File.WriteAllText(Path.Combine(App.documentDir, "Favorites.plcf"), "bigger than the old one");
            File.WriteAllText(Path.Combine(old, "Favorites.plcf"), "old");

            Migrate(old);

            Assert.Equal("design", File.ReadAllText(Path.Combine(App.documentDir, "Yard.plcd")));
            Assert.Equal("bigger than the old one", File.ReadAllText(Path.Combine(App.documentDir, "Favorites.plcf")));
            Assert.True(File.Exists(Path.Combine(App.thumbnailDir, "Yard.jpg")));
            Assert.False(File.Exists(Path.Combine(App.thumbnailDir, "notes.txt")));
            Assert.True(File.Exists(Path.Combine(App.symbolDir, "Oak.svg")));
            Assert.Contains("[toast] Companion Files Successfully Migrated", AppRun.Output);
        }

        // Job 6, error paths: another folder is picked; the picker is cancelled; too little free space.
        [Fact]
        public void MigrateRefusesWrongFolderAndLowStorage()
        {
            Launch();
            // A folder with any other name is refused even though it holds a design file.
            string wrong = Old("Old Designs");
            File.WriteAllText(Path.Combine(wrong, "Yard.plcd"), "design");

            Migrate(wrong);
            Assert.Contains("dialog: PRO Landscape Companion Folder Not Selected", Screen());
            // Yes opens the folder picker again, so two OPEN_DOCUMENT_TREE intents are logged: one
            // from Migrate and one from this answer.
            Host.DialogButton("Yes");
            Assert.Equal(2, AppRun.Output.Split('\n').Count(l => l.StartsWith("[intent] android.intent.action.OPEN_DOCUMENT_TREE")));
            Assert.False(File.Exists(Path.Combine(App.documentDir, "Yard.plcd")));

            string old = Old();
            using (FileStream huge = File.Create(Path.Combine(old, "Huge.plcd")))
            {
                // 10L << 40 is 10,995,116,277,760 bytes. That is far beyond free space, so the
                // low-storage warning appears and nothing is copied.
                huge.SetLength(10L << 40);
            }
            Migrate(old);
            Assert.Contains("dialog: Low on device storage space, may not be able to open or save designs / This device has only ", Screen());
            Assert.False(File.Exists(Path.Combine(App.documentDir, "Huge.plcd")));
        }

        // Job 7: back from another page returns to Account; back on Account leaves the app.
        [Fact]
        public void BackReturnsToAccountThenExits()
        {
            Launch(activated: true);
            Host.PickItem("legacy_bar", 1);
            Assert.NotNull(MainActivity.presentationList);

            // The first Back leaves Presentation and shows the Account page again.
            Host.Back();
            Assert.Contains("drop-down: [Account]", Screen());
            Assert.IsType<HomeViewFragment>(MainActivity.homeView);

            Host.Back();
            // A second Back on Account kills the process and leaves no current activity.
            Assert.Contains("[process] kill", AppRun.Output);
            Assert.Null(Host.CurrentActivity);
        }

        // Job 8: the first run puts the favourites archive from the assets into the documents; one there is kept.
        [Fact]
        public void DefaultFavoritesCopiedOnceOnFirstRun()
        {
            Launch();
            string favorites = Path.Combine(App.documentDir, "Favorites.plcf");
            // After first run the documents copy must match the Assets archive byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(HostEnv.AppDir, "Assets", "Favorites.plcf")), File.ReadAllBytes(favorites));

            File.WriteAllText(favorites, "own favourites");
            // A second call finds the file already there and keeps the edited contents.
            MainActivity.CopyDefaultFavorites();
            Assert.Equal("own favourites", File.ReadAllText(favorites));
        }
    }
}
