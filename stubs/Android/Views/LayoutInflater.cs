// Stand-in for Android.Views.LayoutInflater (Xamarin.Android): builds views from the app's
// Resources/layout/NAME.xml, NAME being the name the app's Resource.Layout class gives the id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Builds view trees from layout XML files read from the app folder at run time, not from
    /// compiled resources. Create walks each element depth first: it maps the tag to a View type
    /// found by reflection, constructs that view with the context, and then applies only the few
    /// attributes that Apply handles.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater FromContext(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View v = Build(resource);
            if (root != null && attachToRoot)
            {
                root.AddView(v);
                return root;
            }
            return v;
        }

        View Build(int resource)
        {
            if (resource == Android.Resource.Layout.SimpleListItem1)
            {
                TextView t = new TextView(Context);
                t.Id = Android.Resource.Id.Text1;
                t.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                return t;
            }
            string name = Host.ResourceName("Layout", resource);
            if (name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            }
            string file = Path.Combine(HostEnv.AppDir, "Resources", "layout", name + ".xml");
            XElement root = XDocument.Load(file).Root;
            return Create(root);
        }

        internal View Create(XElement e)
        {
            string tag = e.Name.LocalName;
            // Both merge and include become a plain FrameLayout holding their child elements,
            // whereas Android attaches the children of a merge straight to the root and loads the
            // layout that an include names.
            if (tag == "merge" || tag == "include")
            {
                tag = "FrameLayout";
            }
            Type type = ViewType(tag);
            View v = New(type, e);
            Apply(v, e);
            ViewGroup g = v as ViewGroup;
            if (g != null)
            {
                foreach (XElement c in e.Elements())
                {
                    g.AddView(Create(c));
                }
            }
            return v;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal static Type ViewType(string tag)
        {
            lock (types)
            {
                Type t;
                if (types.TryGetValue(tag, out t))
                {
                    return t;
                }
                string[] names = tag.Contains(".") ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag };
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try
                    {
                        all = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        all = ex.Types.Where(x => x != null).ToArray();
                    }
                    t = all.FirstOrDefault(x => names.Any(n => string.Equals(x.FullName, n, StringComparison.OrdinalIgnoreCase)) && typeof(View).IsAssignableFrom(x));
                    if (t != null)
                    {
                        break;
                    }
                }
                // A tag that names no View type found in the loaded assemblies yields a
                // FrameLayout, whereas Android throws an InflateException.
                if (t == null)
                {
                    t = typeof(FrameLayout);
                }
                types[tag] = t;
                return t;
            }
        }

        View New(Type type, XElement e)
        {
            ConstructorInfo c = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (c != null)
            {
                // The attribute set handed to each view is empty, so a view reads no XML
                // attributes through it, unlike on Android.
                return (View)c.Invoke(new object[] { Context, new XmlAttributeSet() });
            }
            return (View)Activator.CreateInstance(type, Context);
        }

        static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(AndroidNs + name);
            return a != null ? a.Value : null;
        }

        static int Dimension(string s, int fallback)
        {
            if (s == null)
            {
                return fallback;
            }
            if (s == "match_parent" || s == "fill_parent")
            {
                return ViewGroup.LayoutParams.MatchParent;
            }
            if (s == "wrap_content")
            {
                return ViewGroup.LayoutParams.WrapContent;
            }
            string n = new string(s.TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            float f;
            if (!float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return fallback;
            }
            return s.EndsWith("px") ? (int)f : (int)(f * HostEnv.Density + 0.5f);
        }

        internal static string Text(string s)
        {
            if (s != null && s.StartsWith("@string/"))
            {
                return Android.Content.Res.Resources.StringByName(s.Substring(8)) ?? s;
            }
            return s;
        }

        void Apply(View v, XElement e)
        {
            string id = Attr(e, "id");
            if (id != null && id.Contains("/"))
            {
                string n = id.Substring(id.IndexOf('/') + 1);
                int value = Host.ResourceId("Id", n);
                if (value != 0)
                {
                    v.Id = value;
                }
            }
            // A missing layout_width or layout_height falls back to match_parent or wrap_content
            // here, whereas Android throws when either is missing.
            ViewGroup.MarginLayoutParams lp = new ViewGroup.MarginLayoutParams(
                Dimension(Attr(e, "layout_width"), ViewGroup.LayoutParams.MatchParent),
                Dimension(Attr(e, "layout_height"), ViewGroup.LayoutParams.WrapContent));
            int margin = Dimension(Attr(e, "layout_margin"), 0);
            lp.SetMargins(Dimension(Attr(e, "layout_marginLeft"), margin), Dimension(Attr(e, "layout_marginTop"), margin),
                Dimension(Attr(e, "layout_marginRight"), margin), Dimension(Attr(e, "layout_marginBottom"), margin));
            if (v.LayoutParameters == null)
            {
                v.LayoutParameters = lp;
            }
            string vis = Attr(e, "visibility");
            if (vis == "gone")
            {
                v.Visibility = ViewStates.Gone;
            }
            else if (vis == "invisible")
            {
                v.Visibility = ViewStates.Invisible;
            }
            LinearLayout ll = v as LinearLayout;
            if (ll != null && Attr(e, "orientation") == "vertical")
            {
                ll.Orientation = Orientation.Vertical;
            }
            TextView tv = v as TextView;
            if (tv != null)
            {
                string text = Attr(e, "text");
                if (text != null)
                {
                    tv.Text = Text(text);
                }
            }
            ImageView iv = v as ImageView;
            string src = Attr(e, "src");
            if (iv != null && src != null && src.StartsWith("@drawable/"))
            {
                int value = Host.ResourceId("Drawable", src.Substring(10));
                if (value != 0)
                {
                    iv.SetImageResource(value);
                }
            }
        }
    }

    // The XML attributes of an inflated view.
    class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal XmlAttributeSet()
        {
        }
    }
}
