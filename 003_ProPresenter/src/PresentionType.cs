namespace ProPresenter
{
	/// <summary>
	/// Kind of a presentation file; the lists use Movie or MP4 for videos.
	/// </summary>
	public enum PresentionType
	{
		ImageGallery,
		PDF,
		Movie,
		MP4
	}
}
