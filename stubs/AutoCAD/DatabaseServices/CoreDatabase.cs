// Stand-in for the AutoCAD .NET API: Database (object table by handle, default drawing, header values, events, linetype files), Transaction and TransactionManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A drawing held in memory: objects by handle (new handles count up from a seed), the symbol tables, the
    /// named objects dictionary, header values, the transaction stack and the object events.
    /// </summary>
    public partial class Database : RXObject
    {
        private Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long seed = 0x20;
        private Header hdr = new Header();
        internal readonly List<Transaction> Transactions = new List<Transaction>();
        private readonly TransactionManager transactionManager;

        /// <summary>Header values and the ids of the root objects (saved with the drawing).</summary>
        [Serializable]
        internal sealed class Header
        {
            internal ObjectId BlockTable, LayerTable, LinetypeTable, TextStyleTable, DimStyleTable, RegAppTable, ViewTable, Nod;
            internal ObjectId Clayer, Celtype, Textstyle;
            internal Point3d Insbase, Ucsorg;
        }

        /// <summary>
        /// The noDocument argument is ignored here, whereas in AutoCAD it decides whether the new
        /// database is tied to the current document. With buildDefaultDrawing this stub creates
        /// only a few tables, records and dictionaries at fixed handles. It has no UCS or viewport
        /// table and no layout dictionary, while AutoCAD builds a full default drawing.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            if (buildDefaultDrawing)
            {
                BuildDefaultDrawing();
            }
        }

        public event ObjectEventHandler ObjectAppended;

        public event ObjectEventHandler ObjectModified;

        public event ObjectErasedEventHandler ObjectErased;

        public TransactionManager TransactionManager
        {
            get { return transactionManager; }
        }

        public ObjectId BlockTableId
        {
            get { return hdr.BlockTable; }
        }

        public ObjectId LayerTableId
        {
            get { return hdr.LayerTable; }
        }

        public ObjectId LinetypeTableId
        {
            get { return hdr.LinetypeTable; }
        }

        public ObjectId TextStyleTableId
        {
            get { return hdr.TextStyleTable; }
        }

        public ObjectId DimStyleTableId
        {
            get { return hdr.DimStyleTable; }
        }

        public ObjectId RegAppTableId
        {
            get { return hdr.RegAppTable; }
        }

        public ObjectId NamedObjectsDictionaryId
        {
            get { return hdr.Nod; }
        }

        public ObjectId GroupDictionaryId
        {
            get { return NamedEntry("ACAD_GROUP"); }
        }

        public ObjectId MLeaderStyleDictionaryId
        {
            get { return NamedEntry("ACAD_MLEADERSTYLE"); }
        }

        public ObjectId ModelSpaceId
        {
            get
            {
                var bt = hdr.BlockTable.Peek() as SymbolTable;
                SymbolTableRecord ms = bt == null ? null : bt.Find(BlockTableRecord.ModelSpace);
                return ms == null ? ObjectId.Null : ms.ObjectId;
            }
        }

        /// <summary>The stand-in always works in model space.</summary>
        public ObjectId CurrentSpaceId
        {
            get { return ModelSpaceId; }
        }

        public ObjectId Clayer
        {
            get { return hdr.Clayer; }
            set { hdr.Clayer = value; }
        }

        public ObjectId Celtype
        {
            get { return hdr.Celtype; }
            set { hdr.Celtype = value; }
        }

        /// <summary>
        /// Only a getter is offered here, so the current text style stays Standard; AutoCAD's
        /// Database.Textstyle can also be set.
        /// </summary>
        public ObjectId Textstyle
        {
            get { return hdr.Textstyle; }
        }

        public Point3d Insbase
        {
            get { return hdr.Insbase; }
            set { hdr.Insbase = value; }
        }

        public Point3d Ucsorg
        {
            get { return hdr.Ucsorg; }
        }

        public SecurityParameters SecurityParameters
        {
            get { return new SecurityParameters(); }
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            ObjectId id;
            if (TryGetObjectId(objHandle, out id) || (createIfNotFound && objHandle.Value != 0))
            {
                return new ObjectId(this, objHandle.Value);
            }
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.UnknownHandle, "eUnknownHandle: " + objHandle);
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            bool found = objects.ContainsKey(handle.Value);
            id = found ? new ObjectId(this, handle.Value) : ObjectId.Null;
            return found;
        }

        /// <summary>
        /// Loads linetypes ("*" for all) from a .lin file: the path itself, or a file of that name next to the
        /// stand-in assembly or in the current folder (the stand-in ships acad.lin and acadiso.lin there).
        /// </summary>
        public void LoadLineTypeFile(string ltypeName, string filename)
        {
            // The file is looked for only as given, beside this assembly and in the current
            // folder, whereas AutoCAD searches its support file paths.
            var table = (LinetypeTable)hdr.LinetypeTable.Peek();
            string path = new[]
            {
                filename,
                Path.Combine(Path.GetDirectoryName(typeof(Database).Assembly.Location) ?? "", Path.GetFileName(filename)),
                Path.Combine(Directory.GetCurrentDirectory(), Path.GetFileName(filename)),
            }.FirstOrDefault(File.Exists);
            bool all = ltypeName == "*";
            if (path == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + filename);
            }
            bool found = false;
            LinetypeTableRecord current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("*", StringComparison.Ordinal))
                {
                    int comma = line.IndexOf(',');
                    string name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                    current = null;
                    if (all ? !table.Has(name) : name.Equals(ltypeName, StringComparison.OrdinalIgnoreCase))
                    {
                        current = new LinetypeTableRecord { name = name };
                        current.AsciiDescription = comma < 0 ? "" : line.Substring(comma + 1).Trim();
                    }
                }
                else if (current != null && line.StartsWith("A", StringComparison.OrdinalIgnoreCase))
                {
                    ParsePattern(current, line);
                    AddLinetype(table, current);
                    found = true;
                    current = null;
                }
            }
            if (!found && !all)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.UndefinedLineType, "eUndefinedLineType: " + ltypeName);
            }
        }

        private void AddLinetype(LinetypeTable table, LinetypeTableRecord record)
        {
            if (table.Has(record.name))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, "eDuplicateRecordName: " + record.name);
            }
            table.Attach(record);
        }

        /// <summary>"A,dash,dash,[shape or "text",style,S=..,R=..,X=..,Y=..],dash..." — an element in brackets belongs to the dash before it.</summary>
        private void ParsePattern(LinetypeTableRecord record, string line)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= line.Length; i++)
            {
                if (i == line.Length || (line[i] == ',' && depth == 0))
                {
                    parts.Add(line.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (line[i] == '[')
                {
                    depth++;
                }
                else if (line[i] == ']')
                {
                    depth--;
                }
            }
            foreach (string part in parts.Skip(1).Where(p => p.Length > 0))
            {
                if (!part.StartsWith("[", StringComparison.Ordinal))
                {
                    var dash = new LinetypeTableRecord.Dash { Length = Number(part) };
                    record.dashes.Add(dash);
                    continue;
                }
                if (record.dashes.Count == 0)
                {
                    continue;
                }
                LinetypeTableRecord.Dash d = record.dashes[record.dashes.Count - 1];
                string[] items = part.Trim('[', ']').Split(',').Select(s => s.Trim()).ToArray();
                if (items[0].StartsWith("\"", StringComparison.Ordinal))
                {
                    d.Text = items[0].Trim('"');
                    var styles = (SymbolTable)hdr.TextStyleTable.Peek();
                    SymbolTableRecord style = items.Length > 1 ? styles.Find(items[1]) : null;
                    d.Style = (style ?? styles.Find("Standard") ?? styles.Find("STANDARD"))?.ObjectId ?? ObjectId.Null;
                }
                double x = 0, y = 0;
                foreach (string item in items.Skip(2))
                {
                    int eq = item.IndexOf('=');
                    if (eq < 0)
                    {
                        continue;
                    }
                    string key = item.Substring(0, eq).Trim().ToUpperInvariant();
                    string value = item.Substring(eq + 1).Trim();
                    if (key == "S")
                    {
                        d.Scale = Number(value);
                    }
                    else if (key == "R" || key == "A" || key == "U")
                    {
                        string v = value.ToLowerInvariant();
                        d.Rotation = v.EndsWith("r") ? Number(v.TrimEnd('r'))
                            : v.EndsWith("g") ? Number(v.TrimEnd('g')) * Math.PI / 200 : Number(v.TrimEnd('d')) * Math.PI / 180;
                    }
                    else if (key == "X")
                    {
                        x = Number(value);
                    }
                    else if (key == "Y")
                    {
                        y = Number(value);
                    }
                }
                d.Offset = new Vector2d(x, y);
            }
            record.PatternLength = record.dashes.Sum(d => Math.Abs(d.Length));
        }

        private static double Number(string text)
        {
            double v;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        // ----- internal object table -----

        internal Transaction TopTx
        {
            get { return Transactions.Count == 0 ? null : Transactions[Transactions.Count - 1]; }
        }

        /// <summary>Every object of the drawing, erased ones included (a copy, safe to modify the drawing while iterating).</summary>
        internal List<DBObject> Objects
        {
            get { return objects.Values.ToList(); }
        }

        internal DBObject Lookup(long handle)
        {
            DBObject obj;
            return objects.TryGetValue(handle, out obj) ? obj : null;
        }

        internal bool HasRegApp(string name)
        {
            var table = hdr.RegAppTable.Peek() as SymbolTable;
            return table != null && table.Has(name);
        }

        private ObjectId NamedEntry(string key)
        {
            var nod = hdr.Nod.Peek() as DBDictionary;
            ObjectId id = nod == null ? ObjectId.Null : nod.Find(key);
            return id.IsErased ? ObjectId.Null : id;
        }

        /// <summary>
        /// Makes a new object resident: next handle, owner, open for write, registered with the top transaction;
        /// attach links the id into its owner before the object's OnAppended and the ObjectAppended event.
        /// </summary>
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId, Action<ObjectId> attach)
        {
            if (obj.db != null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            }
            Place(obj, seed++, ownerId);
            obj.ResetState(true);
            obj.openMode = 2;
            ObjectId id = obj.ObjectId;
            if (attach != null)
            {
                attach(id);
            }
            if (TopTx != null)
            {
                TopTx.AddNew(obj);
            }
            obj.OnAppended();
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return id;
        }

        private void Place(DBObject obj, long handle, ObjectId ownerId)
        {
            obj.db = this;
            obj.handle = handle;
            obj.ownerId = ownerId;
            objects[handle] = obj;
        }

        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased, Transaction tx)
        {
            if (id.IsNull)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            }
            DBObject obj = Lookup(id.Value);
            if (obj == null || (obj.erased && !openErased))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            }
            if (mode == OpenMode.ForWrite)
            {
                OpenForWrite(obj, tx);
            }
            else if (tx != null)
            {
                tx.Track(obj, false);
            }
            else if (obj.openMode == 0)
            {
                obj.openMode = 1;
            }
            return obj;
        }

        internal void OpenForWrite(DBObject obj, Transaction tx)
        {
            if (tx != null)
            {
                tx.Track(obj, true);
            }
            else
            {
                obj.openMode = 2;
                obj.modified = true;
            }
        }

        /// <summary>Records the state of an object in the top transaction before an internal change (for Abort).</summary>
        internal void Touch(DBObject obj)
        {
            if (TopTx != null && obj.db == this)
            {
                TopTx.Snapshot(obj);
            }
        }

        /// <summary>Erases or unerases an object and what it owns; fires ObjectErased.</summary>
        internal void SetErased(DBObject obj, bool erasing)
        {
            Touch(obj);
            obj.erased = erasing;
            foreach (ObjectId id in obj.OwnedIds().ToList())
            {
                DBObject owned = id.Database == this ? Lookup(id.Value) : null;
                if (owned != null && owned.erased != erasing)
                {
                    SetErased(owned, erasing);
                }
            }
            obj.OnErased(erasing);
            ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj));
        }

        /// <summary>Fires ObjectModified for a modified live object, then clears its modification flags.</summary>
        internal void FireModified(DBObject obj)
        {
            if (obj.modified && !obj.erased && Lookup(obj.handle) == obj)
            {
                ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
            }
            obj.modified = false;
            obj.modifiedXData = false;
        }

        /// <summary>Ends a transaction: a nested commit hands everything to the parent; Abort restores the snapshots.</summary>
        internal void EndTransaction(Transaction tx, bool commit)
        {
            Transactions.Remove(tx);
            Transaction parent = TopTx;
            if (!commit)
            {
                foreach (KeyValuePair<DBObject, DBObject> s in tx.Snapshots)
                {
                    s.Key.CopyFieldsFrom(s.Value);
                }
                foreach (DBObject o in tx.NewObjects)
                {
                    objects.Remove(o.handle);
                    o.erased = true;
                }
            }
            if (parent != null)
            {
                if (commit)
                {
                    parent.Merge(tx);
                    return;
                }
                foreach (DBObject o in tx.Writes.Where(w => w.writer == tx))
                {
                    o.writer = parent.Holds(o) ? parent : null;
                    if (o.writer == null)
                    {
                        o.ResetState(false);
                        o.openMode = parent.Opened.Contains(o) ? 1 : 0;
                    }
                }
                return;
            }
            foreach (DBObject o in tx.Opened)
            {
                o.openMode = 0;
                o.writer = null;
            }
            foreach (DBObject o in tx.Writes)
            {
                if (commit)
                {
                    FireModified(o);
                }
                else
                {
                    o.ResetState(false);
                }
            }
        }

        private void BuildDefaultDrawing()
        {
            var bt = new BlockTable();
            var lt = new LayerTable();
            var ts = new TextStyleTable();
            var ltt = new LinetypeTable();
            var vt = new ViewTable();
            var ra = new RegAppTable();
            var ds = new DimStyleTable();
            var nod = new DBDictionary();
            hdr.BlockTable = Root(0x1, bt);
            hdr.LayerTable = Root(0x2, lt);
            hdr.TextStyleTable = Root(0x3, ts);
            hdr.LinetypeTable = Root(0x5, ltt);
            hdr.ViewTable = Root(0x6, vt);
            hdr.RegAppTable = Root(0x9, ra);
            hdr.DimStyleTable = Root(0xA, ds);
            hdr.Nod = Root(0xC, nod);
            Entry(nod, 0xD, "ACAD_GROUP", new DBDictionary());
            var mls = new DBDictionary();
            Entry(nod, 0xE, "ACAD_MLEADERSTYLE", mls);
            hdr.Clayer = Record(lt, 0x10, new LayerTableRecord { name = "0", linetype = new ObjectId(this, 0x16) });
            hdr.Textstyle = Record(ts, 0x11, new TextStyleTableRecord { name = "Standard" });
            Record(ra, 0x12, new RegAppTableRecord { name = "ACAD" });
            Record(ltt, 0x14, new LinetypeTableRecord { name = "ByBlock" });
            hdr.Celtype = Record(ltt, 0x15, new LinetypeTableRecord { name = "ByLayer" });
            var continuous = new LinetypeTableRecord { name = "Continuous" };
            continuous.AsciiDescription = "Solid line";
            Record(ltt, 0x16, continuous);
            var standard = new DimStyleTableRecord { name = "Standard" };
            standard.Dimtxsty = hdr.Textstyle;
            Record(ds, 0x17, standard);
            Entry(mls, 0x18, "Standard", new MLeaderStyle());
            Record(bt, 0x1B, new BlockTableRecord { name = BlockTableRecord.PaperSpace });
            Record(bt, 0x1F, new BlockTableRecord { name = BlockTableRecord.ModelSpace });
            seed = 0x20;
        }

        private ObjectId Root(long handle, DBObject obj)
        {
            Place(obj, handle, ObjectId.Null);
            return obj.ObjectId;
        }

        private ObjectId Record(SymbolTable table, long handle, SymbolTableRecord record)
        {
            Place(record, handle, table.ObjectId);
            table.records.Add(record.ObjectId);
            return record.ObjectId;
        }

        private void Entry(DBDictionary dict, long handle, string key, DBObject value)
        {
            Place(value, handle, dict.ObjectId);
            dict.Put(key, value.ObjectId);
        }
    }

    /// <summary>Password and signing settings of a saved drawing (unused by the stand-in).</summary>
    [Serializable]
    public struct SecurityParameters
    {
    }

    /// <summary>
    /// A unit of work on a database: remembers the objects it opened; Commit fires ObjectModified for those it
    /// opened for write, Abort (or Dispose without Commit) restores them and removes the objects it created.
    /// </summary>
    public class Transaction : RXObject
    {
        private readonly Database db;
        private bool ended;
        internal readonly HashSet<DBObject> Opened = new HashSet<DBObject>();
        internal readonly List<DBObject> Writes = new List<DBObject>();
        internal readonly HashSet<DBObject> NewObjects = new HashSet<DBObject>();
        internal readonly Dictionary<DBObject, DBObject> Snapshots = new Dictionary<DBObject, DBObject>();
        private readonly HashSet<DBObject> writeSet = new HashSet<DBObject>();

        internal Transaction(Database database)
        {
            db = database;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return GetObject(id, mode, openErased, false);
        }

        /// <summary>
        /// forceOpenOnLockedLayer is ignored and layer locks are never checked, so opening for
        /// write always succeeds here; AutoCAD refuses to open an entity on a locked layer for
        /// write unless this flag is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            Database owner = id.Database ?? db;
            return owner.Open(id, mode, openErased, owner == db ? this : owner.TopTx);
        }

        /// <summary>
        /// Passing add as false does nothing in this stub, whereas in AutoCAD it takes the object
        /// back out of the transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj != null && obj.db == db && obj.writer == null)
            {
                AddNew(obj);
            }
        }

        public void Commit()
        {
            if (!ended)
            {
                ended = true;
                db.EndTransaction(this, true);
            }
        }

        public void Abort()
        {
            if (!ended)
            {
                ended = true;
                db.EndTransaction(this, false);
            }
        }

        public override void Dispose()
        {
            Abort();
            base.Dispose();
        }

        internal void Track(DBObject obj, bool write)
        {
            Opened.Add(obj);
            if (write)
            {
                Snapshot(obj);
                if (writeSet.Add(obj))
                {
                    Writes.Add(obj);
                }
                obj.writer = this;
                obj.openMode = 2;
                obj.modified = true;
            }
            else if (obj.writer == null)
            {
                obj.openMode = 1;
            }
        }

        internal void AddNew(DBObject obj)
        {
            NewObjects.Add(obj);
            Track(obj, true);
        }

        internal void Snapshot(DBObject obj)
        {
            if (!NewObjects.Contains(obj) && !Snapshots.ContainsKey(obj))
            {
                Snapshots[obj] = IdContext.Copy(obj);
            }
        }

        internal bool Holds(DBObject obj)
        {
            return writeSet.Contains(obj);
        }

        /// <summary>Takes over what a committed nested transaction opened, created and recorded.</summary>
        internal void Merge(Transaction child)
        {
            foreach (DBObject o in child.NewObjects)
            {
                NewObjects.Add(o);
            }
            foreach (KeyValuePair<DBObject, DBObject> s in child.Snapshots)
            {
                if (!NewObjects.Contains(s.Key) && !Snapshots.ContainsKey(s.Key))
                {
                    Snapshots[s.Key] = s.Value;
                }
            }
            foreach (DBObject o in child.Opened)
            {
                Opened.Add(o);
            }
            foreach (DBObject o in child.Writes)
            {
                if (writeSet.Add(o))
                {
                    Writes.Add(o);
                }
                o.writer = this;
            }
        }
    }

    /// <summary>Starts transactions on a database and opens objects through the top one.</summary>
    public class TransactionManager : RXObject
    {
        private readonly Database db;

        protected internal TransactionManager(Database database)
        {
            db = database;
        }

        public Transaction TopTransaction
        {
            get { return db.TopTx; }
        }

        public Transaction StartTransaction()
        {
            var tx = new Transaction(db);
            db.Transactions.Add(tx);
            return tx;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return GetObject(id, mode, openErased, false);
        }

        /// <summary>
        /// As in Transaction.GetObject, forceOpenOnLockedLayer is ignored and locked layers are not
        /// checked, unlike AutoCAD.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            Database owner = id.Database ?? db;
            return owner.Open(id, mode, openErased, owner.TopTx);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (db.TopTx != null)
            {
                db.TopTx.AddNewlyCreatedDBObject(obj, add);
            }
        }
    }
}
