namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One object of the image library, a row of the mobile database's Objects table (the
    /// favourites' columns ObjectID, Name, Category, SubCategory, ... and ImageURL, the address of
    /// its picture): its name, picture and where it belongs.
    /// </summary>
    public class LandscapeObject
    {
        public int ObjectID { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string ImageURL { get; set; }
    }
}
