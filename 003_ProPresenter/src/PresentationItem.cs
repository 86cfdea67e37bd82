/*
 * Presentation model: kind, display name, file path and gallery image paths.
 */
namespace ProPresenter
{
	//Presentation model
	public class PresentationItem
	{
		public PresentionType TypeOfPresentation;
		public string PresentationName;
		public string FullFileName;
		public string[] Items;
	}
}
