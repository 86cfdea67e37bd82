/*
 * Exercises the design view's object features end to end. Each test starts the program past the
 * licence check and writes two password-zipped archives into the document directory: favourites
 * with a small SQLite price table, and the design "Garden" holding two roses and a lamp. It then
 * opens Garden from the design list and acts only through Host touches, menu ids, clicks, typed
 * fields and dialog buttons. Results are read from the model's items, the view's object views and
 * flags, the printed output, the view dump and pixels of the drawn design. The image-library tests
 * also need an FTP folder from the environment, and they answer one image request on a local
 * HttpListener.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Android;
using Android.Graphics;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.Sqlite;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using SkiaSharp;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>
    /// The design view's objects (issue 8): info, lock, hide, select; patterns and cut-outs;
    /// lighting; the image library from the FTP server; the proposal. Driven from MainActivity's
    /// drop-down and bar, behind the licence check.
    /// </summary>
    public class DesignObjectTests
    {
        /// <summary>
        /// Every archive these tests write is zipped with this password, so a test only gets past
        /// opening if the program opens password-protected archives.
        /// </summary>
        const string Password = "COMPANION_ARCHIVE_PASSWORD";

        /// <summary>
        /// Encodes a solid one-colour bitmap as PNG bytes through the program's own
        /// GraphicsUtility. Items, background and library images therefore have known sizes and
        /// colours that later size and pixel checks rely on.
        /// </summary>
        static byte[] Png(int w, int h, Color color)
        {
            Bitmap bm = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(w, h, color, true);
            using (var ms = new MemoryStream())
            {
                bm.Compress(Bitmap.CompressFormat.Png, 100, ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Adds one entry to the archive and writes its bytes. The password set on the stream
        /// covers it, and the caller's using finishes the archive.
        /// </summary>
        static void Put(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }

        // A SQLite file made by the statements, as bytes.
        static byte[] Db(params string[] sql)
        {
            string file = Path.Combine(Path.GetTempPath(), "objtest-" + Guid.NewGuid().ToString("N") + ".db");
            // Pooling=False makes disposing the connection really close the file, so it can be
            // read and deleted straight after. The statements run in the order given, so a CREATE
            // must come before its INSERTs.
            using (var c = new SqliteConnection("Data Source=" + file + ";Pooling=False"))
            {
                c.Open();
                foreach (string s in sql)
                {
                    var cmd = c.CreateCommand();
                    cmd.CommandText = s;
                    cmd.ExecuteNonQuery();
                }
            }
            // Read only after the connection is disposed, so the bytes are the finished database.
            // The temporary file is then removed, and only the bytes live on inside an archive.
            byte[] data = File.ReadAllBytes(file);
            File.Delete(file);
            return data;
        }

        // Favourites (with their price database) and the design "Garden": a green 200x100 photo and
        // two roses (object 7) and a lamp (object 9, a light).
        static InteractiveDesignActivity OpenGarden()
        {
            // Start resets the App and MainActivity statics and picks a fresh data root, so
            // nothing from an earlier test is left. Activated puts the run past the licence check.
            AppRun.Start(activated: true);
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(App.documentDir, "Favorites.plcf"))))
            {
                zip.Password = Password;
                Put(zip, "Favorites/layout.xml", Encoding.UTF8.GetBytes("<Design><Background image=\"Layer1.png\" /></Design>"));
                Put(zip, "Favorites/Layer1.png", Png(10, 10, Color.White));
                // The price rows feed the proposal tests: Rosa costs 12.5 per '3 gal' and the lamp
                // 40 per '12 in'. Two roses and one lamp therefore come to 25 + 40 = 65.
                Put(zip, "Favorites/FavoriteObjects.db", Db(
                    "CREATE TABLE Objects (ObjectID INTEGER, Name TEXT, Category TEXT, SubCategory TEXT, CategoryID INTEGER, SymbolID INTEGER, SymbolName TEXT, Price TEXT, Size TEXT)",
                    "INSERT INTO Objects VALUES (7, 'Rosa', 'Shrubs', 'Roses', 2, 0, '', '12.5', '3 gal')",
                    "INSERT INTO Objects VALUES (9, 'Lamp', 'Lighting', 'Path Lights', 4, 0, '', '40', '12 in')"));
            }
            // Only x is filled in per item, and every item is 30x40 at y 20. The roses cover x
            // 10–40 and 50–80 and the lamp 150–180, and the taps at (20, 30) and (160, 30) aim at
            // those boxes.
            string item = "x=\"{0}\" y=\"20\" width=\"30\" height=\"40\" angle=\"0\" ispattern=\"0\" ishidden=\"0\" islocked=\"0\" pictureindex=\"0\" var1=\"0\" var2=\"\"";
            string layout = "<Design><Background image=\"Layer1.png\" />" +
                "<Item image=\"Items/rose.png\" " + string.Format(item, 10) + " objectid=\"7\" common=\"Rose\" botanical=\"Rosa\" spanish=\"Rosa\" />" +
                "<Item image=\"Items/rose.png\" " + string.Format(item, 50) + " objectid=\"7\" common=\"Rose\" botanical=\"Rosa\" spanish=\"Rosa\" />" +
                "<Item image=\"Lights/lamp.png\" " + string.Format(item, 150) + " objectid=\"9\" common=\"Lamp\" botanical=\"Lamp\" spanish=\"Lampara\" /></Design>";
            // The background is a green 200x100 photo and the items are blue, so any blue in a
            // green area means an item, and the lighting checks can read the green channel alone.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(App.documentDir, "Garden.plcd"))))
            {
                zip.Password = Password;
                Put(zip, "Garden/layout.xml", Encoding.UTF8.GetBytes(layout));
                Put(zip, "Garden/Layer1.png", Png(200, 100, Color.Green));
                Put(zip, "Garden/Items/rose.png", Png(30, 40, Color.Blue));
                Put(zip, "Garden/Lights/lamp.png", Png(30, 40, Color.Blue));
            }
            return Reopen();
        }

        static InteractiveDesignActivity Reopen()
        {
            // Drop-down position 2 shows the design list, and Settle lets it fill before the title
            // is clicked. After a save and Back, the same steps open the saved archive again.
            Host.RunOnUi(() => MainActivity._legacybar.SelectDropDown(2));
            Host.Settle();
            Host.Click("Garden");
            return MainActivity.designView;
        }

        /// <summary>
        /// A down and an up at the same point with no move in between, which the design layer takes
        /// as selecting whatever lies under it.
        /// </summary>
        static void Tap(string view, float x, float y)
        {
            Host.Touch(view, "down", x, y);
            Host.Touch(view, "up", x, y);
        }

        // An outline point: the outline takes a finger's touch down.
        static void Point(float x, float y)
        {
            // Sends only the down, with no up. Each call adds one corner of the outline while
            // scissor mode is on.
            Host.Touch("ScissorView", "down", x, y);
        }

        static bool Printed(string text)
        {
            // Output joins every line printed since the launch. Substring checks cannot tell how
            // often a line appeared, so tests count lines themselves where that matters.
            return AppRun.Output.Contains(text);
        }

        [Fact]
        public void InfoLockHideAndUnhideSurviveSaveAndReopen()
        {
            var view = OpenGarden();
            DesignItem rose = view.Model.Items[0];

            // (20, 30) lies inside the first rose's box (x 10–40, y 20–60), so the tap selects it,
            // and the bar then offers Object Info.
            Tap("DesignLayerView", 20, 30);
            Assert.Same(rose, view.selectedView.Item);
            Assert.Contains("\"Object Info\"", Host.Dump());
            Host.Menu("action_objectinfo");
            Assert.True(Printed("Object ID: 7"));
            Host.DialogButton("OK");

            // After locking, a drag of (+40, +40) is ignored, so x stays 10 instead of 50.
            Host.Menu("action_lock2");
            Host.Touch("DesignLayerView", "down", 20, 30);
            Host.Touch("DesignLayerView", "move", 60, 70);
            Host.Touch("DesignLayerView", "up", 60, 70);
            Assert.Equal(10, rose.Position.X);

            // Hiding the selected item also clears the selection and removes its object view, and
            // with no selection the Object Info entry leaves the bar.
            Host.Menu("action_hide");
            Assert.Null(view.selectedView);
            Assert.DoesNotContain(view.objectViews, v => v.Item == rose);
            Assert.DoesNotContain("\"Object Info\"", Host.Dump());

            // Saving and reopening shows both flags were written: item 0 comes back hidden and
            // locked, and only the two shown items of three get views.
            Host.Menu("action_save");
            Host.Click("Save Design");
            Host.Back();
            view = Reopen();
            Assert.Equal(1, view.Model.Items[0].IsHidden);
            Assert.Equal(1, view.Model.Items[0].IsLocked);
            Assert.Equal(2, view.objectViews.Count);

            // The unhide list names hidden items by common name plus "(hidden)". Picking one
            // clears the flag, selects it and gives it a view again, for three views.
            Host.Menu("action_unhide");
            Assert.Contains("\"Rose (hidden)\"", Host.Dump());
            Host.Click("Rose (hidden)");
            Assert.Equal(0, view.Model.Items[0].IsHidden);
            Assert.Same(view.Model.Items[0], view.selectedView.Item);
            Assert.Equal(3, view.objectViews.Count);
        }

        [Fact]
        public void LockAndHideNeedASelectedObject()
        {
            var view = OpenGarden();

            // With nothing selected, both actions only show a toast. The sum is zero only if
            // neither flag was set on any item.
            Host.Menu("action_lock2");
            Host.Menu("action_hide");

            Assert.True(Printed("[toast] Please select an object first"));
            Assert.All(view.Model.Items, i => Assert.Equal(0, i.IsLocked + i.IsHidden));
        }

        [Fact]
        public void CutOutMadeFromOutlinedPhoto()
        {
            var view = OpenGarden();

            // Cut Out starts scissor mode, and its cancel entry appears in the bar. The four
            // points outline x 100–190, y 10–90 on the green photo, away from all three items.
            Host.Menu("action_import");
            Host.Click("Cut Out Object From Photo");
            Assert.True(view.bScissorMode);
            Assert.Contains("action_cancelpoint2", Host.Dump());
            Point(100, 10);
            Point(180, 10);
            Point(190, 90);
            Point(100, 90);
            Host.Menu("action_cancelaction");
            Host.Menu("action_cancelpoint");

            // The new item is the outline's bounding box. Its position is (100, 10) and its size
            // is 190 − 100 = 90 by 90 − 10 = 80. It is added last, making four items.
            DesignItem cut = view.Model.Items.Last();
            Assert.Equal(4, view.Model.Items.Count);
            Assert.Equal("Cutout", cut.Type);
            Assert.Equal(0, cut.IsPattern);
            Assert.Equal(new System.Drawing.PointF(100, 10), cut.Position);
            Assert.Equal(new System.Drawing.SizeF(90, 80), cut.Size);
            using (SKBitmap png = SKBitmap.Decode(Path.Combine(cut.ImageDirectory, cut.ImageFileName)))
            {
                // Cut-out pixel (60, 10) lies on design point (160, 20), inside the outline over
                // the green photo, so it is opaque, green and free of the items' blue.
                SKColor inside = png.GetPixel(60, 10);
                Assert.True(inside.Alpha == 255 && inside.Green > 100 && inside.Blue == 0);
                Assert.Equal(0, png.GetPixel(5, 75).Alpha);
            }
            // Finishing the cut-out selects the new item and leaves scissor mode, which also
            // removes the ScissorView and its cancel entry.
            Assert.Same(cut, view.selectedView.Item);
            Assert.False(view.bScissorMode);
            Assert.DoesNotContain("ScissorView", Host.Dump());
            Assert.DoesNotContain("action_cancelpoint2", Host.Dump());
        }

        [Fact]
        public void PatternClosedOnFirstPointAndOutlineErrors()
        {
            var view = OpenGarden();

            Host.Menu("action_import");
            // Without a selection, a pattern cannot start, and a dialog says so.
            Host.Click("Create Pattern From Selected Object");
            Assert.True(Printed("[dialog] No Object Selected"));
            Host.DialogButton("OK");

            Tap("DesignLayerView", 20, 30);
            Host.Menu("action_import");
            Host.Click("Create Pattern From Selected Object");
            // Two points are too few. Finishing then only shows a toast and adds nothing, so the
            // count stays 3, and the outline stays open for more points.
            Point(100, 10);
            Point(150, 10);
            Host.Menu("action_cancelpoint");
            Assert.True(Printed("[toast] The outline needs at least 3 points"));
            Assert.Equal(3, view.Model.Items.Count);

            // The third point makes a triangle, and (105, 15) lands close to the first point (100,
            // 10), which closes the outline. Its bounding box is 150 − 100 by 60 − 10 = 50x50, and
            // it is marked as a pattern.
            Point(150, 60);
            Point(105, 15);
            DesignItem pattern = view.Model.Items.Last();
            Assert.Equal(1, pattern.IsPattern);
            Assert.Equal(new System.Drawing.SizeF(50, 50), pattern.Size);

            Host.Menu("action_import");
            Host.Click("Cut Out Object From Photo");
            // All three points lie beyond the 200-wide photo, so finishing is refused with a
            // toast. Cancelling then leaves scissor mode without adding a fifth item.
            Point(300, 10);
            Point(400, 10);
            Point(400, 90);
            Host.Menu("action_cancelpoint");
            Assert.True(Printed("[toast] The outline must lie on the photo"));
            Host.Menu("action_cancelpoint2");
            Assert.True(Printed("[toast] Cancel Pattern Operation"));
            Assert.False(view.bScissorMode);
            Assert.DoesNotContain("ScissorView", Host.Dump());
            Assert.Equal(4, view.Model.Items.Count);
        }

        static SKColor PixelOfDesign(InteractiveDesignActivity view, int x, int y)
        {
            // Draws the activity's whole view onto a white 200x100 bitmap on the UI thread, then
            // round-trips it through PNG so SkiaSharp can read one pixel. Anything drawn beyond
            // 200x100 is cut off.
            Bitmap bm = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(200, 100, Color.White, true);
            Host.RunOnUi(() => view.View.Draw(new Canvas(bm)));
            using (var ms = new MemoryStream())
            {
                bm.Compress(Bitmap.CompressFormat.Png, 100, ms);
                using (SKBitmap decoded = SKBitmap.Decode(ms.ToArray()))
                {
                    return decoded.GetPixel(x, y);
                }
            }
        }

        [Fact]
        public void LightingNeedsPlusThenDarkensTheDesign()
        {
            var view = OpenGarden();

            // Without Plus, both the lighting action and the camera menu show the Plus dialog,
            // which the count of 2 confirms, and lighting mode stays off.
            Host.Menu("action_lighting");
            Host.Menu("action_camera");
            Assert.Equal(2, AppRun.Output.Split('\n').Count(l => l.StartsWith("[dialog] PRO Landscape+ Lighting")));
            Assert.False(view.bLightingMode);

            App.Settings.IsValidPlus = true;
            // (100, 80) is plain green background far from the lamp. Its green is taken before
            // lighting is on, as the baseline.
            byte green = PixelOfDesign(view, 100, 80).Green;
            Host.Menu("action_lighting");
            Assert.True(Printed("[dialog] Lighting Mode"));
            Host.DialogButton("OK");
            Assert.True(view.bLightingMode);
            // With lighting on, the background is darkened below half its green. (145, 35), just
            // left of the lamp's box (150–180), gets a red glow above 100.
            Assert.True(PixelOfDesign(view, 100, 80).Green < green / 2);
            Assert.True(PixelOfDesign(view, 145, 35).Red > 100);

            // Turning lighting off restores the exact green. The Lighting Mode dialog was printed
            // only once, on the way in, because turning it off shows none.
            Host.Menu("action_lighting");
            Assert.False(view.bLightingMode);
            Assert.Equal(green, PixelOfDesign(view, 100, 80).Green);
            Assert.Equal(1, AppRun.Output.Split('\n').Count(l => l.StartsWith("[dialog] Lighting Mode")));

            Host.Menu("action_camera");
            Host.Click("Lighting Mode");
            // 101 % is refused with a dialog, and 100 % is accepted, which turns lighting on and
            // makes the background fully black in green.
            Host.Type("Darkness (%):", "101");
            Host.Click("Apply");
            Assert.True(Printed("[dialog] Invalid Darkness"));
            Host.DialogButton("OK");
            Host.Type("Darkness (%):", "100");
            Host.Click("Apply");
            Assert.True(view.bLightingMode);
            Assert.Equal(0, PixelOfDesign(view, 100, 80).Green);
        }

        [Fact]
        public void LightGlowFollowsDragAndGoesWithHide()
        {
            var view = OpenGarden();
            App.Settings.IsValidPlus = true;
            Host.Menu("action_lighting");
            Host.DialogButton("OK");

            // Dragging from inside the lamp (x 160) by −40 moves it to x 110–140. Afterwards (185,
            // 40), near its old place, is dark and (105, 40), beside its new place, glows red.
            Host.Touch("DesignLayerView", "down", 160, 30);
            Host.Touch("DesignLayerView", "move", 120, 30);
            Host.Touch("DesignLayerView", "up", 120, 30);
            Assert.True(PixelOfDesign(view, 185, 40).Red < 50);
            Assert.True(PixelOfDesign(view, 105, 40).Red > 100);

            // The drag left the lamp selected, so hide acts on it, and its glow goes with it.
            Host.Menu("action_hide");
            Assert.True(PixelOfDesign(view, 105, 40).Red < 50);
        }

        // The FTP server's folder that .ci/run serves on 127.0.0.1 (FTP_SERVER, FTP_ROOT; README).
        sealed class FtpRoot : IDisposable
        {
            public readonly string Dir;

            public FtpRoot()
            {
                // Fails the test with this message unless FTP_ROOT names a folder and HostEnv has
                // an FTP_SERVER setting. Files written into Dir are what the program downloads.
                Dir = Environment.GetEnvironmentVariable("FTP_ROOT");
                Assert.False(string.IsNullOrEmpty(Dir) || string.IsNullOrEmpty(HostEnv.Setting("FTP_SERVER")), "start the FTP server as README says (FTP_SERVER, FTP_ROOT)");
            }

            public void Dispose()
            {
            }
        }

        static byte[] LibraryDb(string boxUrl = null)
        {
            // Two rows are under Roses, one under Hedges and one under Lighting. Boxwood's URL is
            // SQL NULL unless boxUrl is given, in which case it is quoted into the INSERT.
            return Db("CREATE TABLE Objects (ObjectID INTEGER, Name TEXT, Category TEXT, SubCategory TEXT, ImageURL TEXT)",
                "INSERT INTO Objects VALUES (101, 'Iceberg Rose', 'Shrubs', 'Roses', 'http://127.0.0.1:9/objects/101.png')",
                "INSERT INTO Objects VALUES (102, 'Peace Rose', 'Shrubs', 'Roses', NULL)",
                "INSERT INTO Objects VALUES (103, 'Boxwood', 'Shrubs', 'Hedges', " + (boxUrl == null ? "NULL" : "'" + boxUrl + "'") + ")",
                "INSERT INTO Objects VALUES (201, 'Path Light', 'Lighting', 'Path Lights', NULL)");
        }

        [Fact]
        public void ImageLibraryDownloadedThenBrowsedSearchedAndPicked()
        {
            using (var ftp = new FtpRoot())
            using (var web = new HttpListener())
            {
                // Binding to port 0 gets a free port from the system. The listener is stopped
                // again so that HttpListener can take that port for its prefix.
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
                l.Stop();
                web.Prefixes.Add(url);
                web.Start();
                // Answers exactly one request with a green 20x10 PNG. That is why the picked
                // Boxwood ends up 20x10.
                System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext c = web.GetContext();
                    byte[] png = Png(20, 10, Color.Green);
                    c.Response.OutputStream.Write(png, 0, png.Length);
                    c.Response.Close();
                });
                File.WriteAllBytes(Path.Combine(ftp.Dir, "Objects.db"), LibraryDb(url + "objects/103.png"));
                var view = OpenGarden();
                // Deleting the local copy of the library makes the present action offer the
                // download first.
                string local = Path.Combine(App.appdataDir, App.DBFile);
                File.Delete(local);

                Host.Menu("action_present");
                Assert.True(Printed("[dialog] PRO Landscape Companion / Press OK To download"));
                Host.DialogButton("OK");
                // Moves the host's clock on by 1100 and lets queued work finish before the file is
                // checked.
                Host.Advance(1100);
                Host.Settle();
                Assert.True(File.Exists(local));

                Assert.Contains("\"Lighting\"", Host.Dump());
                // The two picks lead to the Roses list, where the two rose rows give "2 results".
                Host.PickItem("HttpCatalogExplorerExpandableListView", 1);
                Host.PickItem("HttpCatalogExplorerExpandableListView", 3);
                Assert.Contains("\"2 results in Roses\"", Host.Dump());
                Host.Click("Back");

                Host.Click("HttpCatalogExplorerSearchView");
                // No row matches "tulip". Picking item 0 on the empty result grid must add
                // nothing, and Back leaves the search.
                Host.Type("Name:", "tulip");
                Host.Click("Search");
                Assert.Contains("textview1 \"No results found\"", Host.Dump());
                Host.PickItem("HttpCatalogExplorerGridView", 0);
                Host.Click("Back");

                Host.Click("HttpCatalogExplorerSearchView");
                // "box" matches only Boxwood. Picking it fetches its image from the local web
                // server and saves it under its category. The new item takes the image's size and
                // the row's id, and the explorer closes.
                Host.Type("Name:", "box");
                Host.Click("Search");
                Assert.Contains("\"1 results for search 'box'\"", Host.Dump());
                Host.PickItem("HttpCatalogExplorerGridView", 0);

                DesignItem added = view.Model.Items.Last();
                Assert.Equal("Boxwood", added.Name);
                Assert.Equal("Shrubs/Boxwood.png", added.ImageFileName);
                Assert.Equal(new System.Drawing.SizeF(20, 10), added.Size);
                Assert.True(File.Exists(Path.Combine(added.ImageDirectory, added.ImageFileName)));
                Assert.Equal(103, added.ObjectID);
                Assert.Same(added, view.selectedView.Item);
                Assert.DoesNotContain("HttpCatalogExplorer", Host.Dump());
            }
        }

        [Fact]
        public void UploadForcesDownloadAndBrokenDatabaseIsReported()
        {
            using (var ftp = new FtpRoot())
            {
                // The server copy is plain text, not a database, while a good library already sits
                // locally.
                File.WriteAllBytes(Path.Combine(ftp.Dir, "Objects.db"), Encoding.ASCII.GetBytes("not a database"));
                var view = OpenGarden();
                string local = Path.Combine(App.appdataDir, App.DBFile);
                File.WriteAllBytes(local, LibraryDb());

                // The upload action replaces the local library even though a copy exists, so the
                // local file ends up with the text bytes and no explorer opens.
                Host.Menu("action_upload");
                Assert.True(Printed("Download the current mobile image library database only if issues"));
                Host.DialogButton("OK");
                Host.Advance(1100);
                Host.Settle();
                Assert.Equal("not a database", File.ReadAllText(local));
                Assert.DoesNotContain("HttpCatalogExplorer", Host.Dump());

                // With the local library unreadable, opening the library reports that it is not
                // available instead of browsing.
                Host.Menu("action_present");
                Assert.True(Printed("[dialog] Image Library Not Available"));
            }
        }

        [Fact]
        public void DownloadedLibraryStaysWhenDesignOpens()
        {
            AppRun.Start(activated: true);
            string local = Path.Combine(App.appdataDir, App.DBFile);
            byte[] library = LibraryDb();
            File.WriteAllBytes(local, library);

            Host.RunOnUi(() => MainActivity._legacybar.SelectDropDown(2));
            Host.Settle();
            // Creating a new design must leave the library file byte for byte as it was.
            Host.Menu("action_new");

            Assert.NotNull(MainActivity.designView);
            Assert.Equal(library, File.ReadAllBytes(local));
        }

        [Fact]
        public void ProposalWithPriceNotANumberAlerts()
        {
            var view = OpenGarden();
            // Opening Garden puts the favourites' price database into appdataDir. Editing that
            // copy makes the lamp's price unreadable as a number.
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(App.appdataDir, "FavoriteObjects.db") + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = "UPDATE Objects SET Price = 'N/A' WHERE ObjectID = 9";
                cmd.ExecuteNonQuery();
            }

            // Building the proposal with that price shows an error dialog and no total.
            Host.Menu("action_append");

            Assert.True(Printed("[dialog] Problem Building Price Quote"));
            Assert.DoesNotContain("Total:", Host.Dump());
        }

        [Fact]
        public void ProposalCountsAndPricesTheShownObjects()
        {
            var view = OpenGarden();

            Host.Menu("action_append");

            string dump = Host.Dump();
            // The {0:C} formatting uses the current culture, the same as the expected strings. The
            // lines read 2 × 12.5 = 25 for the roses, 1 × 40 for the lamp, and a total of 65.
            Assert.Contains(string.Format("\"Rose: 2 - {0:C} 3 gal = {1:C}\"", 12.5, 25), dump);
            Assert.Contains(string.Format("\"Lamp: 1 - {0:C} 12 in = {0:C}\"", 40), dump);
            Assert.Contains(string.Format("\"Total: {0:C}\"", 65), dump);
            Host.Click("Exit");

            // Tapping (160, 30) selects the lamp. Once it is hidden, the proposal counts only
            // shown items, so the lamp drops out and the total falls to 25.
            Tap("DesignLayerView", 160, 30);
            Host.Menu("action_hide");
            Host.Menu("action_append");
            Assert.DoesNotContain("Lamp", Host.Dump());
            Assert.Contains(string.Format("\"Total: {0:C}\"", 25), Host.Dump());
        }
    }
}
