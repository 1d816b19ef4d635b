// CAD host stand-in: the in-memory drawing (Database), its objects, tables and transactions.
using System.IO;
using System.Reflection;
#if AUTOCAD
namespace Autodesk.AutoCAD.DatabaseServices
#else
namespace ZwSoft.ZwCAD.DatabaseServices
#endif
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Millimeters = 4, Centimeters = 5 }
    public enum MeasurementValue { English = 0, Metric = 1 }
    /// <summary>Named in an alias (001) and used nowhere, so it holds no values.</summary>
    public enum FontStyle { }
    public enum DxfCode { Start = 0, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId
    {
        internal readonly DBObject Object;
        internal ObjectId(DBObject o) { Object = o; }
        public static ObjectId Null => new ObjectId(null);
        public bool IsNull => Object == null;
        public bool IsErased => Object != null && Object.IsErased;
        public Handle Handle => new Handle(Object?.HandleValue ?? 0);
        public Database Database => Object?.Database;
        public RXClass ObjectClass => Object == null ? null : new RXClass(Object.ClassName);
        /// <summary>Opens the object in the top transaction of its drawing, as the real API does.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            Transaction tr = Object?.Database?.TransactionManager.TopTransaction;
            if (tr == null) throw new Runtime.Exception("eNoActiveTransactions");
            return tr.GetObject(this, mode);
        }
        public static bool operator ==(ObjectId a, ObjectId b) => a.Object == b.Object;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Object != b.Object;
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => Object?.GetHashCode() ?? 0;
        public override string ToString() => "(" + Handle + ")";
    }

    public class Database : DisposableWrapper
    {
        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        internal long HandSeed = 1;
        internal BlockTable BlockTable;
        internal LayerTable LayerTable;
        internal RegAppTable RegAppTable;
        internal DBDictionary NamedObjects;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager();
            BlockTable = (BlockTable)Register(new BlockTable(), null);
            LayerTable = (LayerTable)Register(new LayerTable(), null);
            RegAppTable = (RegAppTable)Register(new RegAppTable(), null);
            NamedObjects = (DBDictionary)Register(new DBDictionary(), null);
            NamedObjects.SetAt("ACAD_GROUP", new DBDictionary());
            if (buildDefaultDrawing) AddDefaults();
        }

        public TransactionManager TransactionManager { get; }

        // Object events, raised as the drawing gains an entity or loses (or regains) an object.
        public event ObjectEventHandler ObjectAppended;
        public event ObjectErasedEventHandler ObjectErased;
        internal void OnAppended() => ObjectAppended?.Invoke(this, new ObjectEventArgs());
        internal void OnErased() => ObjectErased?.Invoke(this, new ObjectErasedEventArgs());
        public ObjectId BlockTableId => BlockTable.ObjectId;
        public ObjectId LayerTableId => LayerTable.ObjectId;
        public ObjectId RegAppTableId => RegAppTable.ObjectId;
        /// <summary>The current text and table styles; the stand-in keeps no styles, so they are null.</summary>
        public ObjectId Textstyle => ObjectId.Null;
        public ObjectId Tablestyle => ObjectId.Null;
        public ObjectId GroupDictionaryId => NamedObjects.Entries["ACAD_GROUP"].ObjectId;
        /// <summary>The drawing's units: English (inches) or Metric (millimetres).</summary>
        public MeasurementValue Measurement { get; set; } = MeasurementValue.Metric;
        internal BlockTableRecord ModelSpace => (BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Object;

        // 003: the space the user draws in (model space: the host has no layouts), objects by
        // handle, and blocks copied from another drawing.
        public ObjectId CurrentSpaceId => ModelSpace.ObjectId;

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int xRefId) =>
            Objects.TryGetValue(objHandle.Value, out DBObject o) ? o.ObjectId : throw new Runtime.Exception("eUnknownHandle");

        /// <summary>Copies the block sourceBlockName of dataBase into this drawing as
        /// destinationBlockName, with the blocks its references use (kept by their names).</summary>
        public ObjectId Insert(string sourceBlockName, string destinationBlockName, Database dataBase, bool preserveSourceDatabase)
        {
            var source = (BlockTableRecord)dataBase.BlockTable[sourceBlockName].Object;
            var copy = new BlockTableRecord { Name = destinationBlockName, Explodable = source.Explodable };
            foreach (Entity e in source.Entities.Where(e => !e.IsErased))
            {
                Entity c = e.Copy();
                if (c is BlockReference br)
                {
                    string name = br.Name;
                    br.BlockId = BlockTable.Has(name) ? BlockTable[name] : Insert(name, name, dataBase, true);
                    br.Attributes = br.Attributes.Where(a => !a.IsErased).Select(a => (AttributeReference)a.Copy()).ToList();
                }
                copy.Entities.Add(c);
            }
            return BlockTable.Add(copy);
        }

        /// <summary>The file the drawing was read from; "" for a new drawing.</summary>
        public string Filename { get; private set; } = "";

        /// <summary>Reads a drawing that the host's SAVE wrote (the stand-in's own text format).</summary>
        public void ReadDwgFile(string fileName, FileShare shareMode, bool allowCPConversion, string password)
        {
            Filename = fileName;
            using (var reader = new StreamReader(fileName))
                DrawingFile.Read(this, reader);
            AddDefaults();
        }

        internal void AddDefaults()
        {
            if (!BlockTable.Has(BlockTableRecord.ModelSpace)) BlockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            if (!LayerTable.Has("0")) LayerTable.Add(new LayerTableRecord { Name = "0" });
            if (!RegAppTable.Has("ACAD")) RegAppTable.Add(new RegAppTableRecord { Name = "ACAD" });
        }

        /// <summary>Makes o (and what it already holds) part of this drawing, with a new handle
        /// unless it brings one; the top transaction, if any, takes it as newly added.</summary>
        internal DBObject Register(DBObject o, DBObject owner, long handle = 0)
        {
            if (o.Database != null) throw new Runtime.Exception("eAlreadyInDb");
            o.Database = this;
            o.Owner = owner;
            o.HandleValue = handle != 0 ? handle : HandSeed;
            HandSeed = Math.Max(HandSeed, o.HandleValue + 1);
            Objects[o.HandleValue] = o;
            TransactionManager.TopTransaction?.Added.Add(o);
            foreach (DBObject child in o.Children())
                if (child.Database == null) Register(child, o);
            return o;
        }

        internal void Forget(DBObject o)
        {
            Objects.Remove(o.HandleValue);
            o.Database = null;
            o.Owner = null;
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);
    // The plug-in's handler reads nothing of the events' arguments, so these carry nothing.
    public class ObjectEventArgs : EventArgs { }
    public class ObjectErasedEventArgs : ObjectEventArgs { }

    public class TransactionManager : RXObject
    {
        internal readonly List<Transaction> Stack = new List<Transaction>();
        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            Stack.Add(tr);
            return tr;
        }
        /// <summary>Works as StartTransaction here: the stand-in has no cheaper way to open objects.</summary>
        public Transaction StartOpenCloseTransaction() => StartTransaction();
        public Transaction TopTransaction => Stack.Count == 0 ? null : Stack[Stack.Count - 1];
    }

    /// <summary>Remembers the state of each object it opens and each object added while it is on
    /// top; disposed without Commit it puts them all back, as the real engine does.</summary>
    public class Transaction : RXObject
    {
        readonly TransactionManager manager;
        internal readonly Dictionary<DBObject, DBObject> Saved = new Dictionary<DBObject, DBObject>();
        internal readonly List<DBObject> Added = new List<DBObject>();
        bool committed;

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            DBObject o = id.Object;
            if (o == null || o.Database == null) throw new Runtime.Exception("eNullObjectId");
            if (o.IsErased && !openErased) throw new Runtime.Exception("eWasErased");
            Touch(o);
            return o;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && !Added.Contains(obj)) Added.Add(obj);
        }

        internal void Touch(DBObject o)
        {
            if (!Saved.ContainsKey(o) && !Added.Contains(o)) Saved[o] = o.Snapshot();
        }

        public void Commit()
        {
            committed = true;
            int i = manager.Stack.IndexOf(this);
            if (i <= 0) return;
            // An inner transaction hands what it changed to the outer one, which may still roll back.
            Transaction outer = manager.Stack[i - 1];
            foreach (var kv in Saved)
                if (!outer.Saved.ContainsKey(kv.Key) && !outer.Added.Contains(kv.Key)) outer.Saved[kv.Key] = kv.Value;
            outer.Added.AddRange(Added);
        }

        /// <summary>Ends the transaction and puts back what it changed.</summary>
        public void Abort() => Dispose();

        protected override void DeleteUnmanagedObject()
        {
            if (!committed)
            {
                foreach (DBObject o in Added)
                    if (o.Database != null) o.Database.Forget(o);
                foreach (var kv in Saved) kv.Key.Restore(kv.Value);
            }
            manager.Stack.Remove(this);
        }
    }

    public abstract class Drawable : RXObject { }

    public abstract class DBObject : Drawable
    {
        internal long HandleValue;
        internal DBObject Owner;
        List<TypedValue> xdata = new List<TypedValue>();

        public Database Database { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public Handle Handle => new Handle(HandleValue);
        public ObjectId Id => ObjectId;
        /// <summary>The object that holds this one: a block its entities, a block reference its attributes.</summary>
        public ObjectId OwnerId => Owner?.ObjectId ?? ObjectId.Null;
        public bool IsErased { get; private set; }

        internal virtual string ClassName => "AcDb" + GetType().Name;
        internal virtual string DxfName => GetType().Name.ToUpperInvariant();
        /// <summary>Objects this one holds (a block's entities, a table's records, a block reference's attributes).</summary>
        internal virtual IEnumerable<DBObject> Children() => Enumerable.Empty<DBObject>();

        public void UpgradeOpen() => Touch();
        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (Database == null) throw new Runtime.Exception("eNotInDatabase");
            Touch();
            IsErased = erasing;
            Database.OnErased();
        }

        /// <summary>Every regapp's data, each part starting with its 1001 group; null when there is none.</summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                TypedValue[] values = value?.AsArray() ?? new TypedValue[0];
                if (values.Length > 0 && values[0].TypeCode != 1001) throw new Runtime.Exception("eBadDxfSequence");
                Touch();
                var result = new List<TypedValue>(xdata);
                for (int i = 0; i < values.Length;)
                {
                    int end = i + 1;
                    while (end < values.Length && values[end].TypeCode != 1001) end++;
                    string app = (string)values[i].Value;
                    if (Database != null && !Database.RegAppTable.Has(app)) throw new Runtime.Exception("eRegappIdNotFound");
                    RemoveApp(result, app);
                    if (end - i > 1) result.AddRange(values.Skip(i).Take(end - i));
                    i = end;
                }
                xdata = result;
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var (start, count) = Part(xdata, applicationName);
            return start < 0 ? null : new ResultBuffer(xdata.GetRange(start, count).ToArray());
        }

        static void RemoveApp(List<TypedValue> list, string app)
        {
            var (start, count) = Part(list, app);
            if (start >= 0) list.RemoveRange(start, count);
        }

        /// <summary>Where the app's part of the XData starts (-1 when it has none) and how many values it holds.</summary>
        static (int start, int count) Part(List<TypedValue> list, string app)
        {
            int start = list.FindIndex(v => v.TypeCode == 1001 && string.Equals((string)v.Value, app, StringComparison.OrdinalIgnoreCase));
            if (start < 0) return (-1, 0);
            int end = list.FindIndex(start + 1, v => v.TypeCode == 1001);
            return (start, (end < 0 ? list.Count : end) - start);
        }

        /// <summary>Lets the top transaction of the drawing remember this object before it changes.</summary>
        internal void Touch() => Database?.TransactionManager.TopTransaction?.Touch(this);

        internal DBObject Snapshot()
        {
            var copy = (DBObject)MemberwiseClone();
            foreach (FieldInfo f in Fields(GetType()))
                if (f.GetValue(copy) is ICollection c && !(c is Array))
                    f.SetValue(copy, Activator.CreateInstance(f.FieldType, c));
            return copy;
        }

        internal void Restore(DBObject saved)
        {
            foreach (FieldInfo f in Fields(GetType())) f.SetValue(this, f.GetValue(saved));
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<SymbolTableRecord> Records = new List<SymbolTableRecord>();
        internal override IEnumerable<DBObject> Children() => Records;

        SymbolTableRecord Find(string name) =>
            Records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string name) => Find(name) != null;
        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new Runtime.Exception("eKeyNotFound");

        public ObjectId Add(SymbolTableRecord record)
        {
            if (string.IsNullOrEmpty(record.Name) || Has(record.Name)) throw new Runtime.Exception("eDuplicateRecordName");
            Touch();
            Records.Add(record);
            if (Database != null) Database.Register(record, this);
            return record.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Records.Where(r => !r.IsErased).Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord { }

    /// <summary>A view: the plane's point it centres (CenterPoint), its size, and where it looks from.</summary>
    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Width { get; set; } = 1;
        public double Height { get; set; } = 1;
        public Point3d Target { get; }
        public Vector3d ViewDirection { get; } = Vector3d.ZAxis;
        public double ViewTwist { get; }
        internal AbstractViewTableRecord Copy() => (AbstractViewTableRecord)MemberwiseClone();
    }
    public class ViewTableRecord : AbstractViewTableRecord { }
    public class RegAppTableRecord : SymbolTableRecord { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        internal List<Entity> Entities = new List<Entity>();
        internal override IEnumerable<DBObject> Children() => Entities;

        public bool Explodable { get; set; } = true;
        public bool IsLayout => Name == ModelSpace;

        /// <summary>The drawing's block references of this block (not erased).</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(Database.Objects.Values.OfType<BlockReference>().Where(r => r.BlockId.Object == this && !r.IsErased).Select(r => r.ObjectId).ToArray());

        public ObjectId AppendEntity(Entity entity)
        {
            Touch();
            Entities.Add(entity);
            if (Database != null) Database.Register(entity, this);
            Database?.OnAppended();
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Named objects (image definitions, groups) kept by name.</summary>
    public class DBDictionary : DBObject
    {
        internal Dictionary<string, DBObject> Entries = new Dictionary<string, DBObject>();
        internal override IEnumerable<DBObject> Children() => Entries.Values;

        public bool Contains(string entryName) => Entries.TryGetValue(entryName, out DBObject o) && !o.IsErased;

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            Touch();
            Entries[searchKey] = newValue;
            if (Database != null && newValue.Database == null) Database.Register(newValue, this);
            return newValue.ObjectId;
        }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        readonly List<TypedValue> values;
        int index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Count;
        public void Reset() => index = -1;
    }

    public class DBObjectCollection : DisposableWrapper, IEnumerable
    {
        readonly List<DBObject> items = new List<DBObject>();
        public int Add(DBObject value) { items.Add(value); return items.Count - 1; }
        public DBObject this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ObjectIdCollection : DisposableWrapper, IEnumerable<ObjectId>
    {
        readonly List<ObjectId> items = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { items.AddRange(ids); }
        public int Add(ObjectId value) { items.Add(value); return items.Count - 1; }
        public int Count => items.Count;
        public IEnumerator<ObjectId> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Pairs of source and copied ids of a cloning (003 makes one and passes it nowhere).</summary>
    public class IdMapping : DisposableWrapper { }

    public static class SymbolUtilityServices
    {
        public static string BlockModelSpaceName => BlockTableRecord.ModelSpace;
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny("<>/\\\":;?*,=`".ToCharArray()) >= 0 || (!allowVerticalBar && name.Contains("|")))
                throw new Runtime.Exception("eInvalidInput");
        }
    }

    public class HostApplicationServices : RXObject
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();
    }
}
