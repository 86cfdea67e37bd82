namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One category of the image library as the category list shows it.
    /// </summary>
    public class HttpCategories
    {
        public string Name { get; set; }
    }
}
