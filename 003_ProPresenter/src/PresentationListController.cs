/*
 * Builds the presentation list from App.documentDir, adding each .mp4 file as a movie and each
 * .pdf as a PDF, matched in any case; other files are skipped. Each Load starts a fresh list and
 * returns an empty string.
 */
using System.Collections.Generic;
using MonoCross.Navigation;

namespace ProPresenter
{
	public class PresentationListController : MXController<PresentationList>
	{
		public const string Uri = "Presentations";

		public PresentationListController()
		{
		}

		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new PresentationList();
			
			var files = MonoCross.Utilities.MXDevice.File.GetFileNames(App.documentDir);

			foreach (var f in files)
			{
				if (f.ToLower().EndsWith(".mp4"))
				{
					// The name is the path after documentDir and its separator: "/docs/intro.mp4"
					// gives "intro.mp4".
					Model.Add(new PresentationItem
					        	{
					        		TypeOfPresentation = PresentionType.Movie,
					        		FullFileName = f,
					        		PresentationName = f.Substring(App.documentDir.Length + 1)
					        	});
				}
				else if (f.ToLower().EndsWith(".pdf"))
				{
					Model.Add(new PresentationItem
					        	{
					        		TypeOfPresentation = PresentionType.PDF,
					        		FullFileName = f,
					        		PresentationName = f.Substring(App.documentDir.Length + 1)
					        	});
				}
			}

			return "";
		}
	}
}
