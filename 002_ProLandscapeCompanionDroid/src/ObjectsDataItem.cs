namespace ProPresenter
{
    /// <summary>
    /// Size and price of one object of the favourites database, filled by ObjectFinder.GetObjectData.
    /// </summary>
    public class ObjectsDataItem
    {
        public string Size { get; set; }
        public string Price { get; set; }
    }
}
