/*
 * Handles editing the edging price from the plan view and draws the plan's background grid. It
 * also holds parallel-list containers for points and symbols, and two XML records for a saved
 * plan. Tapping the price opens a small menu. Choosing the edit item opens a second dialog with a
 * decimal entry and Change and Cancel buttons. Change parses and rounds the typed price, saves it
 * to the app settings, updates the edging line through GetEdgingTotal, rebuilds the quote total
 * from the per-object count and price lists, and redraws text2. Cancel restores the price captured
 * when the form opened and runs the same recalculation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using MonoCross.Droid;
using MonoCross.Utilities;

using Android.Dialog;

using PortableStorage;

using ProPresenter;
using ProLandscapeCompanion.Droid;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Builds a two-item menu inside a full-screen platform-themed dialog, sizes it from the
        /// display metrics and the fragment's nDWidth/nDHeight, and posts Show to the view's
        /// message queue. All the price editing happens in the ItemClick handler, which builds a
        /// second dialog on each click.
        /// </summary>
        private void tvPrice_Click(System.Object sender0, EventArgs e0)
        {
            Dialog editdialog = new Dialog(this.View.Context, Android.Resource.Style.Theme);
            ListView lv = new ListView(this.View.Context);
            // The order of these items is part of the logic: the ItemClick switch treats position
            // 0 as edit and position 1 as cancel.
            string[] viewItems = new[] { "Edit Edging Price", "Cancel" };
            ArrayAdapter<String> adapter = new ArrayAdapter<String>(this.View.Context, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, viewItems);
            lv.Adapter = adapter;


            // Any exception from either branch is swallowed here, so a failure while building the
            // price form leaves no visible error.
            lv.ItemClick += delegate(object sender1, AdapterView.ItemClickEventArgs e1)
            {
                try
                {
                    switch (e1.Position)
                    {
                        case 0:
                            {
                                // A new price dialog and a new set of elements are created on
                                // every edit click, so no state carries over between edits except
                                // the values kept on the fragment and on e.
                                Dialog dialog1 = new Dialog(this.View.Context, Resource.Style.ThemeOverlaySettings);
                                // sEditPrice starts empty and is filled only by the Changed
                                // handler. Until the user types, the Change button's check fails
                                // and the button just closes the dialog.
                                string sEditPrice = string.Empty;
                                Section section = new Section();
                                EntryElement price = new EntryElement("Price:", sEditPrice, 17);
                                price.KeyboardType = UIKeyboardType.DecimalPad;
                                // The hint shows the price in effect now, so the field can start
                                // empty and still show the user the current value.
                                price.Hint = this.e.sPrice;
                                // Captured once when the form opens. The Cancel button compares
                                // against and restores this value, even if Change was pressed
                                // earlier in another dialog.
                                string sSavePrice = this.e.sPrice;
                                // Set by the Changed handler and required by the Change button.
                                // Together with sEditPrice, it keeps an untouched field from being
                                // saved.
                                bool bChanged = false;

                                section.Add(price);

                                Section section1 = new Section();
                                // Runs on each edit of the field. If the text becomes empty or
                                // only whitespace, the field is refilled with the current price
                                // and bChanged is cleared, so Change will not save a blank price.
                                // sEditPrice keeps the blank text, which also fails the Change
                                // check.
                                price.Changed += delegate(System.Object sender4, EventArgs e4)
                                {
                                    if (this.e != null && this.e.sPrice != null)
                                    {
                                        try
                                        {
                                            bChanged = true;
                                            sEditPrice = price.Value;
                                            if (String.IsNullOrEmpty(sEditPrice) || String.IsNullOrWhiteSpace(sEditPrice))
                                            {
                                                price.Value = this.e.sPrice;
                                                bChanged = false;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                };

                                // Saves the typed price and refreshes every figure that depends on
                                // it. Nothing runs if e or e.sPrice is null, and in that case the
                                // dialog is also left open.
                                ButtonElement b1 = new ButtonElement("Change", (o, evt) =>
                                {
                                    try
                                    {
                                        if (this.e != null && this.e.sPrice != null)
                                        {
                                            try
                                            {
                                                if (!String.IsNullOrWhiteSpace(sEditPrice) && !String.IsNullOrEmpty(sEditPrice) && bChanged == true)
                                                {
                                                    // Reads the field's current text rather than
                                                    // sEditPrice. This is the value that gets parsed.
                                                    String test = price.Value;

                                                    double d = Convert.ToDouble(test);
                                                    // "0.##" rounds to at most two decimals and drops
                                                    // trailing zeros. For example, 3.456 gives "3.46",
                                                    // 2.50 gives "2.5", 0.75 gives "0.75", and 0 gives
                                                    // "0". This formatted text, not the typed value, is
                                                    // what gets saved and shown.
                                                    test = String.Format("{0:0.##}", d);
                                                    // The rounded text goes to the fragment field and to
                                                    // the app settings, and Write persists the settings.
                                                    // These come before the totals are recalculated.
                                                    this.sPrice = test;
                                                    ProPresenter.App.Settings.EdgingPrice = this.sPrice;
                                                    ProPresenter.App.Settings.Write();

                                                    double dEdging = 0;
                                                    // GetEdgingTotal returns the text for the bottom
                                                    // line and gives the edging amount through its out
                                                    // parameter. The amount is shown as currency on the
                                                    // right.
                                                    sLine1 = GetEdgingTotal(out dEdging);
                                                    sLine2 = String.Format("{0:C}", dEdging);
                                                    this.e.TextBottom = sLine1;
                                                    this.e.TextRight = sLine2;

                                                    sLine2 = String.Format("{0:C}", fTotal);
                                                    // Updating e.sPrice makes the next edit dialog use
                                                    // the new price as its hint and its restore value.
                                                    this.e.sPrice = test;
                                                    // The quote total is rebuilt from zero: the sum of
                                                    // count[i] * price[i] for each index present in both
                                                    // lists, plus the edging amount. For example, counts
                                                    // [2, 3], prices [10, 4.5] and edging 20 give 20 +
                                                    // 13.5 + 20 = 53.5. After the loop, fTotal holds the
                                                    // last item's product, 13.5.
                                                    fQuoteTotal = 0;
                                                    fTotal = 0;

                                                    string sAddQty;
                                                    // If aiObjectPrice is null, no item adds to the
                                                    // total. If it is shorter than aiObjectCount, the
                                                    // extra counts are skipped, so the quote is then
                                                    // just the items that have prices plus edging.
                                                    if (aiObjectCount != null && aiObjectCount.Count > 0)
                                                    {
                                                        for (int i = 0; i < aiObjectCount.Count; i++)
                                                        {
                                                            if (aiObjectPrice != null)
                                                            {
                                                                if (i < aiObjectPrice.Count)
                                                                {
                                                                    fTotal = (aiObjectCount[i] * aiObjectPrice[i]);
                                                                    fQuoteTotal = fQuoteTotal + fTotal;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    fQuoteTotal = fQuoteTotal + dEdging;
                                                    sAddQty = String.Format("{0:C}", fQuoteTotal);
                                                    // The quote title is taken from the quotefor
                                                    // element's current text each time, so the label
                                                    // also picks up any edit made there.
                                                    this.sQuoteTitle = this.quotefor.Value;
                                                    this.text2.Text = "Quote For:" + System.Environment.NewLine + sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + sAddQty;
                                                    // Invalidate asks the label to redraw so the new
                                                    // total shows at once.
                                                    this.text2.Invalidate();
                                                }
                                            }
                                            catch
                                            {
                                                Toast.MakeText(this.View.Context, "Couldn't change edging price", ToastLength.Long).Show();
                                            }

                                            // Closes the dialog after a save, after a failed
                                            // parse, or when nothing was changed, as long as e and
                                            // e.sPrice are non-null.
                                            if (dialog1 != null)
                                            {
                                                dialog1.Dismiss();
                                            }
                                        }

                                    }
                                    catch
                                    {
                                    }
                                });

                                // Reverts to the price captured when the form opened. It acts only
                                // when that value is not blank and differs from the fragment's
                                // current sPrice, and it then repeats the Change button's save and
                                // total rebuild. The dialog is closed afterwards, whether or not
                                // anything was reverted.
                                ButtonElement b2 = new ButtonElement("Cancel", (o, evt) =>
                                {
                                    try
                                    {
                                        if (!String.IsNullOrWhiteSpace(sSavePrice))
                                        {
                                            if (this.sPrice != sSavePrice)
                                            {
                                                this.sPrice = sSavePrice;
                                                ProPresenter.App.Settings.EdgingPrice = this.sPrice;
                                                ProPresenter.App.Settings.Write();

                                                double dEdging = 0;
                                                sLine1 = GetEdgingTotal(out dEdging);
                                                sLine2 = String.Format("{0:C}", dEdging);
                                                this.e.TextBottom = sLine1;
                                                this.e.TextRight = sLine2;

                                                sLine2 = String.Format("{0:C}", fTotal);
                                                // Restores e.sPrice as well, so the next edit dialog
                                                // shows the reverted price as its hint.
                                                this.e.sPrice = sSavePrice;
                                                fQuoteTotal = 0;
                                                fTotal = 0;

                                                string sAddQty;
                                                if (aiObjectCount != null && aiObjectCount.Count > 0)
                                                {
                                                    for (int i = 0; i < aiObjectCount.Count; i++)
                                                    {
                                                        if (aiObjectPrice != null)
                                                        {
                                                            if (i < aiObjectPrice.Count)
                                                            {
                                                                fTotal = (aiObjectCount[i] * aiObjectPrice[i]);
                                                                fQuoteTotal = fQuoteTotal + fTotal;
                                                            }
                                                        }
                                                    }
                                                }


                                                fQuoteTotal = fQuoteTotal + dEdging;
                                                sAddQty = String.Format("{0:C}", fQuoteTotal);
                                                this.sQuoteTitle = this.quotefor.Value;
                                                this.text2.Text = "Quote For:" + System.Environment.NewLine + sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + sAddQty;
                                                this.text2.Invalidate();
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    if (dialog1 != null)
                                    {
                                        dialog1.Dismiss();
                                    }

                                });

                                // Change is added before Cancel, so it is listed first under the
                                // entry field.
                                section1.Add(b1);
                                section1.Add(b2);

                                // The collection initializer puts the entry section first and the
                                // button section second. DialogAdapter renders that tree as rows
                                // of lv1.
                                RootElement rt = new RootElement("Edit Price") { section, section1 };
                                DialogAdapter da = new DialogAdapter(this.View.Context, rt);
                                ListView lv1 = new ListView(this.View.Context);
                                lv1.Adapter = da;

                                // Sizing and showing are posted to the view's queue, and Show is
                                // posted once more inside. The DismissEvent handler below is
                                // attached before the queued Show runs. If an exception occurs
                                // before that Post, the dialog is never shown.
                                this.View.Post(() =>
                                {
                                    try
                                    {
                                        dialog1.SetTitle("Change Price - " + this.e.TextTop);
                                        dialog1.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                                        // Height rule: a display under 750 px tall uses half of
                                        // nDHeight, and anything else uses a third. A display over
                                        // 750 px with density above 2 goes back to half. For
                                        // example, 1920 px at density 3 gives nDHeight / 2, 800 px
                                        // at density 1.5 gives nDHeight / 3, and exactly 750 px
                                        // gives a third.
                                        int height = this.Resources.DisplayMetrics.HeightPixels;

                                        if (height < 750)
                                        {
                                            height = this.nDHeight / 2;
                                        }
                                        else
                                        {
                                            height = this.nDHeight / 3;
                                        }

                                        if (this.Resources.DisplayMetrics.HeightPixels > 750 && this.Resources.DisplayMetrics.Density > 2)
                                        {
                                            height = this.Resources.DisplayMetrics.HeightPixels;
                                            height = this.nDHeight / 2;
                                        }

                                        dialog1.Window.SetLayout(this.nDWidth, height);

                                        // Alpha 235 of 255 makes a nearly opaque light gray behind
                                        // the rows. The dialog window itself was made transparent
                                        // above.
                                        lv1.SetBackgroundColor(Color.Argb(235, 200, 200, 200));

                                        dialog1.SetContentView(lv1);
                                        dialog1.Window.SetGravity(GravityFlags.Right | GravityFlags.Top);
                                        // Touching outside and pressing back cannot close this
                                        // dialog, so only the Change and Cancel buttons dismiss
                                        // it.
                                        dialog1.SetCanceledOnTouchOutside(false);
                                        dialog1.SetCancelable(false);
                                        this.View.Post(() => dialog1.Show());
                                        dialog1.DismissEvent += this.PriceDialog_DismissEvent;
                                    }
                                    catch (Exception err)
                                    {
                                        String msg = err.Message;
                                    }
                                });
                            }
                            break;

                        case 1:
                            {
                                editdialog.Dismiss();
                            }
                            break;
                    }
                    // The menu closes after either choice. When the edit item was chosen, the
                    // price dialog takes its place.
                    editdialog.Dismiss();
                }
                catch
                {

                }
            };

            editdialog.SetTitle("Edit Edging Price");
            editdialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            // Uses the same height rule as the price dialog. Unlike that one, the menu is centered
            // vertically and closes on back or on a touch outside it.
            int height2 = this.Resources.DisplayMetrics.HeightPixels;

            if (height2 < 750)
            {
                height2 = this.nDHeight / 2;
            }
            else
            {
                height2 = this.nDHeight / 3;
            }

            if (this.Resources.DisplayMetrics.HeightPixels > 750 && this.Resources.DisplayMetrics.Density > 2)
            {
                height2 = this.Resources.DisplayMetrics.HeightPixels;
                height2 = this.nDHeight / 2;
            }

            editdialog.Window.SetLayout(this.nDWidth, height2);
            lv.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
            editdialog.SetContentView(lv);
            editdialog.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
            editdialog.SetCanceledOnTouchOutside(true);
            editdialog.SetCancelable(true);
            this.View.Post(() => editdialog.Show());
        }
    }




    /// <summary>
    /// ImageView that draws its image and then a grid of cornflower-blue lines over it. The grid
    /// spacing in pixels is GridSize times Scale, and every tenth line is drawn stronger.
    /// </summary>
    public class BackImageView : Android.Widget.ImageView
    {
        private Context m_Context;

        /// <summary>
        /// Multiplies both the drawn area and the grid spacing. With the default of 1, the grid
        /// covers exactly the view's size.
        /// </summary>
        public int Scale = 1;
        /// <summary>
        /// Stays 12 unless a settings flag picks another size.
        /// </summary>
        public int GridSize = 12;

        /// <summary>
        /// Picks the grid size from the settings flags, checked in order Scale1 to Scale4, so the
        /// last true flag wins. For example, if Scale1 and Scale3 are both true, GridSize is 6. If
        /// no flag is set, it stays 12.
        /// </summary>
        public BackImageView(Context context) : base(context)
        {
            m_Context = context;

            if (ProPresenter.App.Settings.Scale1)
            {
                GridSize = 24;
            }
            if (ProPresenter.App.Settings.Scale2)
            {
                GridSize = 12;
            }
            if (ProPresenter.App.Settings.Scale3)
            {
                GridSize = 6;
            }
            if (ProPresenter.App.Settings.Scale4)
            {
                GridSize = 3;
            }
        }

        /// <summary>
        /// Layout-inflation constructor. It uses the same flag order, and the last true flag sets
        /// GridSize.
        /// </summary>
        public BackImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            m_Context = context;

            if (ProPresenter.App.Settings.Scale1)
            {
                GridSize = 24;
            }
            if (ProPresenter.App.Settings.Scale2)
            {
                GridSize = 12;
            }
            if (ProPresenter.App.Settings.Scale3)
            {
                GridSize = 6;
            }
            if (ProPresenter.App.Settings.Scale4)
            {
                GridSize = 3;
            }
        }

        /// <summary>
        /// Styled constructor. It uses the same flag order, and the last true flag sets GridSize.
        /// </summary>
        public BackImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            m_Context = context;

            if (ProPresenter.App.Settings.Scale1)
            {
                GridSize = 24;
            }
            if (ProPresenter.App.Settings.Scale2)
            {
                GridSize = 12;
            }
            if (ProPresenter.App.Settings.Scale3)
            {
                GridSize = 6;
            }
            if (ProPresenter.App.Settings.Scale4)
            {
                GridSize = 3;
            }
        }



        /// <summary>
        /// Replaces the layout parameters twice and requests layout, which makes the parent
        /// re-measure the view. The second set wins, so each call leaves the view one pixel larger
        /// in each dimension than its size at the time of the call. For example, 400x300 becomes
        /// 401x301.
        /// </summary>
        public void ForceScale()
        {
            Android.Views.ViewGroup.LayoutParams param;
            int width;
            int iht;
            
            width = this.Width;
            iht = this.Height;

            param = new Android.Widget.RelativeLayout.LayoutParams(width-1, iht-1);
            this.LayoutParameters = param;
            param = new Android.Widget.RelativeLayout.LayoutParams(width+1, iht+1);
            this.LayoutParameters = param;
            this.RequestLayout();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Draws the base image first, so the grid lies on top of it. The outer border is drawn
        /// only when the view has a size, and the inner lines follow from the size and the spacing.
        /// </summary>
        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);

            Paint paint = new Paint
            {
                Color = Android.Graphics.Color.Argb(255, 255, 255, 255),
                StrokeWidth = 1,
                AntiAlias = false,
                StrokeCap = Paint.Cap.Butt
            };

            // The drawing area in pixels, scaled by Scale. Both loops and the border use it.
            int wd = (this.Width * Scale);
            int ht = (this.Height * Scale);

            int sz = GridSize;

            Android.Graphics.PointF pstart = new Android.Graphics.PointF();
            Android.Graphics.PointF pend = new Android.Graphics.PointF();

            pstart.X = 0.0f;
            pstart.Y = 0.0f;

            pend.X = (float)wd;
            pend.Y = (float)ht;

            // Alpha values for major (every tenth) and minor lines. GridSize 12 or 24 uses
            // 225/200. GridSize 6 uses 200/175 with thinner strokes, and GridSize 3 fades further
            // to 150/125, so dense grids stay light.
            int nMajorTransparency = 225;
            int nMinorTransparency = 200;
            if (sz == 6 || sz == 3 )
            {
                nMajorTransparency = 200;
                nMinorTransparency = 175;
                paint.StrokeWidth = 0.5f;
            }
            if (sz == 3)
            {
                nMajorTransparency = 150;
                nMinorTransparency = 125;
            }

            // dwd and dht are the same value. The horizontal loop uses dht for its count but dwd
            // for the line positions.
            double dwd = (double)(sz * Scale);
            double dht = (double)(sz * Scale);

            // Outlines the full area with four major-colored lines: top, right, bottom, left.
            if (ht > 0 && wd > 0)
            {
                paint.Color = Android.Graphics.Color.Argb(nMajorTransparency, 100, 149, 237);
                pstart.X = 0;
                pstart.Y = 0;
                pend.X = (float)wd;
                pend.Y = 0;

                paint.SetStyle(Paint.Style.Stroke);
                paint.AntiAlias = true;
                paint.FilterBitmap = false;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);

                pstart.X = (float)wd;
                pstart.Y = 0;
                pend.X = (float)wd;
                pend.Y = (float)ht;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);

                pstart.X = (float)wd;
                pstart.Y = (float)ht;
                pend.X = 0;
                pend.Y = (float)ht;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);

                pstart.X = 0;
                pstart.Y = (float)ht;
                pend.X = 0;
                pend.Y = 0;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);
            }


            // Horizontal lines: the count is the truncated ht / spacing, starting from 1. For
            // example, ht 600 and GridSize 12 give lines i = 1 to 49 at y = 12i - 0.5 (11.5, 23.5,
            // ...), with i = 10, 20, 30 and 40 drawn major. The edge at 600 is left to the border.
            for (int i = 1; i < (int)((float)ht / dht); i++)
            {
                if (i % 10 == 0)
                {
                    paint.Color = Android.Graphics.Color.Argb(nMajorTransparency, 100, 149, 237);
                    paint.StrokeWidth = 1;
                    if (sz == 6 || sz == 3)
                    {
                        paint.StrokeWidth = 0.5f;
                    }
                }
                else
                {
                    paint.Color = Android.Graphics.Color.Argb(nMinorTransparency, 100, 149, 237);
                    paint.StrokeWidth = 0.5f;
                    if (sz == 6 || sz == 3)
                    {
                        paint.StrokeWidth = 0.25f;
                    }
                }

                pstart.X = 0;
                // The half-pixel offset, scaled by Scale, puts each line just above its exact
                // multiple of the spacing.
                pstart.Y = (float)((float)(i * dwd) - 0.5) * Scale;
                pend.X = (float)wd;
                pend.Y = (float)((float)(i * dwd) - 0.5) * Scale;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);
            }

            // Vertical lines, with the same rules as the horizontal loop applied across the width.
            // For example, wd 360 and GridSize 24 give i = 1 to 14 at x = 24i - 0.5, with only i =
            // 10 drawn major.
            for (int i = 1; i < (int)((float)wd / dwd); i++)
            {
                if (i % 10 == 0)
                {
                    paint.Color = Android.Graphics.Color.Argb(nMajorTransparency, 100, 149, 237);
                    paint.StrokeWidth = 1;
                    if (sz == 6 || sz == 3)
                    {
                        paint.StrokeWidth = 0.5f;
                    }
                }
                else
                {
                    paint.Color = Android.Graphics.Color.Argb(nMinorTransparency, 100, 149, 237);
                    paint.StrokeWidth = 0.5f;
                    if (sz == 6 || sz == 3)
                    {
                        paint.StrokeWidth = 0.25f;
                    }
                }

                pstart.X = (float)((float)(i * dwd) - 0.5) * Scale;
                pstart.Y = 0;
                pend.X = (float)((float)(i * dwd) - 0.5) * Scale;
                pend.Y = (float)ht;

                canvas.DrawLine((float)pstart.X, (float)pstart.Y,
                                (float)pend.X, (float)pend.Y, paint);
            }

            // The Paint is a new native-backed object on each draw, so it is released here.
            paint.Dispose();
        }
    }

    /// <summary>
    /// Holds one list of Android points. It starts empty.
    /// </summary>
    public class PointArray
    {
        public List<Android.Graphics.Point> Points;

        public PointArray()
        {
            Points = new List<Android.Graphics.Point>();
            Points.Clear();
        }
    }

    /// <summary>
    /// Parallel lists: the entries at the same index in Points, Type, Name, ObjectID, ColorID and
    /// SymbolID describe one placed item. The class does not keep the lengths equal, so callers
    /// must add to and remove from every list together.
    /// </summary>
    public class PlantPointArray
    {
        public List<Android.Graphics.Point> Points;

        public List<int> Type;
        public List<string> Name;
        public List<int> ObjectID;
        public List<int> ColorID;
        public List<int> SymbolID;

        public PlantPointArray()
        {
            Points = new List<Android.Graphics.Point>();

            Type = new List<int>();
            Name = new List<string>();
            ObjectID = new List<int>();
            ColorID = new List<int>();
            SymbolID = new List<int>();
        }
    }


    /// <summary>
    /// Parallel lists: index i of each list describes one loaded symbol, and Bitmaps[i] is its
    /// image. As with the point arrays, callers keep the lists aligned.
    /// </summary>
    public class PlantSymbolArray
    {
        public List<Android.Graphics.Bitmap> Bitmaps;
        public List<int> SizeXY;

        public List<int> Type;
        public List<string> Name;
        public List<string> Path;
        public List<int> ObjectID;
        public List<int> SymbolID;
        public List<int> ColorID;
        public List<int> Filled;

        public PlantSymbolArray()
        {
            Bitmaps = new List<Android.Graphics.Bitmap>();
            SizeXY = new List<int>();
            Type = new List<int>();
            Name = new List<string>();
            Path = new List<string>();
            ObjectID = new List<int>();
            SymbolID = new List<int>();
            ColorID = new List<int>();
            Filled = new List<int>();
        }

        /// <summary>
        /// Frees the native memory of each bitmap still held when the object is finalized. Errors
        /// are swallowed, because an exception cannot usefully leave a finalizer.
        /// </summary>
        ~PlantSymbolArray()
        {
            try
            {
                if (Bitmaps != null && Bitmaps.Count > 0)
                {
                    for (int i = 0; i < Bitmaps.Count; i++)
                    {
                        if (Bitmaps[i] != null)
                        {
                            Bitmaps[i].Recycle();
                            Bitmaps[i].Dispose();
                            Bitmaps[i] = null;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recycles and disposes each bitmap and nulls its slot, then empties every list so the
        /// arrays can be refilled from index 0. It then asks both the .NET collector (generations 0
        /// and 1) and the Java runtime to collect. Errors during the bitmap pass are swallowed, and
        /// the lists are still cleared.
        /// </summary>
        public void ClearArrays()
        {
            try
            {
                if (Bitmaps != null && Bitmaps.Count > 0)
                {
                    for (int i = 0; i < Bitmaps.Count; i++)
                    {
                        if (Bitmaps[i] != null)
                        {
                            Bitmaps[i].Recycle();
                            Bitmaps[i].Dispose();
                            Bitmaps[i] = null;
                        }
                    }
                }
            }
            catch
            {
            }

            if (Bitmaps != null)
            {
                Bitmaps.Clear();
            }
            if (SizeXY != null)
            {
                SizeXY.Clear();
            }

            if (Type != null)
            {
                Type.Clear();
            }
            if (Name != null)
            {
                Name.Clear();
            }
            if (Path != null)
            {
                Path.Clear();
            }
            if (ObjectID != null)
            {
                ObjectID.Clear();
            }
            if (SymbolID != null)
            {
                SymbolID.Clear();
            }
            if (ColorID != null)
            {
                ColorID.Clear();
            }
            if (Filled != null)
            {
                Filled.Clear();
            }
            System.GC.Collect(1);
            Java.Lang.JavaSystem.Gc();
        }
    }

    /// <summary>
    /// Parallel lists: index i across all seven lists describes one symbol record. ClearArray
    /// empties them all together so they stay aligned.
    /// </summary>
    public class DatabaseSymbolArray
    {
        public List<int> ObjectID;
        public List<int> SymbolID;
        public List<int> Type;
        public List<string> SymbolName;
        public List<string> Category;
        public List<string> SubCategory;
        public List<int> Filled;

        public DatabaseSymbolArray()
        {
            ObjectID = new List<int>();
            SymbolID = new List<int>();
            Type = new List<int>();
            SymbolName = new List<string>();
            Category = new List<string>();
            SubCategory = new List<string>();
            Filled = new List<int>();
        }

        public void ClearArray()
        {
            if (ObjectID != null)
            {
                ObjectID.Clear();
            }

            if (SymbolID != null)
            {
                SymbolID.Clear();
            }

            if (Type != null)
            {
                Type.Clear();
            }
            if (SymbolName != null)
            {
                SymbolName.Clear();
            }
            if (Category != null)
            {
                Category.Clear();
            }
            if (SubCategory != null)
            {
                SubCategory.Clear();
            }
            if (Filled != null)
            {
                Filled.Clear();
            }
        }
    }


    /// <summary>
    /// A saved plan written as the XML element "Plan", with every value as a string attribute. The
    /// point and symbol data are each packed into a single attribute string. Public fields are
    /// serialized directly by XmlSerializer.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("Plan")]
    public class OldPlanXML
    {

        [System.Xml.Serialization.XmlAttributeAttribute("Title")]
        public string Title;
        [System.Xml.Serialization.XmlAttributeAttribute("Date")]
        public String Date;
        [System.Xml.Serialization.XmlAttributeAttribute("Description")]
        public string Description;
        [System.Xml.Serialization.XmlAttributeAttribute("Scale")]
        public string Scale;
        [System.Xml.Serialization.XmlAttributeAttribute("PlanWidth")]
        public string PlanWidth;
        [System.Xml.Serialization.XmlAttributeAttribute("PlanHeight")]
        public string PlanHeight;
        [System.Xml.Serialization.XmlAttributeAttribute("CloseShape")]
        public string CloseShape;
        [System.Xml.Serialization.XmlAttributeAttribute("Version")]
        public string Version;
        [System.Xml.Serialization.XmlAttributeAttribute("UserName")]
        public string UserName;
        [System.Xml.Serialization.XmlAttributeAttribute("CompanyName")]
        public string CompanyName;
        [System.Xml.Serialization.XmlAttributeAttribute("propertyPoints")]
        public string propertyPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("buildingPoints")]
        public string buildingPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("paverPoints")]
        public string paverPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("edgingPoints")]
        public string edgingPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolPoints")]
        public string symbolPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolNames")]
        public string symbolNames;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolTypes")]
        public string symbolTypes;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolIDs")]
        public string symbolIDs;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolColors")]
        public string symbolColors;


        /// <summary>
        /// Sets every field to an empty string rather than null. XmlSerializer leaves out null
        /// attributes, so this makes each attribute present in the output, with an empty value.
        /// </summary>
        public OldPlanXML()
        {
            Title = String.Empty;
            Date = String.Empty;
            Description = String.Empty;
            Scale = String.Empty;
            PlanWidth = String.Empty;
            PlanHeight = String.Empty;
            CloseShape = String.Empty;
            Version = String.Empty;
            UserName = String.Empty;
            CompanyName = String.Empty;
            propertyPoints = String.Empty;
            buildingPoints = String.Empty;
            paverPoints = String.Empty;
            edgingPoints = String.Empty;
            symbolPoints = String.Empty;
            symbolNames = String.Empty;
            symbolTypes = String.Empty;
            symbolIDs = String.Empty;
            symbolColors = String.Empty;
        }

    }

    /// <summary>
    /// Uses the same root name and the same nineteen attribute names as OldPlanXML, but through
    /// properties. The same XML text can therefore be read into either class.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("Plan")]
    public class PlanXML
    {
        private String title;
        [System.Xml.Serialization.XmlAttributeAttribute("Title")]
        public String Title
        {
            set { this.title = value; }
            get { return this.title; }
        }

        private String date;
        [System.Xml.Serialization.XmlAttributeAttribute("Date")]
        public String Date
        {
            set { this.date = value; }
            get { return this.date; }
        }

        private String description;
        [System.Xml.Serialization.XmlAttributeAttribute("Description")]
        public String Description
        {
            set { this.description = value; }
            get { return this.description; }
        }

        private String scale;
        [System.Xml.Serialization.XmlAttributeAttribute("Scale")]
        public String Scale
        {
            set { this.scale = value; }
            get { return this.scale; }
        }

        private String planWidth;
        [System.Xml.Serialization.XmlAttributeAttribute("PlanWidth")]
        public String PlanWidth
        {
            set { this.planWidth = value; }
            get { return this.planWidth; }
        }

        private String planHeight;
        [System.Xml.Serialization.XmlAttributeAttribute("PlanHeight")]
        public String PlanHeight
        {
            set { this.planHeight = value; }
            get { return this.planHeight; }
        }

        private String closeShape;
        [System.Xml.Serialization.XmlAttributeAttribute("CloseShape")]
        public String CloseShape
        {
            set { this.closeShape = value; }
            get { return this.closeShape; }
        }

        private String version;
        [System.Xml.Serialization.XmlAttributeAttribute("Version")]
        public String Version
        {
            set { this.version = value; }
            get { return this.version; }
        }

        private String userName;
        [System.Xml.Serialization.XmlAttributeAttribute("UserName")]
        public String UserName
        {
            set { this.userName = value; }
            get { return this.userName; }
        }

        private String companyName;
        [System.Xml.Serialization.XmlAttributeAttribute("CompanyName")]
        public String CompanyName
        {
            set { this.companyName = value; }
            get { return this.companyName; }
        }


        /// <summary>
        /// The backing field's casing differs from the property's. Only the public property is
        /// serialized, and its XML name is fixed by the attribute, so renaming the field does not
        /// change the file format.
        /// </summary>
        private String Propertypoints;
        [System.Xml.Serialization.XmlAttributeAttribute("propertyPoints")]
        public String propertyPoints
        {
            set { this.Propertypoints = value; }
            get { return this.Propertypoints; }
        }

        private String BuildingPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("buildingPoints")]
        public String buildingPoints
        {
            set { this.BuildingPoints = value; }
            get { return this.BuildingPoints; }
        }

        private String PaverPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("paverPoints")]
        public String paverPoints
        {
            set { this.PaverPoints = value; }
            get { return this.PaverPoints; }
        }

        private String EdgingPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("edgingPoints")]
        public String edgingPoints
        {
            set { this.EdgingPoints = value; }
            get { return this.EdgingPoints; }
        }

        private String SymbolPoints;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolPoints")]
        public String symbolPoints
        {
            set { this.SymbolPoints = value; }
            get { return this.SymbolPoints; }
        }

        private String SymbolNames;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolNames")]
        public String symbolNames
        {
            set { this.SymbolNames = value; }
            get { return this.SymbolNames; }
        }

        private String SymbolTypes;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolTypes")]
        public String symbolTypes
        {
            set { this.SymbolTypes = value; }
            get { return this.SymbolTypes; }
        }

        private String SymbolIDs;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolIDs")]
        public String symbolIDs
        {
            set { this.SymbolIDs = value; }
            get { return this.SymbolIDs; }
        }

        private String Symbolcolors;
        [System.Xml.Serialization.XmlAttributeAttribute("symbolColors")]
        public String symbolColors
        {
            set { this.Symbolcolors = value; }
            get { return this.Symbolcolors; }
        }

        /// <summary>
        /// Sets each property to an empty string so a new plan serializes with every attribute
        /// present, in the same way OldPlanXML does.
        /// </summary>
        public PlanXML()
        {
            Title = String.Empty;
            Date = String.Empty;
            Description = String.Empty;
            Scale = String.Empty;
            PlanWidth = String.Empty;
            PlanHeight = String.Empty;
            CloseShape = String.Empty;
            Version = String.Empty;
            UserName = String.Empty;
            CompanyName = String.Empty;
            propertyPoints = String.Empty;
            buildingPoints = String.Empty;
            paverPoints = String.Empty;
            edgingPoints = String.Empty;
            symbolPoints = String.Empty;
            symbolNames = String.Empty;
            symbolTypes = String.Empty;
            symbolIDs = String.Empty;
            symbolColors = String.Empty;
        }

    }

}
