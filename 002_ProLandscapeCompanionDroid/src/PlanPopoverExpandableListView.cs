using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// Popover whose content is a collapsible list of the products linked to each gallery section.
    /// </summary>
    public class PlanPopoverExpandableListView : PlanPopover
    {
        public PlanViewFragment _ida;
        public ExpandableListView expandableListView;
        /// <summary>
        /// Product Expandable List Adapter
        /// </summary>
        public PlanProductExpandableListAdapter iela;

        /// <summary>
        /// Constructor for PlanPopover...ExpandableListView
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ida"></param>
        public PlanPopoverExpandableListView(Context context, PlanViewFragment ida) : base(context, ida)
        {
            // The content view is set here because the base class looks up the balloon, container
            // and root ids in it when showing.
            SetContentView(Resource.Layout.planpopover_expandablelistview);
            expandableListView = (ExpandableListView)FindViewById(Resource.Id.expandableListView);
            _ida = ida;
        }

        /// <summary>
        /// List of Products associated to each section of the gallery
        /// </summary>
        /// <param name="list"></param>
        /// <param name="nGallerySize"></param>
        public void GetData(List<PlanProduct> list, int nGallerySize)
        {
            // Each call builds a new adapter, so the shown list is replaced, not merged.
            iela = new PlanProductExpandableListAdapter(LayoutInflater.FromContext(Context), list, nGallerySize);
            
            expandableListView.SetAdapter(iela);
        }

    }
}
