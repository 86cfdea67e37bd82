// Stand-in for MonoCross.Navigation.MXApplication (MonoCross): the application object and its navigation map of URI templates.
using System.Collections.Generic;

namespace MonoCross.Navigation
{
    public abstract class MXApplication
    {
        public MXNavigationMap NavigationMap { get; } = new MXNavigationMap();

        public abstract void OnAppLoad();
    }

    /// <summary>
    /// Routes in registration order; a segment written {Name} matches any one segment and hands it on as parameter Name.
    /// </summary>
    public class MXNavigationMap
    {
        private readonly List<KeyValuePair<string, IMXController>> routes = new List<KeyValuePair<string, IMXController>>();

        public void Add(string pattern, IMXController controller)
        {
            routes.Add(new KeyValuePair<string, IMXController>(pattern, controller));
        }

        internal IMXController Match(string url, out Dictionary<string, string> parameters)
        {
            string[] parts = url.Split('/');
            foreach (var route in routes)
            {
                string[] pattern = route.Key.Split('/');
                if (pattern.Length != parts.Length)
                    continue;

                parameters = new Dictionary<string, string>();
                bool matched = true;
                for (int i = 0; i < pattern.Length && matched; i++)
                {
                    if (pattern[i].StartsWith("{") && pattern[i].EndsWith("}"))
                        parameters[pattern[i].Substring(1, pattern[i].Length - 2)] = parts[i];
                    else
                        matched = pattern[i] == parts[i];
                }
                if (matched)
                    return route.Value;
            }
            parameters = null;
            return null;
        }
    }
}
