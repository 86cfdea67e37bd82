using System;
using System.Collections.Generic;
using Android.App;
using Android.Dialog;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using MonoCross.Droid;
using ProLandscapeCompanion;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        private sealed partial class eu
        {
            /// <summary>
            /// Handles a tap in the item's edit chooser. Position 0 edits quantity, 1 price and 2
            /// size; 3 and any other position build nothing and only close the chooser.
            /// </summary>
            internal void aku(object sender1, global::Android.Widget.AdapterView.ItemClickEventArgs e1)
            {
                try
                {
                    // A new editor per tap keeps the entry, dialog and saved value for this edit
                    // only. Only the fields of the chosen case are set; the rest stay null.
                    global::ProLandscapeCompanion.Droid.PlanViewFragment.ItemEditor editor = new global::ProLandscapeCompanion.Droid.PlanViewFragment.ItemEditor();
                    editor.owner = this;
                    switch (e1.Position)
                    {
                        case 0:
                        {
                            editor.dialog0 = new global::Android.App.Dialog(this.akt.akr.akd.View.Context, 2131821276);
                            editor.sQuantity = string.Empty;
                            global::Android.Dialog.Section section = new global::Android.Dialog.Section();
                            editor.quant = new global::Android.Dialog.EntryElement("Quantity:", editor.sQuantity, 17);
                            editor.quant.KeyboardType = global::Android.Dialog.UIKeyboardType.NumbersAndPunctuation;
                            // The entry starts empty with the current count as hint. sSaveQuantity
                            // keeps the count as text so OnQuantityCancel can restore it.
                            editor.quant.Hint = string.Format("{0}", this.akt.e.nCount);
                            editor.sSaveQuantity = string.Format("{0}", this.akt.e.nCount);
                            section.Add(editor.quant);
                            global::Android.Dialog.Section section2 = new global::Android.Dialog.Section();
                            string text = this.akt.e.TextBottom;
                            string text2 = text;
                            // TextBottom must contain '-'. With none, IndexOf gives -1 and Remove
                            // throws ArgumentOutOfRangeException. The catch below takes it, so no
                            // new dialog is shown and editdialog is not dismissed.
                            text2 = text2.Remove(text2.IndexOf('-'));
                            // nCount is synced from the item before editing. The size path later
                            // uses it for the line total.
                            this.akt.nCount = this.akt.e.nCount;
                            this.akt.akr.sCount = string.Format("{0}", this.akt.nCount);
                            editor.quant.Changed += editor.OnQuantityChanged;
                            global::Android.Dialog.ButtonElement element = new global::Android.Dialog.ButtonElement("Change", new global::System.EventHandler(editor.OnQuantityChange));
                            global::Android.Dialog.ButtonElement element2 = new global::Android.Dialog.ButtonElement("Cancel", new global::System.EventHandler(editor.OnQuantityCancel));
                            section2.Add(element);
                            section2.Add(element2);
                            global::Android.Dialog.RootElement root = new global::Android.Dialog.RootElement("Edit Quantity")
                            {
                                section,
                                section2
                            };
                            global::Android.Dialog.DialogAdapter adapter = new global::Android.Dialog.DialogAdapter(this.akt.akr.akd.View.Context, root, null);
                            global::ProLandscapeCompanion.Droid.PlanViewFragment.ItemEditor quantityEditor = editor;
                            global::Android.Widget.ListView listView = new global::Android.Widget.ListView(this.akt.akr.akd.View.Context);
                            listView.Adapter = adapter;
                            quantityEditor.lv0 = listView;
                            // Posting defers ShowQuantityDialog until this click handler has
                            // returned, so editdialog is dismissed below before the new dialog is
                            // shown.
                            this.akt.akr.akd.View.Post(new global::System.Action(editor.ShowQuantityDialog));
                            break;
                        }
                        case 1:
                        {
                            editor.dialog1 = new global::Android.App.Dialog(this.akt.akr.akd.View.Context, 2131821276);
                            editor.sEditPrice = string.Empty;
                            global::Android.Dialog.Section section3 = new global::Android.Dialog.Section();
                            editor.price = new global::Android.Dialog.EntryElement("Price:", editor.sEditPrice, 17);
                            editor.price.KeyboardType = global::Android.Dialog.UIKeyboardType.NumbersAndPunctuation;
                            editor.price.Hint = this.akt.e.sPrice;
                            // The price is kept as text; sSavePrice is the exact string
                            // OnPriceCancel puts back.
                            editor.sSavePrice = this.akt.e.sPrice;
                            section3.Add(editor.price);
                            global::Android.Dialog.Section section4 = new global::Android.Dialog.Section();
                            string text = this.akt.e.TextBottom;
                            string text2 = text;
                            text2 = text2.Remove(text2.IndexOf('-'));
                            this.akt.nCount = this.akt.e.nCount;
                            this.akt.akr.sCount = string.Format("{0}", this.akt.nCount);
                            editor.price.Changed += editor.OnPriceChanged;
                            global::Android.Dialog.ButtonElement element3 = new global::Android.Dialog.ButtonElement("Change", new global::System.EventHandler(editor.OnPriceChange));
                            global::Android.Dialog.ButtonElement element4 = new global::Android.Dialog.ButtonElement("Cancel", new global::System.EventHandler(editor.OnPriceCancel));
                            section4.Add(element3);
                            section4.Add(element4);
                            global::Android.Dialog.RootElement root2 = new global::Android.Dialog.RootElement("Edit Price")
                            {
                                section3,
                                section4
                            };
                            global::Android.Dialog.DialogAdapter adapter = new global::Android.Dialog.DialogAdapter(this.akt.akr.akd.View.Context, root2, null);
                            global::ProLandscapeCompanion.Droid.PlanViewFragment.ItemEditor priceEditor = editor;
                            global::Android.Widget.ListView listView2 = new global::Android.Widget.ListView(this.akt.akr.akd.View.Context);
                            listView2.Adapter = adapter;
                            priceEditor.lv1 = listView2;
                            this.akt.akr.akd.View.Post(new global::System.Action(editor.ShowPriceDialog));
                            break;
                        }
                        case 2:
                        {
                            editor.dialog2 = new global::Android.App.Dialog(this.akt.akr.akd.View.Context, 2131821276);
                            editor.sEditSize = string.Empty;
                            global::Android.Dialog.Section section5 = new global::Android.Dialog.Section();
                            editor.size = new global::Android.Dialog.EntryElement("Size:", editor.sEditSize, 17);
                            // Size is free text, so it gets the default keyboard and is never
                            // parsed.
                            editor.size.KeyboardType = global::Android.Dialog.UIKeyboardType.Default;
                            editor.size.Hint = this.akt.e.sSize;
                            editor.sSaveSize = this.akt.e.sSize;
                            section5.Add(editor.size);
                            global::Android.Dialog.Section section6 = new global::Android.Dialog.Section();
                            string text = this.akt.e.TextBottom;
                            string text2 = text;
                            text2 = text2.Remove(text2.IndexOf('-'));
                            this.akt.nCount = this.akt.e.nCount;
                            this.akt.akr.sCount = string.Format("{0}", this.akt.nCount);
                            editor.size.Changed += editor.OnSizeChanged;
                            global::Android.Dialog.ButtonElement element5 = new global::Android.Dialog.ButtonElement("Change", new global::System.EventHandler(editor.OnSizeChange));
                            global::Android.Dialog.ButtonElement element6 = new global::Android.Dialog.ButtonElement("Cancel", new global::System.EventHandler(editor.OnSizeCancel));
                            section6.Add(element5);
                            section6.Add(element6);
                            global::Android.Dialog.RootElement root3 = new global::Android.Dialog.RootElement("Edit Size")
                            {
                                section5,
                                section6
                            };
                            global::Android.Dialog.DialogAdapter adapter = new global::Android.Dialog.DialogAdapter(this.akt.akr.akd.View.Context, root3, null);
                            global::ProLandscapeCompanion.Droid.PlanViewFragment.ItemEditor sizeEditor = editor;
                            global::Android.Widget.ListView listView3 = new global::Android.Widget.ListView(this.akt.akr.akd.View.Context);
                            listView3.Adapter = adapter;
                            sizeEditor.lv2 = listView3;
                            this.akt.akr.akd.View.Post(new global::System.Action(editor.ShowSizeDialog));
                            break;
                        }
                        case 3:
                        {
                            this.editdialog.Dismiss();
                            break;
                        }
                    }
                    // Runs for every position that did not throw, so the chooser closes once an
                    // editor is queued.
                    this.editdialog.Dismiss();
                }
                catch (global::System.Exception ex)
                {
                    // Failures are swallowed; the message is kept only in this local.
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// State and handlers for one edit dialog. Fields ending in 0, 1 and 2 belong to the
        /// quantity, price and size dialogs, and the sSave fields hold the value from when the
        /// dialog opened. owner gives access to the item and the shared quote state.
        /// </summary>
        private sealed class ItemEditor
        {
            public string sQuantity;

            public global::Android.Dialog.EntryElement quant;

            public global::Android.App.Dialog dialog0;

            public string sSaveQuantity;

            public global::Android.Widget.ListView lv0;

            public string sEditPrice;

            public global::Android.Dialog.EntryElement price;

            public global::Android.App.Dialog dialog1;

            public string sSavePrice;

            public global::Android.Widget.ListView lv1;

            public string sEditSize;

            public global::Android.Dialog.EntryElement size;

            public global::Android.App.Dialog dialog2;

            public string sSaveSize;

            public global::Android.Widget.ListView lv2;

            public global::ProLandscapeCompanion.Droid.PlanViewFragment.eu owner;

            public ItemEditor()
            {
            }

            /// <summary>
            /// Runs on each change of the quantity entry and applies it at once. The item's count
            /// and texts, aiObjectCount and the quote total are all updated before Change is
            /// pressed.
            /// </summary>
            internal void OnQuantityChanged(object sender2, global::System.EventArgs e2)
            {
                try
                {
                    bool flag = true;
                    this.sQuantity = this.quant.Value;
                    // A blank entry puts the current count back into the field and skips the
                    // update, so the count is never cleared.
                    if (string.IsNullOrEmpty(this.sQuantity) || string.IsNullOrWhiteSpace(this.sQuantity))
                    {
                        this.quant.Value = string.Format("{0}", this.owner.akt.e.nCount);
                        flag = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sQuantity) && !string.IsNullOrEmpty(this.sQuantity) && flag)
                    {
                        this.owner.akt.nCount = (this.owner.akt.e.nCount = global::System.Convert.ToDouble(this.sQuantity));
                        this.owner.akt.akr.sCount = string.Format("{0}", this.owner.akt.e.nCount);
                        this.owner.akt.akr.sSize = this.owner.akt.e.sSize;
                        this.owner.akt.akr.sPrice = this.owner.akt.e.sPrice;
                        this.owner.akt.sName = this.owner.akt.e.sName;
                        this.owner.akt.sLine1 = this.owner.akt.akr.sCount + " - ";
                        // sPrice must parse as a number. If it does not, the exception is caught
                        // with the new count already stored in e.nCount.
                        this.owner.akt.nCurrency = global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sCurrency = string.Format("{0:C}", this.owner.akt.nCurrency);
                        // With count 3, price "12.5" and size "2x3" under an en-US culture, sLine1
                        // is "3 - $12.50 2x3", fTotal is 37.5 and sLine2 is "$37.50".
                        this.owner.akt.sLine1 = this.owner.akt.sLine1 + this.owner.akt.sCurrency + " " + this.owner.akt.akr.sSize;
                        this.owner.akt.fTotal = this.owner.akt.nCount * global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sLine2 = string.Format("{0:C}", this.owner.akt.fTotal);
                        this.owner.akt.e.TextBottom = this.owner.akt.sLine1;
                        this.owner.akt.e.TextRight = this.owner.akt.sLine2;
                        // e.nIndex must lie within aiObjectCount. An index outside it throws and
                        // skips the total update.
                        this.owner.akt.akr.aiObjectCount[this.owner.akt.e.nIndex] = this.owner.akt.e.nCount;
                        // The quote total is rebuilt from every item rather than adjusted, so
                        // repeated change events never add up. Counts 2 and 4 at prices 10 and 2.5
                        // with edging 15 give 20 + 10 + 15 = 45, shown as "$45.00" under an en-US
                        // culture.
                        this.owner.akt.akr.fQuoteTotal = 0.0;
                        for (int i = 0; i < this.owner.akt.akr.aiObjectCount.Count; i++)
                        {
                            // Assumes aiObjectPrice has an entry for every index of aiObjectCount.
                            this.owner.akt.fTotal = (double)this.owner.akt.akr.aiObjectCount[i] * this.owner.akt.akr.aiObjectPrice[i];
                            this.owner.akt.akr.fQuoteTotal += this.owner.akt.fTotal;
                        }
                        double num;
                        // Only the numeric out value enters the total; the returned string is not
                        // shown.
                        string edgingTotal = this.owner.akt.akr.akd.GetEdgingTotal(out num);
                        this.owner.akt.akr.fQuoteTotal += num;
                        string text = string.Format("{0:C}", this.owner.akt.akr.fQuoteTotal);
                        // The title is read from the quotefor entry each time, so edits there show
                        // up with the next recalculation.
                        this.owner.akt.akr.sQuoteTitle = ((EntryElement)this.owner.akt.akr.quotefor).Value;
                        // Label text: "Quote For:", the title, a blank line, then "Total: " and
                        // the formatted total.
                        this.owner.akt.akr.text2.Text = string.Concat(new string[]
                        {
                            "Quote For:",
                            global::System.Environment.NewLine,
                            this.owner.akt.akr.sQuoteTitle,
                            global::System.Environment.NewLine,
                            global::System.Environment.NewLine,
                            "Total: ",
                            text
                        });
                        this.owner.akt.akr.text2.Invalidate();
                    }
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// The count was applied live by OnQuantityChanged, so Change only closes. Unlike price
            /// and size, no count is written through ObjectFinder.
            /// </summary>
            internal void OnQuantityChange(object o, global::System.EventArgs evt)
            {
                if (this.dialog0 != null)
                {
                    this.dialog0.Dismiss();
                }
            }

            /// <summary>
            /// Rebuilds the row's text and line total from the item's count, price and size.
            /// </summary>
            private void ShowRowText()
            {
                this.owner.akt.sLine1 = string.Format("{0}", this.owner.akt.e.nCount) + " - " + string.Format("{0:C}", global::System.Convert.ToDouble(this.owner.akt.e.sPrice)) + " " + this.owner.akt.e.sSize;
                this.owner.akt.e.TextBottom = this.owner.akt.sLine1;
                this.owner.akt.e.TextRight = string.Format("{0:C}", this.owner.akt.e.nCount * global::System.Convert.ToDouble(this.owner.akt.e.sPrice));
            }

            /// <summary>
            /// Restores the count held when the dialog opened into the item, the entry, the row's
            /// text and aiObjectCount, then rebuilds the quote total. An empty sSaveQuantity leaves
            /// the current count in place.
            /// </summary>
            internal void OnQuantityCancel(object o, global::System.EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.sSaveQuantity))
                    {
                        this.owner.akt.e.nCount = global::System.Convert.ToDouble(this.sSaveQuantity);
                    }
                    this.quant.Value = string.Format("{0}", this.owner.akt.e.nCount);
                    this.ShowRowText();
                    // The list and total are left alone when e.nIndex is outside aiObjectCount.
                    if (this.owner.akt.akr.aiObjectCount != null && this.owner.akt.akr.aiObjectCount.Count > 0 && this.owner.akt.e.nIndex < this.owner.akt.akr.aiObjectCount.Count)
                    {
                        this.owner.akt.akr.aiObjectCount[this.owner.akt.e.nIndex] = this.owner.akt.e.nCount;
                        this.owner.akt.akr.fQuoteTotal = 0.0;
                        for (int i = 0; i < this.owner.akt.akr.aiObjectCount.Count; i++)
                        {
                            // Items without a price entry are left out of the total instead of
                            // throwing.
                            if (this.owner.akt.akr.aiObjectPrice != null && i < this.owner.akt.akr.aiObjectPrice.Count)
                            {
                                this.owner.akt.fTotal = (double)this.owner.akt.akr.aiObjectCount[i] * this.owner.akt.akr.aiObjectPrice[i];
                                this.owner.akt.akr.fQuoteTotal += this.owner.akt.fTotal;
                            }
                        }
                        double num;
                        string edgingTotal = this.owner.akt.akr.akd.GetEdgingTotal(out num);
                        this.owner.akt.akr.fQuoteTotal += num;
                        string text = string.Format("{0:C}", this.owner.akt.akr.fQuoteTotal);
                        this.owner.akt.akr.sQuoteTitle = ((EntryElement)this.owner.akt.akr.quotefor).Value;
                        this.owner.akt.akr.text2.Text = string.Concat(new string[]
                        {
                            "Quote For:",
                            global::System.Environment.NewLine,
                            this.owner.akt.akr.sQuoteTitle,
                            global::System.Environment.NewLine,
                            global::System.Environment.NewLine,
                            "Total: ",
                            text
                        });
                        this.owner.akt.akr.text2.Invalidate();
                    }
                    this.dialog0.Dismiss();
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            internal void ShowQuantityDialog()
            {
                try
                {
                    this.dialog0.SetTitle("Change Quantity - " + this.owner.akt.e.TextTop);
                    this.dialog0.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    // Height is a fraction of nDHeight chosen from the screen: under 750 px tall
                    // gives half, 750 px and above gives a third, and above 750 px with density
                    // over 2.0 gives half again. With nDHeight 1200 that is 600, 400 and 600. A
                    // screen of exactly 750 px always takes the third.
                    int num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                    if (num < 750)
                    {
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    else
                    {
                        num = this.owner.akt.akr.nDHeight / 3;
                    }
                    if (this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels > 750 && (double)this.owner.akt.akr.akd.Resources.DisplayMetrics.Density > 2.0)
                    {
                        num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    this.dialog0.Window.SetLayout(this.owner.akt.akr.nDWidth, num);
                    // Alpha 235 of 255 leaves the list nearly opaque over the transparent window
                    // background set above.
                    this.lv0.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog0.SetContentView(this.lv0);
                    // Right edge and vertically centred, so the editor sits at the side of the
                    // plan view.
                    this.dialog0.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    // Closing by Back or a tap outside runs neither OnQuantityChange nor
                    // OnQuantityCancel, so the count applied live by OnQuantityChanged stays in
                    // effect.
                    this.dialog0.SetCanceledOnTouchOutside(true);
                    this.dialog0.SetCancelable(true);
                    this.dialog0.Show();
                    Dialog dialog = this.dialog0;
                    EventHandler dismissHandler;
                    // The handler is built once, cached in ake and reused by every later quantity
                    // dialog. It reaches proposalList through the owner of the editor that first
                    // created it.
                    if ((dismissHandler = this.owner.akt.akr.ake) == null)
                    {
                        dismissHandler = (this.owner.akt.akr.ake = delegate(object sender3, EventArgs e3)
                        {
                            try
                            {
                                if (this.owner.akt.akr.proposalList != null)
                                {
                                    // Exact type comparison: an adapter whose type is a subclass
                                    // of DialogAdapter is not refreshed.
                                    if (((ListView)this.owner.akt.akr.proposalList).Adapter != null && typeof(DialogAdapter) == ((ListView)this.owner.akt.akr.proposalList).Adapter.GetType())
                                    {
                                        ((DialogAdapter)((ListView)this.owner.akt.akr.proposalList).Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (global::System.Exception ex)
                            {
                            }
                        });
                    }
                    dialog.DismissEvent += dismissHandler;
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Applies the price live on each change of the entry, like OnQuantityChanged. Returns
            /// at once when there is no item or it has no price text.
            /// </summary>
            internal void OnPriceChanged(object sender4, global::System.EventArgs e4)
            {
                if (this.owner.akt.e == null)
                {
                    return;
                }
                if (this.owner.akt.e.sPrice == null)
                {
                    return;
                }
                try
                {
                    bool flag = true;
                    this.sEditPrice = this.price.Value;
                    if (string.IsNullOrEmpty(this.sEditPrice) || string.IsNullOrWhiteSpace(this.sEditPrice))
                    {
                        this.price.Value = this.owner.akt.e.sPrice;
                        flag = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sEditPrice) && !string.IsNullOrEmpty(this.sEditPrice) && flag)
                    {
                        string text = this.price.Value;
                        double num = global::System.Convert.ToDouble(text);
                        text = string.Format("{0:0.##}", num);
                        this.owner.akt.nCount = this.owner.akt.e.nCount;
                        this.owner.akt.akr.sCount = string.Format("{0}", this.owner.akt.nCount);
                        this.owner.akt.akr.sSize = this.owner.akt.e.sSize;
                        this.owner.akt.akr.sPrice = text;
                        this.owner.akt.sName = this.owner.akt.e.sName;
                        this.owner.akt.sLine1 = this.owner.akt.akr.sCount + " - ";
                        this.owner.akt.nCurrency = global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sCurrency = string.Format("{0:C}", this.owner.akt.nCurrency);
                        this.owner.akt.sLine1 = this.owner.akt.sLine1 + this.owner.akt.sCurrency + " " + this.owner.akt.akr.sSize;
                        this.owner.akt.fTotal = this.owner.akt.nCount * global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sLine2 = string.Format("{0:C}", this.owner.akt.fTotal);
                        this.owner.akt.e.TextBottom = this.owner.akt.sLine1;
                        this.owner.akt.e.TextRight = this.owner.akt.sLine2;
                        this.owner.akt.sLine2 = string.Format("{0:C}", this.owner.akt.fTotal);
                        // The rounded text, not the raw entry, is what the item keeps and what
                        // OnPriceChange later saves.
                        this.owner.akt.e.sPrice = text;
                        // aiObjectPrice and the total are only touched when e.nIndex lies within
                        // aiObjectCount. The item texts above are updated either way.
                        if (this.owner.akt.akr.aiObjectCount != null && this.owner.akt.akr.aiObjectCount.Count > 0 && this.owner.akt.e.nIndex < this.owner.akt.akr.aiObjectCount.Count)
                        {
                            if (!string.IsNullOrEmpty(this.owner.akt.e.sPrice))
                            {
                                this.owner.akt.akr.aiObjectPrice[this.owner.akt.e.nIndex] = global::System.Convert.ToDouble(this.owner.akt.e.sPrice);
                            }
                            this.owner.akt.akr.fQuoteTotal = 0.0;
                            for (int i = 0; i < this.owner.akt.akr.aiObjectCount.Count; i++)
                            {
                                if (this.owner.akt.akr.aiObjectPrice != null && i < this.owner.akt.akr.aiObjectPrice.Count)
                                {
                                    this.owner.akt.fTotal = (double)this.owner.akt.akr.aiObjectCount[i] * this.owner.akt.akr.aiObjectPrice[i];
                                    this.owner.akt.akr.fQuoteTotal += this.owner.akt.fTotal;
                                }
                            }
                            double num2;
                            string edgingTotal = this.owner.akt.akr.akd.GetEdgingTotal(out num2);
                            this.owner.akt.akr.fQuoteTotal += num2;
                            string text2 = string.Format("{0:C}", this.owner.akt.akr.fQuoteTotal);
                            this.owner.akt.akr.sQuoteTitle = ((EntryElement)this.owner.akt.akr.quotefor).Value;
                            this.owner.akt.akr.text2.Text = string.Concat(new string[]
                            {
                                "Quote For:",
                                global::System.Environment.NewLine,
                                this.owner.akt.akr.sQuoteTitle,
                                global::System.Environment.NewLine,
                                global::System.Environment.NewLine,
                                "Total: ",
                                text2
                            });
                            this.owner.akt.akr.text2.Invalidate();
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Only this handler saves the price to the plan model; live edits are not saved until
            /// it runs. An empty price is not saved, but the dialog still closes.
            /// </summary>
            internal void OnPriceChange(object o, global::System.EventArgs evt)
            {
                try
                {
                    if (this.owner.akt.e == null)
                    {
                        return;
                    }
                    if (this.owner.akt.e.sPrice == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(this.owner.akt.e.sPrice))
                    {
                        // aiObjectID must have an entry at e.nIndex.
                        ObjectFinder.Instance.EditPrice(this.owner.akt.akr.aiObjectID[this.owner.akt.e.nIndex], "", this.owner.akt.e.sPrice);
                    }
                    if (this.dialog1 != null)
                    {
                        this.dialog1.Dismiss();
                    }
                }
                catch (global::System.Exception ex)
                {
                }
            }

            /// <summary>
            /// Puts back the price from when the dialog opened, then rebuilds the row's text,
            /// aiObjectPrice and the total. Nothing reaches ObjectFinder, since only OnPriceChange
            /// writes there.
            /// </summary>
            internal void OnPriceCancel(object o, global::System.EventArgs evt)
            {
                try
                {
                    this.owner.akt.e.sPrice = this.sSavePrice;
                    if (this.owner.akt.e != null)
                    {
                        if (this.owner.akt.e.sPrice != null)
                        {
                            this.price.Value = this.owner.akt.e.sPrice;
                            this.ShowRowText();
                            if (!string.IsNullOrEmpty(this.owner.akt.e.sPrice))
                            {
                                this.owner.akt.akr.aiObjectPrice[this.owner.akt.e.nIndex] = global::System.Convert.ToDouble(this.owner.akt.e.sPrice);
                            }
                            this.owner.akt.akr.fQuoteTotal = 0.0;
                            for (int i = 0; i < this.owner.akt.akr.aiObjectCount.Count; i++)
                            {
                                if (this.owner.akt.akr.aiObjectPrice != null && i < this.owner.akt.akr.aiObjectPrice.Count)
                                {
                                    this.owner.akt.fTotal = (double)this.owner.akt.akr.aiObjectCount[i] * this.owner.akt.akr.aiObjectPrice[i];
                                    this.owner.akt.akr.fQuoteTotal += this.owner.akt.fTotal;
                                }
                            }
                            double num;
                            string edgingTotal = this.owner.akt.akr.akd.GetEdgingTotal(out num);
                            this.owner.akt.akr.fQuoteTotal += num;
                            string text = string.Format("{0:C}", this.owner.akt.akr.fQuoteTotal);
                            this.owner.akt.akr.sQuoteTitle = ((EntryElement)this.owner.akt.akr.quotefor).Value;
                            this.owner.akt.akr.text2.Text = string.Concat(new string[]
                            {
                                "Quote For:",
                                global::System.Environment.NewLine,
                                this.owner.akt.akr.sQuoteTitle,
                                global::System.Environment.NewLine,
                                global::System.Environment.NewLine,
                                "Total: ",
                                text
                            });
                            this.owner.akt.akr.text2.Invalidate();
                        }
                    }
                    if (this.dialog1 != null)
                    {
                        this.dialog1.Dismiss();
                    }
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            internal void ShowPriceDialog()
            {
                try
                {
                    this.dialog1.SetTitle("Change Price - " + this.owner.akt.e.TextTop);
                    this.dialog1.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    int num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                    if (num < 750)
                    {
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    else
                    {
                        num = this.owner.akt.akr.nDHeight / 3;
                    }
                    if (this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels > 750 && (double)this.owner.akt.akr.akd.Resources.DisplayMetrics.Density > 2.0)
                    {
                        num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    this.dialog1.Window.SetLayout(this.owner.akt.akr.nDWidth, num);
                    this.lv1.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog1.SetContentView(this.lv1);
                    this.dialog1.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    // Closing by Back or a tap outside runs neither OnPriceChange nor
                    // OnPriceCancel. The price applied live by OnPriceChanged stays in the list
                    // and total but is never passed to ObjectFinder.
                    this.dialog1.SetCanceledOnTouchOutside(true);
                    this.dialog1.SetCancelable(true);
                    this.dialog1.Show();
                    Dialog dialog = this.dialog1;
                    EventHandler dismissHandler;
                    if ((dismissHandler = this.owner.akt.akr.akf) == null)
                    {
                        dismissHandler = (this.owner.akt.akr.akf = delegate(object sender5, EventArgs e5)
                        {
                            try
                            {
                                if (this.owner.akt.akr.proposalList != null)
                                {
                                    if (((ListView)this.owner.akt.akr.proposalList).Adapter != null && typeof(DialogAdapter) == ((ListView)this.owner.akt.akr.proposalList).Adapter.GetType())
                                    {
                                        ((DialogAdapter)((ListView)this.owner.akt.akr.proposalList).Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (global::System.Exception ex)
                            {
                            }
                        });
                    }
                    dialog.DismissEvent += dismissHandler;
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Applies the size live on each change. The price text is still parsed to rebuild the
            /// line, so a non-numeric sPrice throws after e.sSize has been set.
            /// </summary>
            internal void OnSizeChanged(object sender6, global::System.EventArgs e6)
            {
                try
                {
                    bool flag = true;
                    this.sEditSize = this.size.Value;
                    if (string.IsNullOrEmpty(this.sEditSize) || string.IsNullOrWhiteSpace(this.sEditSize))
                    {
                        this.size.Value = this.owner.akt.e.sSize;
                        flag = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sEditSize) && !string.IsNullOrEmpty(this.sEditSize) && flag)
                    {
                        string text = this.size.Value;
                        this.owner.akt.akr.sCount = string.Format("{0}", this.owner.akt.e.nCount);
                        // Item and shared size are set together so the line text below uses the
                        // new size.
                        this.owner.akt.akr.sSize = (this.owner.akt.e.sSize = text);
                        this.owner.akt.akr.sPrice = this.owner.akt.e.sPrice;
                        this.owner.akt.sName = this.owner.akt.e.sName;
                        this.owner.akt.sLine1 = this.owner.akt.akr.sCount + " - ";
                        this.owner.akt.nCurrency = global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sCurrency = string.Format("{0:C}", this.owner.akt.nCurrency);
                        this.owner.akt.sLine1 = this.owner.akt.sLine1 + this.owner.akt.sCurrency + " " + this.owner.akt.akr.sSize;
                        // Uses akt.nCount, which was synced from e.nCount when the dialog opened.
                        this.owner.akt.fTotal = this.owner.akt.nCount * global::System.Convert.ToDouble(this.owner.akt.akr.sPrice);
                        this.owner.akt.sLine2 = string.Format("{0:C}", this.owner.akt.fTotal);
                        this.owner.akt.e.TextBottom = this.owner.akt.sLine1;
                        this.owner.akt.e.TextRight = this.owner.akt.sLine2;
                        this.owner.akt.sLine2 = string.Format("{0:C}", this.owner.akt.fTotal);
                        // An empty size is never written to asObjectSize.
                        if (!string.IsNullOrEmpty(this.owner.akt.akr.sSize))
                        {
                            this.owner.akt.akr.asObjectSize[this.owner.akt.e.nIndex] = this.owner.akt.akr.sSize;
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Saves the size to the plan model. An empty size is not saved, but the dialog still
            /// closes.
            /// </summary>
            internal void OnSizeChange(object o, global::System.EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.owner.akt.e.sSize))
                    {
                        ObjectFinder.Instance.EditSize(this.owner.akt.akr.aiObjectID[this.owner.akt.e.nIndex], "", this.owner.akt.e.sSize);
                    }
                    if (this.dialog2 != null)
                    {
                        this.dialog2.Dismiss();
                    }
                }
                catch (global::System.Exception ex)
                {
                }
            }

            /// <summary>
            /// Restores the open-time size only when one was saved; an empty sSaveSize leaves the
            /// size as edited. The dialog is dismissed on every path, including after an exception.
            /// </summary>
            internal void OnSizeCancel(object o, global::System.EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.sSaveSize))
                    {
                        this.owner.akt.e.sSize = this.sSaveSize;
                        this.size.Value = this.owner.akt.e.sSize;
                        this.owner.akt.akr.sCount = string.Format("{0}", this.owner.akt.e.nCount);
                        this.owner.akt.sLine1 = this.owner.akt.akr.sCount + " - ";
                        this.owner.akt.nCurrency = global::System.Convert.ToDouble(this.owner.akt.e.sPrice);
                        this.owner.akt.sCurrency = string.Format("{0:C}", this.owner.akt.nCurrency);
                        this.owner.akt.sLine1 = this.owner.akt.sLine1 + this.owner.akt.sCurrency + " " + this.owner.akt.e.sSize;
                        if (!string.IsNullOrEmpty(this.owner.akt.akr.sSize))
                        {
                            this.owner.akt.akr.asObjectSize[this.owner.akt.e.nIndex] = this.owner.akt.e.sSize;
                        }
                        this.owner.akt.e.TextBottom = this.owner.akt.sLine1;
                        this.dialog2.Dismiss();
                    }
                }
                catch (global::System.Exception ex)
                {
                    if (this.dialog2 != null)
                    {
                        this.dialog2.Dismiss();
                    }
                }
                if (this.dialog2 != null)
                {
                    this.dialog2.Dismiss();
                }
            }

            internal void ShowSizeDialog()
            {
                try
                {
                    this.dialog2.SetTitle("Change Size - " + this.owner.akt.e.TextTop);
                    this.dialog2.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    int num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                    if (num < 750)
                    {
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    else
                    {
                        num = this.owner.akt.akr.nDHeight / 3;
                    }
                    if (this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels > 750 && (double)this.owner.akt.akr.akd.Resources.DisplayMetrics.Density > 2.0)
                    {
                        num = this.owner.akt.akr.akd.Resources.DisplayMetrics.HeightPixels;
                        num = this.owner.akt.akr.nDHeight / 2;
                    }
                    this.dialog2.Window.SetLayout(this.owner.akt.akr.nDWidth, num);
                    this.lv2.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog2.SetContentView(this.lv2);
                    this.dialog2.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    // Closing by Back or a tap outside runs neither OnSizeChange nor OnSizeCancel.
                    // The size applied live by OnSizeChanged stays but is never passed to
                    // ObjectFinder.
                    this.dialog2.SetCanceledOnTouchOutside(true);
                    this.dialog2.SetCancelable(true);
                    this.dialog2.Show();
                    Dialog dialog = this.dialog2;
                    EventHandler dismissHandler;
                    if ((dismissHandler = this.owner.akt.akr.akg) == null)
                    {
                        dismissHandler = (this.owner.akt.akr.akg = delegate(object sender7, EventArgs e7)
                        {
                            try
                            {
                                if (this.owner.akt.akr.proposalList != null)
                                {
                                    if (((ListView)this.owner.akt.akr.proposalList).Adapter != null && typeof(DialogAdapter) == ((ListView)this.owner.akt.akr.proposalList).Adapter.GetType())
                                    {
                                        ((DialogAdapter)((ListView)this.owner.akt.akr.proposalList).Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (global::System.Exception ex)
                            {
                            }
                        });
                    }
                    dialog.DismissEvent += dismissHandler;
                }
                catch (global::System.Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private sealed partial class ex
        {
            public ImageStringElement e;

            public string sLine1;

            public string sLine2;

            public double fTotal;

            public global::ProLandscapeCompanion.Droid.PlanViewFragment.es ali;

            public ex()
            {
            }
        }
    }
}
