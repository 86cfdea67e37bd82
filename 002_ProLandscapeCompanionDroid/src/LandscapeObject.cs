namespace ProLandscapeCompanion.Droid
{
    /// <summary>
    /// One object of the image library: its names, picture and where it belongs.
    /// </summary>
    public class LandscapeObject
    {
        public string Name { get; set; }
    }
}
