// Stand-in for IxMilia.Dxf.Entities (DxfEntity, DxfLwPolyline, DxfSpline, DxfCircle): the entities a plan is exported as.
using System.Collections.Generic;

namespace IxMilia.Dxf.Entities
{
    public abstract class DxfEntity
    {
        public string Layer { get; set; } = "0";
        public DxfColor Color { get; set; } = DxfColor.ByLayer;
        public bool IsVisible { get; set; } = true;
        public double Thickness { get; set; }
    }

    public class DxfLwPolylineVertex
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class DxfLwPolyline : DxfEntity
    {
        public List<DxfLwPolylineVertex> Vertices { get; } = new List<DxfLwPolylineVertex>();
        public double ConstantWidth { get; set; }
        public double Elevation { get; set; }
    }

    public class DxfSpline : DxfEntity
    {
        public List<DxfPoint> ControlPoints { get; } = new List<DxfPoint>();
        public List<DxfPoint> FitPoints { get; } = new List<DxfPoint>();
        public double FitTolerance { get; set; }
        public double ControlPointTolerance { get; set; }
        public double Elevation { get; set; }
        public double Weight { get; set; } = 1;
    }

    public class DxfCircle : DxfEntity
    {
        /// <summary>
        /// In this stub Center and Radius are internal fields, whereas IxMilia.Dxf exposes them as
        /// public settable properties.
        /// </summary>
        internal DxfPoint Center;
        internal double Radius;

        public DxfCircle(DxfPoint center, double radius)
        {
            Center = center;
            Radius = radius;
        }
    }
}
