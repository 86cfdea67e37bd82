// Part of the IxMilia.Dxf stand-in: writes a DxfFile as ASCII DXF (AC1015) with the header, tables, blocks, entities and objects a reader expects.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IxMilia.Dxf.Entities;

namespace IxMilia.Dxf
{
    internal class DxfWriter
    {
        readonly TextWriter output;
        TextWriter writer;
        int nextHandle = 1;

        internal DxfWriter(TextWriter output)
        {
            this.output = output;
        }

        void Pair(int code, string value)
        {
            writer.Write(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
            writer.Write("\r\n");
            writer.Write(value);
            writer.Write("\r\n");
        }

        void Pair(int code, int value)
        {
            Pair(code, value.ToString(CultureInfo.InvariantCulture));
        }

        void Pair(int code, double value)
        {
            Pair(code, value.ToString("0.0###############", CultureInfo.InvariantCulture));
        }

        string Handle()
        {
            return (nextHandle++).ToString("X");
        }

        void Point(int code, double x, double y, double z)
        {
            Pair(code, x);
            Pair(code + 10, y);
            Pair(code + 20, z);
        }

        internal void Write(DxfFile file)
        {
            List<DxfLayer> layers = new List<DxfLayer>();
            if (!file.Layers.Exists(l => l.Name == "0"))
                layers.Add(new DxfLayer("0", DxfColor.FromIndex(7)));
            layers.AddRange(file.Layers);

            // the sections after the header are written first, so the header can give the next free handle
            writer = new StringWriter();

            // handles fixed before the tables so blocks, entities and objects can point at them
            string rootDictionary = Handle();
            string groupDictionary = Handle();
            string modelRecord = Handle();
            string paperRecord = Handle();

            Pair(0, "SECTION");
            Pair(2, "CLASSES");
            Pair(0, "ENDSEC");

            // TABLES
            Pair(0, "SECTION");
            Pair(2, "TABLES");

            string table = BeginTable("VPORT", file.ViewPorts.Count);
            foreach (DxfViewPort viewPort in file.ViewPorts)
            {
                Record("VPORT", table, "AcDbViewportTableRecord", viewPort.Name);
                Pair(70, 0);
            }
            EndTable();

            table = BeginTable("LTYPE", 3);
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                Record("LTYPE", table, "AcDbLinetypeTableRecord", name);
                Pair(70, 0);
                Pair(3, name == "Continuous" ? "Solid line" : "");
                Pair(72, 65);
                Pair(73, 0);
                Pair(40, 0.0);
            }
            EndTable();

            table = BeginTable("LAYER", layers.Count);
            foreach (DxfLayer layer in layers)
            {
                Record("LAYER", table, "AcDbLayerTableRecord", layer.Name);
                Pair(70, 0);
                Pair(62, layer.Color.Index);
                Pair(6, "Continuous");
            }
            EndTable();

            table = BeginTable("STYLE", 1);
            Record("STYLE", table, "AcDbTextStyleTableRecord", "Standard");
            Pair(70, 0);
            Pair(40, 0.0);
            Pair(41, 1.0);
            Pair(50, 0.0);
            Pair(71, 0);
            Pair(42, 2.5);
            Pair(3, "txt");
            Pair(4, "");
            EndTable();

            BeginTable("VIEW", 0);
            EndTable();
            BeginTable("UCS", 0);
            EndTable();

            table = BeginTable("APPID", 1);
            Record("APPID", table, "AcDbRegAppTableRecord", "ACAD");
            Pair(70, 0);
            EndTable();

            table = Handle();
            Pair(0, "TABLE");
            Pair(2, "DIMSTYLE");
            Pair(5, table);
            Pair(330, "0");
            Pair(100, "AcDbSymbolTable");
            Pair(70, 1);
            Pair(100, "AcDbDimStyleTable");
            Pair(71, 0);
            Pair(0, "DIMSTYLE");
            Pair(105, Handle());
            Pair(330, table);
            Pair(100, "AcDbSymbolTableRecord");
            Pair(100, "AcDbDimStyleTableRecord");
            Pair(2, "Standard");
            Pair(70, 0);
            EndTable();

            table = BeginTable("BLOCK_RECORD", 2);
            Record("BLOCK_RECORD", table, "AcDbBlockTableRecord", "*Model_Space", modelRecord);
            Record("BLOCK_RECORD", table, "AcDbBlockTableRecord", "*Paper_Space", paperRecord);
            EndTable();

            Pair(0, "ENDSEC");

            // BLOCKS
            Pair(0, "SECTION");
            Pair(2, "BLOCKS");
            Block("*Model_Space", modelRecord, false);
            Block("*Paper_Space", paperRecord, true);
            Pair(0, "ENDSEC");

            // ENTITIES
            Pair(0, "SECTION");
            Pair(2, "ENTITIES");
            foreach (DxfEntity entity in file.Entities)
            {
                Entity(entity, modelRecord);
            }
            Pair(0, "ENDSEC");

            // OBJECTS
            Pair(0, "SECTION");
            Pair(2, "OBJECTS");
            Pair(0, "DICTIONARY");
            Pair(5, rootDictionary);
            Pair(330, "0");
            Pair(100, "AcDbDictionary");
            Pair(281, 1);
            Pair(3, "ACAD_GROUP");
            Pair(350, groupDictionary);
            Pair(0, "DICTIONARY");
            Pair(5, groupDictionary);
            Pair(330, rootDictionary);
            Pair(100, "AcDbDictionary");
            Pair(281, 1);
            Pair(0, "ENDSEC");

            Pair(0, "EOF");

            string body = writer.ToString();
            writer = output;
            // HEADER
            Pair(0, "SECTION");
            Pair(2, "HEADER");
            // This stub writes only these five header variables and always names AC1015, without
            // reading Header.Version or AlignDirection, whereas IxMilia.Dxf writes its full header
            // for the chosen version.
            Pair(9, "$ACADVER");
            Pair(1, "AC1015");
            Pair(9, "$HANDSEED");
            Pair(5, (nextHandle).ToString("X"));
            Pair(9, "$INSUNITS");
            Pair(70, (int)file.Header.DefaultDrawingUnits);
            Pair(9, "$THICKNESS");
            Pair(40, file.Header.Thickness);
            Pair(9, "$UCSORG");
            Point(10, file.Header.UCSOrigin.X, file.Header.UCSOrigin.Y, file.Header.UCSOrigin.Z);
            Pair(0, "ENDSEC");

            writer.Write(body);
        }

        string BeginTable(string name, int count)
        {
            string handle = Handle();
            Pair(0, "TABLE");
            Pair(2, name);
            Pair(5, handle);
            Pair(330, "0");
            Pair(100, "AcDbSymbolTable");
            Pair(70, count);
            return handle;
        }

        void EndTable()
        {
            Pair(0, "ENDTAB");
        }

        void Record(string type, string table, string subclass, string name, string handle = null)
        {
            Pair(0, type);
            Pair(5, handle ?? Handle());
            Pair(330, table);
            Pair(100, "AcDbSymbolTableRecord");
            Pair(100, subclass);
            Pair(2, name);
        }

        void Block(string name, string record, bool paperSpace)
        {
            Pair(0, "BLOCK");
            Pair(5, Handle());
            Pair(330, record);
            Pair(100, "AcDbEntity");
            if (paperSpace)
                Pair(67, 1);
            Pair(8, "0");
            Pair(100, "AcDbBlockBegin");
            Pair(2, name);
            Pair(70, 0);
            Point(10, 0, 0, 0);
            Pair(3, name);
            Pair(1, "");
            Pair(0, "ENDBLK");
            Pair(5, Handle());
            Pair(330, record);
            Pair(100, "AcDbEntity");
            if (paperSpace)
                Pair(67, 1);
            Pair(8, "0");
            Pair(100, "AcDbBlockEnd");
        }

        void Entity(DxfEntity entity, string owner)
        {
            string type = entity is DxfLwPolyline ? "LWPOLYLINE" : entity is DxfSpline ? "SPLINE" : "CIRCLE";
            Pair(0, type);
            Pair(5, Handle());
            Pair(330, owner);
            Pair(100, "AcDbEntity");
            Pair(8, entity.Layer);
            if (entity.Color.Index != 256)
                Pair(62, entity.Color.Index);
            if (!entity.IsVisible)
                Pair(60, 1);

            DxfLwPolyline polyline = entity as DxfLwPolyline;
            if (polyline != null)
            {
                Pair(100, "AcDbPolyline");
                Pair(90, polyline.Vertices.Count);
                Pair(70, 0);
                Pair(43, polyline.ConstantWidth);
                Pair(38, polyline.Elevation);
                Pair(39, polyline.Thickness);
                foreach (DxfLwPolylineVertex vertex in polyline.Vertices)
                {
                    Pair(10, vertex.X);
                    Pair(20, vertex.Y);
                }
                return;
            }

            DxfSpline spline = entity as DxfSpline;
            if (spline != null)
            {
                int count = spline.ControlPoints.Count;
                // In this stub the degree and knots are derived from the control-point count:
                // degree 3 from four points on, else count minus one, with clamped uniform knots.
                // For example, 5 points give knots 0,0,0,0,1,2,2,2,2. IxMilia.Dxf instead writes
                // the spline's own DegreeOfCurve and KnotValues.
                int degree = count > 3 ? 3 : System.Math.Max(1, count - 1);
                bool rational = spline.Weight != 1;
                Pair(100, "AcDbSpline");
                Point(210, 0, 0, 1);
                Pair(70, rational ? 8 | 4 : 8);
                Pair(71, degree);
                Pair(72, count + degree + 1);
                Pair(73, count);
                Pair(74, spline.FitPoints.Count);
                Pair(42, 0.0000001);
                Pair(43, spline.ControlPointTolerance);
                Pair(44, spline.FitTolerance);
                // clamped uniform knots
                for (int i = 0; i < count + degree + 1; i++)
                {
                    Pair(40, (double)System.Math.Min(System.Math.Max(i - degree, 0), System.Math.Max(count - degree, 0)));
                }
                foreach (DxfPoint point in spline.ControlPoints)
                {
                    Point(10, point.X, point.Y, point.Z);
                    if (rational)
                        Pair(41, spline.Weight);
                }
                foreach (DxfPoint point in spline.FitPoints)
                {
                    Point(11, point.X, point.Y, point.Z);
                }
                return;
            }

            DxfCircle circle = (DxfCircle)entity;
            Pair(100, "AcDbCircle");
            Pair(39, circle.Thickness);
            Point(10, circle.Center.X, circle.Center.Y, circle.Center.Z);
            Pair(40, circle.Radius);
        }
    }
}
