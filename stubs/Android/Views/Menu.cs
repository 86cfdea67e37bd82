// Stand-in for Android.Views.IMenu, IMenuItem and MenuInflater (Xamarin.Android): menu items read from the
// app's Resources/menu/NAME.xml by the name the app's Resource.Menu class gives the id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// Menus hold items built from menu XML files in the app folder, and each item keeps only its
    /// id and visibility. Icon and title are dropped and SetShowAsAction has no effect, unlike
    /// Android.
    /// </summary>
    public interface IMenu
    {
        bool HasVisibleItems { get; }

        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        void SetShowAsAction(ShowAsAction actionEnum);

        IMenuItem SetVisible(bool visible);
    }

    [Flags]
    public enum ShowAsAction
    {
        Always = 2,
        WithText = 4
    }

    class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        internal Menu(Context context)
        {
        }

        public bool HasVisibleItems
        {
            get { return Items.Any(i => i.Visible); }
        }

        public IMenuItem GetItem(int index)
        {
            return Items[index];
        }

        internal IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }
    }

    class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(Context context, int id, int icon, string title)
        {
            ItemId = id;
            Visible = true;
        }

        public int ItemId { get; }

        internal bool Visible;

        public void SetShowAsAction(ShowAsAction actionEnum)
        {
        }

        public IMenuItem SetVisible(bool visible)
        {
            Visible = visible;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            Menu m = menu as Menu;
            string name = Host.ResourceName("Menu", menuRes);
            // An unknown menu id is ignored here, whereas Android throws
            // Resources.NotFoundException.
            if (m == null || name == null)
            {
                return;
            }
            string file = Path.Combine(HostEnv.AppDir, "Resources", "menu", name + ".xml");
            foreach (XElement e in XDocument.Load(file).Root.Descendants("item"))
            {
                string id = (string)e.Attribute(AndroidNs + "id") ?? "";
                string icon = (string)e.Attribute(AndroidNs + "icon") ?? "";
                string title = (string)e.Attribute(AndroidNs + "title");
                int idValue = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
                int iconValue = icon.StartsWith("@drawable/") ? Host.ResourceId("Drawable", icon.Substring(10)) : 0;
                MenuItem item = new MenuItem(context, idValue, iconValue, LayoutInflater.Text(title));
                string visible = (string)e.Attribute(AndroidNs + "visible");
                item.Visible = visible != "false";
                m.Items.Add(item);
            }
        }
    }
}
