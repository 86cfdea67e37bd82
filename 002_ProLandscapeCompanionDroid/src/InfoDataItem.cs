namespace ProPresenter
{
    /// <summary>
    /// Company details of the favourites database (its Info table), filled by ObjectFinder.GetInfoData.
    /// </summary>
    public class InfoDataItem
    {
        public string Company { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Salesperson { get; set; }
        public string Version { get; set; }
    }
}
