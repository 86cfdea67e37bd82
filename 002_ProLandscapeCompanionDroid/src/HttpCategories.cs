using System.Collections.Generic;

namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One category of the image library (a Category of the mobile database's Objects table) with
    /// its subcategories, as the category list shows them.
    /// </summary>
    public class HttpCategories
    {
        public string Name { get; set; }
        public List<string> SubCategories { get; set; } = new List<string>();
    }
}
