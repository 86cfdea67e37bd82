using System.Collections.Generic;
using Algorithms.UrlImageViewHelper;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// The grid of image-library objects: one cell per object with its name, its picture loaded
    /// from the object's ImageURL. nPosition is the last position drawn; loads wait in a queue
    /// until the UI thread is free, and while IsScrolling (a fling) no new loads are queued.
    /// </summary>
    public class HttpImageListAdapter : BaseAdapter
    {
        public int nPosition = 0;
        public bool IsScrolling = false;

        private LayoutInflater _inflater;
        private List<LandscapeObject> _list;
        private List<KeyValuePair<TextView, string>> _pending = new List<KeyValuePair<TextView, string>>();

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

            if (!IsScrolling && !string.IsNullOrEmpty(_list[position].ImageURL))
            {
                _pending.Add(new KeyValuePair<TextView, string>(tv, _list[position].ImageURL));
                if (_pending.Count == 1)
                {
                    tv.Post(LoadPending);
                }
            }
            return tv;
        }

        private void LoadPending()
        {
            foreach (KeyValuePair<TextView, string> p in _pending)
            {
                UrlImageViewHelper.SetUrlDrawableAsync(p.Key, p.Value);
            }
            _pending.Clear();
        }

        /// <summary>
        /// Cancels the picture loads still waiting.
        /// </summary>
        public void CancelPending()
        {
            _pending.Clear();
        }
    }
}
