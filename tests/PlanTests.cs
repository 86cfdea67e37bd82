/*
 * Drives the plan-drawing fragment through simulated touches, bar menu items, clicks and dialog
 * buttons on the Host. It then checks the fragment's public fields, the files in App.documentDir
 * and settings.txt under AppRun.Root. Every test begins with OpenPlan, which starts MainActivity
 * licensed, picks bar item 3, advances the host clock 1500 ms, settles and returns
 * MainActivity.planView. Tap, Drag and DragTwice turn background coordinates into touches on
 * LayerRelativePlanView, and Points flattens a layer's point list into one comparable string.
 * Toasts and dialogs are read from AppRun.Output as lines starting "[toast]" or "[dialog]".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.Graphics;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using SkiaSharp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plan view (issue 9): drawing a garden plan by touch, its settings, saving and opening
    /// plans. Each test starts MainActivity behind the licence check and picks "Plan" in the bar.
    /// On the host's 1280x800 screen the 1000x1000 white background sits at (460, 100) of the
    /// canvas; Tap and Drag take background coordinates.
    /// </summary>
    public class PlanTests
    {
        /// <summary>
        /// Added to every background coordinate, so Tap(45, 403) touches the canvas at (505, 503).
        /// </summary>
        const int X0 = 460, Y0 = 100;

        /// <summary>
        /// Advancing the host clock 1500 ms and settling lets the bar pick take effect before
        /// MainActivity.planView is read.
        /// </summary>
        static PlanViewFragment OpenPlan()
        {
            AppRun.Start(activated: true);
            Host.PickItem("legacy_bar", 3);
            Host.Advance(1500);
            Host.Settle();
            return MainActivity.planView;
        }

        static void Tap(int x, int y)
        {
            Host.Touch("LayerRelativePlanView", "down", X0 + x, Y0 + y);
            Host.Touch("LayerRelativePlanView", "up", X0 + x, Y0 + y);
        }

        /// <summary>
        /// A single move event between down and up; the grab happens at the first point and the
        /// drop at the second.
        /// </summary>
        static void Drag(int x, int y, int toX, int toY)
        {
            Host.Touch("LayerRelativePlanView", "down", X0 + x, Y0 + y);
            Host.Touch("LayerRelativePlanView", "move", X0 + toX, Y0 + toY);
            Host.Touch("LayerRelativePlanView", "up", X0 + toX, Y0 + toY);
        }

        // The bar's line of the dump: title, drop-down and actions.
        static string Bar()
        {
            return Host.Dump().Split('\n').First(l => l.Contains("LegacyBar #legacy_bar"));
        }

        /// <summary>
        /// A null list gives "", so a layer that was never created compares the same as an empty
        /// one; the reset check after Start a New Plan relies on this.
        /// </summary>
        static string Points(List<Point> list)
        {
            return list == null ? "" : string.Join("|", list.Select(p => p.X + "," + p.Y));
        }

        /// <summary>
        /// Toasts and dialogs are checked as the newest output line, so such an assert must come
        /// right after the action that raises it.
        /// </summary>
        static string LastLine()
        {
            return AppRun.Output.Split('\n').Last();
        }

        // Saves through the main column's save icon (the second "erase" icon once the plant column is hidden).
        static void SaveAs(string name)
        {
            Host.Click("ic_menu_erase[1]");
            Host.Type("EditText", name);
            Host.Click("Save Plan As");
        }

        [Fact]
        public void PlanOpensWithCanvasToolsAndLayerBar()
        {
            PlanViewFragment pv = OpenPlan();
            string dump = Host.Dump();
            Assert.Contains("HVScrollView", dump);
            Assert.Contains("BackImageView", dump);
            Assert.Contains("@drawable/PropertyLineV2", dump);
            Assert.DoesNotContain("@drawable/ic_menu_star", dump);
            Assert.Equal(1000, pv.nBackImageWidth);
            // A fresh plan is titled untitled, with [Plan] marked in the drop-down and only
            // action_center on offer.
            Assert.Contains("\"untitled | drop-down: Account Presentation Design [Plan] | actions: action_center\"", dump);

            // The plant tool adds the star icon and its own actions and sets draw mode 5; choosing
            // the property tool swaps both.
            Host.Click("PlantOutlineV2");
            Assert.Contains("@drawable/ic_menu_star", Host.Dump());
            Assert.Contains("actions: action_draw action_draw2 action_clear action_delete action_paste action_center", Bar());
            Assert.Equal(5, pv.nDrawMode);

            Host.Click("PropertyLineV2");
            Assert.DoesNotContain("@drawable/ic_menu_star", Host.Dump());
            Assert.Contains("actions: action_draw action_draw2 action_add action_append2 action_clear action_delete action_center", Bar());

            // Clicking the selected tool again deselects it: draw mode goes back to 0 and the bar
            // keeps only action_center.
            Host.Click("PropertyLineV2");
            Assert.Equal(0, pv.nDrawMode);
            Assert.Contains("actions: action_center\"", Bar());
        }

        [Fact]
        public void TouchesDrawEachLayerPlacePlantsAndDrag()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(45, 403);
            Assert.True(pv.bIsDirty);
            Tap(245, 403);
            Drag(246, 402, 301, 451);
            // Expected points are the touched ones moved to the nearest multiple of 6, so 45,403
            // becomes 48,402. The drag grabs the second point and drops it at 301,451, which is
            // stored as 300,450.
            Assert.Equal("48,402|300,450", Points(pv.propertyPoints));

            Host.Click("HouseLineV2");
            Tap(100, 100);
            Host.Click("HardscapeV2");
            Tap(200, 100);
            Host.Click("EdgingLineV2");
            Tap(300, 100);
            // Each tool writes to its own list, so one tap per layer leaves one point in each.
            Assert.Equal("102,102", Points(pv.housePoints));
            Assert.Equal("198,102", Points(pv.paverPoints));
            Assert.Equal("300,102", Points(pv.edgingPoints));

            Host.Click("PlantOutlineV2");
            Tap(500, 500);
            Assert.Equal("498,498", Points(pv.plantArray.Points));
            // A placed symbol takes the current plant name, which is also saved to settings.txt as
            // CurrentName.
            Assert.Equal("Apple Serviceberry", pv.plantArray.Name[0]);
            Assert.Contains("CurrentName=Apple Serviceberry", File.ReadAllText(System.IO.Path.Combine(AppRun.Root, "settings.txt")));
            Drag(500, 500, 540, 560);
            Assert.Equal("540,558", Points(pv.plantArray.Points));

            // The layers draw into the plan image: the property line in red, the plant symbol in green.
            using (var ms = new MemoryStream())
            {
                pv.BuildPlanImage().Compress(Bitmap.CompressFormat.Png, 100, ms);
                using (SKBitmap img = SKBitmap.Decode(ms.ToArray()))
                {
                    // near checks the 7x7 pixels around a spot (offsets -3 to 3) for any match,
                    // allowing for anti-aliasing. (111, 414) lies on the segment from 48,402 to
                    // 300,450, since 402 + 63 × 48 / 252 = 414.
                    Func<int, int, Func<SKColor, bool>, bool> near = (x, y, f) =>
                        Enumerable.Range(-3, 7).Any(dx => Enumerable.Range(-3, 7).Any(dy => f(img.GetPixel(x + dx, y + dy))));
                    Assert.True(near(111, 414, c => c.Red > 150 && c.Green < 120 && c.Blue < 120));
                    Assert.True(near(540, 558, c => c.Green > c.Red + 30 && c.Green > c.Blue));
                    // No property line passes near (700, 700), so there is no red there.
                    Assert.False(near(700, 700, c => c.Red > 150 && c.Green < 120 && c.Blue < 120));
                }
            }
        }

        [Fact]
        public void BarActionsEditShapesAndPlants()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            // With one point, action_draw gives mode 1, and action_draw2 is refused with a toast,
            // leaving the mode unchanged.
            Host.Menu("action_draw");
            Assert.Equal(1, pv.nDrawMode);
            Host.Menu("action_draw2");
            Assert.Equal(1, pv.nDrawMode);
            Assert.Equal("[toast] Edit Mode not available if no property lines are drawn", LastLine());

            Tap(300, 102);
            Tap(300, 300);
            // Closing a shape appends a copy of its first point.
            Host.Menu("action_add");
            Assert.Equal("102,102|300,102|300,300|102,102", Points(pv.propertyPoints));
            // A new shape begins after a -1,-1 separator in the same list.
            Host.Menu("action_append2");
            Assert.Equal("[toast] Touch to start a new property line", LastLine());
            Tap(600, 600);
            Tap(702, 600);
            Tap(702, 702);
            Assert.Equal("102,102|300,102|300,300|102,102|-1,-1|600,600|702,600|702,702", Points(pv.propertyPoints));

            // This time action_draw gives mode 2, in which a tap selects a point: 702,702 is
            // selected and action_clear removes it.
            Host.Menu("action_draw");
            Assert.Equal(2, pv.nDrawMode);
            Tap(702, 702);
            Host.Menu("action_clear");
            Assert.Equal("102,102|300,102|300,300|102,102|-1,-1|600,600|702,600", Points(pv.propertyPoints));
            // Selecting a point of the second shape and confirming deletes that shape and its
            // separator, while the first shape stays closed.
            Tap(600, 600);
            Host.Menu("action_delete");
            Assert.Contains("[dialog] Delete Selected Property Shape", LastLine());
            Host.DialogButton("Yes");
            Assert.Equal("102,102|300,102|300,300|102,102", Points(pv.propertyPoints));

            Host.Click("PlantOutlineV2");
            Tap(500, 500);
            // Pasting copies the selected symbol 50 px right and down (498,498 to 548,548) and
            // selects the copy at index 1, so action_clear then removes the copy.
            Host.Menu("action_paste");
            Assert.Equal("498,498|548,548", Points(pv.plantArray.Points));
            Assert.Equal(1, pv.nSelectIndex);
            Host.Menu("action_clear");
            Assert.Equal("498,498", Points(pv.plantArray.Points));
            // Deleting plants asks once and then removes all symbols, not only the selected one.
            Host.Menu("action_delete");
            Assert.Contains("[dialog] Delete All Plant Symbols", LastLine());
            Host.DialogButton("Yes");
            Assert.Empty(pv.plantArray.Points);
        }

        [Fact]
        public void ClosingTwoShapesAgainKeepsBothClosed()
        {
            PlanViewFragment pv = OpenPlan();
            foreach (string layer in new[] { "PropertyLineV2", "HouseLineV2" })
            {
                Host.Click(layer);
                Tap(102, 102);
                Tap(300, 102);
                Tap(300, 300);
                Host.Menu("action_add");
                Host.Menu("action_append2");
                Tap(600, 600);
                Tap(702, 600);
                Tap(702, 702);
                // The second close finds the last shape already closed.
                Host.Menu("action_add");
                Host.Menu("action_add");
                // Clicking the tool again deselects it before the next layer is chosen.
                Host.Click(layer);
            }
            // Each closed shape ends with exactly one copy of its first point, in both layers.
            string closed = "102,102|300,102|300,300|102,102|-1,-1|600,600|702,600|702,702|600,600";
            Assert.Equal(closed, Points(pv.propertyPoints));
            Assert.Equal(closed, Points(pv.housePoints));
        }

        [Fact]
        public void PinchZoomsAndCenterResets()
        {
            PlanViewFragment pv = OpenPlan();
            HVScrollView hv = (HVScrollView)pv.View;
            Android.Views.View canvas = hv.GetChildAt(0);
            // Two fingers 200 px apart (400 and 600) spread to 400 px apart (300 and 700),
            // doubling the scale; the canvas then measures 2 × 1280 = 2560 px.
            Host.Touch("HVScrollView", "down", 400, 400, 600, 400);
            Host.Touch("HVScrollView", "move", 300, 400, 700, 400);
            Host.Touch("HVScrollView", "up", 300, 400, 700, 400);
            Assert.Equal(2f, hv.GetScaleFactor());
            Assert.Equal(2560, canvas.Width);
            Assert.Equal(2f, canvas.ScaleX);
            Assert.True(pv.bIsZoomed);

            // action_center brings the scale back to 1 and clears bIsZoomed.
            Host.Menu("action_center");
            Assert.Equal(1f, hv.GetScaleFactor());
            Assert.Equal(1f, canvas.ScaleX);
            Assert.False(pv.bIsZoomed);
            Assert.Equal("[toast] Drawing canvas centered and reset to 1:1 zoom", LastLine());
        }

        [Fact]
        public void SettingsArePersistedAndApplied()
        {
            PlanViewFragment pv = OpenPlan();
            // The playlist icon opens the settings dialog; each click below ticks one option, and
            // Exit Settings dismisses it with a toast.
            Host.Click("ic_menu_clear_playlist");
            Host.Click("1/32\" ( drawing size is 166' x 166' )");
            Host.Click("Snap points to 2 feet");
            Host.Click("Automatically close building and property lines");
            Host.Click("Always show line dimensions");
            Host.Click("Show metric line dimensions");
            Host.Click("Use simple symbols in smallest scale");
            Host.Click("Exit Settings");
            Assert.Equal("[toast] Settings dialog dismissed", LastLine());

            string saved = File.ReadAllText(System.IO.Path.Combine(AppRun.Root, "settings.txt"));
            // Each ticked option is saved as Name=True in settings.txt.
            foreach (string line in new[] { "Scale3=True", "Snap2=True", "CloseShape=True", "ShowText=True", "ShowMetric=True", "UseNoSVG=True" })
            {
                Assert.Contains(line, saved);
            }
            BackImageView back = (BackImageView)((LayerRelativePlanView)((HVScrollView)pv.View).GetChildAt(0)).GetChildAt(0);
            // At the 1/32" scale the background's grid size is 6.
            Assert.Equal(6, back.GridSize);

            // Snap2 puts points on a 12 px grid.
            Host.Click("PropertyLineV2");
            // On the 12 px grid, 105,100 goes to the nearest multiples, 108,96.
            Tap(105, 100);
            Assert.Equal("108,96", Points(pv.propertyPoints));
        }

        [Fact]
        public void SaveNewOpenAndDeletePlans()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Tap(300, 102);
            Host.Click("HouseLineV2");
            Tap(150, 150);
            Host.Click("HardscapeV2");
            Tap(300, 300);
            Host.Click("EdgingLineV2");
            Tap(400, 400);
            // The edging point is kept only to compare after reopening, so its snapped value isn't
            // written out here.
            string edging = Points(pv.edgingPoints);
            Host.Click("PlantOutlineV2");
            Tap(500, 500);
            Host.Click("PlantOutlineV2");
            SaveAs("garden1");
            // Saving writes name.plcx to App.documentDir as XML with the plan width, each layer's
            // points in the Points format and the symbol names; it also clears bIsDirty and puts
            // the name in the bar title.
            string file = System.IO.Path.Combine(App.documentDir, "garden1.plcx");
            string xml = File.ReadAllText(file);
            Assert.Contains("Title=\"garden1\"", xml);
            Assert.Contains("PlanWidth=\"1000\"", xml);
            Assert.Contains("propertyPoints=\"102,102|300,102\"", xml);
            Assert.Contains("symbolPoints=\"498,498\" symbolNames=\"Apple Serviceberry\"", xml);
            Assert.False(pv.bIsDirty);
            Assert.Contains("\"garden1 | drop-down", Bar());

            Host.Click("ic_menu_undo");
            // Confirming Start a New Plan empties the layers and titles the plan untitled.
            Host.Click("Start a New Plan");
            Host.DialogButton("Yes");
            Assert.Equal("", Points(pv.propertyPoints) + Points(pv.housePoints) + Points(pv.plantArray?.Points));
            Assert.Equal("untitled", pv.Title);

            Host.Click("ic_menu_undo");
            // Choosing the file in the open dialog restores every layer and the title, with a
            // toast naming the plan.
            Host.Click("garden1.plcx");
            Assert.Equal("[toast] garden1 opened", LastLine());
            Assert.Equal("102,102|300,102", Points(pv.propertyPoints));
            Assert.Equal("150,150", Points(pv.housePoints));
            Assert.Equal("300,300", Points(pv.paverPoints));
            Assert.Equal(edging, Points(pv.edgingPoints));
            Assert.Equal("498,498", Points(pv.plantArray.Points));
            Assert.Contains("\"garden1 | drop-down", Bar());

            Host.Click("ic_menu_undo");
            // Delete Plan followed by a file name asks once; Yes removes the file and the dump
            // shows "-deleted-".
            Host.Click("Delete Plan");
            Host.Click("garden1.plcx");
            Host.DialogButton("Yes");
            Assert.False(File.Exists(file));
            Assert.Contains("\"-deleted-\"", Host.Dump());
        }

        [Fact]
        public void OpeningAPlanDropsLayersItLacks()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("HouseLineV2");
            Tap(150, 150);
            Host.Click("HouseLineV2");
            SaveAs("house");
            Host.Click("ic_menu_undo");
            Host.Click("Start a New Plan");
            Host.DialogButton("Yes");
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Host.Click("PropertyLineV2");
            SaveAs("yard");

            Host.Click("ic_menu_undo");
            // Opening the house plan clears the property point still on screen: layers the file
            // lacks come back empty rather than kept from the current plan.
            Host.Click("house.plcx");
            Assert.Equal("", Points(pv.propertyPoints));
            Host.Click("ic_menu_undo");
            Host.Click("yard.plcx");
            Assert.Equal("", Points(pv.housePoints));
            Assert.Equal("102,102", Points(pv.propertyPoints));
        }

        [Fact]
        public void LeavingOrOpeningOverAChangedPlanAsksFirst()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);

            // With unsaved changes, opening asks to save first; the No answer goes on to the open
            // dialog, which Back dismisses.
            Host.Click("ic_menu_undo");
            Assert.Contains("[dialog] Save work on existing Plan before opening another Plan?", LastLine());
            Host.DialogButton("No - Continue To Open");
            Assert.Contains("[dialog] Open or Delete PRO Landscape Companion Plan", LastLine());
            Host.Back();

            // Picking another bar item asks to save before leaving; Cancel sets bCancelExit and
            // keeps this fragment on screen.
            Host.PickItem("legacy_bar", 0);
            Assert.Contains("[dialog] Before Leaving Save? \" untitled \"", LastLine());
            Host.Click("Cancel");
            Assert.True(pv.bCancelExit);
            Assert.Same(pv, MainActivity.planView);
            Assert.Contains("HVScrollView", Host.Dump());

            // Back asks the same question; No leaves without saving, so planView is null, the bar
            // shows [Account] and no .plcx exists.
            Host.Back();
            Assert.Contains("[dialog] Before Leaving Save?", LastLine());
            Host.Click("No");
            Assert.Null(MainActivity.planView);
            Assert.DoesNotContain("HVScrollView", Host.Dump());
            Assert.Contains("[Account]", Bar());
            Assert.Empty(Directory.GetFiles(App.documentDir, "*.plcx"));
        }

        [Fact]
        public void FailedSaveKeepsThePlanChanged()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            // A folder in the way of the plan file.
            Directory.CreateDirectory(System.IO.Path.Combine(App.documentDir, "X.plcx"));
            SaveAs("X");
            // The whole output is searched, as the toast need not be the last line; the plan stays
            // marked changed after the failed write.
            Assert.Contains("[toast] Couldn't save plan", AppRun.Output);
            Assert.True(pv.bIsDirty);
        }

        [Fact]
        public void SaveRefusesMissingOrInvalidNames()
        {
            OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Host.Click("PropertyLineV2");
            Host.Click("ic_menu_erase[1]");
            // Saving with no name, and then with a slash in the name, is refused each time with a
            // message, and no file is written.
            Host.Click("Save Plan As");
            Assert.Contains("No Plan Name Entered.", LastLine());
            Host.DialogButton("OK");
            Host.Type("EditText", "front/yard");
            Host.Click("Save Plan As");
            Assert.Contains("Invalid File Name.  The name has an invalid character of: \"/\"", LastLine());
            Assert.Empty(Directory.GetFiles(App.documentDir, "*.plcx"));
        }

        [Fact]
        public void ActionsRefuseWithoutASelectionOrRoom()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            // With no property points, action_add is refused.
            Host.Menu("action_add");
            Assert.Contains("No property", LastLine());
            Tap(102, 102);
            Tap(300, 102);
            // Clicking the tool off and on again leaves no point selected, so action_delete is
            // refused and both points stay.
            Host.Click("PropertyLineV2");
            Host.Click("PropertyLineV2");
            Host.Menu("action_delete");
            Assert.Equal("[toast] No property shape selected to delete. Select a point on the shape to delete first.", LastLine());
            Assert.Equal(2, pv.propertyPoints.Count);

            Host.Click("PlantOutlineV2");
            // A copy 50 px on from 980,980 would lie past the 1000 px edge, so paste is refused
            // and one symbol remains.
            Tap(980, 980);
            Host.Menu("action_paste");
            Assert.StartsWith("[toast] Plant symbol not copied, symbol is outside of canvas", LastLine());
            Assert.Single(pv.plantArray.Points);
        }

        [Fact]
        public void NewerCompanionSavesVersion31AndOpeningRestoresScale()
        {
            PlanViewFragment pv = OpenPlan();
            // The settings are written before drawing; the file saved below records the 1/8 scale,
            // CloseShape and Version 3.1 for version 24.1.
            App.Settings.CompanionVersion = "24.1";
            App.Settings.Scale1 = true;
            App.Settings.CloseShape = true;
            App.Settings.Write();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Tap(300, 102);
            Host.Click("PropertyLineV2");
            SaveAs("big");
            string xml = File.ReadAllText(System.IO.Path.Combine(App.documentDir, "big.plcx"));
            Assert.Contains("Scale=\"1/8\"", xml);
            Assert.Contains("CloseShape=\"1\"", xml);
            Assert.Contains("Version=\"3.1\"", xml);

            // Switching to the 1/64 scale afterwards shows that opening the file brings back
            // Scale1 and a grid size of 24.
            Host.Click("ic_menu_clear_playlist");
            Host.Click("1/64\" ( drawing size is 333' x 333' )");
            Host.Click("Exit Settings");
            Assert.True(App.Settings.Scale4);

            Host.Click("ic_menu_undo");
            Host.Click("big.plcx");
            Assert.True(App.Settings.Scale1);
            Assert.False(App.Settings.Scale4);
            Assert.Equal(24, ((BackImageView)((LayerRelativePlanView)((HVScrollView)pv.View).GetChildAt(0)).GetChildAt(0)).GridSize);
            Assert.Equal("102,102|300,102", Points(pv.propertyPoints));
        }

        [Fact]
        public void FreshInstallSavesAtTheScaleItDrawsAt()
        {
            // With no settings changed, the plan is saved at 1/16.
            OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Host.Click("PropertyLineV2");
            SaveAs("fresh");
            Assert.Contains("Scale=\"1/16\"", File.ReadAllText(System.IO.Path.Combine(App.documentDir, "fresh.plcx")));
        }

        // Grabs at x, y and drags in two steps to toX, toY.
        static void DragTwice(int x, int y, int toX, int toY)
        {
            Host.Touch("LayerRelativePlanView", "down", X0 + x, Y0 + y);
            // Integer division puts the middle move halfway, rounded down: DragTwice(530, 530,
            // 560, 550) passes through (545, 540).
            Host.Touch("LayerRelativePlanView", "move", X0 + (x + toX) / 2, Y0 + (y + toY) / 2);
            Host.Touch("LayerRelativePlanView", "move", X0 + toX, Y0 + toY);
            Host.Touch("LayerRelativePlanView", "up", X0 + toX, Y0 + toY);
        }

        [Fact]
        public void GrabHandleMovesOnlyItsShape()
        {
            PlanViewFragment pv = OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Tap(300, 102);
            Tap(300, 300);
            Host.Menu("action_append2");
            Tap(600, 600);
            Tap(702, 600);
            Tap(702, 702);
            Host.Menu("action_add");
            Host.Menu("action_draw");
            // A shape's grab handle sits 70 px up and left of its first point.
            DragTwice(530, 530, 560, 550);
            // Dragging from the second shape's handle at 530,530 shifts only that shape, moving
            // all four of its points by the same 32,22; the first shape and the separator stay
            // put.
            Assert.Equal("102,102|300,102|300,300|102,102|-1,-1|632,622|734,622|734,724|632,622", Points(pv.propertyPoints));

            foreach (string layer in new[] { "HouseLineV2", "HardscapeV2", "EdgingLineV2" })
            {
                Host.Click(layer);
                Tap(300, 300);
                Tap(402, 300);
                Host.Menu("action_draw");
                // In the house, hardscape and edging layers the handle of a shape starting at
                // 300,300 sits at 230,230; each drag moves both points by the same amount, keeping
                // them 102 px apart.
                DragTwice(230, 230, 262, 252);
            }
            Assert.Equal("334,324|436,324 334,324|436,324 334,324|436,324", Points(pv.housePoints) + " " + Points(pv.paverPoints) + " " + Points(pv.edgingPoints));
            SaveAs("moved");
            // The moved positions are what gets saved.
            Assert.Contains("propertyPoints=\"102,102|300,102|300,300|102,102|-1,-1|632,622|", File.ReadAllText(System.IO.Path.Combine(App.documentDir, "moved.plcx")));
        }

        [Fact]
        public void OverwriteQuestionSavesOnlyOnYes()
        {
            OpenPlan();
            Host.Click("PropertyLineV2");
            Tap(102, 102);
            Host.Click("PropertyLineV2");
            SaveAs("a");
            string file = System.IO.Path.Combine(App.documentDir, "a.plcx");
            string before = File.ReadAllText(file);
            Host.Click("HouseLineV2");
            Tap(150, 150);
            Host.Click("HouseLineV2");
            SaveAs("b");
            // Saving under an existing name asks before overwriting; Cancel leaves the file
            // unchanged and keeps b as the open plan.
            SaveAs("a");
            Assert.Contains("[dialog] Plan Name 'a' Already Exists / Overwrite Plan 'a'?", LastLine());
            Host.DialogButton("Cancel");
            Assert.Equal(before, File.ReadAllText(file));
            Assert.Contains("\"b | drop-down", Bar());
            // "Save Plan" of the open plan "b" with the other plan's name asks too.
            Host.Click("Save Plan");
            Assert.Contains("[dialog] Plan Name 'a' Already Exists", LastLine());
            Host.DialogButton("Cancel");
            Assert.Equal(before, File.ReadAllText(file));

            // Answering Yes overwrites a.plcx with plan b's contents, with the house point stored
            // as buildingPoints, and retitles the plan a.
            Host.Click("Save Plan As");
            Host.DialogButton("Yes");
            Assert.Contains("buildingPoints=\"150,150\"", File.ReadAllText(file));
            Assert.Contains("\"a | drop-down", Bar());
        }
    }
}
