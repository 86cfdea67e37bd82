/*
 * Groups a flat list of PlanProduct into an expandable list, one group per distinct Category in
 * the order first seen, and builds every row in code. The constructor fills two parallel lists,
 * _categories and _products, whose indexes are the group positions that all the other overrides
 * read. Each child row shows a square symbol image of the gallery size beside the product's name.
 * Touching a child row records its product, which GetSelectedProduct returns afterwards; until a
 * row is touched it returns null.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The gallery list: one group per category, in the order the categories first appear, with
    /// that category's products as children. The last child touched is the selected product.
    /// </summary>
    public class PlanProductExpandableListAdapter : BaseExpandableListAdapter
    {
        private LayoutInflater _inflater;
        /// <summary>
        /// _categories[i] names the group whose products are _products[i]; the two lists grow
        /// together, and only in the constructor.
        /// </summary>
        private List<string> _categories = new List<string>();
        private List<List<PlanProduct>> _products = new List<List<PlanProduct>>();
        /// <summary>
        /// Width and height, in pixels, of each child's symbol image.
        /// </summary>
        private int _nGallerySize;
        private PlanProduct _selected = null;

        public PlanProductExpandableListAdapter(LayoutInflater inflater, List<PlanProduct> list, int nGallerySize)
        {
            _inflater = inflater;
            _nGallerySize = nGallerySize;

            // Products in categories Tree, Shrub, Tree give two groups: Tree with its two products
            // in list order, then Shrub with one.
            foreach (PlanProduct p in list)
            {
                // Categories are matched by exact string equality, so names that differ only in
                // case make separate groups.
                int n = _categories.IndexOf(p.Category);
                if (n < 0)
                {
                    _categories.Add(p.Category);
                    _products.Add(new List<PlanProduct>());
                    n = _categories.Count - 1;
                }
                _products[n].Add(p);
            }
        }

        public PlanProduct GetSelectedProduct()
        {
            return _selected;
        }

        public override int GroupCount
        {
            get { return _categories.Count; }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _products[groupPosition].Count;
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
            // A new header view is made on each call; convertView is not reused.
            TextView tv = new TextView(_inflater.Context);
            tv.Text = _categories[groupPosition];
            tv.SetTextColor(Color.Black);
            return tv;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Like the header, the row is built afresh on every call, and it gets its own touch
            // handler bound to this product.
            PlanProduct p = _products[groupPosition][childPosition];

            LinearLayout row = new LinearLayout(_inflater.Context);
            row.Orientation = Orientation.Horizontal;

            ImageView iv = new ImageView(_inflater.Context);
            iv.LayoutParameters = new LinearLayout.LayoutParams(_nGallerySize, _nGallerySize);
            // Without an image the square view stays empty, so the text still lines up with the
            // rows that have one.
            if (p.Image != null)
            {
                iv.SetImageBitmap(p.Image);
            }
            row.AddView(iv);

            TextView tv = new TextView(_inflater.Context);
            // Name "Oak" with Subcategory "Red" shows as two lines, Oak then Red; an empty or null
            // Subcategory shows the name alone.
            tv.Text = string.IsNullOrEmpty(p.Subcategory) ? p.Name : p.Name + System.Environment.NewLine + p.Subcategory;
            tv.SetTextColor(Color.Black);
            row.AddView(tv);

            // The list's click events carry no product, so a touch remembers it and lets the
            // list go on to handle the click.
            row.Touch += (sender, e) =>
            {
                _selected = p;
                e.Handled = false;
            };

            return row;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
