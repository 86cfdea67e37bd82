using System.Drawing;
using System.Xml.Serialization;

namespace ProPresenter
{
	/// <summary>
	/// One Item of a design's layout: its picture, place, size and the data of the object it shows.
	/// The attributes carry the names of the layout file; Name, ImageDirectory and Type are set by
	/// the loader.
	/// </summary>
	[XmlType("Item")]
	public class DesignItem
	{
		[XmlIgnore]
		public string Name { get; set; }
		[XmlAttribute("image")]
		public string ImageFileName { get; set; }
		[XmlIgnore]
		public string ImageDirectory { get; set; }
		[XmlIgnore]
		public string Type { get; set; }
		public PointF Position { get; set; }
		public SizeF Size { get; set; }
		[XmlAttribute("angle")]
		public float Angle { get; set; }
		[XmlAttribute("ispattern")]
		public float IsPattern { get; set; }
		[XmlAttribute("ishidden")]
		public float IsHidden { get; set; }
		[XmlAttribute("islocked")]
		public float IsLocked { get; set; }
		[XmlAttribute("pictureindex")]
		public float PictureIndex { get; set; }
		[XmlAttribute("var1")]
		public float Var1 { get; set; }
		[XmlAttribute("var2")]
		public string Var2 { get; set; }
		[XmlAttribute("objectid")]
		public float ObjectID { get; set; }
		[XmlAttribute("common")]
		public string Common { get; set; }
		[XmlAttribute("botanical")]
		public string Botanical { get; set; }
		[XmlAttribute("spanish")]
		public string Spanish { get; set; }
	}
}
