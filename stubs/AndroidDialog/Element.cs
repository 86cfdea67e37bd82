// Stand-in for Android.Dialog.Element, Section and RootElement (MonoDroid.Dialog, with the members this app
// adds): a root holds sections, a section holds elements, and each element builds the real view of its row.
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Dialog
{
    public abstract class Element
    {
        private string _caption;

        internal View RowView;

        protected Element(string caption)
        {
            _caption = caption;
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                Refresh();
            }
        }

        // The row view, built once and brought up to date on each call.
        internal View GetView(Context context)
        {
            if (RowView == null)
            {
                RowView = CreateView(context);
            }
            Refresh();
            return RowView;
        }

        internal abstract View CreateView(Context context);

        // Shows the element's current values in its row view, if it has one.
        internal abstract void Refresh();

        // A tap on the element's row.
        internal virtual void OnClick()
        {
        }
    }

    public class Section : IEnumerable<Element>
    {
        internal readonly List<Element> Elements = new List<Element>();

        public Section()
        {
        }

        public Section(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; set; }

        public int Count
        {
            get { return Elements.Count; }
        }

        public void Add(Element element)
        {
            Elements.Add(element);
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return Elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RootElement : IEnumerable<Section>
    {
        internal readonly List<Section> Sections = new List<Section>();

        // The caption is not shown; the app titles its dialogs itself.
        public RootElement(string caption)
        {
        }

        public void Add(Section section)
        {
            Sections.Add(section);
        }

        public IEnumerator<Section> GetEnumerator()
        {
            return Sections.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
