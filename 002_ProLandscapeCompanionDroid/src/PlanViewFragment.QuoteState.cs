using System;
using System.Collections.Generic;
using Android.App;
using Android.Dialog;
using Android.Widget;
using MonoCross.Droid;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Plant layer modes, numbered as in DrawModes.
        /// </summary>
        public enum DrawMode
        {
            PatternDraw = DrawModes.plantDraw,
            EditPattern = DrawModes.plantEdit
        }

        // The open price quote's state that the edging row's editor (tvPrice_Click) reads and
        // updates.
        private ImageStringElement e = null;
        private string sPrice = string.Empty;
        private string sLine1 = string.Empty;
        private string sLine2 = string.Empty;
        private double fTotal = 0;
        private double fQuoteTotal = 0;
        private List<double> aiObjectCount = null;
        private List<double> aiObjectPrice = null;
        private string sQuoteTitle = string.Empty;
        private MultilineEntryElement quotefor = null;
        private TextView text2 = null;
        private int nDHeight = 0;
        private int nDWidth = 0;

        private void PriceDialog_DismissEvent(object sender, EventArgs e)
        {
        }

        private void PaintClipListDialog(int nObjectType)
        {
        }

        private void PaintPriceListDialog(int nObjectType)
        {
        }

        private void PaintSizeListDialog(int nObjectType)
        {
        }

        private void Save()
        {
        }

        /// <summary>
        /// The edit chooser of one plant row of the price quote.
        /// </summary>
        private sealed partial class RowEditChooser
        {
            public QuoteRow row;

            public Dialog editdialog;
        }

        /// <summary>
        /// One plant row of the price quote: its element, the texts and totals worked out for it,
        /// and the quote it belongs to.
        /// </summary>
        private sealed class QuoteRow
        {
            public ImageStringElement e;

            public double nCount;

            public double fTotal;

            public string sLine1;

            public string sLine2;

            public double nCurrency;

            public string sCurrency;

            public string sName;

            public PriceQuote quote;
        }

        /// <summary>
        /// The price quote shared by its rows: the fragment, the dialog size, the header
        /// text, the list, the per-plant lists by row index, and the dismiss handlers that the
        /// editors make once and reuse.
        /// </summary>
        private sealed class PriceQuote
        {
            public PlanViewFragment fragment;

            public int nDHeight;

            public int nDWidth;

            public TextView text2;

            public MultilineEntryElement quotefor;

            public ListView proposalList;

            public string sQuoteTitle;

            public string sCount;

            public string sSize;

            public string sPrice;

            public double fQuoteTotal;

            public List<double> aiObjectCount;

            public List<double> aiObjectPrice;

            public List<int> aiObjectID;

            public List<string> asObjectSize;

            public EventHandler quantityDismissHandler;

            public EventHandler priceDismissHandler;

            public EventHandler sizeDismissHandler;
        }
    }
}
