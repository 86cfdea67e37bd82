// Stand-in for IxMilia.Dxf (DxfFile, DxfHeader, DxfLayer, DxfColor, DxfPoint, ...): keeps a drawing and saves it as ASCII DXF.
using System.Collections.Generic;
using System.IO;
using IxMilia.Dxf.Entities;

namespace IxMilia.Dxf
{
    public enum DxfAcadVersion
    {
        R2000
    }

    public enum DxfUnits
    {
        Unitless = 0,
        Inches = 1
    }

    public class DxfPoint
    {
        public double X;
        public double Y;
        public double Z;

        public DxfPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class DxfColor
    {
        internal short Index;

        DxfColor(short index)
        {
            Index = index;
        }

        internal static readonly DxfColor ByLayer = new DxfColor(256);

        public static DxfColor FromIndex(byte index)
        {
            return new DxfColor(index);
        }
    }

    public class DxfLayer
    {
        internal string Name;
        internal DxfColor Color;

        public DxfLayer(string name, DxfColor color)
        {
            Name = name;
            Color = color;
        }
    }

    public class DxfViewPort
    {
        internal string Name;

        internal DxfViewPort(string name)
        {
            Name = name;
        }
    }

    public class DxfHeader
    {
        public DxfAcadVersion Version { get; set; }
        public DxfUnits DefaultDrawingUnits { get; set; }
        public double Thickness { get; set; }
        public bool AlignDirection { get; set; }
        public DxfPoint UCSOrigin { get; set; }

        internal DxfHeader()
        {
            SetDefaults();
        }

        public void SetDefaults()
        {
            Version = DxfAcadVersion.R2000;
            DefaultDrawingUnits = DxfUnits.Unitless;
            Thickness = 0;
            AlignDirection = false;
            UCSOrigin = new DxfPoint(0, 0, 0);
        }
    }

    public class DxfFile
    {
        public DxfHeader Header { get; } = new DxfHeader();
        public List<DxfViewPort> ViewPorts { get; } = new List<DxfViewPort> { new DxfViewPort("*ACTIVE") };
        public List<DxfLayer> Layers { get; } = new List<DxfLayer>();
        public List<DxfEntity> Entities { get; } = new List<DxfEntity>();

        /// <summary>
        /// In this stub asText is ignored and the output is always ASCII DXF, whereas IxMilia.Dxf
        /// writes binary DXF when asText is false.
        /// </summary>
        public void Save(Stream stream, bool asText)
        {
            StreamWriter writer = new StreamWriter(stream);
            new DxfWriter(writer).Write(this);
            writer.Flush();
        }
    }
}
