/*
 * Runs App's navigation routes for listing and opening interactive designs and presentations, and
 * also the licence wrapper, against files created for each test. The constructor points
 * HostEnv.DataRoot and App's directories at a fresh temporary root, clears Host.Output and
 * initializes MXContainer with a new App. It then registers a Capture view per name, so a test can
 * navigate and then read the model its route produced. Doc and Archive write inputs into
 * App.documentDir before navigating, and Dispose deletes the root afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using ICSharpCode.SharpZipLib.Zip;
using IxsaLin;
using MonoCross;
using MonoCross.Navigation;
using ProPresenter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of parts 001 and 003, each reached through App's routes on files made in a fresh data root.
    /// One class, so the tests (which share App's static state) run one after another.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Set on archives built with encrypted true; the unencrypted-archive test expects an
        /// archive without it to be refused.
        /// </summary>
        const string Password = "COMPANION_ARCHIVE_PASSWORD";

        /// <summary>
        /// Records the model the container last passed to SetModel; Model stays null for a view
        /// that was never shown, which several tests assert.
        /// </summary>
        class Capture : IMXView
        {
            public object Model;

            public void SetModel(object model)
            {
                Model = model;
            }
        }

        readonly string root;
        readonly Dictionary<string, Capture> views = new Dictionary<string, Capture>();

        /// <summary>
        /// The GUID in "N" format gives 32 hex digits without dashes, so every test gets its own
        /// root and no file from one test shows up in another's listing. App's static fields are
        /// assigned again here because they outlive a single test.
        /// </summary>
        public JobTests()
        {
            root = Path.Combine(Path.GetTempPath(), "jobtests-" + Guid.NewGuid().ToString("N"));
            HostEnv.DataRoot = root;
            Host.Output.Clear();
            App.libraryDir = Path.Combine(root, "cache", "Library");
            App.regDir = Path.Combine(root, "files", "Reg");
            App._lastcontext = new Android.App.Activity();
            MXContainer.Initialize(new App());
            View<InteractiveDesignList>("list");
            View<InteractiveDesign>("design");
            View<PresentationList>("presentations");
            View<PresentationItem>("GALLERY");
            View<PresentationItem>("PDF");
            View<PresentationItem>("VIDEO");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Only GALLERY, PDF and VIDEO register under their own view key, so one PresentationItem
        /// type can be shown three ways; any other name registers with the empty key and serves
        /// only as the lookup name in views.
        /// </summary>
        void View<T>(string name)
        {
            var view = new Capture();
            views[name] = view;
            MXContainer.AddView<T>(view, name == "GALLERY" || name == "PDF" || name == "VIDEO" ? name : "");
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered name, and returns null for a reference
        /// type whose view got no model.
        /// </summary>
        T Shown<T>(string name)
        {
            return (T)views[name].Model;
        }

        static string Doc(string name, string text = "x")
        {
            string path = Path.Combine(App.documentDir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Each entry's content is its own name in UTF-8, except names ending in layout.xml, which
        /// get Layout; "Garden/Layer1.png" thus holds 17 bytes of text, not an image. The password
        /// is set before the first entry, so every entry of an encrypted archive is encrypted.
        /// </summary>
        static void Archive(string path, bool encrypted, params string[] names)
        {
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                if (encrypted)
                    zip.Password = Password;
                foreach (string name in names)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] data = Encoding.UTF8.GetBytes(name.EndsWith("layout.xml") ? Layout : name);
                    zip.Write(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// One background and one item; OpenDesign expects objectid 7 and height 40 to come back as
        /// the floats 7f and 40f.
        /// </summary>
        const string Layout = "<Design><Background image=\"Layer1.png\" />" +
            "<Item image=\"Items/rose.png\" x=\"10\" y=\"20\" width=\"30\" height=\"40\" angle=\"0\" ispattern=\"0\" ishidden=\"0\" islocked=\"0\" pictureindex=\"0\" var1=\"0\" var2=\"\" objectid=\"7\" common=\"Rose\" botanical=\"Rosa\" spanish=\"Rosa\" /></Design>";

        /// <summary>
        /// The design and NEW tests need this favourites archive; without it a new design can't be
        /// created.
        /// </summary>
        static void Favorites()
        {
            Archive(Path.Combine(App.documentDir, "Favorites.plcf"), true, "Favorites/layout.xml", "Favorites/Layer1.png", "Favorites/FavoriteObjects.db");
        }

        bool Printed(string start)
        {
            return Host.Output.Any(l => l.StartsWith("[dialog] " + start));
        }

        [Fact]
        public void ListDesigns()
        {
            Doc("Garden.plcd");
            Doc("Patio.PLCD");
            Doc("Favorites.plcf");
            Doc("notes.txt");

            // Only the .plcd files are listed, matched without regard to case (Patio.PLCD counts),
            // with the extension dropped from the title; the order isn't asserted, hence the
            // OrderBy.
            MXContainer.Navigate("InteractiveDesigns");

            Assert.True(MXContainer.bValidNavigate);
            var list = Shown<InteractiveDesignList>("list");
            Assert.Equal(new[] { "Garden", "Patio" }, list.Select(d => d.Title).OrderBy(t => t));
        }

        [Fact]
        public void ListPresentations()
        {
            Doc("tour.mp4");
            Doc("brochure.pdf");
            Doc("Garden.plcd");

            MXContainer.Navigate("Presentations");

            var list = Shown<PresentationList>("presentations");
            Assert.Equal(2, list.Count);
            Assert.Contains(list, p => p.PresentationName == "tour.mp4" && p.TypeOfPresentation == PresentionType.Movie);
            Assert.Contains(list, p => p.PresentationName == "brochure.pdf" && p.TypeOfPresentation == PresentionType.PDF);
        }

        [Fact]
        public void OpenPresentation()
        {
            // Besides skip.txt, the archive carries an entry whose path climbs out of its folder;
            // the asserts expect only info.xml and page1.png as items and no escaped.png under
            // root.
            Archive(Path.Combine(App.documentDir, "show.plcp"), true, "Show/page1.png", "Show/info.xml", "Show/skip.txt", "../escaped.png");

            MXContainer.Navigate("Presentation/show.plcp");

            var item = Shown<PresentationItem>("GALLERY");
            Assert.Equal(PresentionType.ImageGallery, item.TypeOfPresentation);
            Assert.Equal(new[] { "info.xml", "page1.png" }, item.Items.Select(Path.GetFileName).OrderBy(n => n));
            Assert.False(File.Exists(Path.Combine(root, "escaped.png")));

            Doc("brochure.pdf");
            MXContainer.Navigate("Presentation/brochure.pdf");
            Assert.Equal(PresentionType.PDF, Shown<PresentationItem>("PDF").TypeOfPresentation);

            Doc("tour.mp4");
            MXContainer.Navigate("Presentation/tour.mp4");
            Assert.Equal(PresentionType.Movie, Shown<PresentationItem>("VIDEO").TypeOfPresentation);
            // a name that matches no file gives the empty view key
            Assert.Equal("", new PresentationItemController().Load(new Dictionary<string, string> { { "PresentationName", "gone.pdf" } }));
        }

        [Fact]
        public void OpenPresentationRefusesUnencryptedArchive()
        {
            Archive(Path.Combine(App.documentDir, "plain.plcp"), false, "Plain/page1.png");

            MXContainer.Navigate("Presentation/plain.plcp");

            // Refusal leaves the navigation invalid, the gallery view without a model and nothing
            // extracted under App.presentationDir.
            Assert.False(MXContainer.bValidNavigate);
            Assert.Null(views["GALLERY"].Model);
            Assert.False(Directory.Exists(Path.Combine(App.presentationDir, "Plain")));
        }

        [Fact]
        public void OpenDesign()
        {
            Favorites();
            Archive(Path.Combine(App.documentDir, "Garden.plcd"), true, "Garden/layout.xml", "Garden/Layer1.png", "Garden/Items/rose.png");

            MXContainer.Navigate("InteractiveDesigns/Garden.plcd");

            var design = Shown<InteractiveDesign>("design");
            Assert.Equal("Garden", design.Title);
            // The design is unpacked under App.libraryDir, which the constructor put at
            // root/cache/Library.
            Assert.Equal(Path.Combine(App.libraryDir, "Garden"), design.BaseDirectory);
            Assert.Equal("Layer1.png", design.BasePhotograph.Image);
            var item = Assert.Single(design.Items);
            Assert.Equal("rose", item.Name);
            Assert.Equal(7f, item.ObjectID);
            Assert.Equal(40f, item.Size.Height);
        }

        [Fact]
        public void OpenDamagedDesignShowsAlertAndGoesToList()
        {
            Favorites();
            Doc("Broken.plcd", "not an archive");

            MXContainer.Navigate("InteractiveDesigns/Broken.plcd");

            // Text that isn't an archive brings up the dialog, leaves the design view empty and
            // falls back to the list, where the file still appears.
            Assert.True(Printed("Invalid Design File"));
            Assert.Null(views["design"].Model);
            Assert.Equal("Broken", Assert.Single(Shown<InteractiveDesignList>("list")).Title);
        }

        [Fact]
        public void NewDesign()
        {
            Favorites();

            MXContainer.Navigate("InteractiveDesigns/NEW");

            var design = Shown<InteractiveDesign>("design");
            Assert.Equal("New Design", design.Title);
            string folder = Path.Combine(App.libraryDir, "New Design");
            // Ordinal order sorts by character code, so uppercase F (70) and L (76) come before
            // lowercase l (108).
            Assert.Equal(new[] { "FavoriteObjects.db", "Layer1.png", "layout.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void NewDesignWithoutFavoritesShowsAlertAndGoesToList()
        {
            // Without Favorites.plcf the route shows a dialog yet still navigates validly, to a
            // list that is empty because no .plcd exists.
            MXContainer.Navigate("InteractiveDesigns/NEW");

            Assert.True(Printed("Can't Create New Design"));
            Assert.Null(views["design"].Model);
            Assert.True(MXContainer.bValidNavigate);
            Assert.Empty(Shown<InteractiveDesignList>("list"));
        }

        [Fact]
        public void LicenceWrapperAgainstRefusingServer()
        {
            var lin = new MelneLin();
            MelneLin.LICENSESPRING_CHECK check;

            // Each call is checked by the text it returns; a failed activation, with a key or with
            // an empty one, leaves IsLicenseActive false at the end.
            Assert.Equal("", lin.InitializeLicenseSpring("hardware"));
            Assert.False(lin.IsLicenseActive(out check));
            Assert.Equal(MelneLin.LICENSESPRING_CHECK.LICENSE_NOT_FOUND, check);
            Assert.Contains("refused", lin.ActivateLicense("AAAA-BBBB-CCCC-DDDD"));
            Assert.Equal("Unsuccessful Activation", lin.ActivateLicense(""));
            Assert.Equal("No License Found to Deactivate", lin.DeActivateLicense(""));
            Assert.Contains("not available", lin.GetProductDetails());
            Assert.False(lin.IsLicenseActive(out check));
        }
    }
}
