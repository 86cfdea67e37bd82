/*
 * Drives the design list and the design view through MainActivity's drop-down and bar after an
 * activated start. Archives with a known layout and pictures are written into the document
 * directory, or copied in through the picked-file import, and the design is then listed, opened,
 * edited by touches and menus, saved, reopened, sent or deleted. Checks read MainActivity's static
 * views, the model and its items, file presence and contents, the printed output, and pixels of
 * drawn icons and images. A red 10x10 corner in every picture lets a check tell which way a photo
 * has turned and which icon was drawn from a thumbnail.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using Android.Graphics;
using ICSharpCode.SharpZipLib.Zip;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using SkiaSharp;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
    /// <summary>
    /// The design list and the design view (issues 6 and 7), driven from MainActivity's drop-down
    /// and bar as a user does, behind the licence check.
    /// </summary>
    public class DesignTests
    {
        /// <summary>
        /// Each archive is zipped with this password, which the program must open for any design to
        /// load.
        /// </summary>
        const string Password = "COMPANION_ARCHIVE_PASSWORD";

        /// <summary>
        /// One rose item 30x40 at (10, 20), with the given angle written into the XML.
        /// OpenDesignShowsBackgroundAndItems uses 90.
        /// </summary>
        static string Layout(float angle = 0)
        {
            return "<Design><Background image=\"Layer1.png\" />" +
                "<Item image=\"Items/rose.png\" x=\"10\" y=\"20\" width=\"30\" height=\"40\" angle=\"" + angle + "\" ispattern=\"0\" ishidden=\"0\" islocked=\"0\" pictureindex=\"0\" var1=\"0\" var2=\"\" objectid=\"7\" common=\"Rose\" botanical=\"Rosa\" spanish=\"Rosa\" /></Design>";
        }

        // A picture (green unless told) with a red 10x10 corner at the top left, so a turn can be told.
        static byte[] Png(int w, int h, string fill = "#008000")
        {
            using (var bm = new SKBitmap(w, h))
            {
                // The fill comes first and the red corner is painted over it, so pixel (5, 5) is
                // always red and a pixel outside x, y 0–9 shows the fill.
                bm.Erase(SKColor.Parse(fill));
                for (int x = 0; x < 10; x++)
                    for (int y = 0; y < 10; y++)
                        bm.SetPixel(x, y, SKColors.Red);
                return bm.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        // An archive as the controller reads it: <folder>/layout.xml, Layer1.png (200x100), Items/rose.png.
        static void Archive(string file, string folder, string layout = null)
        {
            // The background is 200x100 green and the rose 30x40 blue. The favourites database
            // entry is a single byte, so nothing here depends on prices.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(App.documentDir, file))))
            {
                zip.Password = Password;
                Put(zip, folder + "/layout.xml", Encoding.UTF8.GetBytes(layout ?? Layout()));
                Put(zip, folder + "/Layer1.png", Png(200, 100));
                Put(zip, folder + "/Items/rose.png", Png(30, 40, "#0000ff"));
                Put(zip, folder + "/FavoriteObjects.db", new byte[] { 1 });
            }
        }

        static void Put(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The start copies favourites in. With favorites set they are overwritten by a known
        /// archive, and without it the file is deleted so no favourites exist. Each design name
        /// becomes &lt;name&gt;.plcd holding folder &lt;name&gt;.
        /// </summary>
        static void Start(bool favorites = true, params string[] designs)
        {
            AppRun.Start(activated: true);
            // The start copies the favourites from the assets; ours replace them, or none are left.
            if (favorites)
            {
                Archive("Favorites.plcf", "Favorites");
            }
            else
            {
                File.Delete(Path.Combine(App.documentDir, "Favorites.plcf"));
            }
            foreach (string d in designs)
            {
                Archive(d + ".plcd", d);
            }
        }

        static void DropDown(int position)
        {
            // The drop-down is driven on the UI thread, as a user's pick would be, and Settle lets
            // the new page finish before the next step. Position 2 shows the design list.
            Host.RunOnUi(() => MainActivity._legacybar.SelectDropDown(position));
            Host.Settle();
        }

        static bool Printed(string text)
        {
            return AppRun.Output.Contains(text);
        }

        // The colour at (fx, fy) of the row's icon as drawn.
        static SKColor IconPixel(int row, float fx, float fy)
        {
            // Renders the icon view of the given list row into an RGB565 bitmap and reads the
            // colour at fractions of its width and height. It is used to tell a thumbnail icon
            // from a plain one.
            var icon = Host.Find("icon[" + row + "]");
            Bitmap bm = Bitmap.CreateBitmap(icon.Width, icon.Height, Bitmap.Config.Rgb565);
            icon.Draw(new Canvas(bm));
            using (var ms = new MemoryStream())
            {
                bm.Compress(Bitmap.CompressFormat.Png, 100, ms);
                using (var decoded = SKBitmap.Decode(ms.ToArray()))
                    return decoded.GetPixel((int)(icon.Width * fx), (int)(icon.Height * fy));
            }
        }

        [Fact]
        public void ListShowsDesignsWithoutFavorites()
        {
            Start(true, "Garden", "Patio");
            File.WriteAllBytes(Path.Combine(App.thumbnailDir, "Garden.jpg"), Png(20, 20));

            DropDown(2);

            Assert.NotNull(MainActivity.designList);
            Assert.True(Printed("Finding existing designs"));
            string dump = Host.Dump();
            Assert.Contains("\"Garden\"", dump);
            Assert.Contains("\"Patio\"", dump);
            Assert.DoesNotContain("\"Favorites\"", dump);
            // The list order is not assumed, so the row of Garden is found from the dump. Its
            // thumbnail's red corner shows at 10 % in from the top left, while Patio, without a
            // thumbnail, draws white in the middle.
            Assert.Equal(SKColors.Red, IconPixel(dump.IndexOf("Garden") < dump.IndexOf("Patio") ? 0 : 1, 0.1f, 0.1f));
            Assert.Equal(SKColors.White, IconPixel(dump.IndexOf("Garden") < dump.IndexOf("Patio") ? 1 : 0, 0.5f, 0.5f));
        }

        static InteractiveDesignActivity Open(string title)
        {
            DropDown(2);
            Host.Click(title);
            return MainActivity.designView;
        }

        [Fact]
        public void NewDesignFromFavorites()
        {
            Start();
            DropDown(2);

            // A new design is built from the favourites archive. It takes the favourites' 200-wide
            // background and gets the save action in the bar.
            Host.Menu("action_new");

            var view = MainActivity.designView;
            Assert.NotNull(view);
            Assert.Equal("New Design", view.Model.Title);
            Assert.True(File.Exists(Path.Combine(view.Model.BaseDirectory, view.Model.BasePhotograph.Image)));
            Assert.Equal(200, view.backgroundView.Width);
            Assert.Contains("action_save", Host.Dump());
        }

        [Fact]
        public void NewDesignWithoutFavoritesAlertsAndListsAgain()
        {
            Start(false, "Garden");
            DropDown(2);

            // With no favourites, the new design is refused with a dialog, and the list stays with
            // Garden on it.
            Host.Menu("action_new");

            Assert.Contains("[dialog] Can't Create New Design", AppRun.Output);
            Assert.Null(MainActivity.designView);
            Assert.NotNull(MainActivity.designList);
            Assert.Contains("\"Garden\"", Host.Dump());
        }

        [Fact]
        public void OpenDesignShowsBackgroundAndItems()
        {
            Start(true);
            // A copy of the rose with ishidden="1" is appended after the first item, giving two
            // items of which only one is shown.
            string hidden = Layout().Substring(Layout().IndexOf("<Item")).Replace("ishidden=\"0\"", "ishidden=\"1\"");
            Archive("Garden.plcd", "Garden", Layout(90).Replace("</Design>", hidden));

            var view = Open("Garden");

            Assert.NotNull(view);
            Assert.Equal("Garden", view.Model.Title);
            Assert.Equal(2, view.Model.Items.Count);
            var item = Assert.Single(view.objectViews);
            // Only the shown item gets an object view, placed at the layout's x of 10 with its 40
            // height.
            Assert.Equal(10f, item.GetX());
            Assert.Equal(40, item.Height);
            Assert.Equal(200, view.backgroundView.Width);
            string dump = Host.Dump();
            Assert.Contains("DesignObjectView", dump);
            Assert.Contains("action_rotateleft", dump);
            // The 30x40 item at (10, 20) turned a quarter about its centre lies across.
            using (var ms = new MemoryStream())
            {
                view.BuildDesignImage().Compress(Bitmap.CompressFormat.Png, 100, ms);
                using (var image = SKBitmap.Decode(ms.ToArray()))
                {
                    Assert.Equal(SKColors.Blue, image.GetPixel(7, 40));
                    Assert.NotEqual(SKColors.Blue, image.GetPixel(25, 22));
                }
            }
        }

        [Fact]
        public void OpenDesignWhoseNameEndsAnother()
        {
            // Yard's name ends MyYard and OldYard. Opening Yard must not report a bad file or
            // unpack MyYard's folder.
            Start(true, "Yard", "MyYard", "OldYard");

            var view = Open("Yard");

            Assert.DoesNotContain("[dialog] Invalid Design File", AppRun.Output);
            Assert.Equal("Yard", view.Model.Title);
            Assert.False(Directory.Exists(Path.Combine(App.libraryDir, "MyYard")));
        }

        [Fact]
        public void OpenDamagedDesignAlertsAndListsAgain()
        {
            Start(true);
            // Text saved under a design name shows in the list but cannot be opened. The failure
            // is shown in a dialog, and the list stays.
            File.WriteAllText(Path.Combine(App.documentDir, "Broken.plcd"), "not an archive");

            Open("Broken");

            Assert.Contains("[dialog] Invalid Design File", AppRun.Output);
            Assert.Null(MainActivity.designView);
            Assert.NotNull(MainActivity.designList);
            Assert.Contains("\"Broken\"", Host.Dump());
        }

        [Fact]
        public void DeleteModeAsksThenDeletesDesignAndThumbnail()
        {
            Start(true, "Garden", "Patio");
            string thumb = Path.Combine(App.thumbnailDir, "Garden.jpg");
            File.WriteAllBytes(thumb, Png(10, 10));
            DropDown(2);

            // Delete mode first warns, then a click asks by name. Yes removes both the .plcd and
            // its thumbnail and takes the row off the list, without opening anything.
            Host.Menu("action_collect");
            Assert.Contains("[dialog] ** Design List Is In Delete Mode **", AppRun.Output);
            Host.DialogButton("OK");
            Host.Click("Garden");
            Assert.Contains("[dialog] Delete: Garden?", AppRun.Output);
            Host.DialogButton("Yes");

            Assert.False(File.Exists(Path.Combine(App.documentDir, "Garden.plcd")));
            Assert.False(File.Exists(thumb));
            Assert.DoesNotContain("\"Garden\"", Host.Dump());
            Assert.Null(MainActivity.designView);
        }

        [Fact]
        public void LongPressAsksAndNoKeepsDesign()
        {
            Start(true, "Patio");
            DropDown(2);

            // A long press asks too. No keeps the file, and a later click opens the design as
            // usual.
            Host.LongClick("Patio");
            Host.DialogButton("No");
            Host.Click("Patio");

            Assert.True(File.Exists(Path.Combine(App.documentDir, "Patio.plcd")));
            Assert.Equal("Patio", MainActivity.designView.Model.Title);
        }

        [Fact]
        public void ImportFromCloudCopiesDesignIntoList()
        {
            Start(true);
            string picked = Path.Combine(AppRun.Root, "Cloud.plcd");
            // The favourites archive moved out under another name gives a valid design to pick
            // from outside the document directory.
            File.Move(Path.Combine(App.documentDir, "Favorites.plcf"), picked);
            DropDown(2);
            Assert.DoesNotContain("#toptext", Host.Dump());

            Host.PickFile(picked);
            // The picked file is copied into the document directory under its own name. A toast
            // confirms it, and it joins the list without the extension.
            Host.Menu("action_ftp2");
            Host.DialogButton("OK");

            Assert.True(File.Exists(Path.Combine(App.documentDir, "Cloud.plcd")));
            Assert.Contains("[toast] Cloud.plcd downloaded", AppRun.Output);
            Assert.Contains("\"Cloud\"", Host.Dump());
        }

        [Fact]
        public void ImportEmptyFileOverDesignKeepsIt()
        {
            Start(true, "Front Yard");
            string saved = Path.Combine(App.documentDir, "Front Yard.plcd");
            long length = new FileInfo(saved).Length;
            string picked = Path.Combine(AppRun.Root, "Front Yard.plcd");
            // An empty file with the same name as the saved design is picked, and Yes is answered
            // to the import. The saved design must keep its length and still open.
            File.WriteAllBytes(picked, new byte[0]);
            // With TipDropbox off, no tip dialog is shown before the import.
            App.Settings.TipDropbox = false;
            DropDown(2);

            Host.PickFile(picked);
            Host.Menu("action_ftp2");
            Host.DialogButton("Yes");

            Assert.Equal(length, new FileInfo(saved).Length);
            Assert.Equal("Front Yard", Open("Front Yard").Model.Title);
        }

        [Fact]
        public void ImportedFavoritesUnderOtherCaseAreUsed()
        {
            Start(false);
            // An upper-case FAVORITES.PLCF imported from outside must still be found as
            // favourites, so the new design can be built.
            Archive("FAVORITES.PLCF", "Favorites");
            string picked = Path.Combine(AppRun.Root, "FAVORITES.PLCF");
            File.Move(Path.Combine(App.documentDir, "FAVORITES.PLCF"), picked);
            App.Settings.TipDropbox = false;
            DropDown(2);

            Host.PickFile(picked);
            Host.Menu("action_ftp2");
            Host.Menu("action_new");

            Assert.Equal("New Design", MainActivity.designView.Model.Title);
        }

        [Fact]
        public void ImportRefusesOtherFiles()
        {
            Start(true);
            string picked = Path.Combine(AppRun.Root, "notes.txt");
            File.WriteAllText(picked, "x");
            App.Settings.TipDropbox = false;
            DropDown(2);

            Host.PickFile(picked);
            // A file without a design or favourites extension is refused with a dialog and not
            // copied in.
            Host.Menu("action_ftp2");

            Assert.Contains("[dialog] Not a PRO Landscape Companion Compatible File", AppRun.Output);
            Assert.False(File.Exists(Path.Combine(App.documentDir, "notes.txt")));
        }

        [Fact]
        public void MoveItemSaveAndReopen()
        {
            Start(true, "Garden");
            var view = Open("Garden");

            // The drag starts inside the rose and moves by (+50, +50), taking it from (10, 20) to
            // (60, 70), and marks the design changed.
            Host.Touch("DesignLayerView", "down", 15, 25);
            Host.Touch("DesignLayerView", "move", 65, 75);
            Host.Touch("DesignLayerView", "up", 65, 75);
            Assert.True(view.bIsDirty);
            Host.Menu("action_save");
            // Saving clears the changed flag and writes Garden's thumbnail. Leaving by drop-down 0
            // and opening again gives a new view read from the saved archive.
            Host.Click("Save Design");

            Assert.False(view.bIsDirty);
            Assert.True(File.Exists(Path.Combine(App.thumbnailDir, "Garden.jpg")));
            DropDown(0);
            var again = Open("Garden");
            Assert.NotSame(view, again);
            var item = Assert.Single(again.Model.Items);
            Assert.Equal(60f, item.Position.X);
            Assert.Equal(70f, item.Position.Y);
            Assert.Equal("Rose", item.Common);
        }

        [Fact]
        public void CommaCultureKeepsFractionalPositions()
        {
            Start(true);
            // The layout keeps "10.5" with a point. Under de-DE, where the comma is the decimal
            // mark, both reading and the saved file must keep 10.5.
            Archive("Garden.plcd", "Garden", Layout().Replace("x=\"10\"", "x=\"10.5\""));
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var view = Open("Garden");
                Assert.Equal(10.5f, Assert.Single(view.Model.Items).Position.X);
                Host.Menu("action_save");
                Host.Click("Save Design");
                DropDown(0);
                Assert.Equal(10.5f, Assert.Single(Open("Garden").Model.Items).Position.X);
            }
            finally
            {
                // Always sets en-US afterwards, whatever the culture was before, so later tests do
                // not run under de-DE.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            }
        }

        [Fact]
        public void SaveAsChecksNameThenWritesNewDesign()
        {
            Start(true, "Garden");
            Open("Garden");

            Host.Menu("action_save");
            // A "/" in the name is refused with a dialog that names it. The fixed name writes
            // Yard.plcd and retitles the open design, and Back lists Yard.
            Host.Type("Design Name:", "My/Yard");
            Host.Click("Save Design As");
            Assert.Contains("[dialog] Invalid File Name.  The name has an invalid character of: \"/\"", AppRun.Output);
            Host.DialogButton("OK");
            Host.Type("Design Name:", "Yard");
            Host.Click("Save Design As");

            Assert.True(File.Exists(Path.Combine(App.documentDir, "Yard.plcd")));
            Assert.Equal("Yard", MainActivity.designView.Model.Title);
            Host.Back();
            Assert.Contains("\"Yard\"", Host.Dump());
        }

        static InteractiveDesignActivity OpenChanged()
        {
            Start(true, "Garden");
            var view = Open("Garden");
            // Drags the rose by +10 in x, from 10 to 20, so the design is changed but not saved.
            Host.Touch("DesignLayerView", "down", 15, 25);
            Host.Touch("DesignLayerView", "move", 25, 25);
            Host.Touch("DesignLayerView", "up", 25, 25);
            return view;
        }

        [Fact]
        public void LeavingChangedDesignAsksToSave()
        {
            var view = OpenChanged();

            // Leaving a changed design asks to save first. Cancel keeps the same view open and
            // still changed.
            DropDown(1);
            Assert.Contains("Before Leaving Save?", Host.Dump());
            Host.Click("Cancel");
            Assert.Same(view, MainActivity.designView);
            Assert.True(view.bIsDirty);

            Host.Back();
            // Back asks too. No leaves without saving, so the reopened rose is still at x 10.
            Host.Click("No");
            Assert.Null(MainActivity.designView);
            Assert.Equal(10f, Assert.Single(Open("Garden").Model.Items).Position.X);
        }

        [Fact]
        public void CancelledSavePromptForgetsThePageAskedFor()
        {
            OpenChanged();
            Archive("Patio.plcd", "Patio");

            // Drop-down 3 is asked for and the prompt is dismissed with Back. A later pick of 0
            // answered No must go to 0 and not to the forgotten 3, so planView stays null.
            DropDown(3);
            Host.Back();
            DropDown(0);
            Host.Click("No");
            Assert.Null(MainActivity.planView);
            Assert.Equal(0, MainActivity._legacybar.DropDownSelectedItemPosition);

            OpenChanged();
            Archive("Patio.plcd", "Patio");
            DropDown(3);
            // Save As onto the existing Patio is cancelled at the dialog that follows. Again, a
            // later pick of 0 must not carry on to page 3.
            Host.Type("Design Name:", "Patio");
            Host.Click("Save Design As");
            Host.DialogButton("Cancel");
            DropDown(0);
            Host.Click("No");
            Assert.Null(MainActivity.planView);
            Assert.Equal(0, MainActivity._legacybar.DropDownSelectedItemPosition);
        }

        [Fact]
        public void LeavingByHomeYesSavesThenGoesOn()
        {
            var view = OpenChanged();

            // Leaving by home and choosing Save Design saves before going on, so the reopened rose
            // is at the dragged x of 20.
            Host.Menu("home");
            Host.Click("Save Design");

            Assert.Null(MainActivity.designView);
            Assert.Equal(20f, Assert.Single(Open("Garden").Model.Items).Position.X);
        }

        [Fact]
        public void LockedBackgroundStaysAndUnlockedMoves()
        {
            Start(true, "Garden");
            var view = Open("Garden");

            // While the background is locked, a drag on the photo neither moves it nor marks the
            // design changed.
            Host.Menu("action_lock");
            Host.Touch("DesignLayerView", "down", 150, 80);
            Host.Touch("DesignLayerView", "move", 160, 90);
            Assert.Equal(0f, view.backgroundView.GetX());
            Assert.False(view.bIsDirty);
            // Unlocking mid-drag continues from the last point, 160, so a move to 170 shifts the
            // background by 10. The lock toggle had shown a toast.
            Host.Menu("action_lock");
            Host.Touch("DesignLayerView", "move", 170, 100);

            Assert.Contains("[toast] Background locked", AppRun.Output);
            Assert.Equal(10f, view.backgroundView.GetX());
            Assert.True(view.bIsDirty);
        }

        [Fact]
        public void RotateBackgroundTurnsPhotoAndIsSaved()
        {
            Start(true, "Garden");
            var view = Open("Garden");

            // One right turn swaps the 200x100 photo to 100x200. Right, right, left then comes to
            // one right turn in all, which is what gets saved.
            Host.Menu("action_rotateright");
            Assert.Equal(100, view.backgroundView.Width);
            Assert.Equal(200, view.backgroundView.Height);
            Host.Menu("action_rotateright");
            Host.Menu("action_rotateleft");
            Host.Menu("action_save");
            Host.Click("Save Design");
            Host.Back();
            var again = Open("Garden");

            // Turned right once in all: the red corner is now at the top right.
            using (var bm = SKBitmap.Decode(Path.Combine(again.Model.BaseDirectory, "Layer1.png")))
            {
                Assert.Equal(100, bm.Width);
                // After a clockwise quarter turn, the red top-left corner moves to the top right
                // of the now 100-wide photo, and the top left turns green.
                Assert.Equal(SKColors.Red, bm.GetPixel(95, 5));
                Assert.Equal(SKColors.Green, bm.GetPixel(5, 5));
            }
        }

        [Fact]
        public void NewPhotoBecomesBackground()
        {
            Start(true, "Garden");
            string photo = Path.Combine(AppRun.Root, "photo.png");
            File.WriteAllBytes(photo, Png(320, 240));
            var view = Open("Garden");

            Host.PickFile(photo);
            // A picked picture becomes the background at its own 320 width and marks the design
            // changed.
            Host.Menu("action_photo");

            Assert.Equal(320, view.backgroundView.Width);
            Assert.True(view.bIsDirty);
        }

        [Fact]
        public void NewPhotoThatIsNoPictureIsRefused()
        {
            Start(true, "Garden");
            string photo = Path.Combine(AppRun.Root, "photo.txt");
            File.WriteAllText(photo, "text");
            var view = Open("Garden");

            Host.PickFile(photo);
            // A file that is not a picture is refused with a dialog. The 200-wide background
            // stays, and the design is not marked changed.
            Host.Menu("action_photo");

            Assert.Contains("[dialog] Unable to Use Photo", AppRun.Output);
            Assert.Equal(200, view.backgroundView.Width);
            Assert.False(view.bIsDirty);
        }

        [Fact]
        public void ZoomGalleryAndSettings()
        {
            Start(true, "Garden");
            var view = Open("Garden");

            // One zoom-in step scales the design layer to 1.5.
            Host.Menu("action_zoomin");
            Assert.Equal(1.5f, view.designLayer.ScaleX);

            Host.Menu("action_gallery");
            // Picking Rose from the gallery adds a second item at (85, 30) with its own view and
            // marks the design changed.
            Host.Click("Rose");
            Assert.Equal(2, view.Model.Items.Count);
            Assert.Equal(new System.Drawing.PointF(85, 30), view.Model.Items[1].Position);
            Assert.Equal(2, view.objectViews.Count);
            Assert.True(view.bIsDirty);

            // The settings dialog offers the background lock, and ticking it sets bLockBackground.
            Host.Menu("action_export");
            Assert.Contains("Lock background photograph", Host.Dump());
            Host.Click("Lock background photograph");
            Assert.True(view.bLockBackground);
        }

        [Fact]
        public void SendChoicesAndShare()
        {
            Start(true, "Garden");
            Open("Garden");
            // Images of the design go to a Designs folder under the public DCIM directory.
            string designs = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath, "Designs");

            Host.Menu("action_dxf");
            // Each send prints an "[email]" line. The last such line must name the file just sent:
            // first the JPEG image, then the .plcd design.
            Host.Click("Email Image of Design");
            Assert.True(File.Exists(Path.Combine(designs, "Garden.jpg")));
            Assert.Contains("[email]", AppRun.Output);
            Assert.Contains("Garden.jpg", AppRun.Output.Split('\n').Last(l => l.StartsWith("[email]")));

            Host.Menu("action_dxf");
            Host.Click("Email Companion Design File");
            Assert.Contains("Garden.plcd", AppRun.Output.Split('\n').Last(l => l.StartsWith("[email]")));

            Host.Menu("action_dxf");
            Host.Click("Save Image of Design to Gallery");
            Assert.True(File.Exists(Path.Combine(designs, "Garden.png")));

            // Sharing prints the share title and the full path of the saved design file.
            Host.Menu("action_ftp");
            Assert.Contains("[share] title=Share File file=" + Path.Combine(App.documentDir, "Garden.plcd"), AppRun.Output);
        }

        [Fact]
        public void ChangedDesignFileIsNotEmailed()
        {
            // A changed design is not emailed. A toast asks for a save first, and no email line is
            // printed.
            OpenChanged();

            Host.Menu("action_dxf");
            Host.Click("Email Companion Design File");

            Assert.Contains("[toast] Please Save Companion Design File Before Emailing", AppRun.Output);
            Assert.DoesNotContain("[email]", AppRun.Output);
        }

        [Fact]
        public void UnsavedDesignIsNotSentOrShared()
        {
            Start();
            DropDown(2);
            // A new design has never been saved, so both emailing and sharing are refused with
            // toasts, and no email or share line is printed.
            Host.Menu("action_new");

            Host.Menu("action_dxf");
            Host.Click("Email Companion Design File");
            Host.Menu("action_ftp");

            Assert.Contains("[toast] Please Save Companion Design File Before Emailing", AppRun.Output);
            Assert.Contains("[toast] Please Save Companion Design File Before Sharing", AppRun.Output);
            Assert.DoesNotContain("[email]", AppRun.Output);
            Assert.DoesNotContain("[share]", AppRun.Output);
        }
    }
}
