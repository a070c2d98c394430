// Stand-in for the AutoCAD .NET API: DatabaseServices value types (ObjectId, Handle, Extents3d, TypedValue, ResultBuffer), enums, id collections, events and services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Identifies a database-resident object: its database and its handle.</summary>
    [Serializable]
    public struct ObjectId : ISerializable, IEquatable<ObjectId>
    {
        private readonly Database db;
        private readonly long handle;

        internal ObjectId(Database database, long handle)
        {
            db = handle == 0 ? null : database;
            this.handle = handle;
        }

        private ObjectId(SerializationInfo info, StreamingContext context)
        {
            this = IdContext.Read(info, context);
        }

        public static ObjectId Null
        {
            get { return default(ObjectId); }
        }

        public bool IsNull
        {
            get { return handle == 0; }
        }

        public bool IsValid
        {
            get { return Peek() != null; }
        }

        public bool IsErased
        {
            get
            {
                if (IsNull)
                {
                    return false;
                }
                DBObject obj = Peek();
                return obj == null || obj.IsErased;
            }
        }

        public Database Database
        {
            get { return db; }
        }

        public Handle Handle
        {
            get { return new Handle(handle); }
        }

        internal long Value
        {
            get { return handle; }
        }

        /// <summary>The object, without opening it (null when missing).</summary>
        internal DBObject Peek()
        {
            return db == null ? null : db.Lookup(handle);
        }

        public DBObject GetObject(OpenMode mode)
        {
            return GetObject(mode, false, false);
        }

        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            return GetObject(mode, openErased, false);
        }

        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (db == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            }
            // forceOpenOnLockedLayer is not passed on. In AutoCAD, opening an entity on a locked
            // layer for write throws eOnLockedLayer unless that argument is true.
            return db.Open(this, mode, openErased, db.TopTx);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            IdContext.Write(this, info, context);
        }

        public bool Equals(ObjectId other)
        {
            return handle == other.handle && ReferenceEquals(db, other.db);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && Equals((ObjectId)obj);
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + handle + ")";
        }
    }

    /// <summary>
    /// Serialisation context of ObjectIds. In memory (snapshots, Clone) an id keeps its database; in a file or
    /// a clone an id is written as its handle only and read back through a handle map into the target database.
    /// </summary>
    internal sealed class IdContext
    {
        private readonly List<Database> databases;
        private readonly Database target;
        private readonly Func<long, long> map;

        /// <summary>Handles written while serialising (cloning collects the references of an object).</summary>
        internal HashSet<long> Referenced;

        private IdContext(List<Database> databases, Database target, Func<long, long> map)
        {
            this.databases = databases;
            this.target = target;
            this.map = map;
        }

        internal static IdContext InMemory()
        {
            return new IdContext(new List<Database>(), null, null);
        }

        internal static IdContext ForDatabase(Database target, Func<long, long> map)
        {
            return new IdContext(null, target, map);
        }

        internal static void Write(ObjectId id, SerializationInfo info, StreamingContext context)
        {
            info.AddValue("h", id.Value);
            var c = context.Context as IdContext;
            if (c == null)
            {
                return;
            }
            if (c.Referenced != null && !id.IsNull)
            {
                c.Referenced.Add(id.Value);
            }
            if (c.databases != null)
            {
                int i = id.Database == null ? -1 : c.databases.IndexOf(id.Database);
                if (i < 0 && id.Database != null)
                {
                    c.databases.Add(id.Database);
                    i = c.databases.Count - 1;
                }
                info.AddValue("d", i);
            }
        }

        internal static ObjectId Read(SerializationInfo info, StreamingContext context)
        {
            long h = info.GetInt64("h");
            var c = context.Context as IdContext;
            if (c == null || h == 0)
            {
                return new ObjectId(null, h);
            }
            if (c.databases != null)
            {
                int i = info.GetInt32("d");
                return new ObjectId(i < 0 ? null : c.databases[i], h);
            }
            return new ObjectId(c.target, c.map == null ? h : c.map(h));
        }

        internal byte[] Save(object graph)
        {
            using (var ms = new MemoryStream())
            {
                Formatter().Serialize(ms, graph);
                return ms.ToArray();
            }
        }

        internal object Load(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return Formatter().Deserialize(ms);
            }
        }

        internal BinaryFormatter Formatter()
        {
            return new BinaryFormatter(null, new StreamingContext(StreamingContextStates.All, this));
        }

        /// <summary>Deep copy of an object graph with ids kept as they are.</summary>
        internal static T Copy<T>(T graph)
        {
            IdContext c = InMemory();
            return (T)c.Load(c.Save(graph));
        }
    }

    /// <summary>Persistent identifier of an object within its database.</summary>
    [Serializable]
    public struct Handle : IEquatable<Handle>
    {
        private readonly long value;

        public Handle(long value)
        {
            this.value = value;
        }

        public long Value
        {
            get { return value; }
        }

        public bool Equals(Handle other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is Handle && Equals((Handle)obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==(Handle a, Handle b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(Handle a, Handle b)
        {
            return a.value != b.value;
        }

        public override string ToString()
        {
            return value.ToString("X");
        }
    }

    /// <summary>Axis-aligned box given by its minimum and maximum points.</summary>
    [Serializable]
    public struct Extents3d
    {
        private readonly Point3d min;
        private readonly Point3d max;

        public Extents3d(Point3d min, Point3d max)
        {
            this.min = min;
            this.max = max;
        }

        public Point3d MinPoint
        {
            get { return min; }
        }

        public Point3d MaxPoint
        {
            get { return max; }
        }

        public override string ToString()
        {
            return "(" + min + "," + max + ")";
        }
    }

    /// <summary>A DXF group: type code and value.</summary>
    [Serializable]
    public struct TypedValue
    {
        private readonly short typeCode;
        private readonly object value;

        public TypedValue(int typeCode, object value)
        {
            this.typeCode = (short)typeCode;
            this.value = value;
        }

        public short TypeCode
        {
            get { return typeCode; }
        }

        public object Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return "(" + typeCode + "," + value + ")";
        }
    }

    /// <summary>A list of TypedValues (XData, Xrecord data, filters).</summary>
    [Serializable]
    public class ResultBuffer : DisposableWrapper
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values)
        {
            if (values != null)
            {
                this.values.AddRange(values);
            }
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }

        /// <summary>The values as the database stores them: a null string of a text group reads back empty.</summary>
        internal TypedValue[] Stored()
        {
            return values.Select(tv => tv.Value == null && IsText(tv.TypeCode) ? new TypedValue(tv.TypeCode, "") : tv).ToArray();
        }

        private static bool IsText(short code)
        {
            return (code >= 0 && code <= 9) || (code >= 300 && code <= 309) || (code >= 1000 && code <= 1003);
        }

        public override string ToString()
        {
            return "(" + string.Join(",", values.Select(v => v.ToString())) + ")";
        }
    }

    /// <summary>DXF group codes.</summary>
    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        BlockName = 2,
        AttributePrompt = 3,
        XCoordinate = 10,
        Real = 40,
        Int16 = 70,
        Int32 = 90,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataReal = 1040,
        ExtendedDataInteger32 = 1071,
    }

    /// <summary>How an object is opened.</summary>
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    /// <summary>What cloning does with a symbol-table record that the destination already has.</summary>
    public enum DuplicateRecordCloning
    {
        Ignore = 1,
        Replace = 2,
    }

    /// <summary>Drawing file versions.</summary>
    public enum DwgVersion
    {
        AC1800 = 25,
        AC1027 = 31,
        Newest = 33,
    }

    /// <summary>Line weights in hundredths of a millimetre.</summary>
    public enum LineWeight
    {
        ByLineWeightDefault = -3,
        LineWeight000 = 0,
    }

    /// <summary>A list of ObjectIds.</summary>
    public class ObjectIdCollection : DisposableWrapper, IEnumerable
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();

        public ObjectIdCollection()
        {
        }

        public ObjectIdCollection(ObjectId[] values)
        {
            ids.AddRange(values);
        }

        public int Count
        {
            get { return ids.Count; }
        }

        public ObjectId this[int index]
        {
            get { return ids[index]; }
        }

        public int Add(ObjectId value)
        {
            ids.Add(value);
            return ids.Count - 1;
        }

        public void CopyTo(ObjectId[] array, int index)
        {
            ids.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return ids.GetEnumerator();
        }
    }

    /// <summary>Source-to-clone id pairs of a deep clone.</summary>
    public class IdMapping : DisposableWrapper
    {
        internal readonly Dictionary<ObjectId, ObjectId> Pairs = new Dictionary<ObjectId, ObjectId>();
    }

    /// <summary>Handler of the database's object events.</summary>
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    /// <summary>Handler of the database's erase event.</summary>
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    /// <summary>The object an event is about.</summary>
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject)
        {
            DBObject = dbObject;
        }

        public DBObject DBObject { get; private set; }
    }

    /// <summary>The object that was erased (or unerased).</summary>
    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject)
            : base(dbObject)
        {
        }
    }

    /// <summary>Host services: the working database.</summary>
    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    /// <summary>Rules of symbol-table names.</summary>
    public static class SymbolUtilityServices
    {
        private const string Invalid = "<>/\\\":;?*|,=`";

        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name != name.TrimEnd()
                || name.Any(c => IsInvalid(c, allowVerticalBar)))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name);
            }
        }

        public static string RepairSymbolName(string name, bool allowVerticalBar)
        {
            if (name == null)
            {
                return null;
            }
            var chars = name.Select(c => IsInvalid(c, allowVerticalBar) ? '_' : c).ToArray();
            return new string(chars).TrimEnd();
        }

        public static string GetSymbolNameFromPathName(string pathname, string extensions)
        {
            if (string.IsNullOrEmpty(pathname))
            {
                return pathname;
            }
            string file = pathname.Substring(Math.Max(pathname.LastIndexOf('\\'), pathname.LastIndexOf('/')) + 1);
            string ext = Path.GetExtension(file).TrimStart('.');
            if (ext.Length > 0 && (extensions ?? "").Split(',', ';').Any(e => e.Trim().TrimStart('.').Equals(ext, StringComparison.OrdinalIgnoreCase)))
            {
                file = file.Substring(0, file.Length - ext.Length - 1);
            }
            return file;
        }

        private static bool IsInvalid(char c, bool allowVerticalBar)
        {
            return c < ' ' || (Invalid.IndexOf(c) >= 0 && !(allowVerticalBar && c == '|'));
        }
    }
}
