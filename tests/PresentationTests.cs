/*
 * Drives the presentation list as a user would, through a scripted Android host. Each test starts
 * the app with AppRun.Start, writes files into App.documentDir with Doc, and opens the list with
 * OpenList. It then presses menu actions, taps rows and answers dialogs through Host. Results are
 * read from three places: Host.Dump for the rendered screen, AppRun.Output for logged dialogs,
 * toasts, picks and opened files, and the static MainActivity.presentationList model. Row indexes
 * come from Position rather than being assumed, and Names sorts the model's names so expected
 * arrays don't depend on list order.
 */
using System.IO;
using System.Linq;
using Android;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 5, the presentation screen: MainActivity started, "Presentation" chosen in the bar's drop-down behind
    /// the licence check, and the list's jobs driven as a user would.
    /// </summary>
    public class PresentationTests
    {
        /// <summary>
        /// Writes text, "data" unless given, to a file of this name in the app's document folder
        /// and returns the full path; the content only matters where an import overwrite is
        /// checked.
        /// </summary>
        static string Doc(string name, string text = "data")
        {
            string path = Path.Combine(App.documentDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // A file somewhere else on the device, for the file picker to return.
        static string Outside(string name, string text)
        {
            // The "cloud" folder under AppRun.Root lies outside documentDir, so an import has to
            // copy a file from here; CreateDirectory does nothing when the folder already exists.
            string dir = Path.Combine(AppRun.Root, "cloud");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        static void OpenList()
        {
            // Item 1 of the action bar's drop-down is the presentation screen; whether the list is
            // actually created depends on the licence check.
            Host.PickItem("legacy_bar", 1);
        }

        static string[] Names()
        {
            // Sorting makes expected arrays alphabetical, e.g. { "plans.pdf", "tour.pdf" } after
            // an import, whatever order the model keeps.
            return MainActivity.presentationList.Model.Select(p => p.PresentationName).OrderBy(n => n).ToArray();
        }

        static int Position(string name)
        {
            // The model index is the row number Host.PickItem takes for list "0"; FindIndex gives
            // -1 when no row has that name.
            return MainActivity.presentationList.Model.FindIndex(p => p.PresentationName == name);
        }

        [Fact]
        public void Job1_PresentationListsPdfAndMp4WithTheirType()
        {
            // The files are written after start-up but before the list opens, so the listing is
            // built from these four; only the .pdf and the .MP4 should appear, so the extension
            // match ignores case.
            AppRun.Start(activated: true);
            Doc("tour.pdf");
            Doc("walk.MP4");
            Doc("notes.txt");
            Doc("garden.plcd");

            OpenList();

            string screen = Host.Dump();
            Assert.Contains("[Presentation]", screen);
            Assert.Contains("actions: action_ftp3 action_change", screen);
            Assert.Contains("#toptext \"tour.pdf\"", screen);
            Assert.Contains("#toptext \"walk.MP4\"", screen);
            // Each row shows its type as bottom text and a matching icon: PDF with PDFicon, Movie
            // with videoIconFile2.
            Assert.Contains("#bottomtext \"PDF\"", screen);
            Assert.Contains("#bottomtext \"Movie\"", screen);
            Assert.Contains("@drawable/PDFicon", screen);
            Assert.Contains("@drawable/videoIconFile2", screen);
            Assert.DoesNotContain("notes.txt", screen);
            Assert.DoesNotContain("garden.plcd", screen);
            Assert.Equal(new[] { "tour.pdf", "walk.MP4" }, Names());
        }

        [Fact]
        public void Job1_Rules_NoLicenceStaysOnAccount_EmptyFolderGivesEmptyList()
        {
            // Without activation the pick is refused: no list object is made and a "Not Activated"
            // dialog appears, which must be dismissed with OK before the next step.
            AppRun.Start(activated: false);
            Doc("tour.pdf");
            OpenList();
            Assert.Null(MainActivity.presentationList);
            Assert.Contains("Not Activated", AppRun.Output);
            Assert.DoesNotContain("tour.pdf", Host.Dump());
            Host.DialogButton("OK");

            // Setting bCanRun directly stands in for a licensed run without restarting; with the
            // only file deleted, the list opens with an empty model and no rows.
            App.bCanRun = true;
            File.Delete(Path.Combine(App.documentDir, "tour.pdf"));
            OpenList();
            Assert.NotNull(MainActivity.presentationList);
            Assert.Empty(MainActivity.presentationList.Model);
            Assert.DoesNotContain("#toptext", Host.Dump());
        }

        [Fact]
        public void Job2_TapOpensTheFileInAViewer()
        {
            AppRun.Start(activated: true);
            string pdf = Doc("tour.pdf");
            string mp4 = Doc("walk.mp4");
            OpenList();

            // Outside delete mode a tap opens the file; the logged line carries the path and a
            // MIME type chosen from the extension.
            Host.PickItem("0", Position("tour.pdf"));
            Host.PickItem("0", Position("walk.mp4"));

            Assert.Contains("[open] " + pdf + " application/pdf", AppRun.Output);
            Assert.Contains("[open] " + mp4 + " video/mp4", AppRun.Output);
            Assert.True(File.Exists(pdf));
        }

        [Fact]
        public void Job3_DeleteModeThenTapYesRemovesFileAndRow()
        {
            AppRun.Start(activated: true);
            string pdf = Doc("tour.pdf");
            Doc("walk.mp4");
            OpenList();

            // action_change announces delete mode in a dialog; after OK, the next tap asks to
            // delete instead of opening.
            Host.Menu("action_change");
            Assert.Contains("[dialog] ** Presentation List Is In Delete Mode **", AppRun.Output);
            Host.DialogButton("OK");
            Host.PickItem("0", Position("tour.pdf"));
            Assert.Contains("[dialog] Delete: tour.pdf? / Do you want to permanently delete: tour.pdf? / Yes, No", AppRun.Output);
            Host.DialogButton("Yes");

            // Yes removes both the file and its row, and that tap opens no viewer.
            Assert.False(File.Exists(pdf));
            Assert.Equal(new[] { "walk.mp4" }, Names());
            Assert.DoesNotContain("tour.pdf\"", Host.Dump());
            Assert.DoesNotContain("[open]", AppRun.Output);
        }

        [Fact]
        public void Job3_Rules_NoKeepsFile_DeleteModeLastsOneTap_LongPressDeletes()
        {
            AppRun.Start(activated: true);
            string pdf = Doc("tour.pdf");
            string mp4 = Doc("walk.mp4");
            OpenList();

            Host.Menu("action_change");
            Host.DialogButton("OK");
            Host.PickItem("0", Position("tour.pdf"));
            // No keeps the file and also ends delete mode, which the next tap proves by opening
            // the file.
            Host.DialogButton("No");
            Assert.True(File.Exists(pdf));

            // delete mode is over: the next tap opens the file
            Host.PickItem("0", Position("tour.pdf"));
            Assert.Contains("[open] " + pdf, AppRun.Output);

            // A long press asks to delete without delete mode; No keeps the file, and a second
            // long press with Yes removes only that file.
            Host.LongPickItem("0", Position("walk.mp4"));
            Assert.Contains("[dialog] Delete: walk.mp4?", AppRun.Output);
            Host.DialogButton("No");
            Assert.True(File.Exists(mp4));

            Host.LongPickItem("0", Position("walk.mp4"));
            Host.DialogButton("Yes");
            Assert.False(File.Exists(mp4));
            Assert.True(File.Exists(pdf));
            Assert.Equal(new[] { "tour.pdf" }, Names());
        }

        [Fact]
        public void Job3_Rules_ListStoppedAndStartedAgainAsksOnce()
        {
            AppRun.Start(activated: true);
            Doc("tour.pdf");
            OpenList();
            var list = MainActivity.presentationList;
            // Stop and start run on the UI thread as a lifecycle change would; Assert.Single fails
            // if the long press afterwards produces the delete dialog more than once.
            Host.RunOnUi(() => { list.OnStop(); list.OnStart(); });

            Host.LongPickItem("0", Position("tour.pdf"));

            Assert.Single(AppRun.Output.Split('\n'), l => l.StartsWith("[dialog] Delete: tour.pdf?"));
        }

        [Fact]
        public void Job4_ImportFromCloudCopiesPickedFileAndTurnOffTipPersists()
        {
            AppRun.Start(activated: true);
            Doc("tour.pdf");
            OpenList();

            // PickFile queues what the picker will return, so it is set before the menu press that
            // starts the import.
            Host.PickFile(Outside("plans.pdf", "new pdf"));
            Host.Menu("action_ftp3");
            // The first import shows a tip dialog; Turn Off Tip goes on to the picker and saves
            // the choice.
            Assert.Contains("Dropbox, GoogleDrive, OneDrive", Host.Dump());
            Host.DialogButton("Turn Off Tip");
            // Settle lets the queued copy and list refresh finish before anything is checked.
            Host.Settle();

            Assert.Equal("new pdf", File.ReadAllText(Path.Combine(App.documentDir, "plans.pdf")));
            Assert.Equal(new[] { "plans.pdf", "tour.pdf" }, Names());
            Assert.Contains("#toptext \"plans.pdf\"", Host.Dump());
            Assert.Contains("[toast] plans.pdf downloaded...", AppRun.Output);
            // The choice persists in settings.txt under AppRun.Root as TipDropbox=False.
            Assert.Contains("TipDropbox=False", File.ReadAllLines(Path.Combine(AppRun.Root, "settings.txt")));

            // the tip stays off: the picker comes at once
            Host.PickFile(Outside("film.mp4", "movie"));
            Host.Menu("action_ftp3");
            Host.Settle();
            // No dialog in the dump means the tip was skipped and the picker came at once.
            Assert.DoesNotContain("dialog:", Host.Dump());
            Assert.True(File.Exists(Path.Combine(App.documentDir, "film.mp4")));
            Assert.Contains("#toptext \"film.mp4\"", Host.Dump());
        }

        [Fact]
        public void Job4_Rules_OkKeepsTip_OtherTypeRefused_ExistingNameAsks_UnreadableFails()
        {
            AppRun.Start(activated: true);
            string old = Doc("tour.pdf", "the old, longer content");
            OpenList();

            // OK leaves the tip on; a cancelled pick copies nothing
            Host.Menu("action_ftp3");
            // OK dismisses the tip while keeping it on; no file is queued, so the pick is logged
            // as cancelled. TipDropbox is then cleared directly so later imports skip the tip.
            Host.DialogButton("OK");
            Host.Settle();
            Assert.Contains("[pick] Select a PDF or MP4 File -> cancelled", AppRun.Output);
            Assert.True(App.Settings.TipDropbox);
            App.Settings.TipDropbox = false;

            // A .doc is refused with a dialog, and nothing is copied.
            Host.PickFile(Outside("letter.doc", "doc"));
            Host.Menu("action_ftp3");
            Host.Settle();
            Assert.Contains("[dialog] Not a PRO Landscape Companion Compatible File / You can download a .mp4 video or a .pdf file.", AppRun.Output);
            Assert.False(File.Exists(Path.Combine(App.documentDir, "letter.doc")));
            Host.DialogButton("OK");

            // A picked name that already exists asks first; No leaves the old content untouched.
            Host.PickFile(Outside("tour.pdf", "new"));
            Host.Menu("action_ftp3");
            Host.Settle();
            Assert.Contains("[dialog] Overwrite Existing File? / tour.pdf already exists on device, overwrite? / Yes, No", AppRun.Output);
            Host.DialogButton("No");
            Assert.Equal("the old, longer content", File.ReadAllText(old));

            Host.PickFile(Outside("tour.pdf", "new"));
            Host.Menu("action_ftp3");
            Host.Settle();
            Host.DialogButton("Yes");
            Host.Settle();
            // The old content is longer than "new", so reading back exactly "new" shows the whole
            // file was replaced, not just its start.
            Assert.Equal("new", File.ReadAllText(old));
            Assert.Equal(new[] { "tour.pdf" }, Names());

            // gone.pdf is never created, so the copy fails with a toast and the list is unchanged.
            Host.PickFile(Path.Combine(AppRun.Root, "cloud", "gone.pdf"));
            Host.Menu("action_ftp3");
            Host.Settle();
            Assert.Contains("[toast] Unable to download file, please try again", AppRun.Output);
            Assert.Equal(new[] { "tour.pdf" }, Names());

            // the same under the name of a file on the device: Yes, then the read fails
            Host.PickFile(Path.Combine(AppRun.Root, "gone", "tour.pdf"));
            // The path doesn't exist but its name matches tour.pdf, so the overwrite prompt comes
            // first; after Yes the failed read gives the second toast (the count of 2 includes the
            // earlier one), logs no error and leaves the file as "new".
            Host.Menu("action_ftp3");
            Host.Settle();
            Host.DialogButton("Yes");
            Host.Settle();
            Assert.DoesNotContain("[error]", AppRun.Output);
            Assert.Equal(2, AppRun.Output.Split('\n').Count(l => l == "[toast] Unable to download file, please try again"));
            Assert.Equal("new", File.ReadAllText(old));
        }
    }
}
