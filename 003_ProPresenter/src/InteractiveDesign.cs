/*
 * XML-serializable design model written as a "Design" element. Only the Background element's image
 * attribute and the Items list are serialized; BaseDirectory, Title, Layout and Files are
 * runtime-only.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ProPresenter
{
	//Interactive Design model
	[XmlTypeAttribute("Design")]
	public class InteractiveDesign
	{
		[XmlIgnore]
		public string BaseDirectory { get; set; }
		[XmlElement("Background")]
		public Background BasePhotograph { get; set; }
		[XmlIgnore]
		public string Title { get; set; }
		[XmlIgnore]
		public string Layout { get; set; }
		[XmlIgnore]
		public string[] Files { get; set; }
		public List<DesignItem> Items { get; set; }

		public InteractiveDesign()
		{
			// Title, Layout, the background image and Items start empty; BaseDirectory and Files
			// stay null.
			BasePhotograph = new Background { Image = string.Empty };
			Title = string.Empty;
			Layout = string.Empty;
			Items = new List<DesignItem>();
		}
	}

	public class Background
	{
		[XmlAttribute("image")]
		public string Image { get; set; }
	}
}
