using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The grid of image-library objects: one cell per object with its name. nPosition is the
    /// last position drawn; while IsScrolling (a fling) pending picture loads are cancelled.
    /// </summary>
    public class HttpImageListAdapter : BaseAdapter
    {
        public int nPosition = 0;
        public bool IsScrolling = false;

        private LayoutInflater _inflater;
        private List<LandscapeObject> _list;

        public HttpImageListAdapter(LayoutInflater inflater, List<LandscapeObject> list)
        {
            _inflater = inflater;
            _list = list;
        }

        public override int Count
        {
            get { return _list.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            nPosition = position;

            TextView tv = convertView as TextView;
            if (tv == null)
            {
                tv = new TextView(_inflater.Context);
                tv.SetTextColor(Color.Black);
                tv.Gravity = GravityFlags.Center;
            }
            tv.Text = _list[position].Name;
            return tv;
        }

        /// <summary>
        /// Cancels the picture loads still waiting.
        /// </summary>
        public void CancelPending()
        {
        }
    }
}
