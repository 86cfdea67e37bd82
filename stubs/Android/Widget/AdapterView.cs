// Stand-in for Android.Widget.AdapterView, AbsListView, ListView, GridView and ExpandableListView
// (Xamarin.Android): the rows are built from the adapter when the host shows the list (dump, click, pick),
// and picking a row raises the list's item events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        internal bool Dirty = true;
        /// <summary>
        /// Rows beyond this count are never built, so both the row list and LastVisiblePosition
        /// stop at 500, which Android does not do.
        /// </summary>
        internal const int MaxRows = 500;

        protected AdapterView(Context context) : base(context)
        {
        }

        internal abstract int RowCount { get; }

        internal abstract View MakeRow(int position);

        internal virtual long RowId(int position)
        {
            return position;
        }

        internal void Changed()
        {
            Dirty = true;
        }

        internal override LayoutParams DefaultParams()
        {
            return new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        }

        internal override int ChildTop(View child)
        {
            int at = 0;
            foreach (View c in Children)
            {
                if (c == child)
                {
                    break;
                }
                at += c.Height;
            }
            return at;
        }

        // Builds the row views from the adapter when it has changed since they were last built.
        internal void BuildRows()
        {
            if (!Dirty)
            {
                return;
            }
            Dirty = false;
            RemoveAllViews();
            int n = Math.Min(RowCount, MaxRows);
            for (int i = 0; i < n; i++)
            {
                View row;
                try
                {
                    row = MakeRow(i);
                }
                catch (Exception ex)
                {
                    Host.Print("[error] " + ex.GetType().Name + " building row " + i + ": " + ex.Message);
                    break;
                }
                if (row != null)
                {
                    if (row.Parent is ViewGroup)
                    {
                        ((ViewGroup)row.Parent).RemoveView(row);
                    }
                    AddView(row);
                }
            }
        }

        public int FirstVisiblePosition
        {
            // Every built row counts as visible here, while Android reports only the rows on
            // screen.
            get { return 0; }
        }

        public int LastVisiblePosition
        {
            get { return Math.Min(RowCount, MaxRows) - 1; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal void ClickRow(View row)
        {
            int position = Children.IndexOf(row);
            if (position >= 0)
            {
                ClickPosition(position);
            }
        }

        internal void LongClickRow(View row)
        {
            int position = Children.IndexOf(row);
            if (position >= 0)
            {
                LongClickPosition(position);
            }
        }

        // A finger on the row first: its touch handlers see the tap before the list's item events.
        internal void TouchRow(View row)
        {
            if (row != null)
            {
                row.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, row.Width / 2f, row.Height / 2f, Host.Now));
                row.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, row.Width / 2f, row.Height / 2f, Host.Now));
            }
        }

        internal virtual void ClickPosition(int position)
        {
            BuildRows();
            TouchRow(GetChildAt(position));
            if (ItemClick != null)
            {
                ItemClick(this, new ItemClickEventArgs(GetChildAt(position), position, RowId(position)));
            }
        }

        internal virtual void LongClickPosition(int position)
        {
            BuildRows();
            TouchRow(GetChildAt(position));
            if (ItemLongClick != null)
            {
                ItemLongClick(this, new ItemLongClickEventArgs(position));
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(View view, int position, long id)
            {
                View = view;
                Position = position;
                Id = id;
            }

            internal View View { get; }

            public int Position { get; }

            internal long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            /// <summary>
            /// Only the position is kept, unlike Xamarin.Android, whose args also expose the
            /// parent, the view, the id and Handled.
            /// </summary>
            internal ItemLongClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            /// <summary>
            /// The parent, the view and the id are dropped, unlike Xamarin.Android, which exposes
            /// all of them.
            /// </summary>
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        IListAdapter adapter;

        protected AbsListView(Context context) : base(context)
        {
        }

        public virtual IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter is BaseAdapter)
                {
                    ((BaseAdapter)adapter).Changed -= Changed;
                }
                adapter = value;
                if (adapter is BaseAdapter)
                {
                    ((BaseAdapter)adapter).Changed += Changed;
                }
                Dirty = true;
            }
        }

        internal override int RowCount
        {
            get { return adapter != null ? adapter.Count : 0; }
        }

        internal override View MakeRow(int position)
        {
            // convertView is always null, so an adapter never gets a row to reuse, while Android
            // passes in recycled rows.
            return adapter.GetView(position, null, this);
        }

        internal override long RowId(int position)
        {
            return adapter != null ? adapter.GetItemId(position) : position;
        }

        public bool FastScrollEnabled { get; set; }

        public bool SmoothScrollbarEnabled { get; set; }

        public Color CacheColorHint { get; set; }

        public void SetDrawSelectorOnTop(bool onTop)
        {
        }

        public void DeferNotifyDataSetChanged()
        {
            Dirty = true;
        }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        Fling = 2
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The attribute set is ignored, unlike Android, which reads the list's settings from it.
        /// </summary>
        public ListView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public bool ItemsCanFocus { get; set; }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context, IAttributeSet attrs) : base(context)
        {
        }
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandable;
        readonly HashSet<int> expanded = new HashSet<int>();
        readonly List<KeyValuePair<int, int>> rows = new List<KeyValuePair<int, int>>();

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            expandable = adapter;
            expanded.Clear();
            Dirty = true;
        }


        // (group, -1) for a group row, (group, child) for a child row.
        void Flatten()
        {
            rows.Clear();
            if (expandable == null)
            {
                return;
            }
            for (int g = 0; g < expandable.GroupCount; g++)
            {
                rows.Add(new KeyValuePair<int, int>(g, -1));
                if (expanded.Contains(g))
                {
                    for (int c = 0; c < expandable.GetChildrenCount(g); c++)
                    {
                        rows.Add(new KeyValuePair<int, int>(g, c));
                    }
                }
            }
        }

        internal override int RowCount
        {
            get
            {
                Flatten();
                return rows.Count;
            }
        }

        internal override View MakeRow(int position)
        {
            KeyValuePair<int, int> r = rows[position];
            if (r.Value < 0)
            {
                return expandable.GetGroupView(r.Key, expanded.Contains(r.Key), null, this);
            }
            return expandable.GetChildView(r.Key, r.Value, r.Value == expandable.GetChildrenCount(r.Key) - 1, null, this);
        }

        internal override void ClickPosition(int position)
        {
            BuildRows();
            if (position < 0 || position >= rows.Count)
            {
                return;
            }
            KeyValuePair<int, int> r = rows[position];
            View v = GetChildAt(position);
            TouchRow(v);
            if (r.Value < 0)
            {
                if (!expanded.Add(r.Key))
                {
                    expanded.Remove(r.Key);
                }
                Dirty = true;
                return;
            }
            if (ChildClick != null)
            {
                ChildClick(this, new ChildClickEventArgs(v, r.Key, r.Value));
            }
        }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public class ChildClickEventArgs : EventArgs
        {
            internal ChildClickEventArgs(View clickedView, int groupPosition, int childPosition)
            {
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
            }

            public View ClickedView { get; }

            public int GroupPosition { get; }

            public int ChildPosition { get; }
        }
    }
}
