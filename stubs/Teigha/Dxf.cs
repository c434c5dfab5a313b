// Part of the stand-in for Teigha.DatabaseServices: reads and writes a database as plain ASCII DXF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Teigha.Colors;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    /// <summary>
    /// Reads an ASCII DXF file into one record per code-0 group. It then walks those records,
    /// tracking the current section, the open block and the open polyline, and adds table records
    /// and entities to the database. Write emits the header, tables, blocks and entities back in
    /// that order. Only the group codes handled here survive a round trip. Handles, the OBJECTS
    /// section and most header variables, which the library itself keeps, are not read or written.
    /// </summary>
    internal static class Dxf
    {
        private static readonly string[] s_DimensionClasses =
        {
            "AcDbRotatedDimension", "AcDbAlignedDimension", "AcDb2LineAngularDimension", "AcDbDiametricDimension",
            "AcDbRadialDimension", "AcDb3PointAngularDimension", "AcDbOrdinateDimension", "AcDbDimension"
        };

        /// <summary>The group codes of one object, from its code 0 to the next.</summary>
        private class Record
        {
            public readonly string Type;
            public readonly List<KeyValuePair<int, string>> Codes = new List<KeyValuePair<int, string>>();

            public Record(string type)
            {
                Type = type;
            }

            public bool Has(int code)
            {
                return Codes.Exists(c => c.Key == code);
            }

            public string S(int code)
            {
                int i = Codes.FindIndex(c => c.Key == code);
                return i < 0 ? "" : Codes[i].Value;
            }

            public double D(int code, double missing = 0)
            {
                return Has(code) ? Number(S(code)) : missing;
            }

            public int I(int code, int missing = 0)
            {
                return (int)D(code, missing);
            }

            public Point3d P(int code)
            {
                return new Point3d(D(code), D(code + 10), D(code + 20));
            }
        }

        private static double Number(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static Point3d WithAxis(Point3d p, int axis, double value)
        {
            return new Point3d(axis == 0 ? value : p.X, axis == 1 ? value : p.Y, axis == 2 ? value : p.Z);
        }

        private static T Named<T>(SymbolTable table, string name) where T : SymbolTableRecord, new()
        {
            T record = (T)table.Find(name);
            if (record == null)
            {
                record = new T { Name = name };
                table.Add(record);
            }
            return record;
        }

        public static void Read(Database db, string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            List<Record> records = new List<Record>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                // A code line that is not a number means the file is not DXF text.
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    records.Add(new Record(value));
                }
                else if (records.Count > 0)
                {
                    records[records.Count - 1].Codes.Add(new KeyValuePair<int, string>(code, value));
                }
            }
            if (!records.Exists(r => r.Type == "SECTION"))
            {
                throw new InvalidDataException(fileName + " is not a DXF file");
            }

            BlockTable blocks = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
            LayerTable layers = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            LinetypeTable linetypes = (LinetypeTable)db.LinetypeTableId.GetObject(OpenMode.ForRead);
            BlockTableRecord model = (BlockTableRecord)blocks[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            string section = null;
            BlockTableRecord block = null;
            Polyline polyline = null;
            foreach (Record r in records)
            {
                if (r.Type == "SECTION")
                {
                    section = r.S(2);
                }
                else if (r.Type == "ENDSEC")
                {
                    section = null;
                }
                else if (r.Type == "VERTEX" && polyline != null)
                {
                    polyline.AddVertex(r.P(10), r.D(42));
                }
                else if (r.Type == "SEQEND")
                {
                    polyline = null;
                }
                else if (section == "TABLES" && r.Type == "LTYPE")
                {
                    // Only the linetype name is kept. Its dash pattern codes are not read here and
                    // not written back, whereas the library's linetype records carry the pattern.
                    Named<LinetypeTableRecord>(linetypes, r.S(2));
                }
                else if (section == "TABLES" && r.Type == "LAYER")
                {
                    LayerTableRecord layer = Named<LayerTableRecord>(layers, r.S(2));
                    // DXF marks a layer that is off with a negative colour index. Math.Abs turns
                    // it positive, so the off state that the library would set on the layer is
                    // lost here.
                    layer.Color = r.Has(420) ? Color.FromColor(Rgb(r.I(420))) : Color.FromColorIndex(ColorMethod.ByAci, (short)Math.Abs(r.I(62, 7)));
                    if (linetypes.Has(r.S(6)))
                    {
                        layer.LinetypeObjectId = linetypes[r.S(6)];
                    }
                }
                else if (section == "BLOCKS" && r.Type == "BLOCK")
                {
                    block = Named<BlockTableRecord>(blocks, r.S(2));
                    block.Origin = r.P(10);
                    block.IsAnonymous = (r.I(70) & 1) != 0;
                }
                else if (section == "BLOCKS" && r.Type == "ENDBLK")
                {
                    block = null;
                }
                else if (section == "ENTITIES" || (section == "BLOCKS" && block != null))
                {
                    Entity entity = NewEntity(r);
                    if (entity != null)
                    {
                        ReadCommon(entity, r);
                        (block ?? model).AppendEntity(entity);
                        polyline = (r.Type == "POLYLINE") ? (Polyline)entity : polyline;
                    }
                }
            }
        }

        private static Entity NewEntity(Record r)
        {
            switch (r.Type)
            {
                case "LINE":
                    return new Line(r.P(10), r.P(11));
                case "ARC":
                    return new Arc { Center = r.P(10), Radius = r.D(40), StartAngle = Rad(r.D(50)), EndAngle = Rad(r.D(51)) };
                case "CIRCLE":
                    return new Circle { Center = r.P(10), Radius = r.D(40) };
                case "POINT":
                    return new DBPoint { Position = r.P(10) };
                case "TEXT":
                    return new DBText { Position = r.P(10), Height = r.D(40), Rotation = Rad(r.D(50)), TextString = r.S(1) };
                case "INSERT":
                    {
                        BlockReference insert = (r.I(70) > 1 || r.I(71) > 1)
                            ? new MInsertBlock(r.P(10), r.S(2), r.I(70), r.I(71))
                            : new BlockReference("AcDbBlockReference", r.P(10), r.S(2));
                        insert.ScaleFactors = new Scale3d(r.D(41, 1), r.D(42, 1), r.D(43, 1));
                        insert.Rotation = Rad(r.D(50));
                        return insert;
                    }
                case "LWPOLYLINE":
                    {
                        Polyline pl = new Polyline { m_Closed = (r.I(70) & 1) != 0 };
                        foreach (KeyValuePair<int, string> c in r.Codes)
                        {
                            int last = pl.m_Vertices.Count - 1;
                            if (c.Key == 10)
                            {
                                pl.AddVertex(new Point3d(Number(c.Value), 0, 0), 0);
                            }
                            else if (c.Key == 20 && last >= 0)
                            {
                                pl.m_Vertices[last] = WithAxis(pl.m_Vertices[last], 1, Number(c.Value));
                            }
                            else if (c.Key == 42 && last >= 0)
                            {
                                pl.m_Bulges[last] = Number(c.Value);
                            }
                        }
                        return pl;
                    }
                case "POLYLINE":
                    {
                        int flags = r.I(70);
                        // Polygon meshes (16) and polyface meshes (64) are not polylines here.
                        if ((flags & 80) != 0)
                        {
                            return null;
                        }
                        Polyline pl = ((flags & 8) != 0) ? new Polyline3d() : (Polyline)new Polyline2d { PolyType = ((flags & 2) != 0) ? Poly2dType.FitCurvePoly : Poly2dType.SimplePoly };
                        pl.m_Closed = (flags & 1) != 0;
                        return pl;
                    }
                case "DIMENSION":
                    return new Dimension(s_DimensionClasses[r.I(70) & 7], r.S(2));
                case "ARC_DIMENSION":
                    return new Dimension("AcDbArcDimension", r.S(2));
            }
            // Any other entity type, such as MTEXT, ELLIPSE, SPLINE or HATCH, is dropped silently
            // here, while the library reads such entities into the database.
            return null;
        }

        /// <summary>Layer, colour (62 index, none or 256 by layer, 0 by block; 420 true colour) and xdata.</summary>
        private static void ReadCommon(Entity entity, Record r)
        {
            foreach (KeyValuePair<int, string> c in r.Codes)
            {
                int code = c.Key;
                if (code == 8)
                {
                    entity.Layer = c.Value;
                }
                else if (code == 62)
                {
                    short index = short.Parse(c.Value, CultureInfo.InvariantCulture);
                    ColorMethod method = (index == 256) ? ColorMethod.ByLayer : (index == 0) ? ColorMethod.ByBlock : ColorMethod.ByAci;
                    entity.Color = Color.FromColorIndex(method, index);
                }
                else if (code == 420)
                {
                    entity.Color = Color.FromColor(Rgb(int.Parse(c.Value, CultureInfo.InvariantCulture)));
                }
                else if (code >= 1000)
                {
                    entity.XData = entity.XData ?? new ResultBuffer();
                    List<TypedValue> values = entity.XData.m_Values;
                    if (code >= 1010 && code <= 1013)
                    {
                        values.Add(new TypedValue(code, new Point3d(Number(c.Value), 0, 0)));
                    }
                    else if (code >= 1020 && code <= 1033 && values.Count > 0 && values[values.Count - 1].Value is Point3d)
                    {
                        TypedValue point = values[values.Count - 1];
                        point.Value = WithAxis((Point3d)point.Value, (code - 1000) / 10 - 1, Number(c.Value));
                        values[values.Count - 1] = point;
                    }
                    else if (code == 1070)
                    {
                        values.Add(new TypedValue(code, short.Parse(c.Value, CultureInfo.InvariantCulture)));
                    }
                    else if (code == 1071)
                    {
                        values.Add(new TypedValue(code, int.Parse(c.Value, CultureInfo.InvariantCulture)));
                    }
                    else if (code >= 1040 && code <= 1042)
                    {
                        values.Add(new TypedValue(code, Number(c.Value)));
                    }
                    else
                    {
                        values.Add(new TypedValue(code, c.Value));
                    }
                }
            }
        }

        private static double Rad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        private static double Deg(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        private static System.Drawing.Color Rgb(int value)
        {
            return System.Drawing.Color.FromArgb((value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF);
        }

        public static void Write(Database db, string fileName)
        {
            using (StreamWriter w = new StreamWriter(fileName))
            {
                Begin(w, "SECTION", "HEADER");
                Pair(w, 9, "$ACADVER");
                // The header holds only $ACADVER, fixed at AC1015, whereas the library writes the
                // full set of header variables into the HEADER section.
                Pair(w, 1, "AC1015");
                Pair(w, 0, "ENDSEC");

                Begin(w, "SECTION", "TABLES");
                Begin(w, "TABLE", "LTYPE");
                foreach (SymbolTableRecord linetype in ((LinetypeTable)db.LinetypeTableId.GetObject(OpenMode.ForRead)).m_Records)
                {
                    Pair(w, 0, "LTYPE");
                    Pair(w, 2, linetype.Name);
                    Pair(w, 70, 0);
                }
                Pair(w, 0, "ENDTAB");
                Begin(w, "TABLE", "LAYER");
                foreach (LayerTableRecord layer in ((LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead)).m_Records)
                {
                    Pair(w, 0, "LAYER");
                    Pair(w, 2, layer.Name);
                    Pair(w, 70, 0);
                    WriteColor(w, layer.Color);
                    SymbolTableRecord linetype = (SymbolTableRecord)layer.LinetypeObjectId.GetObject(OpenMode.ForRead);
                    Pair(w, 6, linetype == null ? "CONTINUOUS" : linetype.Name);
                }
                Pair(w, 0, "ENDTAB");
                Pair(w, 0, "ENDSEC");

                Begin(w, "SECTION", "BLOCKS");
                BlockTableRecord model = null;
                foreach (BlockTableRecord block in ((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead)).m_Records)
                {
                    Pair(w, 0, "BLOCK");
                    Pair(w, 8, "0");
                    Pair(w, 2, block.Name);
                    Pair(w, 70, block.IsAnonymous ? 1 : 0);
                    Point(w, 10, block.Origin);
                    Pair(w, 3, block.Name);
                    if (string.Equals(block.Name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase))
                    {
                        model = block;
                    }
                    else
                    {
                        block.m_Entities.ForEach(e => WriteEntity(w, e));
                    }
                    Pair(w, 0, "ENDBLK");
                }
                Pair(w, 0, "ENDSEC");

                Begin(w, "SECTION", "ENTITIES");
                model.m_Entities.ForEach(e => WriteEntity(w, e));
                Pair(w, 0, "ENDSEC");
                Pair(w, 0, "EOF");
            }
        }

        private static void Pair(TextWriter w, int code, object value)
        {
            w.WriteLine(code);
            w.WriteLine(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static void Point(TextWriter w, int code, Point3d p)
        {
            Pair(w, code, p.X);
            Pair(w, code + 10, p.Y);
            Pair(w, code + 20, p.Z);
        }

        // a SECTION or TABLE and its name
        private static void Begin(TextWriter w, string type, string name)
        {
            Pair(w, 0, type);
            Pair(w, 2, name);
        }

        private static void WriteColor(TextWriter w, Color color)
        {
            if (color.ColorMethod == ColorMethod.ByColor)
            {
                System.Drawing.Color rgb = color.ColorValue;
                Pair(w, 420, (rgb.R << 16) | (rgb.G << 8) | rgb.B);
            }
            else if (color.ColorMethod != ColorMethod.ByLayer)
            {
                Pair(w, 62, color.ColorIndex);
            }
        }

        private static void Start(TextWriter w, string type, Entity entity)
        {
            Pair(w, 0, type);
            Pair(w, 8, entity.Layer);
            WriteColor(w, entity.Color);
        }

        /// <summary>Writes the entity kinds that the reader reads back; dimensions are left out.</summary>
        private static void WriteEntity(TextWriter w, Entity entity)
        {
            Polyline polyline = entity as Polyline;
            switch (entity)
            {
                case Line line:
                    Start(w, "LINE", entity);
                    Point(w, 10, line.StartPoint);
                    Point(w, 11, line.EndPoint);
                    break;
                case Arc arc:
                    Start(w, "ARC", entity);
                    Point(w, 10, arc.Center);
                    Pair(w, 40, arc.Radius);
                    Pair(w, 50, Deg(arc.StartAngle));
                    Pair(w, 51, Deg(arc.EndAngle));
                    break;
                case Circle circle:
                    Start(w, "CIRCLE", entity);
                    Point(w, 10, circle.Center);
                    Pair(w, 40, circle.Radius);
                    break;
                case DBPoint point:
                    Start(w, "POINT", entity);
                    Point(w, 10, point.Position);
                    break;
                case DBText text:
                    Start(w, "TEXT", entity);
                    Point(w, 10, text.Position);
                    Pair(w, 40, text.Height);
                    Pair(w, 1, text.TextString);
                    Pair(w, 50, Deg(text.Rotation));
                    break;
                case BlockReference insert:
                    Start(w, "INSERT", entity);
                    Pair(w, 2, insert.Name);
                    Point(w, 10, insert.Position);
                    Pair(w, 41, insert.ScaleFactors.X);
                    Pair(w, 42, insert.ScaleFactors.Y);
                    Pair(w, 43, insert.ScaleFactors.Z);
                    Pair(w, 50, Deg(insert.Rotation));
                    if (insert is MInsertBlock minsert)
                    {
                        Pair(w, 70, minsert.Columns);
                        Pair(w, 71, minsert.Rows);
                    }
                    break;
                case Polyline _:
                    // Every polyline is written as POLYLINE, VERTEX ... SEQEND.
                    bool fit = (polyline is Polyline2d) && ((Polyline2d)polyline).PolyType == Poly2dType.FitCurvePoly;
                    // A lightweight polyline read from LWPOLYLINE also comes back out as POLYLINE
                    // with VERTEX records, where the library writes it as LWPOLYLINE.
                    Start(w, "POLYLINE", entity);
                    Pair(w, 66, 1);
                    Point(w, 10, new Point3d(0, 0, 0));
                    Pair(w, 70, (polyline.m_Closed ? 1 : 0) | (fit ? 2 : 0) | ((polyline is Polyline3d) ? 8 : 0));
                    break;
                default:
                    return;
            }
            if (entity.XData != null)
            {
                foreach (TypedValue value in entity.XData.m_Values)
                {
                    if (value.Value is Point3d)
                    {
                        Point(w, value.TypeCode, (Point3d)value.Value);
                    }
                    else
                    {
                        Pair(w, value.TypeCode, value.Value);
                    }
                }
            }
            if (polyline != null)
            {
                for (int i = 0; i < polyline.m_Vertices.Count; i++)
                {
                    Pair(w, 0, "VERTEX");
                    Pair(w, 8, entity.Layer);
                    Point(w, 10, polyline.m_Vertices[i]);
                    Pair(w, 42, polyline.m_Bulges[i]);
                    Pair(w, 70, (polyline is Polyline3d) ? 32 : 0);
                }
                Pair(w, 0, "SEQEND");
            }
        }
    }
}
