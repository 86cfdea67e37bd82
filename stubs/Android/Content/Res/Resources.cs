// Stand-in for Android.Content.Res.Resources (Xamarin.Android): display metrics from the host's fixed tablet
// metrics; the strings of the app's Resources/values/strings.xml for inflated layouts and menus.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static Dictionary<string, string> strings;

        public DisplayMetrics DisplayMetrics
        {
            get { return new DisplayMetrics(); }
        }

        internal static string StringByName(string name)
        {
            if (strings == null)
            {
                Dictionary<string, string> d = new Dictionary<string, string>();
                string file = Path.Combine(HostEnv.AppDir, "Resources", "values", "strings.xml");
                if (File.Exists(file))
                {
                    foreach (XElement e in XDocument.Load(file).Root.Elements("string"))
                    {
                        d[(string)e.Attribute("name")] = e.Value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
                    }
                }
                strings = d;
            }
            string s;
            return strings.TryGetValue(name, out s) ? s : null;
        }

        /// <summary>
        /// Always returns 0 in this stub, a value Android gives only when no resource has that
        /// name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return 0;
        }

        /// <summary>
        /// Always returns 0 in this stub, while Android returns the dimension's size in pixels.
        /// </summary>
        public int GetDimensionPixelSize(int id)
        {
            return 0;
        }

        internal class NotFoundException : System.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
