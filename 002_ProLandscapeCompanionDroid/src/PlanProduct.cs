using Android.Graphics;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One plant of the symbol gallery. nCategoryID is 1 tree, 2 shrub or 3 flower; nSymbolID is
    /// the raw resource id of its symbol and Image the symbol drawn for the gallery.
    /// </summary>
    public class PlanProduct
    {
        public string Category;
        public string Name;
        public string Subcategory;
        public int nCategoryID;
        public int nSymbolID;
        public int nObjectID;
        public Bitmap Image;
    }
}
