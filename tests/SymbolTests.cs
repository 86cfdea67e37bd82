/*
 * Drives the plan view's plant column through a scripted Android host: symbol gallery, plant
 * database, current symbol, price quote and its editors. OpenPlan starts a licensed run,
 * optionally makes a new design so the favourites database exists, applies a SQL edit through Db,
 * then opens the plan view and its plant layer. Tests place plants with Place touch pairs and open
 * tools with Tap or Host.Click. They check the screen with Host.Dump, logged dialogs and toasts in
 * AppRun.Output, database rows through Db, and PlanViewFragment fields such as plantArray,
 * dbArray, nDrawMode and nSelectIndex. Order matters: a database edit must run after the new
 * design creates the file and before the plan view reads it.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Microsoft.Data.Sqlite;
using ProLandscapeCompanion.Droid;
using ProPresenter;
using Resource = ProLandscapeCompanion.Droid.Resource;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 11: the plant column of the plan view (symbol gallery, plant database, current symbol,
    /// price quote and its editors), each run from MainActivity behind the licence check.
    /// </summary>
    public class SymbolTests
    {
        /// <summary>
        /// Launches, and (with favourites) makes a new design as a new user does, which copies the
        /// favourites database into the app data; then opens the plan view and its plant layer.
        /// </summary>
        static PlanViewFragment OpenPlan(bool favourites = true, string dbEdit = null)
        {
            // Start activated, since bar picks are behind the licence check.
            AppRun.Start(true);
            if (favourites)
            {
                Host.PickItem("legacy_bar", 2);
                Host.Menu("action_new");
                Host.Settle();
            }
            if (dbEdit != null)
            {
                // Runs after the favourites file is copied and before the plan view opens, so the
                // plan view loads the edited rows.
                Db(dbEdit);
            }
            Host.PickItem("legacy_bar", 3);
            // Moves the host clock 1500 ms so timed start-up work in the plan view runs before
            // Settle drains the queue.
            Host.Advance(1500);
            Host.Settle();
            Host.Click("PlantOutlineV2");
            return MainActivity.planView;
        }

        static string Db(string sql)
        {
            // Pooling=False makes each call open and fully close its own connection rather than
            // keeping a pooled one to the database file.
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(App.appdataDir, "FavoriteObjects.db") + ";Pooling=False"))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                // ExecuteScalar yields the first column of the first row, or null for statements
                // that return no rows; Convert.ToString turns null into an empty string, so
                // numeric results are compared as text, e.g. id.ToString().
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        // A 20' edging line drawn from the plant layer, which is selected again after.
        static void DrawEdging()
        {
            // Leaves the plant layer, draws with the edging tool between two taps 240 px apart (y
            // 300 to 540), which the quote shows as 20', then switches back.
            Host.Click("PlantOutlineV2");
            Host.Click("EdgingLineV2");
            Place(600, 300);
            Place(600, 540);
            Host.Click("EdgingLineV2");
            Host.Click("PlantOutlineV2");
        }

        // Opens a quote row's editor, types the value and presses Change.
        static void Edit(string row, string editor, string label, string value)
        {
            // The row click opens its menu, the editor item opens a dialog, Type fills the field
            // with that label, and Change applies it.
            Host.Click(row);
            Host.Click(editor);
            Host.Type(label, value);
            Host.Click("Change");
        }

        static void Tap(string key)
        {
            // Host.Click followed by a 1000 ms clock advance and Settle, for steps whose screen
            // must be fully updated before the next check.
            Host.Click(key);
            Host.Advance(1000);
            Host.Settle();
        }

        static void Place(int x, int y)
        {
            // A down and up at the same point is a tap on the canvas: with a symbol current it
            // places one, and near an existing plant it selects it (Place(802, 502) selects index
            // 0).
            Host.Touch("LayerRelativePlanView", "down", x, y);
            Host.Touch("LayerRelativePlanView", "up", x, y);
        }

        // Opens the gallery and picks these rows in turn (a category row expands or folds it; the
        // gallery keeps what is expanded while the plan is open).
        static void Pick(params int[] rows)
        {
            Tap("ic_menu_symbol");
            foreach (int row in rows)
            {
                // Rows are positions in the visible list, so the same number means a different
                // item once a category is expanded.
                Host.PickItem("expandableListView", row);
            }
        }

        // Turns the plant layer off and on, which leaves no plant selected (a gallery pick changes
        // the selected plant).
        static void Deselect()
        {
            Host.Click("PlantOutlineV2");
            Host.Click("PlantOutlineV2");
        }

        static string Names(PlanViewFragment pv)
        {
            // Names in placement order, e.g. "Boxwood,Apple Serviceberry".
            return string.Join(",", pv.plantArray.Name);
        }

        [Fact]
        public void SymbolGallery_PickMakesCurrentAndTouchPlaces_LongPressDropsAtCentre()
        {
            var pv = OpenPlan();
            Tap("ic_menu_symbol");
            string dump = Host.Dump();
            Assert.Contains("TextView \"Trees\"", dump);
            Assert.Contains("TextView \"Flowers\"", dump);

            // A second tap on the icon closes the open gallery.
            Tap("ic_menu_symbol");
            Assert.DoesNotContain("expandableListView", Host.Dump());

            // Picking Boxwood sets it as the current name with DrawType 2 and nDrawMode 5 and
            // closes the gallery, so the next touch places it.
            Pick(1, 2);
            Assert.Equal("Boxwood", App.Settings.CurrentName);
            Assert.Equal(2, App.Settings.DrawType);
            Assert.Equal(5, pv.nDrawMode);
            Assert.DoesNotContain("expandableListView", Host.Dump());
            Place(800, 500);
            Assert.Equal("Boxwood", Names(pv));
            Assert.Equal(Resource.Raw.shrub_round_2, pv.plantArray.SymbolID[0]);

            Deselect();
            Tap("ic_menu_symbol");
            Host.PickItem("expandableListView", 0);
            // A long press on a plant row drops it at the canvas centre without a touch, as the
            // second name shows, and DrawType becomes 1.
            Host.LongPickItem("expandableListView", 1);
            Host.Settle();
            Assert.Equal("Boxwood,Apple Serviceberry", Names(pv));
            Assert.Equal(1, App.Settings.DrawType);
        }

        [Fact]
        public void SymbolGallery_WithoutFavouritesFile_SaysSymbolsNotAvailable()
        {
            // Without the new design there is no favourites file, so the gallery is refused with a
            // dialog.
            OpenPlan(false);
            Tap("ic_menu_symbol");
            Assert.Contains("[dialog] Symbols Not Available Without A Favorites File", AppRun.Output);
            Assert.DoesNotContain("expandableListView", Host.Dump());
        }

        [Fact]
        public void PlantDatabase_NewSymbolChangesDatabaseAndEveryPlacedPlantOfThatKind()
        {
            var pv = OpenPlan();
            Pick(0, 2);
            Place(800, 500);
            Place(900, 500);
            Deselect();
            // After Deselect, the gallery still has its category expanded, so row 1 gives a
            // different plant whose ApSvc symbol should survive the change below.
            Pick(1);
            Place(1000, 500);

            Tap("ic_menu_data");
            Assert.Contains("TextView \"Trees , Evergreen\"", Host.Dump());
            Tap("Colorado Spruce");
            // Only symbols of the plant's own category are offered: Tree entries and no Shrub
            // entries.
            Assert.Contains("Select Symbol For: Colorado Spruce", Host.Dump());
            Assert.Contains("Tree: tree_deciduous_1", Host.Dump());
            Assert.DoesNotContain("Shrub:", Host.Dump());
            Tap("Tree: tree_evergreen_1");

            // The choice is written to row ObjectID 2 as both id and name; both placed spruces
            // take the new symbol, the third plant keeps ApSvc, dbArray holds it too, and the
            // picker closes.
            int id = Resource.Raw.tree_evergreen_1;
            Assert.Equal(id.ToString(), Db("SELECT SymbolID FROM Objects WHERE ObjectID = 2"));
            Assert.Equal("tree_evergreen_1", Db("SELECT SymbolName FROM Objects WHERE ObjectID = 2"));
            Assert.Equal(new[] { id, id, Resource.Raw.ApSvc }, pv.plantArray.SymbolID.ToArray());
            Assert.Contains(id, pv.dbArray.SymbolID);
            Assert.DoesNotContain("Select Plan Symbol", Host.Dump());
        }

        [Fact]
        public void PlantDatabase_WithoutFavourites_SaysNoPlantObjects()
        {
            // With every Objects row deleted there is nothing to change, so a toast replaces the
            // list.
            OpenPlan(true, "DELETE FROM Objects");
            Tap("ic_menu_data");
            Assert.Contains("[toast] No Plant Objects Found To Change Symbol.", AppRun.Output);
            Assert.DoesNotContain("Plant Symbols", Host.Dump());
        }

        [Fact]
        public void PlantDatabase_WithOneFavourite_ListsIt()
        {
            // A single remaining row (ObjectID 1) is enough for the list to open.
            OpenPlan(true, "DELETE FROM Objects WHERE ObjectID > 1");
            Tap("ic_menu_data");
            Assert.DoesNotContain("No Plant Objects Found", AppRun.Output);
            Assert.Contains("TextView \"Apple Serviceberry\"", Host.Dump());
        }

        [Fact]
        public void CurrentSymbol_ShowsCurrentName_AndSelectedPlantsSymbolAndCategory()
        {
            var pv = OpenPlan();
            Pick(1, 2);
            Place(800, 500);
            Deselect();
            // With nothing selected the star only toasts the current name; once Place(802, 502)
            // selects the plant, it shows a dialog with that plant's symbol and category.
            Host.Click("ic_menu_star");
            Assert.Contains("[toast] Current Drawing Symbol: Boxwood", AppRun.Output);
            Assert.DoesNotContain("[dialog] Symbol:", AppRun.Output);

            Place(802, 502);
            Assert.Equal(0, pv.nSelectIndex);
            Host.Click("ic_menu_star");
            Assert.Contains("[dialog] Symbol: Boxwood / Selected Symbol: Boxwood Category: Shrub / OK", AppRun.Output);
        }

        [Fact]
        public void PriceQuote_CountsPlantsByName_WithDatabasePriceAndSize_AndEdging()
        {
            var pv = OpenPlan();
            Place(800, 500);
            Place(900, 500);
            Deselect();
            Pick(1, 2);
            Place(1000, 500);
            DrawEdging();

            // Worked total: 2 × 89.99 = 179.98, plus 1 × 24.50, plus edging 20 × 0.50 = 10.00,
            // gives 214.48.
            Tap("PriceDollar");
            string dump = Host.Dump();
            Assert.Contains("TextView \"Apple Serviceberry\"", dump);
            Assert.Contains("2 - $89.99 6 ft", dump);
            Assert.Contains("$179.98", dump);
            Assert.Contains("1 - $24.50 #3 container", dump);
            Assert.Contains("20' @ $0.50 linear foot", dump);
            Assert.Contains("$10.00", dump);
            Assert.Contains("Total: $214.48", dump);
        }

        [Fact]
        public void PriceQuote_WithoutPlants_SaysAddSymbols_AndBadPriceGivesAlert()
        {
            OpenPlan();
            Tap("PriceDollar");
            // With no plants the quote doesn't open; a price of 'n/a' can't be read as a number,
            // so building the quote ends in an alert.
            Assert.Contains("[toast] To plant symbols to generate price quote", AppRun.Output);
            Assert.DoesNotContain("Price Quote", Host.Dump());

            Db("UPDATE Objects SET Price = 'n/a' WHERE ObjectID = 1");
            Place(800, 500);
            Tap("PriceDollar");
            Assert.Contains("[dialog] Problem Building Price Quote", AppRun.Output);
        }

        [Fact]
        public void PriceQuote_PlantWithoutPrice_CountsAtZero()
        {
            OpenPlan(true, "UPDATE Objects SET Price = '' WHERE ObjectID = 1");
            Place(800, 500);
            Tap("PriceDollar");
            Assert.DoesNotContain("Problem Building Price Quote", AppRun.Output);
            // An empty price counts as $0.00 instead of failing.
            Assert.Contains("1 - $0.00 6 ft", Host.Dump());
        }

        [Fact]
        public void PriceQuote_UnnamedPlantFirst_LeavesCountsOnTheirRows()
        {
            OpenPlan(true, "UPDATE Objects SET Name = '' WHERE ObjectID = 1");
            Place(800, 500);
            Deselect();
            Pick(1, 2);
            // The unnamed plant is placed first, then two Boxwood; the Boxwood row still shows 2,
            // so counts stay on their own rows.
            Place(900, 500);
            Place(1000, 500);
            Tap("PriceDollar");
            Assert.DoesNotContain("Problem Building Price Quote", AppRun.Output);
            Assert.Contains("2 - $24.50 #3 container", Host.Dump());
        }

        [Fact]
        public void PriceQuote_DefaultEdgingPrice_UnderCommaDecimalCulture()
        {
            OpenPlan();
            // The culture is switched after opening, so figures use comma decimals and a € suffix:
            // 20 × 0,50 gives 10,00 €, and with the plant price at 0 the total is the edging
            // alone.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            Place(800, 500);
            DrawEdging();
            Tap("PriceDollar");
            Assert.Contains("20' @ 0,50 € linear foot", Host.Dump());
            Assert.Contains("10,00 €", Host.Dump());
            // an edit recomputes the total with the same default edging price
            Edit("Apple Serviceberry", "Edit Price", "Price:", "0");
            Assert.Contains("Total: 10,00 €", Host.Dump());
        }

        [Fact]
        public void QuoteEditors_RecomputeTotals_WritePriceAndSizeToDatabase_AndEdgingPriceToSettings()
        {
            OpenPlan();
            Place(800, 500);
            Place(900, 500);
            DrawEdging();
            Tap("PriceDollar");

            // 3 × 89.99 = 269.97, plus 10.00 edging, gives 279.97; at a price of 100, 300 + 10
            // gives 310.00, which is also written to the database.
            Edit("Apple Serviceberry", "Edit Quantity", "Quantity:", "3");
            Assert.Contains("3 - $89.99 6 ft", Host.Dump());
            Assert.Contains("Total: $279.97", Host.Dump());

            Edit("Apple Serviceberry", "Edit Price", "Price:", "100");
            Assert.Contains("Total: $310.00", Host.Dump());
            Assert.Equal("100", Db("SELECT Price FROM Objects WHERE ObjectID = 1"));

            // Cancel puts the price back and writes nothing.
            Host.Click("Apple Serviceberry");
            Host.Click("Edit Price");
            Host.Type("Price:", "1");
            // Typing 1 updates the total live, 3 × 1 + 10 = 13.00, before Cancel restores 310.00.
            Assert.Contains("Total: $13.00", Host.Dump());
            Host.Click("Cancel");
            Assert.Contains("Total: $310.00", Host.Dump());
            Assert.Equal("100", Db("SELECT Price FROM Objects WHERE ObjectID = 1"));

            Edit("Apple Serviceberry", "Edit Size", "Size:", "8 ft");
            Assert.Contains("3 - $100.00 8 ft", Host.Dump());
            Assert.Equal("8 ft", Db("SELECT Size FROM Objects WHERE ObjectID = 1"));

            Edit("Edging", "Edit Edging Price", "Price:", "2");
            // Edging at 2 gives 20 × 2 = 40, and 300 + 40 = 340.00; a fresh AppSettings read from
            // disk shows the value was saved.
            Assert.Contains("20' @ $2.00 linear foot", Host.Dump());
            Assert.Contains("Total: $340.00", Host.Dump());
            var saved = new AppSettings();
            saved.Read();
            Assert.Equal("2", saved.EdgingPrice);

            // A price of 0 is applied as any other.
            Edit("Apple Serviceberry", "Edit Price", "Price:", "0");
            Assert.Contains("3 - $0.00 8 ft", Host.Dump());
            Assert.Equal("0", Db("SELECT Price FROM Objects WHERE ObjectID = 1"));
            Edit("Edging", "Edit Edging Price", "Price:", "0");
            Assert.Contains("20' @ $0.00 linear foot", Host.Dump());
            Assert.Contains("Total: $0.00", Host.Dump());
        }

        [Fact]
        public void QuoteEditors_CancelPutsBackTheRowText()
        {
            OpenPlan();
            Place(800, 500);
            Place(900, 500);
            Tap("PriceDollar");
            Host.Click("Apple Serviceberry");
            Host.Click("Edit Quantity");
            Host.Type("Quantity:", "9");
            Host.Click("Cancel");
            Assert.Contains("2 - $89.99 6 ft", Host.Dump());
            // $809.91 would be 9 × 89.99 and $2.00 would be 2 × 1, so neither cancelled value is
            // left in the totals.
            Assert.DoesNotContain("$809.91", Host.Dump());
            Host.Click("Apple Serviceberry");
            Host.Click("Edit Price");
            Host.Type("Price:", "1");
            Host.Click("Cancel");
            Assert.Contains("2 - $89.99 6 ft", Host.Dump());
            Assert.DoesNotContain("$2.00", Host.Dump());
        }

        [Fact]
        public void PriceQuote_EmailSharePdfCarryTheQuoteAsShown()
        {
            OpenPlan();
            Place(800, 500);
            Place(900, 500);
            Deselect();
            Pick(1, 2);
            Place(1000, 500);
            Tap("PriceDollar");
            Edit("Apple Serviceberry", "Edit Price", "Price:", "100");

            Host.Click("Email");
            // The subject uses the design name untitled; total 2 × 100 + 24.50 = 224.50.
            Assert.Contains("subject=Quote For untitled body=", AppRun.Output);
            Assert.Contains("2 - Apple Serviceberry  $100.00 6 ft", AppRun.Output);
            Assert.Contains("1 - Boxwood  $24.50 #3 container", AppRun.Output);
            Assert.Contains("Quote Total $224.50", AppRun.Output);
            Tap("Share");
            // Share writes untitled.pdf into documentDir, and PDF opens that same file.
            string pdf = Path.Combine(App.documentDir, "untitled.pdf");
            Assert.Contains("[share] title=Share file=" + pdf, AppRun.Output);
            Tap("PDF");
            Assert.Contains("[open] " + pdf + " application/pdf", AppRun.Output);
            // Reads page 1's content stream as ASCII to confirm the PDF carries the edited row
            // text.
            string text = System.Text.Encoding.ASCII.GetString(new iTextSharp.text.pdf.PdfReader(pdf).GetPageContent(1));
            Assert.Contains("2 - Apple Serviceberry  $100.00 6 ft", text);
        }
    }
}
