// Stand-in for Android.Dialog.DialogAdapter (MonoDroid.Dialog): the list adapter of a RootElement; each
// section gives a caption row (when it has a caption) and its elements' rows; a tap on a row of the list
// goes to its element.
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Dialog
{
    public class DialogAdapter : BaseAdapter
    {
        private readonly Context _context;
        private readonly RootElement _root;
        private readonly HashSet<AdapterView> _lists = new HashSet<AdapterView>();

        public DialogAdapter(Context context, RootElement root)
        {
            _context = context;
            _root = root;
        }

        // The app passes null for the list view.
        public DialogAdapter(Context context, RootElement root, ListView listView)
            : this(context, root)
        {
        }

        // A row is a section (its caption row) or an element.
        private List<object> Rows()
        {
            List<object> rows = new List<object>();
            foreach (Section section in _root.Sections)
            {
                if (!string.IsNullOrEmpty(section.Caption))
                {
                    rows.Add(section);
                }
                rows.AddRange(section.Elements);
            }
            return rows;
        }

        public override int Count
        {
            get { return Rows().Count; }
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
            AdapterView list = parent as AdapterView;
            if (list != null && _lists.Add(list))
            {
                list.ItemClick += (sender, e) =>
                {
                    List<object> rows = Rows();
                    if (((AbsListView)list).Adapter == this && e.Position < rows.Count && rows[e.Position] is Element)
                    {
                        ((Element)rows[e.Position]).OnClick();
                    }
                };
            }
            object row = Rows()[position];
            Section section = row as Section;
            if (section != null)
            {
                TextView header = new TextView(_context);
                header.Text = section.Caption;
                return header;
            }
            return ((Element)row).GetView(_context);
        }
    }
}
