// Stand-in for Android.Widget.IListAdapter, BaseAdapter, ArrayAdapter<T>, IExpandableListAdapter and
// BaseExpandableListAdapter (Xamarin.Android): BaseAdapter.NotifyDataSetChanged makes the list rebuild its rows.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            if (Changed != null)
            {
                Changed();
            }
        }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly int resource;
        readonly int textViewResourceId;
        readonly List<T> items;

        public ArrayAdapter(Context context, int resource, int textViewResourceId)
        {
            Context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            items = new List<T>();
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : this(context, resource, textViewResourceId)
        {
            items.AddRange(objects);
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0)
        {
            items.AddRange(objects);
        }

        public Context Context { get; }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always null, unlike Android's ArrayAdapter, which returns the item at that position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v = convertView ?? LayoutInflater.FromContext(Context).Inflate(resource, parent, false);
            // A row that is not a TextView keeps its text and a null item shows as an empty
            // string, while Android's ArrayAdapter throws in both cases.
            TextView t = (textViewResourceId != 0 ? v.FindViewById(textViewResourceId) : v) as TextView;
            if (t != null)
            {
                object item = items[position];
                t.Text = item != null ? item.ToString() : "";
            }
            return v;
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }
}
