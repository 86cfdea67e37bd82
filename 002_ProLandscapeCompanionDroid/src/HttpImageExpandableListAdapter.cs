/*
 * Shows the category tree of the image library as an expandable list, one group row per category
 * and one child row per subcategory string, reading counts and text straight from the list it was
 * given. Rows are plain TextViews made on first use and reused whenever Android hands a TextView
 * back as convertView. Group and child ids are simply the row positions.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The image library's categories as groups of an expandable list, their subcategories as the
    /// children; nGallerySize is the height of a subcategory row.
    /// </summary>
    public class HttpImageExpandableListAdapter : BaseExpandableListAdapter
    {
        private LayoutInflater _inflater;
        private List<HttpCategories> _list;
        private int _nGallerySize;

        public HttpImageExpandableListAdapter(LayoutInflater inflater, List<HttpCategories> list, int nGallerySize)
        {
            _inflater = inflater;
            _list = list;
            _nGallerySize = nGallerySize;
        }

        public override int GroupCount
        {
            get { return _list.Count; }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _list[groupPosition].SubCategories.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // A recycled row is reused only if it is a TextView; otherwise a new one is made and
            // styled once here.
            TextView tv = convertView as TextView;
            if (tv == null)
            {
                tv = new TextView(_inflater.Context);
                tv.SetTextColor(Color.Black);
                tv.TextSize = 20.0f;
            }
            // The text is set on every call because a recycled row may still show another
            // category's name.
            tv.Text = _list[groupPosition].Name;
            return tv;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            TextView tv = convertView as TextView;
            if (tv == null)
            {
                tv = new TextView(_inflater.Context);
                tv.SetTextColor(Color.Gray);
                tv.TextSize = 18.0f;
                // The fixed row height is set only when the row is created, so every child row
                // keeps the height given to the constructor.
                tv.SetHeight(_nGallerySize);
            }
            // SubCategories holds plain strings, so the child row shows the stored text exactly as
            // it is.
            tv.Text = _list[groupPosition].SubCategories[childPosition];
            return tv;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
