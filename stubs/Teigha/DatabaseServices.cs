// A stand-in for Teigha.DatabaseServices: the Teigha library cannot be had, so this holds only what
// the callers use. A database is read from and saved as plain DXF text (Dxf.cs), never as binary DWG.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Teigha.Colors;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum SaveType
    {
        Dwg14,
        Dxf14,
        Dxb14
    }

    public enum DwgVersion
    {
        AC1015
    }

    public enum Poly2dType
    {
        SimplePoly,
        FitCurvePoly
    }

    public enum DxfCode
    {
        ExtendedDataXCoordinate = 1010,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071
    }

    /// <summary>A reference to an object of a database; a new one is null.</summary>
    public struct ObjectId
    {
        private readonly DBObject m_Object;

        internal ObjectId(DBObject obj)
        {
            m_Object = obj;
        }

        /// <summary>
        /// The mode is ignored here, and a null id gives null. The library opens the object in the
        /// mode asked, and opening a null id throws.
        /// </summary>
        public DBObject GetObject(OpenMode mode)
        {
            return m_Object;
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.m_Object == b.m_Object;
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return a.m_Object != b.m_Object;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && this == (ObjectId)obj;
        }

        public override int GetHashCode()
        {
            return m_Object == null ? 0 : m_Object.GetHashCode();
        }
    }

    public class DBObject : IDisposable
    {
        public Database Database { get; internal set; }

        public ObjectId ObjectId
        {
            get { return new ObjectId(this); }
        }

        /// <summary>The stand-in holds no native object, so the object and its database stay usable.</summary>
        public void Dispose()
        {
        }
    }

    public class DatabaseSummaryInfo
    {
        public string Title { get; internal set; }
        public string Author { get; internal set; }
        public string Comments { get; internal set; }
    }

    public class DatabaseSummaryInfoBuilder
    {
        public DatabaseSummaryInfoBuilder(DatabaseSummaryInfo info)
        {
            Title = info.Title;
            Author = info.Author;
            Comments = info.Comments;
        }

        public string Title { get; set; }
        public string Author { get; set; }
        public string Comments { get; set; }

        public DatabaseSummaryInfo ToDatabaseSummaryInfo()
        {
            return new DatabaseSummaryInfo { Title = Title, Author = Author, Comments = Comments };
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    /// <summary>A drawing: its layer, linetype and block tables, model space being the block "*Model_Space".</summary>
    public class Database : IDisposable
    {
        private readonly LayerTable m_Layers = new LayerTable();
        private readonly BlockTable m_Blocks = new BlockTable();
        private readonly LinetypeTable m_Linetypes = new LinetypeTable();
        private bool m_Disposed;

        /// <summary>
        /// Both arguments are ignored here: layer 0, the CONTINUOUS linetype and both layout blocks
        /// are always made. The library leaves a database built with buildDefaultDrawing false
        /// empty, for ReadDwgFile to fill.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            m_Layers.Database = this;
            m_Blocks.Database = this;
            m_Linetypes.Database = this;
            ObjectId continuous = m_Linetypes.Add(new LinetypeTableRecord { Name = "CONTINUOUS" });
            m_Layers.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = continuous });
            m_Blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            m_Blocks.Add(new BlockTableRecord { Name = "*Paper_Space" });
            SummaryInfo = new DatabaseSummaryInfo();
        }

        public Database() : this(true, true)
        {
        }

        public ObjectId LayerTableId
        {
            get { return m_Layers.ObjectId; }
        }

        public ObjectId BlockTableId
        {
            get { return m_Blocks.ObjectId; }
        }

        public ObjectId LinetypeTableId
        {
            get { return m_Linetypes.ObjectId; }
        }

        public DatabaseSummaryInfo SummaryInfo { get; set; }

        /// <summary>Reads a plain ASCII DXF file; any other file throws, as a broken drawing would.</summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            Dxf.Read(this, fileName);
        }

        /// <summary>Writes the drawing as ASCII DXF, whatever the extension and save type; a disposed database throws.</summary>
        public void SaveAs(string fileName, SaveType saveType, DwgVersion version, bool saveThumbnail, int precision)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("Database");
            }
            Dxf.Write(this, fileName);
        }

        public void Dispose()
        {
            m_Disposed = true;
        }
    }

    /// <summary>A table of named records, enumerated as ObjectIds in table order; names match without regard to case.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<SymbolTableRecord> m_Records = new List<SymbolTableRecord>();

        public ObjectId this[string name]
        {
            get
            {
                // A name not in the table gives a null ObjectId here; the library's indexer
                // throws.
                SymbolTableRecord record = Find(name);
                return record == null ? new ObjectId() : record.ObjectId;
            }
        }

        public bool Has(string name)
        {
            return Find(name) != null;
        }

        public bool Has(ObjectId id)
        {
            return m_Records.Exists(r => r.ObjectId == id);
        }

        /// <summary>
        /// There is no check here for a duplicate name or an open-for-write table; the library
        /// throws on a name already in the table.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            record.Database = Database;
            m_Records.Add(record);
            return record.ObjectId;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (SymbolTableRecord record in m_Records)
            {
                yield return record.ObjectId;
            }
        }

        internal SymbolTableRecord Find(string name)
        {
            return m_Records.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class LayerTable : SymbolTable
    {
    }

    public class BlockTable : SymbolTable
    {
    }

    public class LinetypeTable : SymbolTable
    {
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public ObjectId LinetypeObjectId { get; set; }
    }

    /// <summary>A block: its base point and its entities, enumerated as ObjectIds.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        internal readonly List<Entity> m_Entities = new List<Entity>();

        public static string ModelSpace
        {
            get { return "*Model_Space"; }
        }

        public Point3d Origin { get; set; }
        public bool IsAnonymous { get; internal set; }

        public ObjectId AppendEntity(Entity entity)
        {
            entity.Database = Database;
            m_Entities.Add(entity);
            return entity.ObjectId;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (Entity entity in m_Entities)
            {
                yield return entity.ObjectId;
            }
        }
    }

    public class DBObjectCollection : IDisposable
    {
        private readonly List<DBObject> m_Objects = new List<DBObject>();

        public int Count
        {
            get { return m_Objects.Count; }
        }

        public DBObject this[int index]
        {
            get { return m_Objects[index]; }
        }

        public void Add(DBObject obj)
        {
            m_Objects.Add(obj);
        }

        public void Dispose()
        {
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; private set; }
        public object Value { get; internal set; }
    }

    /// <summary>Extended data: typed values in the order they were read.</summary>
    public class ResultBuffer
    {
        internal readonly List<TypedValue> m_Values = new List<TypedValue>();

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(m_Values);
        }
    }

    public class ResultBufferEnumerator
    {
        private readonly List<TypedValue> m_Values;
        private int m_Index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values)
        {
            m_Values = values;
        }

        public TypedValue Current
        {
            get { return m_Values[m_Index]; }
        }

        public bool MoveNext()
        {
            m_Index++;
            return m_Index < m_Values.Count;
        }
    }

    public abstract class Entity : DBObject
    {
        private readonly string m_ClassName;

        protected Entity(string className)
        {
            m_ClassName = className;
            Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            Layer = "0";
        }

        public Color Color { get; set; }
        public string Layer { get; set; }
        public ResultBuffer XData { get; set; }

        public short ColorIndex
        {
            get { return Color.ColorIndex; }
            set { Color = Color.FromColorIndex(ColorMethod.ByAci, value); }
        }

        /// <summary>The record of this entity's layer in its database's layer table, or null.</summary>
        public ObjectId LayerId
        {
            get { return Database == null ? new ObjectId() : ((LayerTable)Database.LayerTableId.GetObject(OpenMode.ForRead))[Layer]; }
        }

        public RXClass GetRXClass()
        {
            return new RXClass(m_ClassName);
        }

        public void SetLayerId(ObjectId layerId, bool doSubents)
        {
            Layer = ((LayerTableRecord)layerId.GetObject(OpenMode.ForRead)).Name;
        }

        /// <summary>
        /// Only attaches the database here. The library's call instead gives the entity the
        /// database's current layer, colour, linetype and similar defaults, and does not add it to
        /// the database.
        /// </summary>
        public void SetDatabaseDefaults(Database db)
        {
            Database = db;
        }

        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new InvalidOperationException(m_ClassName + " cannot be exploded");
        }

        internal Entity Copy()
        {
            return (Entity)MemberwiseClone();
        }

        /// <summary>Makes a part of this entity, as Explode gives it: on its database, layer and colour.</summary>
        protected void AddPart(DBObjectCollection entitySet, Entity part)
        {
            part.Database = Database;
            part.Layer = Layer;
            part.Color = Color;
            entitySet.Add(part);
        }
    }

    public class Line : Entity
    {
        public Line() : base("AcDbLine")
        {
        }

        public Line(Point3d start, Point3d end) : this()
        {
            StartPoint = start;
            EndPoint = end;
        }

        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    /// <summary>An arc running counter-clockwise from StartAngle to EndAngle (radians).</summary>
    public class Arc : Entity
    {
        public Arc() : base("AcDbArc")
        {
        }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }

    public class Circle : Entity
    {
        public Circle() : base("AcDbCircle")
        {
        }

        public Point3d Center { get; set; }
        public double Radius { get; set; }

        /// <summary>The point on the rim at angle 0.</summary>
        public Point3d EndPoint
        {
            get { return new Point3d(Center.X + Radius, Center.Y, Center.Z); }
        }
    }

    public class DBPoint : Entity
    {
        public DBPoint() : base("AcDbPoint")
        {
        }

        public Point3d Position { get; set; }
    }

    public class DBText : Entity
    {
        public DBText() : base("AcDbText")
        {
        }

        public Point3d Position { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public string TextString { get; set; }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
            : this("AcDbBlockReference", position, ((BlockTableRecord)blockTableRecord.GetObject(OpenMode.ForRead)).Name)
        {
        }

        internal BlockReference(string className, Point3d position, string name) : base(className)
        {
            Position = position;
            Name = name;
            ScaleFactors = new Scale3d(1, 1, 1);
        }

        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; }
        public string Name { get; private set; }
    }

    /// <summary>A block reference repeated in columns and rows.</summary>
    public class MInsertBlock : BlockReference
    {
        internal MInsertBlock(Point3d position, string name, int columns, int rows) : base("AcDbMInsertBlock", position, name)
        {
            Columns = columns;
            Rows = rows;
        }

        public int Columns { get; private set; }
        public int Rows { get; private set; }
    }

    /// <summary>A lightweight polyline: vertices with the bulge of the segment that each one starts.</summary>
    public class Polyline : Entity
    {
        internal readonly List<Point3d> m_Vertices = new List<Point3d>();
        internal readonly List<double> m_Bulges = new List<double>();
        internal bool m_Closed;

        public Polyline() : this("AcDbPolyline")
        {
        }

        internal Polyline(string className) : base(className)
        {
        }

        internal void AddVertex(Point3d position, double bulge)
        {
            m_Vertices.Add(position);
            m_Bulges.Add(bulge);
        }

        /// <summary>
        /// Gives a Line per segment, or an Arc where the bulge (tan of a quarter of the sweep,
        /// positive counter-clockwise) is not 0; a closed polyline adds its closing segment.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            int n = m_Vertices.Count;
            int segments = m_Closed ? n : n - 1;
            for (int i = 0; i < segments; i++)
            {
                Point3d a = m_Vertices[i];
                Point3d b = m_Vertices[(i + 1) % n];
                double bulge = m_Bulges[i];
                if (bulge == 0)
                {
                    AddPart(entitySet, new Line(a, b));
                    continue;
                }
                // The centre lies off the chord's midpoint, to its left for a positive bulge.
                double k = (1 - bulge * bulge) / (4 * bulge);
                Point3d c = new Point3d((a.X + b.X) / 2 - (b.Y - a.Y) * k, (a.Y + b.Y) / 2 + (b.X - a.X) * k, a.Z);
                double angA = Math.Atan2(a.Y - c.Y, a.X - c.X);
                double angB = Math.Atan2(b.Y - c.Y, b.X - c.X);
                Arc arc = new Arc { Center = c, Radius = Math.Sqrt((a.X - c.X) * (a.X - c.X) + (a.Y - c.Y) * (a.Y - c.Y)) };
                arc.StartAngle = bulge > 0 ? angA : angB;
                arc.EndAngle = bulge > 0 ? angB : angA;
                AddPart(entitySet, arc);
            }
        }
    }

    /// <summary>
    /// Here Polyline2d and Polyline3d derive from Polyline, so a test for Polyline matches them
    /// too; in the library the three are separate classes.
    /// </summary>
    public class Polyline2d : Polyline
    {
        public Polyline2d() : base("AcDb2dPolyline")
        {
        }

        public Poly2dType PolyType { get; set; }

        /// <summary>
        /// Every vertex gets bulge 0 here, so each segment explodes to a Line; the library's
        /// Vertex2d carries its own bulge.
        /// </summary>
        public void AppendVertex(Vertex2d vertex)
        {
            AddVertex(vertex.Position, 0);
        }
    }

    public class Polyline3d : Polyline
    {
        public Polyline3d() : base("AcDb3dPolyline")
        {
        }
    }

    public class Vertex2d
    {
        public Point3d Position { get; set; }
    }

    /// <summary>A dimension, drawn by the entities of the anonymous block that it names.</summary>
    public class Dimension : Entity
    {
        private readonly string m_BlockName;

        internal Dimension(string className, string blockName) : base(className)
        {
            m_BlockName = blockName;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            BlockTable blocks = (BlockTable)Database.BlockTableId.GetObject(OpenMode.ForRead);
            BlockTableRecord block = (BlockTableRecord)blocks[m_BlockName].GetObject(OpenMode.ForRead);
            foreach (Entity entity in block.m_Entities)
            {
                AddPart(entitySet, entity.Copy());
            }
        }
    }
}
