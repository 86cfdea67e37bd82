/*
 * Shows a grid of landscape objects under a header line, with Back and Cancel buttons. The
 * constructor inflates and styles the controls and hooks a scroll handler; GetData then builds a
 * HttpImageListAdapter, writes the result count into the header and binds the adapter. During a
 * fling the handler cancels the adapter's pending work when its nPosition falls in a window around
 * the visible rows, and it refreshes the adapter once scrolling stops. OnStop cancels and disposes
 * the adapter and grid, and each step swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public class HttpImageGridView : HttpDialog
	{
        public InteractiveDesignActivity _ida;
        public GridView gridView;
        public TextView textView;
        public Button httpexitButton;
        public Button httpcancelButton;
        public HttpImageListAdapter hila;

        private Context _context;

        /// <summary>
        /// An exception anywhere here is caught by the trailing empty catch, so controls assigned
        /// later, and _ida and _context, can stay null.
        /// </summary>
        public HttpImageGridView (Context context, InteractiveDesignActivity ida) : base (context, ida)
		{
            try
            {
                SetContentView(Resource.Layout.HttpImageGridView);

                httpexitButton = FindViewById<Button>(Resource.Id.HttpCatalogExplorerBackButton);
                httpexitButton.Text = "Back";
                httpexitButton.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                httpexitButton.SetTextColor(Color.Blue);
                httpexitButton.TextSize = 18.0f;
                httpexitButton.Gravity = GravityFlags.Center | GravityFlags.Left;

                textView = FindViewById<TextView>(Resource.Id.textview1);
                textView.Focusable = false;
                textView.FocusableInTouchMode = false;
                textView.SetTextColor(Color.Black);
                textView.TextSize = 14.0f;
                textView.Gravity = GravityFlags.Center;

                httpcancelButton = FindViewById<Button>(Resource.Id.HttpCatalogExplorerCancelButton);
                httpcancelButton.Text = "Cancel";
                httpcancelButton.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                httpcancelButton.SetTextColor(Color.Blue);
                httpcancelButton.TextSize = 18.0f;
                httpcancelButton.Gravity = GravityFlags.Center | GravityFlags.Right;

                gridView = FindViewById<GridView>(Resource.Id.HttpCatalogExplorerGridView);

                // Only the grid is null-checked; without it no scroll handler is attached and
                // GetData binds nothing.
                if (gridView != null)
                {
                    gridView.SetDrawSelectorOnTop(true);
                    gridView.SetBackgroundColor(Color.LightGray);
                    gridView.DeferNotifyDataSetChanged();
                    gridView.FastScrollEnabled = false;
                    gridView.SmoothScrollbarEnabled = true;
                                        
                    gridView.ScrollStateChanged += (o, e) =>
                    {
                        try
                        {
                            var listView = (HttpImageListAdapter)gridView.Adapter;

                            if (listView != null)
                            {
                                if (e.ScrollState == ScrollState.Fling)
                                {
                                    int first = e.View.FirstVisiblePosition;
                                    int last = e.View.LastVisiblePosition;

                                    int pos = listView.nPosition;

                                    // Builds a window centred on the middle visible row that
                                    // reaches a little more than half the visible span each way.
                                    // Example: first 10 and last 19 give range 9, half 5 and
                                    // centre 14, so low 9 and high 19.
                                    int range = last - first;
                                    int half = range / 2 + 1;
                                    pos = (last + first) / 2;

                                    int low = pos - half;
                                    int high = pos + half;

                                    // A window that runs past the top is shifted down to keep its
                                    // width: first 0 and last 3 give low -1 and high 3, which
                                    // become low 0 and high 4.
                                    if (low < 0)
                                    {
                                        high -= low;
                                        low = 0;
                                    }

                                    // The lower bound is exclusive, so a position equal to low,
                                    // including 0, never cancels.
                                    if (listView.nPosition > low && listView.nPosition <= high)
                                    {
                                        listView.CancelPending();
                                        listView.IsScrolling = true;
                                    }
                                }
                                else
                                {
                                    // A refresh happens only when a fling marked the adapter as
                                    // scrolling and the grid has come to rest; any non-fling state
                                    // clears the flag.
                                    if (e.ScrollState == ScrollState.Idle && listView.IsScrolling)
                                    {
                                        listView.NotifyDataSetChanged();
                                    }
                                    listView.IsScrolling = false;
                                }
                            }
                        }
                        catch { }
                    };
                }

                _ida = ida;
                _context = context;
            }
            catch{}
        }

        protected override void OnStop()
        {
            // Nulling both references after disposal makes a repeated OnStop skip them, and a
            // later GetData then finds gridView null and binds nothing.
            base.OnStop();
            try
            {
                if (hila != null)
                {
                    hila.CancelPending();
                    hila.Dispose();
                    hila = null;
                }

                if (gridView !=null)
                {
                    gridView.Dispose();
                    gridView = null;
                }
            }
            catch{}
        }

        public void GetData(List<LandscapeObject> list, string scat, string search)
        {
            try
            {
                hila = new HttpImageListAdapter(LayoutInflater.FromContext(Context), list);

                textView.TextSize = 18;
                textView.Gravity = GravityFlags.Center | GravityFlags.Left;

                var itemsfound = " results found";

                // A category name takes precedence over a search term: with 12 items and scat
                // "Trees" the header reads "12 results in Trees", and with neither it reads "12
                // results found".
                if (!string.IsNullOrEmpty(scat))
                {
                    itemsfound = " results in " + scat;
                }
                else if (!string.IsNullOrEmpty(search))
                {
                    itemsfound = " results for search '" + search + "'";
                }

                textView.Text = string.Format("{0}{1}", list.Count, itemsfound);

                // A single item named "No results found" acts as an empty-result marker and
                // replaces the count text.
                if (list.Count == 1)
                {
                    if (list[0].Name == "No results found")
                    {
                        textView.Text = "No results found";
                    }
                }

                if (gridView != null)
                {
                    if (hila != null)
                    {
                        gridView.Adapter = hila;
                    }
                }
            }
            catch{}
        }
	}
}
