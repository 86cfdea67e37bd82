using System.Linq;
using Xamarin.Essentials;
using ProLandscapeCompanion.Droid;

namespace Mapping.cs
{
    /// <summary>
    /// Helpers of the quick quote: opening a partner link, and the plant type of a symbol
    /// (1 tree, 2 shrub, 3 flower).
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Opens the link in the browser; the title is not shown by it.
        /// </summary>
        public static void OpenLinkInEmbeddedBrowser(string url, string title)
        {
            Launcher.OpenAsync(url);
        }

        /// <summary>
        /// The default symbol of a plant type, the same raw ids the gallery falls back to; any
        /// type other than 2 or 3 gets the tree symbol.
        /// </summary>
        public static int GetSymbolFromObjectType(int objectTypeId)
        {
            if (objectTypeId == 2)
            {
                return Resource.Raw.shrub_round_2;
            }
            if (objectTypeId == 3)
            {
                return Resource.Raw.flower_dot_3;
            }
            return Resource.Raw.ApSvc;
        }

        /// <summary>
        /// The plant type of a raw symbol, read from its resource name as SelectSymbolDialog sorts
        /// them: "_1" tree, "_2" shrub, "_3" flower; 0 for an unknown symbol.
        /// </summary>
        public static int ObjectTypeFromSymbol(int symbolId)
        {
            string sName = typeof(Resource.Raw)
                                .GetFields()
                                .Where(f => f.IsLiteral && (int)f.GetRawConstantValue() == symbolId)
                                .Select(f => f.Name)
                                .FirstOrDefault();

            if (sName == null)
            {
                return 0;
            }
            if (sName.Contains("_1"))
            {
                return 1;
            }
            if (sName.Contains("_2"))
            {
                return 2;
            }
            if (sName.Contains("_3"))
            {
                return 3;
            }
            return 0;
        }
    }
}
