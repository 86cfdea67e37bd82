/*
 * Dialog that browses categories in an expandable list. The constructor inflates the layout and
 * styles a hinted search box, a transparent right-aligned Cancel button and the list, then stores
 * the activity. GetData must be called afterwards to bind the categories.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    public class HttpImageExpandableListView : HttpDialog
	{
        public InteractiveDesignActivity _ida;
        public ExpandableListView expandableListView;
        public SearchView searchView;
        public Button exitButton;
        public HttpImageExpandableListAdapter iela;

		public HttpImageExpandableListView (Context context, InteractiveDesignActivity ida) : base (context, ida)
		{
			SetContentView(Resource.Layout.HttpCatalogExplorerView);

            searchView = FindViewById<SearchView>(Resource.Id.HttpCatalogExplorerSearchView);
            searchView.SetQueryHint("Press for name search");
            // Both focus flags are cleared, so the search box cannot take focus, even by touch.
            searchView.Focusable = false;
            searchView.FocusableInTouchMode = false;

            exitButton = FindViewById<Button>(Resource.Id.HttpCatalogExplorerCancelButton);
            exitButton.Text = "Cancel";
            exitButton.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            exitButton.SetTextColor(Color.Blue);
            exitButton.TextSize = 18.0f;
            exitButton.Gravity = GravityFlags.Center | GravityFlags.Right;

            expandableListView = FindViewById<ExpandableListView>(Resource.Id.HttpCatalogExplorerExpandableListView);
            expandableListView.SetDrawSelectorOnTop(true);
            expandableListView.CacheColorHint = Color.Transparent;

            _ida = ida;           
        }

		/// <summary>
		/// Each call replaces the adapter with a new one built from the categories and
		/// nGallerySize, using an inflater from the dialog's own Context.
		/// </summary>
		public void GetData(List<HttpCategories> list, int nGallerySize)
		{             
             iela = new HttpImageExpandableListAdapter(LayoutInflater.FromContext(Context), list, nGallerySize);

             expandableListView.SetAdapter(iela);            
		}
	}
}
