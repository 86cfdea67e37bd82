/*
 * Drives the app through Host to draw a small plan: one plant, and a property outline from two
 * taps. Each test then saves the plan under a name or leaves it untitled, and picks an entry of
 * the send dialog by index. Assertions check the log lines gathered in AppRun.Output and the files
 * written to the documents or gallery folder. The steps must run in order: draw, then SaveAs, then
 * Send, because the DXF, PDF and cloud entries refuse an unsaved plan. DxfEntities and Value turn
 * a written DXF into per-entity lists of group-code pairs, so tests can query layers, vertices and
 * counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using SkiaSharp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plan view's send dialog: the plan as image, plan file, DXF, PDF and to the cloud.
    /// </summary>
    public class ExportTests
    {
        // One plant and a property outline of two points, drawn by touch on a new plan.
        static PlanViewFragment DrawPlan()
        {
            AppRun.Start(activated: true);
            Host.PickItem("legacy_bar", 3);
            Host.Advance(1500);
            Host.Settle();
            // The plant tool's one tap places the plant at (800, 600), and the property-line
            // tool's two taps give the outline its two points.
            Host.Click("PlantOutlineV2");
            Tap(800, 600);
            Host.Click("PropertyLineV2");
            Tap(505, 503);
            Tap(705, 503);
            return MainActivity.planView;
        }

        /// <summary>
        /// A down followed by an up at the same coordinates on the plan layer, so each call is one
        /// tap with no drag between.
        /// </summary>
        static void Tap(float x, float y)
        {
            Host.Touch("LayerRelativePlanView", "down", x, y);
            Host.Touch("LayerRelativePlanView", "up", x, y);
        }

        /// <summary>
        /// After this, the typed name replaces "untitled" in mail subjects and file names, e.g.
        /// "Garden" gives Garden.plcx, Garden.dxf, Garden.pdf.
        /// </summary>
        static void SaveAs(string name)
        {
            Host.Click("ic_menu_erase[1]");
            Host.Type("Plan Name", name);
            Host.Click("Save Plan As");
        }

        // Opens the send dialog from the plan's tools and picks its entry.
        static void Send(int item)
        {
            Host.Click("Send");
            // As the tests use them, entries 0 to 7 are: email image, email plan file, save image
            // to gallery, email DXF, save DXF, email PDF, save PDF, save to cloud.
            Host.PickItem("0", item);
        }

        static string Documents(string name)
        {
            return Path.Combine(App.documentDir, name);
        }

        static string Gallery(string name)
        {
            return Path.Combine(AppRun.Root, "sdcard", "DCIM", "Plans", name);
        }

        [Fact]
        public void EmailImageAttachesJpegOfTheDrawing()
        {
            PlanViewFragment pv = DrawPlan();
            Send(0);

            string jpg = Gallery("untitled.jpg");
            // An unsaved plan uses "untitled" for the subject, the body and the gallery JPEG name.
            Assert.Contains("[email] to= subject=untitled body=untitled Plan attachments=" + jpg, AppRun.Output);
            using (SKBitmap image = SKBitmap.Decode(jpg))
            {
                // The red property line along its first edge, the plant's circle around its point.
                Android.Graphics.Point a = pv.propertyPoints[0];
                Android.Graphics.Point b = pv.propertyPoints[1];
                // Counts the columns from a.X up to b.X - 1 where any of the five rows a.Y-2 to
                // a.Y+2 is reddish, meaning red exceeds both blue and green by more than 15. This
                // needs b.X >= a.X, since a negative count makes Enumerable.Range throw. Points
                // 200 apart scan 200 columns, of which more than 40 must hit.
                int red = Enumerable.Range(a.X, b.X - a.X).Count(x => Enumerable.Range(a.Y - 2, 5).Any(y =>
                {
                    SKColor c = image.GetPixel(x, y);
                    return c.Red > c.Blue + 15 && c.Red > c.Green + 15;
                }));
                Assert.True(red > 40, "red pixels along the property line: " + red);
                Android.Graphics.Point p = pv.plantArray.Points[0];
                int ring = 0;
                // Scans the 61 pixels of the row through the plant point, from p.X-30 to p.X+30. A
                // ring crossed by that row gives green hits on both sides, hence at least two.
                for (int x = p.X - 30; x <= p.X + 30; x++)
                {
                    SKColor c = image.GetPixel(x, p.Y);
                    if (c.Green > c.Red + 30 && c.Green > 100 && c.Blue < c.Green)
                    {
                        ring++;
                    }
                }
                Assert.True(ring >= 2, "plant circle pixels: " + ring);
            }
        }

        [Fact]
        public void EmailPlanFileAttachesTheSavedPlan()
        {
            DrawPlan();
            SaveAs("Garden");
            Send(1);

            Assert.Contains("[email] to= subject=Garden body=Garden Companion Plan File attachments=" + Documents("Garden.plcx"), AppRun.Output);
            // Sending the plan file must leave no dialog open.
            Assert.DoesNotContain(Host.Dialogs, d => d.IsShowing);
        }

        [Fact]
        public void SaveImageToGalleryNumbersTakenNames()
        {
            DrawPlan();
            SaveAs("Garden");
            Send(2);
            // The second save of the same name cannot reuse Garden.png and gets the suffix 1.
            Send(2);

            Assert.Contains("[toast] Plan image \"Garden.png\" saved to gallery in folder DCIM\\Plans", AppRun.Output);
            Assert.Contains("[toast] Plan image \"Garden1.png\" saved to gallery in folder DCIM\\Plans", AppRun.Output);
            using (SKCodec png = SKCodec.Create(Gallery("Garden1.png")))
            {
                Assert.Equal(SKEncodedImageFormat.Png, png.EncodedFormat);
                Assert.True(png.Info.Width > 0 && png.Info.Height > 0);
            }
            // With Garden1.png deleted and Garden2.png kept, the next copy takes a free number.
            File.Delete(Gallery("Garden1.png"));
            File.WriteAllText(Gallery("Garden2.png"), "kept");
            Send(2);
            // The kept file is not overwritten.
            Assert.Equal("kept", File.ReadAllText(Gallery("Garden2.png")));
            // The expected name is Garden3, neither the freed Garden1 nor the taken Garden2.
            Assert.Contains("[toast] Plan image \"Garden3.png\" saved", AppRun.Output);
        }

        [Fact]
        public void DxfHoldsEachLayersShapes()
        {
            PlanViewFragment pv = DrawPlan();
            // A second property outline, started with "new shape".
            Host.Menu("action_append2");
            Tap(805, 803);
            Tap(905, 803);
            SaveAs("Garden");
            Send(4);
            Send(3);

            Assert.Contains("[toast] DXF File \"Garden.dxf\" saved to documents folder", AppRun.Output);
            Assert.Contains("[email] to= subject=Garden body=Garden Companion Plan File as DXF attachments=" + Documents("Garden.dxf"), AppRun.Output);
            List<List<KeyValuePair<int, string>>> entities = DxfEntities(File.ReadAllText(Documents("Garden.dxf")));
            // Group code 0 holds the entity type and code 8 its layer.
            List<List<KeyValuePair<int, string>>> outlines = entities.Where(e => Value(e, 0) == "LWPOLYLINE" && Value(e, 8) == "propertyline").ToList();
            Assert.Equal(2, outlines.Count);
            // Closed by repeating the first vertex, Y negated.
            Android.Graphics.Point a = pv.propertyPoints[0];
            List<string> xs = outlines[0].Where(p => p.Key == 10).Select(p => p.Value).ToList();
            List<string> ys = outlines[0].Where(p => p.Key == 20).Select(p => p.Value).ToList();
            // Group code 90 is the vertex count: two tapped points plus the repeated first vertex
            // make 3.
            Assert.Equal("3", Value(outlines[0], 90));
            // Codes 10 and 20 are the vertex X and Y, written with a ".0" suffix. A point at (505,
            // 503) would give "505.0" and "-503.0".
            Assert.Equal(new[] { a.X + ".0", (-a.Y) + ".0" }, new[] { xs[0], ys[0] });
            Assert.Equal(new[] { xs[0], ys[0] }, new[] { xs[2], ys[2] });
            Assert.Equal("3", Value(outlines[1], 90));
            List<KeyValuePair<int, string>> plant = entities.Single(e => Value(e, 0) == "CIRCLE");
            // Code 62 is the colour number and code 40 the radius.
            Assert.Equal(new[] { "plant", "86", "48.0" }, new[] { Value(plant, 8), Value(plant, 62), Value(plant, 40) });
        }

        [Fact]
        public void DxfSkipsAShapeWhosePointsWereDeleted()
        {
            DrawPlan();
            Host.Menu("action_append2");
            Tap(805, 803);
            Tap(905, 803);
            // The first outline's two points deleted in edit mode leave a leading separator.
            Host.Menu("action_draw");
            Tap(505, 503);
            Host.Menu("action_clear");
            Tap(705, 503);
            Host.Menu("action_clear");
            SaveAs("Garden");
            Send(4);

            Assert.Contains("[toast] DXF File \"Garden.dxf\" saved to documents folder", AppRun.Output);
            // Only the second outline is left to write as a polyline.
            Assert.Single(DxfEntities(File.ReadAllText(Documents("Garden.dxf"))), e => Value(e, 0) == "LWPOLYLINE");
        }

        [Fact]
        public void DxfOfANewPlanHoldsNoShapeOfTheOldOne()
        {
            DrawPlan();
            // Opens the plan chooser, declines saving, starts a new plan and confirms it, so the
            // saved DXF must hold no outline from the plan drawn before.
            Host.Click("ic_menu_undo");
            Host.DialogButton("No - Continue To Open");
            Host.Click("Start a New Plan");
            Host.DialogButton("Yes");
            SaveAs("Garden");
            Send(4);

            Assert.DoesNotContain(DxfEntities(File.ReadAllText(Documents("Garden.dxf"))), e => Value(e, 0) == "LWPOLYLINE");
        }

        [Fact]
        public void PdfPageHoldsTitleAndPlanImage()
        {
            DrawPlan();
            SaveAs("Garden");
            Send(6);
            Send(5);

            string pdf = Documents("Garden.pdf");
            Assert.Contains("[open] " + pdf + " application/pdf", AppRun.Output);
            Assert.Contains("[toast] PDF File \"Garden.pdf\" saved to documents folder", AppRun.Output);
            Assert.Contains("[email] to= subject=Garden body=Garden Companion Plan File as PDF attachments=" + pdf, AppRun.Output);
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdf);
            Assert.Equal(1, reader.NumberOfPages);
            // 612 points is the width of a US Letter page (8.5 in at 72 points per inch).
            Assert.Equal(612f, reader.GetPageSize(1).Width);
            // A PDF literal string sits in parentheses, so the title text appears as "(Garden)" in
            // the content stream.
            Assert.Contains("(Garden)", Encoding.ASCII.GetString(reader.GetPageContent(1)));
            iTextSharp.text.pdf.PdfDictionary xobjects = reader.GetPageN(1).GetAsDict(iTextSharp.text.pdf.PdfName.Resources).GetAsDict(iTextSharp.text.pdf.PdfName.Xobject);
            // Exactly one XObject resource, the plan image.
            Assert.Single(xobjects.Keys);
            reader.Close();
        }

        [Fact]
        public void SaveToCloudSharesThePlanFile()
        {
            DrawPlan();
            SaveAs("Garden");
            Send(7);
            // The cloud share line is only checked after advancing 500 and settling.
            Host.Advance(500);
            Host.Settle();

            Assert.Contains("[share] title=Share File file=" + Documents("Garden.plcx"), AppRun.Output);
        }

        [Fact]
        public void UntitledPlanIsRefused()
        {
            DrawPlan();
            Send(1);
            Send(3);
            Send(4);
            Send(5);
            Send(6);
            Send(7);
            Host.Advance(500);
            Host.Settle();

            string output = AppRun.Output;
            Assert.Contains("[toast] Please Save Companion Plan File Before Emailing as a DXF", output);
            Assert.Contains("[toast] Please Save Companion Plan File Before Saving as a DXF", output);
            Assert.Contains("[toast] Please Save Companion Plan File Before Emailing as a PDF", output);
            Assert.Contains("[toast] Please Save Companion Plan File Before Saving as a PDF", output);
            Assert.Contains("[toast] Please save Companion Plan File before uploading to Cloud", output);
            Assert.DoesNotContain("[email]", output);
            Assert.DoesNotContain("[share]", output);
            // A refused export must write no file named "untitled." into the documents folder.
            Assert.DoesNotContain(Directory.GetFiles(App.documentDir), f => Path.GetFileName(f).StartsWith("untitled."));
            Assert.DoesNotContain(Host.Dialogs, d => d.IsShowing);
        }

        [Fact]
        public void FilesThatCannotBeWrittenGiveTheirMessages()
        {
            DrawPlan();
            SaveAs("Garden");
            // A folder in the way of the DXF and the PDF.
            Directory.CreateDirectory(Documents("Garden.dxf"));
            Directory.CreateDirectory(Documents("Garden.pdf"));
            Send(4);
            Send(5);

            string output = AppRun.Output;
            // A failed DXF save logs two toasts: a general one with the full path, then the
            // DXF-specific one.
            Assert.Contains("[toast] Couldn't save plan: " + Documents("Garden.dxf"), output);
            Assert.Contains("[toast] Couldn't save DXF File \"Garden.dxf\" to documents folder", output);
            Assert.Contains("[toast] Couldn't save PDF File \"Garden.pdf\" to documents folder", output);
            // The PDF email path reports its own "Couldn't Create" message after the failed save.
            Assert.Contains("[toast] Couldn't Create PDF File \"Garden.pdf\" to Email", output);
            // No mail goes out when its attachment could not be written.
            Assert.DoesNotContain("[email]", output);
        }

        // The ENTITIES section as one list of (code, value) pairs per entity.
        static List<List<KeyValuePair<int, string>>> DxfEntities(string dxf)
        {
            // Normalising CRLF first makes the split give one entry per DXF line on either line
            // ending.
            string[] lines = dxf.Replace("\r\n", "\n").Split('\n');
            List<List<KeyValuePair<int, string>>> entities = new List<List<KeyValuePair<int, string>>>();
            bool inside = false;
            // Lines are read as code/value pairs; the loop stops when no full pair remains, so the
            // empty entry after a trailing newline is dropped.
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                // Trim allows codes padded with spaces. A non-numeric code line throws, so the
                // file must be well-formed pairs. Values are kept untrimmed and compared exactly.
                int code = int.Parse(lines[i].Trim());
                string value = lines[i + 1];
                // The "2 / ENTITIES" pair only opens the section. It is not stored, because no
                // entity list exists yet and the check below needs at least one.
                if (code == 2 && value == "ENTITIES")
                {
                    inside = true;
                }
                else if (inside && code == 0 && value == "ENDSEC")
                {
                    break;
                }
                else if (inside && code == 0)
                {
                    // Each code-0 pair starts a new entity, and the check below stores that pair
                    // as its first entry, so Value(e, 0) yields the type.
                    entities.Add(new List<KeyValuePair<int, string>>());
                }
                if (inside && entities.Count > 0)
                {
                    entities[entities.Count - 1].Add(new KeyValuePair<int, string>(code, value));
                }
            }
            return entities;
        }

        static string Value(List<KeyValuePair<int, string>> entity, int code)
        {
            // Returns only the first pair with the code, so repeated codes such as 10 and 20 need
            // Where. A missing code gives the default pair, whose Value is null.
            return entity.FirstOrDefault(p => p.Key == code).Value;
        }
    }
}
