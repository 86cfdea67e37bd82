/*
 * Runs the quantity, price and size edit dialogs for one quote row and keeps the row, its item and
 * the quote total in step with each edit. OnEditChoiceClick picks a dialog by list position. It
 * builds a form with one entry and Change/Cancel buttons, stores the parts in a fresh ItemEditor,
 * and posts that editor's Show method to the view queue. Each keystroke in the entry is applied at
 * once to the item, the row text, the per-object arrays indexed by e.nIndex, and the quote's total
 * label. Change then commits price or size to ObjectFinder and closes the dialog, while Cancel
 * restores the value saved when the dialog opened. Every dismissal refreshes proposalList through
 * a handler cached on the quote.
 */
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
        private sealed partial class RowEditChooser
        {
            /// <summary>
            /// Handles a tap in the edit chooser. The tapped position selects which dialog to
            /// build. The dialog is built now but shown later, through View.Post, and the chooser's
            /// own editdialog is closed straight after.
            /// </summary>
            internal void OnEditChoiceClick(object sender, AdapterView.ItemClickEventArgs e)
            {
                try
                {
                    // A new editor is made per tap, and only the fields of the chosen dialog are
                    // filled; the other dialog fields stay null.
                    ItemEditor editor = new ItemEditor();
                    editor.owner = this;
                    // Position 0 is quantity, 1 is price, 2 is size and 3 only closes the chooser;
                    // any other position matches no case and goes straight to the Dismiss below.
                    switch (e.Position)
                    {
                        case 0:
                        {
                            // The dialog takes the fragment view's Context and the overlay style;
                            // its title, size and content are set only later in
                            // ShowQuantityDialog.
                            editor.dialog0 = new Dialog(this.row.quote.fragment.View.Context, Resource.Style.ThemeOverlaySettings);
                            editor.sQuantity = string.Empty;
                            Section section = new Section();
                            // The entry opens empty and the current count goes only into the hint,
                            // so leaving it untouched changes nothing.
                            editor.quant = new EntryElement("Quantity:", editor.sQuantity, 17);
                            editor.quant.KeyboardType = UIKeyboardType.NumbersAndPunctuation;
                            editor.quant.Hint = string.Format("{0}", this.row.e.nCount);
                            // The count at open is saved as text, so that OnQuantityCancel can
                            // parse it back into e.nCount.
                            editor.sSaveQuantity = string.Format("{0}", this.row.e.nCount);
                            section.Add(editor.quant);
                            Section section2 = new Section();
                            string text = this.row.e.TextBottom;
                            // If TextBottom holds no '-', IndexOf gives -1 and Remove throws. The
                            // catch then ends the tap before any dialog is posted, and editdialog
                            // stays open.
                            text = text.Remove(text.IndexOf('-'));
                            // Syncs row.nCount and quote.sCount from the item before any edit, so
                            // that handlers reading row.nCount start from the count at open.
                            this.row.nCount = this.row.e.nCount;
                            this.row.quote.sCount = string.Format("{0}", this.row.nCount);
                            // Wiring Changed makes edits apply while typing; the Change and Cancel
                            // buttons only settle what is already applied.
                            editor.quant.Changed += editor.OnQuantityChanged;
                            ButtonElement element = new ButtonElement("Change", editor.OnQuantityChange);
                            ButtonElement element2 = new ButtonElement("Cancel", editor.OnQuantityCancel);
                            section2.Add(element);
                            section2.Add(element2);
                            RootElement root = new RootElement("Edit Quantity")
                            {
                                section,
                                section2
                            };
                            // DialogAdapter turns the root's two sections into list rows, and the
                            // ListView holding it is kept in lv0 for ShowQuantityDialog.
                            DialogAdapter adapter = new DialogAdapter(this.row.quote.fragment.View.Context, root, null);
                            ListView listView = new ListView(this.row.quote.fragment.View.Context);
                            listView.Adapter = adapter;
                            editor.lv0 = listView;
                            // Posting defers the Show call until the UI thread reaches it, which
                            // is after this handler has returned and closed editdialog.
                            this.row.quote.fragment.View.Post(editor.ShowQuantityDialog);
                            break;
                        }
                        case 1:
                        {
                            editor.dialog1 = new Dialog(this.row.quote.fragment.View.Context, Resource.Style.ThemeOverlaySettings);
                            editor.sEditPrice = string.Empty;
                            Section section3 = new Section();
                            editor.price = new EntryElement("Price:", editor.sEditPrice, 17);
                            editor.price.KeyboardType = UIKeyboardType.NumbersAndPunctuation;
                            // The hint and sSavePrice take sPrice exactly as stored, before any
                            // "0.##" formatting that OnPriceChanged applies.
                            editor.price.Hint = this.row.e.sPrice;
                            editor.sSavePrice = this.row.e.sPrice;
                            section3.Add(editor.price);
                            Section section4 = new Section();
                            string text = this.row.e.TextBottom;
                            text = text.Remove(text.IndexOf('-'));
                            // This is the same sync of row.nCount as in the quantity case;
                            // OnSizeChanged later reads row.nCount when it rebuilds the line
                            // total.
                            this.row.nCount = this.row.e.nCount;
                            this.row.quote.sCount = string.Format("{0}", this.row.nCount);
                            editor.price.Changed += editor.OnPriceChanged;
                            ButtonElement element3 = new ButtonElement("Change", editor.OnPriceChange);
                            ButtonElement element4 = new ButtonElement("Cancel", editor.OnPriceCancel);
                            section4.Add(element3);
                            section4.Add(element4);
                            RootElement root2 = new RootElement("Edit Price")
                            {
                                section3,
                                section4
                            };
                            DialogAdapter adapter = new DialogAdapter(this.row.quote.fragment.View.Context, root2, null);
                            ListView listView2 = new ListView(this.row.quote.fragment.View.Context);
                            listView2.Adapter = adapter;
                            editor.lv1 = listView2;
                            this.row.quote.fragment.View.Post(editor.ShowPriceDialog);
                            break;
                        }
                        case 2:
                        {
                            editor.dialog2 = new Dialog(this.row.quote.fragment.View.Context, Resource.Style.ThemeOverlaySettings);
                            editor.sEditSize = string.Empty;
                            Section section5 = new Section();
                            editor.size = new EntryElement("Size:", editor.sEditSize, 17);
                            // Size is free text, so it uses the default keyboard rather than the
                            // numeric one used for quantity and price.
                            editor.size.KeyboardType = UIKeyboardType.Default;
                            editor.size.Hint = this.row.e.sSize;
                            editor.sSaveSize = this.row.e.sSize;
                            section5.Add(editor.size);
                            Section section6 = new Section();
                            string text = this.row.e.TextBottom;
                            text = text.Remove(text.IndexOf('-'));
                            this.row.nCount = this.row.e.nCount;
                            this.row.quote.sCount = string.Format("{0}", this.row.nCount);
                            editor.size.Changed += editor.OnSizeChanged;
                            ButtonElement element5 = new ButtonElement("Change", editor.OnSizeChange);
                            ButtonElement element6 = new ButtonElement("Cancel", editor.OnSizeCancel);
                            section6.Add(element5);
                            section6.Add(element6);
                            RootElement root3 = new RootElement("Edit Size")
                            {
                                section5,
                                section6
                            };
                            DialogAdapter adapter = new DialogAdapter(this.row.quote.fragment.View.Context, root3, null);
                            ListView listView3 = new ListView(this.row.quote.fragment.View.Context);
                            listView3.Adapter = adapter;
                            editor.lv2 = listView3;
                            this.row.quote.fragment.View.Post(editor.ShowSizeDialog);
                            break;
                        }
                        case 3:
                        {
                            // For position 3 this closes the chooser, and the Dismiss after the
                            // switch then runs a second time.
                            this.editdialog.Dismiss();
                            break;
                        }
                    }
                    // This runs for every position that gets through its case, so the chooser
                    // closes as soon as an editor has been posted.
                    this.editdialog.Dismiss();
                }
                catch (Exception ex)
                {
                    // The message is read and nothing else is done. No dialog is shown and the
                    // chooser is not dismissed.
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// Holds the state of one edit dialog for owner.row. Set 0 is for quantity, set 1 for price
        /// and set 2 for size. Each set has the live entry text, the entry element, the Dialog, the
        /// value saved at open and the ListView.
        /// </summary>
        private sealed class ItemEditor
        {
            /// <summary>
            /// Text last read from the quantity entry by OnQuantityChanged.
            /// </summary>
            public string sQuantity;

            public EntryElement quant;

            public Dialog dialog0;

            /// <summary>
            /// Count as text when the dialog opened; an empty value makes OnQuantityCancel keep the
            /// current count.
            /// </summary>
            public string sSaveQuantity;

            /// <summary>
            /// ListView around the DialogAdapter; ShowQuantityDialog sets it as dialog0's content.
            /// </summary>
            public ListView lv0;

            public string sEditPrice;

            public EntryElement price;

            public Dialog dialog1;

            /// <summary>
            /// Price text at open, restored as is by OnPriceCancel.
            /// </summary>
            public string sSavePrice;

            public ListView lv1;

            public string sEditSize;

            public EntryElement size;

            public Dialog dialog2;

            /// <summary>
            /// Size text at open; OnSizeCancel restores it only when it is non-empty.
            /// </summary>
            public string sSaveSize;

            public ListView lv2;

            /// <summary>
            /// The chooser that created this editor; every handler reaches the item, row and quote
            /// through owner.row.
            /// </summary>
            public RowEditChooser owner;

            public ItemEditor()
            {
            }

            /// <summary>
            /// Called on each change of the quantity entry. It parses the entry into the item's
            /// count, rebuilds the row's two text lines, writes the count into aiObjectCount, and
            /// recomputes the quote total shown in text2.
            /// </summary>
            internal void OnQuantityChanged(object sender, EventArgs e)
            {
                try
                {
                    bool bApply = true;
                    this.sQuantity = this.quant.Value;
                    // Blank or whitespace input puts the current count back into the entry and
                    // skips the update, so clearing the field never sets the count to zero.
                    if (string.IsNullOrEmpty(this.sQuantity) || string.IsNullOrWhiteSpace(this.sQuantity))
                    {
                        this.quant.Value = string.Format("{0}", this.owner.row.e.nCount);
                        bApply = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sQuantity) && !string.IsNullOrEmpty(this.sQuantity) && bApply)
                    {
                        this.owner.row.nCount = (this.owner.row.e.nCount = Convert.ToDouble(this.sQuantity));
                        this.owner.row.quote.sCount = string.Format("{0}", this.owner.row.e.nCount);
                        this.owner.row.quote.sSize = this.owner.row.e.sSize;
                        this.owner.row.quote.sPrice = this.owner.row.e.sPrice;
                        this.owner.row.sName = this.owner.row.e.sName;
                        // With count 3, sPrice "12.5" and size "Large", under a US-dollar culture,
                        // sLine1 becomes "3 - $12.50 Large" and sLine2 becomes "$37.50".
                        this.owner.row.sLine1 = this.owner.row.quote.sCount + " - ";
                        this.owner.row.nCurrency = Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sCurrency = string.Format("{0:C}", this.owner.row.nCurrency);
                        this.owner.row.sLine1 = this.owner.row.sLine1 + this.owner.row.sCurrency + " " + this.owner.row.quote.sSize;
                        this.owner.row.fTotal = this.owner.row.nCount * Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sLine2 = string.Format("{0:C}", this.owner.row.fTotal);
                        this.owner.row.e.TextBottom = this.owner.row.sLine1;
                        this.owner.row.e.TextRight = this.owner.row.sLine2;
                        // The total is built from the arrays, not from the row, so the new count
                        // must go into this item's slot first.
                        this.owner.row.quote.aiObjectCount[this.owner.row.e.nIndex] = this.owner.row.e.nCount;
                        this.owner.row.quote.fQuoteTotal = 0.0;
                        // Sums count × price over all items, using row.fTotal as scratch, so after
                        // the loop it holds the last item's product. For counts [3, 2] and prices
                        // [12.5, 4] the sum is 45.5. aiObjectPrice must be at least as long as
                        // aiObjectCount, or the index throws into the catch.
                        for (int i = 0; i < this.owner.row.quote.aiObjectCount.Count; i++)
                        {
                            this.owner.row.fTotal = this.owner.row.quote.aiObjectCount[i] * this.owner.row.quote.aiObjectPrice[i];
                            this.owner.row.quote.fQuoteTotal += this.owner.row.fTotal;
                        }
                        double dEdging;
                        // GetEdgingTotal hands back the edging amount in dEdging, and only that
                        // number is added to the sum.
                        string edgingTotal = this.owner.row.quote.fragment.GetEdgingTotal(out dEdging);
                        this.owner.row.quote.fQuoteTotal += dEdging;
                        string text = string.Format("{0:C}", this.owner.row.quote.fQuoteTotal);
                        // The title is read fresh from quotefor each time, so the label shows the
                        // current title together with the new total.
                        this.owner.row.quote.sQuoteTitle = this.owner.row.quote.quotefor.Value;
                        this.owner.row.quote.text2.Text = "Quote For:" + System.Environment.NewLine + this.owner.row.quote.sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + text;
                        // Invalidate makes the label redraw with the new text.
                        this.owner.row.quote.text2.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Quantity edits are already applied by OnQuantityChanged, so Change only closes
            /// dialog0; unlike price and size, nothing is sent to ObjectFinder.
            /// </summary>
            internal void OnQuantityChange(object o, EventArgs evt)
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
                // For nCount 2, sPrice "4" and sSize "1 gal", under a US-dollar culture,
                // TextBottom becomes "2 - $4.00 1 gal" and TextRight becomes "$8.00". row.fTotal
                // and sLine2 are not touched here.
                this.owner.row.sLine1 = string.Format("{0}", this.owner.row.e.nCount) + " - " + string.Format("{0:C}", Convert.ToDouble(this.owner.row.e.sPrice)) + " " + this.owner.row.e.sSize;
                this.owner.row.e.TextBottom = this.owner.row.sLine1;
                this.owner.row.e.TextRight = string.Format("{0:C}", this.owner.row.e.nCount * Convert.ToDouble(this.owner.row.e.sPrice));
            }

            /// <summary>
            /// Restores the count held when the dialog opened into the item, the entry, the row's
            /// text and aiObjectCount, then rebuilds the quote total. An empty sSaveQuantity leaves
            /// the current count in place.
            /// </summary>
            internal void OnQuantityCancel(object o, EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.sSaveQuantity))
                    {
                        this.owner.row.e.nCount = Convert.ToDouble(this.sSaveQuantity);
                    }
                    this.quant.Value = string.Format("{0}", this.owner.row.e.nCount);
                    this.ShowRowText();
                    // The guard keeps nIndex inside aiObjectCount. When it fails, the item and row
                    // text are still restored, but the total label keeps what OnQuantityChanged
                    // last wrote.
                    if (this.owner.row.quote.aiObjectCount != null && this.owner.row.quote.aiObjectCount.Count > 0 && this.owner.row.e.nIndex < this.owner.row.quote.aiObjectCount.Count)
                    {
                        this.owner.row.quote.aiObjectCount[this.owner.row.e.nIndex] = this.owner.row.e.nCount;
                        this.owner.row.quote.fQuoteTotal = 0.0;
                        for (int i = 0; i < this.owner.row.quote.aiObjectCount.Count; i++)
                        {
                            // Items with no matching price slot are skipped, so a shorter
                            // aiObjectPrice does not throw here.
                            if (this.owner.row.quote.aiObjectPrice != null && i < this.owner.row.quote.aiObjectPrice.Count)
                            {
                                this.owner.row.fTotal = this.owner.row.quote.aiObjectCount[i] * this.owner.row.quote.aiObjectPrice[i];
                                this.owner.row.quote.fQuoteTotal += this.owner.row.fTotal;
                            }
                        }
                        double dEdging;
                        string edgingTotal = this.owner.row.quote.fragment.GetEdgingTotal(out dEdging);
                        this.owner.row.quote.fQuoteTotal += dEdging;
                        string text = string.Format("{0:C}", this.owner.row.quote.fQuoteTotal);
                        this.owner.row.quote.sQuoteTitle = this.owner.row.quote.quotefor.Value;
                        this.owner.row.quote.text2.Text = "Quote For:" + System.Environment.NewLine + this.owner.row.quote.sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + text;
                        this.owner.row.quote.text2.Invalidate();
                    }
                    // dialog0 closes only if every step above succeeded; an exception leaves it
                    // open.
                    this.dialog0.Dismiss();
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Runs from the posted callback. It sets the title from the item's TextTop, makes the
            /// window transparent, sizes it and pins it to the right, shows it, and then attaches
            /// the shared refresh handler.
            /// </summary>
            internal void ShowQuantityDialog()
            {
                try
                {
                    this.dialog0.SetTitle("Change Quantity - " + this.owner.row.e.TextTop);
                    this.dialog0.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    // Heights below 750 px use half of nDHeight and other heights use a third; the
                    // check below switches dense tall screens back to half. For example, 700 px
                    // gives nDHeight/2. A height of exactly 750 px, or 1280 px at density 2, gives
                    // nDHeight/3. A height of 1920 px at density 3 gives nDHeight/2.
                    int height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                    if (height < 750)
                    {
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    else
                    {
                        height = this.owner.row.quote.nDHeight / 3;
                    }
                    if (this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels > 750 && this.owner.row.quote.fragment.Resources.DisplayMetrics.Density > 2.0)
                    {
                        height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    // The width is always the quote's nDWidth; only the height depends on the
                    // screen.
                    this.dialog0.Window.SetLayout(this.owner.row.quote.nDWidth, height);
                    // An alpha of 235 gives a nearly opaque grey list inside the transparent
                    // window.
                    this.lv0.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog0.SetContentView(this.lv0);
                    this.dialog0.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    // Touching outside or pressing back also closes the dialog. That still fires
                    // DismissEvent but calls no Cancel handler, so edits made while typing are
                    // kept.
                    this.dialog0.SetCanceledOnTouchOutside(true);
                    this.dialog0.SetCancelable(true);
                    this.dialog0.Show();
                    Dialog dialog = this.dialog0;
                    EventHandler dismissHandler;
                    // The handler is built once, cached in quantityDismissHandler and reused by
                    // every later quantity dialog. It reaches proposalList through the owner of the
                    // editor that first created it.
                    if ((dismissHandler = this.owner.row.quote.quantityDismissHandler) == null)
                    {
                        dismissHandler = (this.owner.row.quote.quantityDismissHandler = delegate(object sender, EventArgs e)
                        {
                            try
                            {
                                if (this.owner.row.quote.proposalList != null)
                                {
                                    if (this.owner.row.quote.proposalList.Adapter != null && typeof(DialogAdapter) == this.owner.row.quote.proposalList.Adapter.GetType())
                                    {
                                        ((DialogAdapter)this.owner.row.quote.proposalList.Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        });
                    }
                    // Each new dialog gets the same cached delegate. On dismissal it refreshes
                    // proposalList only when the adapter's runtime type is exactly DialogAdapter,
                    // so a subclass is not refreshed.
                    dialog.DismissEvent += dismissHandler;
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Called on each change of the price entry. It returns at once when there is no item
            /// or no price, so the entry is left as typed.
            /// </summary>
            internal void OnPriceChanged(object sender, EventArgs e)
            {
                if (this.owner.row.e == null)
                {
                    return;
                }
                if (this.owner.row.e.sPrice == null)
                {
                    return;
                }
                try
                {
                    bool bApply = true;
                    this.sEditPrice = this.price.Value;
                    // Blank input puts the stored price back into the entry and applies nothing.
                    if (string.IsNullOrEmpty(this.sEditPrice) || string.IsNullOrWhiteSpace(this.sEditPrice))
                    {
                        this.price.Value = this.owner.row.e.sPrice;
                        bApply = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sEditPrice) && !string.IsNullOrEmpty(this.sEditPrice) && bApply)
                    {
                        string text = this.price.Value;
                        double d = Convert.ToDouble(text);
                        // The parsed value is reformatted with at most two decimals, so "12.499"
                        // becomes "12.5", "3.456" becomes "3.46" and "7" stays "7".
                        text = string.Format("{0:0.##}", d);
                        // The count is re-synced from the item so that the line total uses the
                        // item's current count.
                        this.owner.row.nCount = this.owner.row.e.nCount;
                        this.owner.row.quote.sCount = string.Format("{0}", this.owner.row.nCount);
                        this.owner.row.quote.sSize = this.owner.row.e.sSize;
                        this.owner.row.quote.sPrice = text;
                        this.owner.row.sName = this.owner.row.e.sName;
                        this.owner.row.sLine1 = this.owner.row.quote.sCount + " - ";
                        this.owner.row.nCurrency = Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sCurrency = string.Format("{0:C}", this.owner.row.nCurrency);
                        this.owner.row.sLine1 = this.owner.row.sLine1 + this.owner.row.sCurrency + " " + this.owner.row.quote.sSize;
                        this.owner.row.fTotal = this.owner.row.nCount * Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sLine2 = string.Format("{0:C}", this.owner.row.fTotal);
                        this.owner.row.e.TextBottom = this.owner.row.sLine1;
                        this.owner.row.e.TextRight = this.owner.row.sLine2;
                        this.owner.row.sLine2 = string.Format("{0:C}", this.owner.row.fTotal);
                        // e.sPrice is written only after the row text is built, and it takes the
                        // "0.##" form, not the raw entry.
                        this.owner.row.e.sPrice = text;
                        // The aiObjectCount guard also gates the price slot write and the total;
                        // when it fails, only the row text and e.sPrice change.
                        if (this.owner.row.quote.aiObjectCount != null && this.owner.row.quote.aiObjectCount.Count > 0 && this.owner.row.e.nIndex < this.owner.row.quote.aiObjectCount.Count)
                        {
                            if (!string.IsNullOrEmpty(this.owner.row.e.sPrice))
                            {
                                this.owner.row.quote.aiObjectPrice[this.owner.row.e.nIndex] = Convert.ToDouble(this.owner.row.e.sPrice);
                            }
                            this.owner.row.quote.fQuoteTotal = 0.0;
                            for (int i = 0; i < this.owner.row.quote.aiObjectCount.Count; i++)
                            {
                                if (this.owner.row.quote.aiObjectPrice != null && i < this.owner.row.quote.aiObjectPrice.Count)
                                {
                                    this.owner.row.fTotal = this.owner.row.quote.aiObjectCount[i] * this.owner.row.quote.aiObjectPrice[i];
                                    this.owner.row.quote.fQuoteTotal += this.owner.row.fTotal;
                                }
                            }
                            double dEdging;
                            string edgingTotal = this.owner.row.quote.fragment.GetEdgingTotal(out dEdging);
                            this.owner.row.quote.fQuoteTotal += dEdging;
                            string text2 = string.Format("{0:C}", this.owner.row.quote.fQuoteTotal);
                            this.owner.row.quote.sQuoteTitle = this.owner.row.quote.quotefor.Value;
                            this.owner.row.quote.text2.Text = "Quote For:" + System.Environment.NewLine + this.owner.row.quote.sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + text2;
                            this.owner.row.quote.text2.Invalidate();
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Commits the price. It sends the id from aiObjectID[nIndex], an empty string and the
            /// current sPrice to ObjectFinder.EditPrice, and then closes dialog1. If the call
            /// throws, the exception is dropped and dialog1 stays open.
            /// </summary>
            internal void OnPriceChange(object o, EventArgs evt)
            {
                try
                {
                    if (this.owner.row.e == null)
                    {
                        return;
                    }
                    if (this.owner.row.e.sPrice == null)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(this.owner.row.e.sPrice))
                    {
                        ObjectFinder.Instance.EditPrice(this.owner.row.quote.aiObjectID[this.owner.row.e.nIndex], "", this.owner.row.e.sPrice);
                    }
                    if (this.dialog1 != null)
                    {
                        this.dialog1.Dismiss();
                    }
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Puts back the price from when the dialog opened, then rebuilds the row's text,
            /// aiObjectPrice and the total. Nothing reaches ObjectFinder, since only OnPriceChange
            /// writes there.
            /// </summary>
            internal void OnPriceCancel(object o, EventArgs evt)
            {
                try
                {
                    // sSavePrice is the text from when the dialog opened, before any "0.##"
                    // formatting, so the original string is restored. A null saved value skips the
                    // block below, and the dialog just closes.
                    this.owner.row.e.sPrice = this.sSavePrice;
                    if (this.owner.row.e != null)
                    {
                        if (this.owner.row.e.sPrice != null)
                        {
                            this.price.Value = this.owner.row.e.sPrice;
                            this.ShowRowText();
                            // An empty saved price leaves this item's aiObjectPrice slot as it is,
                            // while the total is still rebuilt.
                            if (!string.IsNullOrEmpty(this.owner.row.e.sPrice))
                            {
                                this.owner.row.quote.aiObjectPrice[this.owner.row.e.nIndex] = Convert.ToDouble(this.owner.row.e.sPrice);
                            }
                            this.owner.row.quote.fQuoteTotal = 0.0;
                            for (int i = 0; i < this.owner.row.quote.aiObjectCount.Count; i++)
                            {
                                if (this.owner.row.quote.aiObjectPrice != null && i < this.owner.row.quote.aiObjectPrice.Count)
                                {
                                    this.owner.row.fTotal = this.owner.row.quote.aiObjectCount[i] * this.owner.row.quote.aiObjectPrice[i];
                                    this.owner.row.quote.fQuoteTotal += this.owner.row.fTotal;
                                }
                            }
                            double dEdging;
                            string edgingTotal = this.owner.row.quote.fragment.GetEdgingTotal(out dEdging);
                            this.owner.row.quote.fQuoteTotal += dEdging;
                            string text = string.Format("{0:C}", this.owner.row.quote.fQuoteTotal);
                            this.owner.row.quote.sQuoteTitle = this.owner.row.quote.quotefor.Value;
                            this.owner.row.quote.text2.Text = "Quote For:" + System.Environment.NewLine + this.owner.row.quote.sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + text;
                            this.owner.row.quote.text2.Invalidate();
                        }
                    }
                    if (this.dialog1 != null)
                    {
                        this.dialog1.Dismiss();
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Works as ShowQuantityDialog does, but with dialog1, lv1 and its own cached
            /// priceDismissHandler.
            /// </summary>
            internal void ShowPriceDialog()
            {
                try
                {
                    this.dialog1.SetTitle("Change Price - " + this.owner.row.e.TextTop);
                    this.dialog1.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    int height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                    if (height < 750)
                    {
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    else
                    {
                        height = this.owner.row.quote.nDHeight / 3;
                    }
                    if (this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels > 750 && this.owner.row.quote.fragment.Resources.DisplayMetrics.Density > 2.0)
                    {
                        height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    this.dialog1.Window.SetLayout(this.owner.row.quote.nDWidth, height);
                    this.lv1.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog1.SetContentView(this.lv1);
                    this.dialog1.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    this.dialog1.SetCanceledOnTouchOutside(true);
                    this.dialog1.SetCancelable(true);
                    this.dialog1.Show();
                    Dialog dialog = this.dialog1;
                    EventHandler dismissHandler;
                    // This cache is kept apart from the quantity and size caches, so each kind of
                    // dialog builds its delegate once.
                    if ((dismissHandler = this.owner.row.quote.priceDismissHandler) == null)
                    {
                        dismissHandler = (this.owner.row.quote.priceDismissHandler = delegate(object sender, EventArgs e)
                        {
                            try
                            {
                                if (this.owner.row.quote.proposalList != null)
                                {
                                    if (this.owner.row.quote.proposalList.Adapter != null && typeof(DialogAdapter) == this.owner.row.quote.proposalList.Adapter.GetType())
                                    {
                                        ((DialogAdapter)this.owner.row.quote.proposalList.Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        });
                    }
                    dialog.DismissEvent += dismissHandler;
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Called on each change of the size entry. Size has no part in any price, so the quote
            /// total and text2 are not rebuilt; only the item, the row lines and asObjectSize
            /// change.
            /// </summary>
            internal void OnSizeChanged(object sender, EventArgs e)
            {
                try
                {
                    bool bApply = true;
                    this.sEditSize = this.size.Value;
                    // Blank input puts the stored size back into the entry and applies nothing.
                    if (string.IsNullOrEmpty(this.sEditSize) || string.IsNullOrWhiteSpace(this.sEditSize))
                    {
                        this.size.Value = this.owner.row.e.sSize;
                        bApply = false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.sEditSize) && !string.IsNullOrEmpty(this.sEditSize) && bApply)
                    {
                        string text = this.size.Value;
                        this.owner.row.quote.sCount = string.Format("{0}", this.owner.row.e.nCount);
                        // Both sizes take the new text before the price is parsed. If sPrice is
                        // not numeric, the parse throws, these two writes remain, and the row text
                        // is not rebuilt.
                        this.owner.row.quote.sSize = (this.owner.row.e.sSize = text);
                        this.owner.row.quote.sPrice = this.owner.row.e.sPrice;
                        this.owner.row.sName = this.owner.row.e.sName;
                        this.owner.row.sLine1 = this.owner.row.quote.sCount + " - ";
                        this.owner.row.nCurrency = Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sCurrency = string.Format("{0:C}", this.owner.row.nCurrency);
                        this.owner.row.sLine1 = this.owner.row.sLine1 + this.owner.row.sCurrency + " " + this.owner.row.quote.sSize;
                        // Uses row.nCount, which was synced from e.nCount when the dialog opened.
                        this.owner.row.fTotal = this.owner.row.nCount * Convert.ToDouble(this.owner.row.quote.sPrice);
                        this.owner.row.sLine2 = string.Format("{0:C}", this.owner.row.fTotal);
                        this.owner.row.e.TextBottom = this.owner.row.sLine1;
                        this.owner.row.e.TextRight = this.owner.row.sLine2;
                        this.owner.row.sLine2 = string.Format("{0:C}", this.owner.row.fTotal);
                        // The size is written into this item's slot of asObjectSize only when it
                        // is non-empty.
                        if (!string.IsNullOrEmpty(this.owner.row.quote.sSize))
                        {
                            this.owner.row.quote.asObjectSize[this.owner.row.e.nIndex] = this.owner.row.quote.sSize;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }

            /// <summary>
            /// Commits the size. It sends the id from aiObjectID[nIndex], an empty string and
            /// e.sSize to ObjectFinder.EditSize, and then closes dialog2; an exception is dropped.
            /// </summary>
            internal void OnSizeChange(object o, EventArgs evt)
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.owner.row.e.sSize))
                    {
                        ObjectFinder.Instance.EditSize(this.owner.row.quote.aiObjectID[this.owner.row.e.nIndex], "", this.owner.row.e.sSize);
                    }
                    if (this.dialog2 != null)
                    {
                        this.dialog2.Dismiss();
                    }
                }
                catch (Exception ex)
                {
                }
            }

            internal void OnSizeCancel(object o, EventArgs evt)
            {
                try
                {
                    // An empty sSaveSize skips the restore and keeps any size typed so far, and
                    // the Dismiss at the end still closes the dialog.
                    if (!string.IsNullOrEmpty(this.sSaveSize))
                    {
                        this.owner.row.e.sSize = this.sSaveSize;
                        this.size.Value = this.owner.row.e.sSize;
                        this.owner.row.quote.sCount = string.Format("{0}", this.owner.row.e.nCount);
                        this.owner.row.sLine1 = this.owner.row.quote.sCount + " - ";
                        this.owner.row.nCurrency = Convert.ToDouble(this.owner.row.e.sPrice);
                        this.owner.row.sCurrency = string.Format("{0:C}", this.owner.row.nCurrency);
                        // Only TextBottom is rebuilt, because size never changes TextRight's line
                        // total.
                        this.owner.row.sLine1 = this.owner.row.sLine1 + this.owner.row.sCurrency + " " + this.owner.row.e.sSize;
                        if (!string.IsNullOrEmpty(this.owner.row.quote.sSize))
                        {
                            this.owner.row.quote.asObjectSize[this.owner.row.e.nIndex] = this.owner.row.e.sSize;
                        }
                        this.owner.row.e.TextBottom = this.owner.row.sLine1;
                        this.dialog2.Dismiss();
                    }
                }
                catch (Exception ex)
                {
                    if (this.dialog2 != null)
                    {
                        this.dialog2.Dismiss();
                    }
                }
                // This Dismiss runs on every path, including an empty saved size and a caught
                // exception, so the size dialog always closes.
                if (this.dialog2 != null)
                {
                    this.dialog2.Dismiss();
                }
            }

            /// <summary>
            /// Works as ShowQuantityDialog does, but with dialog2, lv2 and the cached
            /// sizeDismissHandler, so a closed size dialog also refreshes proposalList.
            /// </summary>
            internal void ShowSizeDialog()
            {
                try
                {
                    this.dialog2.SetTitle("Change Size - " + this.owner.row.e.TextTop);
                    this.dialog2.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    int height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                    if (height < 750)
                    {
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    else
                    {
                        height = this.owner.row.quote.nDHeight / 3;
                    }
                    if (this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels > 750 && this.owner.row.quote.fragment.Resources.DisplayMetrics.Density > 2.0)
                    {
                        height = this.owner.row.quote.fragment.Resources.DisplayMetrics.HeightPixels;
                        height = this.owner.row.quote.nDHeight / 2;
                    }
                    this.dialog2.Window.SetLayout(this.owner.row.quote.nDWidth, height);
                    this.lv2.SetBackgroundColor(Color.Argb(235, 200, 200, 200));
                    this.dialog2.SetContentView(this.lv2);
                    this.dialog2.Window.SetGravity(GravityFlags.Right | GravityFlags.CenterVertical);
                    this.dialog2.SetCanceledOnTouchOutside(true);
                    this.dialog2.SetCancelable(true);
                    this.dialog2.Show();
                    Dialog dialog = this.dialog2;
                    EventHandler dismissHandler;
                    if ((dismissHandler = this.owner.row.quote.sizeDismissHandler) == null)
                    {
                        dismissHandler = (this.owner.row.quote.sizeDismissHandler = delegate(object sender, EventArgs e)
                        {
                            try
                            {
                                if (this.owner.row.quote.proposalList != null)
                                {
                                    if (this.owner.row.quote.proposalList.Adapter != null && typeof(DialogAdapter) == this.owner.row.quote.proposalList.Adapter.GetType())
                                    {
                                        ((DialogAdapter)this.owner.row.quote.proposalList.Adapter).NotifyDataSetChanged();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        });
                    }
                    dialog.DismissEvent += dismissHandler;
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        private sealed partial class EdgingRow
        {
            public ImageStringElement e;

            public string sLine1;

            public string sLine2;

            public double fTotal;

            public PriceQuote quote;

            public EdgingRow()
            {
            }
        }
    }
}
