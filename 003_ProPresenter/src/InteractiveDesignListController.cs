/*
 * Lists saved designs in App.documentDir: each .plcd file, matched in any case, becomes an
 * InteractiveDesign in a fresh list, skipping the favorites archives.
 */
using System.Collections.Generic;
using System.Linq;
using MonoCross.Navigation;
using System.IO;

namespace ProPresenter
{
	public class InteractiveDesignListController : MXController<InteractiveDesignList>
	{
		public const string Uri = "InteractiveDesigns";

		public InteractiveDesignListController() { }

		public override string Load(Dictionary<string, string> parameters)
		{
			Model = new InteractiveDesignList();

			var files = MonoCross.Utilities.MXDevice.File.GetFileNames(App.documentDir);

			// only add files which are zips
			foreach (var f in files.Where( i => !i.EndsWith("Favorites.plcf") && !i.EndsWith("Favorites.plct") && !i.EndsWith("Favorites.plcs") ))
			{
				if (f.ToLower().EndsWith(".plcd"))
				{
					// The full path goes in BasePhotograph.Image; the title drops five characters,
					// "/docs/Garden.plcd" giving "Garden".
					Model.Add(new InteractiveDesign()
					{
						BasePhotograph = new Background { Image = f },
						Title = Path.GetFileName(f.Remove(f.Length - 5))
					});
				}
			}

			return "";
		}
	}
}
