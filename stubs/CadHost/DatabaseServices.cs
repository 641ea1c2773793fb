// Stand-in for the CAD host's drawing database (Teigha.DatabaseServices): an in-memory database
// with the objects, tables and dictionaries that the plug-in uses. Changes apply at once; a
// transaction that is not committed does not undo them. Drawing files are not read: an attached
// xref is taken to be drawn in metres.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teigha.Colors;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum UnitsValue
    {
        Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
        Microinches = 8, Mils = 9, Yards = 10, Decimeters = 14
    }

    public static class UnitsConverter
    {
        private static readonly Dictionary<UnitsValue, double> metres = new Dictionary<UnitsValue, double>
        {
            [UnitsValue.Inches] = 0.0254, [UnitsValue.Feet] = 0.3048, [UnitsValue.Miles] = 1609.344,
            [UnitsValue.Millimeters] = 0.001, [UnitsValue.Centimeters] = 0.01, [UnitsValue.Meters] = 1,
            [UnitsValue.Kilometers] = 1000, [UnitsValue.Microinches] = 0.0000000254, [UnitsValue.Mils] = 0.0000254,
            [UnitsValue.Yards] = 0.9144, [UnitsValue.Decimeters] = 0.1
        };

        /// <summary>
        /// The factor from one unit to another; an undefined unit converts by 1.
        /// </summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to)
        {
            if (!metres.ContainsKey(from) || !metres.ContainsKey(to)) return 1;
            return metres[from] / metres[to];
        }
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }

        public long Value { get; }

        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId
    {
        public static readonly ObjectId Null = new ObjectId();

        internal ObjectId(Database database, long handle) { Database = database; HandleValue = handle; }

        internal Database Database { get; }

        internal long HandleValue { get; }

        public bool IsNull => Database == null;

        public bool IsValid => !IsNull && Database.objects.ContainsKey(HandleValue);

        public bool IsErased => IsValid && Database.objects[HandleValue].IsErased;

        public Handle Handle => new Handle(HandleValue);

        public RXClass ObjectClass => RXClass.GetClass(Database.objects[HandleValue].GetType());

        internal DBObject Object => IsValid ? Database.objects[HandleValue] : null;

        public static bool operator ==(ObjectId a, ObjectId b) => a.Database == b.Database && a.HandleValue == b.HandleValue;

        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);

        public override bool Equals(object obj) => obj is ObjectId id && id == this;

        public override int GetHashCode() => HandleValue.GetHashCode();

        public override string ToString() => IsNull ? "(null)" : "(" + Handle + ")";
    }

    public class ObjectIdCollection : List<ObjectId>, IDisposable
    {
        public void Dispose() { }
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject) { DBObject = dbObject; }

        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }

        public short TypeCode { get; }

        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }

        public void Add(TypedValue value) => values.Add(value);

        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }

        public override string ToString() => string.Join("", values);
    }

    public abstract class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }

        public Handle Handle => ObjectId.Handle;

        public ObjectId OwnerId { get; internal set; }

        public bool IsErased { get; private set; }

        /// <summary>
        /// This stub stores xdata as given; Teigha throws eRegappIdNotFound when the application
        /// named in the xdata is not in the RegAppTable.
        /// </summary>
        public ResultBuffer XData { get; set; }

        public Database Database => ObjectId.Database;

        /// <summary>
        /// This stub marks the object erased without checking how it was opened; Teigha throws
        /// eNotOpenForWrite unless the object is open for write.
        /// </summary>
        public void Erase()
        {
            IsErased = true;
        }

        /// <summary>
        /// Both do nothing in this stub, where objects carry no open mode; in Teigha they switch
        /// the object between read and write.
        /// </summary>
        public void UpgradeOpen() { }

        public void DowngradeOpen() { }

        /// <summary>
        /// True once an object that is not in a drawing has been disposed, which deletes it.
        /// </summary>
        internal bool IsDeleted { get; private set; }

        public void Dispose() { IsDeleted = ObjectId.IsNull; }

        /// <summary>
        /// What LIST prints of the object, after its handle and type.
        /// </summary>
        internal virtual string Describe() => "";
    }

    public abstract class Entity : DBObject
    {
        public Color Color { get; set; }

        public string Layer { get; set; }

        /// <summary>
        /// In this stub every entity except Region throws here, Line included; Teigha's GetPlane
        /// gives a line a plane that contains it.
        /// </summary>
        public virtual Plane GetPlane() => throw new Teigha.Runtime.Exception("eNotPlanar");

        internal virtual string DxfName => GetType().Name.ToUpperInvariant();
    }

    public class Line : Entity
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }

        internal override string Describe() => StartPoint + " " + EndPoint;
    }

    public class DBPoint : Entity
    {
        public DBPoint(Point3d position) { Position = position; }

        public Point3d Position { get; set; }

        internal override string DxfName => "POINT";

        internal override string Describe() => Position.ToString();
    }

    public class Polyline : Entity
    {
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }

        public Point3d Position { get; set; }

        public ObjectId BlockTableRecord { get; }

        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);

        internal override string DxfName => "INSERT";

        internal override string Describe() => "block=" + (BlockTableRecord.Object as SymbolTableRecord)?.Name + " at " + Position + " scale=" + ScaleFactors.X;
    }

    public enum SectionState { Plane = 1, Boundary = 2, Volume = 4 }

    public class Section : Entity
    {
        private readonly Point3dCollection points;
        private readonly Vector3d verticalDirection;

        public Section(Point3dCollection points, Vector3d verticalDirection)
        {
            this.points = points;
            this.verticalDirection = verticalDirection;
        }

        public string Name { get; set; }

        public SectionState State { get; set; }

        public double Elevation { get; set; }

        /// <summary>
        /// Normal to the plane through the section line along the vertical direction.
        /// </summary>
        public Vector3d ViewingDirection => (points[1] - points[0]).CrossProduct(verticalDirection).GetNormal();

        internal override string Describe() => "name=" + Name + " state=" + State + " " + points[0] + " " + points[1] + " viewing=" + ViewingDirection;
    }

    public class RasterImageDef : DBObject
    {
        public string SourceFileName { get; set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// This stub only checks that the file exists and sets IsLoaded, reading no image data;
        /// Teigha loads the image itself.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(SourceFileName)) throw new Teigha.Runtime.Exception("eFileNotFound: " + SourceFileName);
            IsLoaded = true;
        }

        public static ObjectId GetImageDictionary(Database database)
        {
            DBDictionary named = (DBDictionary)database.NamedObjectsDictionaryId.Object;
            return named.Contains(Database.IMAGE_DICT) ? named.GetAt(Database.IMAGE_DICT) : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            DBDictionary named = (DBDictionary)database.NamedObjectsDictionaryId.Object;
            return named.Contains(Database.IMAGE_DICT) ? named.GetAt(Database.IMAGE_DICT) : named.SetAt(Database.IMAGE_DICT, new DBDictionary());
        }

        internal override string Describe() => SourceFileName + (IsLoaded ? " loaded" : "");
    }

    public class RasterImage : Entity
    {
        public ObjectId ImageDefId { get; set; }

        public CoordinateSystem3d Orientation { get; set; }

        public string Name { get; set; }

        public void AssociateRasterDef(RasterImageDef imageDef) { ImageDefId = imageDef.ObjectId; }

        internal override string DxfName => "IMAGE";

        internal override string Describe() => "name=" + Name + " def=" + ImageDefId + " at " + Orientation.Origin + " u=" + Orientation.Xaxis + " v=" + Orientation.Yaxis;
    }

    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3 }

    public struct SubentityId
    {
        public SubentityId(SubentityType type, IntPtr index) { Type = type; IndexPtr = index; }

        public SubentityType Type { get; }

        public IntPtr IndexPtr { get; }
    }

    public class FullSubentityPath
    {
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { ObjectIds = objectIds; SubentId = subentId; }

        public ObjectId[] ObjectIds { get; }

        public SubentityId SubentId { get; }
    }

    /// <summary>
    /// A box made by the BOX command; its faces are numbered 1 to 6: bottom, top, front, back,
    /// left, right.
    /// </summary>
    public class Solid3d : Entity
    {
        private Point3d min, max;

        /// <summary>
        /// This stub takes two corners and a height measured up from the first corner's Z; Teigha's
        /// CreateBox takes three lengths and centres the box on the origin.
        /// </summary>
        public void CreateBox(Point3d corner1, Point3d corner2, double height)
        {
            min = new Point3d(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y), corner1.Z);
            max = new Point3d(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y), corner1.Z + height);
        }

        public Entity GetSubentity(FullSubentityPath path)
        {
            switch ((int)path.SubentId.IndexPtr)
            {
                case 1: return new Region(new Plane(min, -Vector3d.ZAxis));
                case 2: return new Region(new Plane(max, Vector3d.ZAxis));
                case 3: return new Region(new Plane(min, -Vector3d.YAxis));
                case 4: return new Region(new Plane(max, Vector3d.YAxis));
                case 5: return new Region(new Plane(min, -Vector3d.XAxis));
                case 6: return new Region(new Plane(max, Vector3d.XAxis));
                default: throw new Teigha.Runtime.Exception("eInvalidInput");
            }
        }

        internal override string DxfName => "3DSOLID";

        internal override string Describe() => "box " + min + " " + max;
    }

    /// <summary>
    /// A planar face taken from a solid.
    /// </summary>
    public class Region : Entity
    {
        private readonly Plane plane;

        public Region(Plane plane) { this.plane = plane; }

        public override Plane GetPlane() => IsDeleted ? throw new ObjectDisposedException(nameof(Region)) : plane;
    }

    public class DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }

        public string Key { get; }

        public ObjectId Value { get; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal readonly SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key) => entries.ContainsKey(key) && !entries[key].IsErased;

        public ObjectId GetAt(string key)
        {
            if (!Contains(key)) throw new Teigha.Runtime.Exception("eKeyNotFound: " + key);
            return entries[key];
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            ObjectId id = Database.Add(value, ObjectId);
            entries[key] = id;
            return id;
        }

        public void Remove(ObjectId id)
        {
            foreach (string key in entries.Where(e => e.Value == id).Select(e => e.Key).ToList()) entries.Remove(key);
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            entries.Where(e => !e.Value.IsErased).Select(e => new DBDictionaryEntry(e.Key, e.Value)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string name;

        /// <summary>
        /// A name with a character that symbol names may not hold is refused; "*" begins the
        /// host's own names.
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value.TrimStart('*').IndexOfAny("<>/\\\":;?*|,=`".ToCharArray()) < 0 ? value : throw new Teigha.Runtime.Exception("eInvalidInput: " + value);
        }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<ObjectId> records = new List<ObjectId>();

        private IEnumerable<SymbolTableRecord> Live => records.Where(id => !id.IsErased).Select(id => (SymbolTableRecord)id.Object);

        public bool Has(string name) => Live.Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string name]
        {
            get
            {
                SymbolTableRecord record = Live.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                if (record == null) throw new Teigha.Runtime.Exception("eKeyNotFound: " + name);
                return record.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new Teigha.Runtime.Exception("eDuplicateRecordName: " + record.Name);
            ObjectId id = Database.Add(record, ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => records.Where(id => !id.IsErased).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class ViewTable : SymbolTable { }
    public class UcsTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class ViewportTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";

        internal readonly List<ObjectId> entities = new List<ObjectId>();

        public UnitsValue Units { get; set; }

        public bool IsFromExternalReference => XrefDatabase != null;

        public string PathName => XrefDatabase?.Filename;

        internal Database XrefDatabase { get; set; }

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Layer == null) entity.Layer = ((SymbolTableRecord)Database.Clayer.Object).Name;
            ObjectId id = Database.Add(entity, ObjectId);
            entities.Add(id);
            Database.Appended(entity);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(id => !id.IsErased).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; }

        public bool IsLocked { get; set; }

        internal override string Describe() => "color=" + Color + (IsLocked ? " locked" : "");
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
        public string AsciiDescription { get; set; }
    }

    public class ViewTableRecord : SymbolTableRecord
    {
        public Point3d Target { get; set; }

        public Point2d CenterPoint { get; set; }

        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;

        public double Width { get; set; }

        public double Height { get; set; }

        public ObjectId LiveSection { get; set; }

        public ObjectId VisualStyleId { get; set; }

        internal override string Describe() => "direction=" + ViewDirection + " width=" + Width.ToString("0.####") + " height=" + Height.ToString("0.####") + " section=" + LiveSection;
    }

    public class UcsTableRecord : SymbolTableRecord
    {
        public Point3d Origin { get; set; }

        public Vector3d XAxis { get; set; }

        public Vector3d YAxis { get; set; }

        internal override string Describe() => "origin=" + Origin + " x=" + XAxis + " y=" + YAxis;
    }

    public class RegAppTableRecord : SymbolTableRecord { }

    public class ViewportTableRecord : SymbolTableRecord
    {
        public bool IconAtOrigin { get; set; }

        public bool IconEnabled { get; set; }

        internal override string Describe() => "icon=" + IconEnabled + " atOrigin=" + IconAtOrigin;
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject dbObject = id.Object;
            if (dbObject == null) throw new Teigha.Runtime.Exception("eNullObjectId");
            // This stub refuses an erased object only when it is opened for write; Teigha's
            // GetObject(id, mode) throws eWasErased for an erased object in any mode.
            if (dbObject.IsErased && mode == OpenMode.ForWrite) throw new Teigha.Runtime.Exception("eWasErased");
            return dbObject;
        }

        public void AddNewlyCreatedDBObject(DBObject dbObject, bool add) { }

        public void Commit() { }

        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public enum XrefStatus { NotAnXref, Resolved, Unloaded, Unreferenced, FileNotFound, Unresolved }

    public class GraphNode
    {
        internal readonly List<GraphNode> children = new List<GraphNode>();

        public int NumOut => children.Count;

        public GraphNode Out(int index) => children[index];
    }

    public class XrefGraphNode : GraphNode
    {
        public ObjectId BlockTableRecordId { get; internal set; }

        public Database Database { get; internal set; }

        public XrefStatus XrefStatus { get; internal set; }
    }

    public class XrefGraph
    {
        public GraphNode RootNode { get; } = new XrefGraphNode { XrefStatus = XrefStatus.NotAnXref };
    }

    public static class HostApplicationServices
    {
        /// <summary>
        /// This stub returns null until something sets it; in the host it is the active drawing's
        /// database.
        /// </summary>
        public static Database WorkingDatabase { get; set; }
    }

    public class Database
    {
        internal const string IMAGE_DICT = "ACAD_IMAGE_DICT";

        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();

        private long nextHandle = 1;

        public Database()
        {
            NamedObjectsDictionaryId = Add(new DBDictionary(), ObjectId.Null);
            BlockTableId = Add(new BlockTable(), ObjectId.Null);
            LayerTableId = Add(new LayerTable(), ObjectId.Null);
            LinetypeTableId = Add(new LinetypeTable(), ObjectId.Null);
            ViewTableId = Add(new ViewTable(), ObjectId.Null);
            UcsTableId = Add(new UcsTable(), ObjectId.Null);
            RegAppTableId = Add(new RegAppTable(), ObjectId.Null);
            ViewportTableId = Add(new ViewportTable(), ObjectId.Null);
            VisualStyleDictionaryId = ((DBDictionary)NamedObjectsDictionaryId.Object).SetAt("ACAD_VISUALSTYLE", new DBDictionary());
            Clayer = Table<LayerTable>(LayerTableId).Add(new LayerTableRecord { Name = "0", Color = Color.FromColorIndex(ColorMethod.ByAci, 7) });
            foreach (string[] linetype in new[] { new[] { "ByBlock", "" }, new[] { "ByLayer", "" }, new[] { "Continuous", "Solid line" } })
                Table<LinetypeTable>(LinetypeTableId).Add(new LinetypeTableRecord { Name = linetype[0], AsciiDescription = linetype[1] });
            CurrentSpaceId = Table<BlockTable>(BlockTableId).Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Table<RegAppTable>(RegAppTableId).Add(new RegAppTableRecord { Name = "ACAD" });
            ActiveViewportId = Table<ViewportTable>(ViewportTableId).Add(new ViewportTableRecord { Name = "*Active" });
        }

        private static T Table<T>(ObjectId id) where T : SymbolTable => (T)id.Object;

        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId ViewTableId { get; }
        public ObjectId UcsTableId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId ViewportTableId { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId VisualStyleDictionaryId { get; }
        public ObjectId CurrentSpaceId { get; }
        public ObjectId Clayer { get; set; }
        internal ObjectId ActiveViewportId { get; }

        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;

        public string Filename { get; internal set; } = "Drawing1.dwg";

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public event ObjectEventHandler ObjectAppended;

        internal ObjectId Add(DBObject dbObject, ObjectId owner)
        {
            ObjectId id = new ObjectId(this, nextHandle++);
            objects[id.HandleValue] = dbObject;
            dbObject.ObjectId = id;
            dbObject.OwnerId = owner;
            return id;
        }

        internal void Appended(Entity entity) => ObjectAppended?.Invoke(this, new ObjectEventArgs(entity));

        /// <summary>
        /// Leaves in the collection the objects that nothing references; here all of them.
        /// </summary>
        public void Purge(ObjectIdCollection ids) { }

        public ObjectId AttachXref(string fileName, string blockName)
        {
            BlockTableRecord record = new BlockTableRecord
            {
                Name = blockName,
                Units = UnitsValue.Meters,
                XrefDatabase = new Database { Filename = fileName.Replace('\\', Path.DirectorySeparatorChar) }
            };
            return Table<BlockTable>(BlockTableId).Add(record);
        }

        public void DetachXref(ObjectId xrefId)
        {
            foreach (DBObject reference in objects.Values.Where(o => o is BlockReference r && r.BlockTableRecord == xrefId).ToList()) reference.Erase();
            xrefId.Object.Erase();
        }

        /// <summary>
        /// This stub does nothing and ignores both arguments; Teigha loads or reloads the attached
        /// references here.
        /// </summary>
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly) { }

        /// <summary>
        /// This stub ignores includeGhosts and puts each attached xref directly under the root, so
        /// nested references never appear. Status is Resolved or FileNotFound, set only by whether
        /// the path exists; Teigha builds the full nested graph and reports other states such as
        /// Unloaded.
        /// </summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            XrefGraph graph = new XrefGraph();
            foreach (BlockTableRecord record in Table<BlockTable>(BlockTableId).Select(id => id.Object).OfType<BlockTableRecord>().Where(r => r.IsFromExternalReference))
            {
                graph.RootNode.children.Add(new XrefGraphNode
                {
                    BlockTableRecordId = record.ObjectId,
                    Database = record.XrefDatabase,
                    XrefStatus = File.Exists(record.PathName) ? XrefStatus.Resolved : XrefStatus.FileNotFound
                });
            }
            return graph;
        }

        /// <summary>
        /// The live objects, in the order they were added.
        /// </summary>
        internal IEnumerable<DBObject> Objects => objects.Values.Where(o => !o.IsErased);
    }
}
