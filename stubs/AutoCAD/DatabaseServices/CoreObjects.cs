// Stand-in for the AutoCAD .NET API: DBObject (open modes, XData, extension dictionary, erase), Xrecord, DBDictionary and Group.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Base of every database object. The database keeps the instance itself; open modes are a state of the
    /// instance. References to other objects are ObjectIds, so an object serialises on its own.
    /// </summary>
    [Serializable]
    public class DBObject : Drawable
    {
        [NonSerialized] internal Database db;
        internal long handle;
        internal ObjectId ownerId;
        internal bool erased;
        private ObjectId extensionDictionary;
        private List<TypedValue[]> xdata;
        private List<ObjectId> reactors;

        /// <summary>0 closed, 1 open for read, 2 open for write.</summary>
        [NonSerialized] internal int openMode;
        /// <summary>The active transaction that holds the object for write (null when none).</summary>
        [NonSerialized] internal Transaction writer;
        [NonSerialized] internal bool modified;
        [NonSerialized] internal bool modifiedXData;

        public Database Database
        {
            get { return db; }
        }

        public ObjectId ObjectId
        {
            get { return db == null ? ObjectId.Null : new ObjectId(db, handle); }
        }

        public ObjectId Id
        {
            get { return ObjectId; }
        }

        public Handle Handle
        {
            get { return new Handle(handle); }
        }

        public ObjectId OwnerId
        {
            get { return ownerId; }
        }

        public bool IsErased
        {
            get { return erased; }
        }

        public bool IsWriteEnabled
        {
            get { return db == null || openMode == 2; }
        }

        public bool IsModified
        {
            get { return modified; }
        }

        public bool IsModifiedXData
        {
            get { return modifiedXData; }
        }

        /// <summary>
        /// Always false in this stub, unlike AutoCAD, where it is true while the object is being
        /// closed by a cancelled open or an aborted transaction.
        /// </summary>
        public bool IsCancelling
        {
            get { return false; }
        }

        public ObjectId ExtensionDictionary
        {
            get { return extensionDictionary; }
        }

        public RXClass GetRXClass()
        {
            return RXClass.For(GetType());
        }

        public void UpgradeOpen()
        {
            if (db != null)
            {
                db.OpenForWrite(this, db.TopTx);
            }
        }

        public void DowngradeOpen()
        {
            if (db == null || openMode != 2)
            {
                return;
            }
            openMode = 1;
            if (writer == null)
            {
                db.FireModified(this);
            }
        }

        public void Erase()
        {
            Erase(true);
        }

        public void Erase(bool erasing)
        {
            if (db == null)
            {
                erased = erasing;
                return;
            }
            AssertWriteEnabled();
            if (erased != erasing)
            {
                db.SetErased(this, erasing);
            }
        }

        public ResultBuffer XData
        {
            get
            {
                if (xdata == null || xdata.Count == 0)
                {
                    return null;
                }
                return new ResultBuffer(xdata.SelectMany(a => a).ToArray());
            }
            set
            {
                AssertWriteEnabled();
                TypedValue[] items = value == null ? new TypedValue[0] : value.Stored();
                if (items.Length > 0 && items[0].TypeCode != (short)DxfCode.ExtendedDataRegAppName)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                }
                var groups = new List<List<TypedValue>>();
                foreach (TypedValue tv in items)
                {
                    if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        string app = Convert.ToString(tv.Value);
                        if (db != null && !db.HasRegApp(app))
                        {
                            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.RegappIdNotFound, "eRegappIdNotFound: " + app);
                        }
                        groups.Add(new List<TypedValue>());
                    }
                    groups[groups.Count - 1].Add(tv);
                }
                if (xdata == null)
                {
                    xdata = new List<TypedValue[]>();
                }
                foreach (List<TypedValue> g in groups)
                {
                    int i = xdata.FindIndex(a => AppOf(a).Equals(AppOf(g), StringComparison.OrdinalIgnoreCase));
                    if (g.Count == 1)
                    {
                        if (i >= 0)
                        {
                            xdata.RemoveAt(i);
                        }
                    }
                    else if (i >= 0)
                    {
                        xdata[i] = g.ToArray();
                    }
                    else
                    {
                        xdata.Add(g.ToArray());
                    }
                }
                modified = true;
                modifiedXData = true;
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            TypedValue[] a = xdata == null ? null
                : xdata.FirstOrDefault(x => AppOf(x).Equals(applicationName, StringComparison.OrdinalIgnoreCase));
            return a == null ? null : new ResultBuffer(a);
        }

        private static string AppOf(IList<TypedValue> group)
        {
            return Convert.ToString(group[0].Value) ?? "";
        }

        public void CreateExtensionDictionary()
        {
            if (db == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);
            }
            AssertWriteEnabled();
            if (!extensionDictionary.IsNull && !extensionDictionary.IsErased)
            {
                return;
            }
            db.AddObject(new DBDictionary(), ObjectId, id => extensionDictionary = id);
        }

        public ObjectIdCollection GetPersistentReactorIds()
        {
            return new ObjectIdCollection(reactors == null ? new ObjectId[0] : reactors.ToArray());
        }

        /// <summary>A deep copy that is not database-resident (keeps XData, drops owner, reactors, dictionary).</summary>
        public override object Clone()
        {
            DBObject copy = IdContext.Copy(this);
            copy.handle = 0;
            copy.ownerId = ObjectId.Null;
            copy.extensionDictionary = ObjectId.Null;
            copy.reactors = null;
            copy.erased = false;
            return copy;
        }

        /// <summary>Disposing a resident object opened outside any transaction closes it.</summary>
        public override void Dispose()
        {
            if (db == null)
            {
                base.Dispose();
            }
            else if (writer == null && openMode != 0)
            {
                bool wasWrite = openMode == 2;
                openMode = 0;
                if (wasWrite)
                {
                    db.FireModified(this);
                }
            }
        }

        /// <summary>Throws NotOpenForWrite when the object is resident and not open for write.</summary>
        protected internal void AssertWriteEnabled()
        {
            if (db != null && openMode != 2)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
        }

        /// <summary>Objects this object owns: cloned, erased and saved with it.</summary>
        protected internal virtual IEnumerable<ObjectId> OwnedIds()
        {
            if (!extensionDictionary.IsNull)
            {
                yield return extensionDictionary;
            }
        }

        /// <summary>Called once the object was made resident by an append (not by reading or cloning).</summary>
        protected internal virtual void OnAppended()
        {
        }

        /// <summary>Called after the object was erased or unerased.</summary>
        protected internal virtual void OnErased(bool erasing)
        {
        }

        internal void LinkReactor(ObjectId id, bool add)
        {
            if (db != null)
            {
                db.Touch(this);
            }
            if (add && (reactors == null || !reactors.Contains(id)))
            {
                (reactors = reactors ?? new List<ObjectId>()).Add(id);
            }
            else if (!add && reactors != null)
            {
                reactors.Remove(id);
            }
        }

        /// <summary>Names of the applications that have XData on this object.</summary>
        internal IEnumerable<string> XDataApps()
        {
            return xdata == null ? Enumerable.Empty<string>() : xdata.Select(a => AppOf(a)).ToList();
        }

        internal void DropNullReactors()
        {
            if (reactors != null)
            {
                reactors.RemoveAll(r => r.IsNull);
            }
        }

        /// <summary>Copies every serialised field of a same-typed object into this one.</summary>
        internal void CopyFieldsFrom(DBObject source)
        {
            MemberInfo[] members = FormatterServices.GetSerializableMembers(GetType());
            FormatterServices.PopulateObjectMembers(this, members, FormatterServices.GetObjectData(source, members));
        }

        internal void ResetState(bool isNewObject)
        {
            openMode = 0;
            writer = null;
            modified = isNewObject;
            modifiedXData = false;
        }
    }

    /// <summary>Object holding a list of TypedValues.</summary>
    [Serializable]
    public class Xrecord : DBObject
    {
        private TypedValue[] data;

        public ResultBuffer Data
        {
            get { return data == null ? null : new ResultBuffer(data); }
            set
            {
                AssertWriteEnabled();
                data = value == null ? null : value.Stored();
            }
        }
    }

    /// <summary>Dictionary entry: key and object id.</summary>
    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public ObjectId Value { get; private set; }
    }

    /// <summary>Dictionary of owned objects by case-insensitive key, kept in key order.</summary>
    [Serializable]
    public class DBDictionary : DBObject
    {
        private readonly List<string> keys = new List<string>();
        private readonly List<ObjectId> values = new List<ObjectId>();

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            AssertWriteEnabled();
            if (db == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);
            }
            if (string.IsNullOrEmpty(searchKey) || newValue == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            }
            if (searchKey == "*")
            {
                int n = 1;
                while (IndexOf("*A" + n) >= 0)
                {
                    n++;
                }
                searchKey = "*A" + n;
            }
            if (newValue.db == null)
            {
                return db.AddObject(newValue, ObjectId, id => Put(searchKey, id));
            }
            if (newValue.db != db)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WrongDatabase);
            }
            db.Touch(newValue);
            newValue.ownerId = ObjectId;
            Put(searchKey, newValue.ObjectId);
            return newValue.ObjectId;
        }

        public ObjectId GetAt(string entryName)
        {
            int i = IndexOf(entryName);
            if (i < 0 || values[i].IsErased)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + entryName);
            }
            return values[i];
        }

        public bool Contains(string entryName)
        {
            int i = IndexOf(entryName);
            return i >= 0 && !values[i].IsErased;
        }

        public ObjectId Remove(string key)
        {
            AssertWriteEnabled();
            int i = IndexOf(key);
            if (i < 0)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "eKeyNotFound: " + key);
            }
            ObjectId id = values[i];
            keys.RemoveAt(i);
            values.RemoveAt(i);
            return id;
        }

        public DbDictionaryEnumerator GetEnumerator()
        {
            return new DbDictionaryEnumerator(Enumerable.Range(0, keys.Count).Select(i => new DBDictionaryEntry(keys[i], values[i])).ToList());
        }

        /// <summary>The key of an entry (null when the id is not in the dictionary).</summary>
        internal string KeyOf(ObjectId id)
        {
            int i = values.IndexOf(id);
            return i < 0 ? null : keys[i];
        }

        /// <summary>The entry of a key, erased or not (Null when absent).</summary>
        internal ObjectId Find(string key)
        {
            int i = IndexOf(key);
            return i < 0 ? ObjectId.Null : values[i];
        }

        /// <summary>Sets an entry without open checks (the value must already be owned by this dictionary).</summary>
        internal void Put(string key, ObjectId id)
        {
            int i = IndexOf(key);
            if (i >= 0)
            {
                DBObject old = values[i].Peek();
                values[i] = id;
                if (old != null && old.ObjectId != id && !old.erased)
                {
                    db.SetErased(old, true);
                }
                return;
            }
            int at = keys.FindIndex(k => string.Compare(k, key, StringComparison.OrdinalIgnoreCase) > 0);
            at = at < 0 ? keys.Count : at;
            keys.Insert(at, key);
            values.Insert(at, id);
        }

        private int IndexOf(string key)
        {
            return keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
        }

        protected internal override IEnumerable<ObjectId> OwnedIds()
        {
            return base.OwnedIds().Concat(values);
        }
    }

    /// <summary>Enumerates the live entries of a DBDictionary as it was when enumeration started.</summary>
    public class DbDictionaryEnumerator : IDisposable
    {
        private readonly List<DBDictionaryEntry> entries;
        private int index = -1;

        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries)
        {
            this.entries = entries;
        }

        public DBDictionaryEntry Current
        {
            get { return entries[index]; }
        }

        public bool MoveNext()
        {
            do
            {
                index++;
            }
            while (index < entries.Count && entries[index].Value.IsErased);
            return index < entries.Count;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Named set of entities, kept in the ACAD_GROUP dictionary. A resident group is a persistent reactor of
    /// each of its entities.
    /// </summary>
    [Serializable]
    public class Group : DBObject
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        private string description = "";
        private bool selectable = true;

        public Group(string description, bool selectable)
        {
            this.description = description ?? "";
            this.selectable = selectable;
        }

        public string Name
        {
            get
            {
                var dict = ownerId.Peek() as DBDictionary;
                return (dict == null ? null : dict.KeyOf(ObjectId)) ?? "";
            }
        }

        public string Description
        {
            get { return description; }
        }

        public bool Selectable
        {
            get { return selectable; }
            set { AssertWriteEnabled(); selectable = value; }
        }

        public bool IsAnonymous
        {
            get { return Name.StartsWith("*", StringComparison.Ordinal); }
        }

        public int NumEntities
        {
            get { return GetAllEntityIds().Length; }
        }

        public void Append(ObjectId id)
        {
            AssertWriteEnabled();
            if (!ids.Contains(id))
            {
                ids.Add(id);
                Link(id, true);
            }
        }

        public void Remove(ObjectId id)
        {
            AssertWriteEnabled();
            if (ids.Remove(id))
            {
                Link(id, false);
            }
        }

        public ObjectId[] GetAllEntityIds()
        {
            return ids.Where(i => !i.IsErased).ToArray();
        }

        private void Link(ObjectId id, bool add)
        {
            DBObject member = id.Peek();
            if (db != null && !erased && member != null)
            {
                member.LinkReactor(ObjectId, add);
            }
        }

        protected internal override void OnAppended()
        {
            ids.ForEach(i => Link(i, true));
        }

        protected internal override void OnErased(bool erasing)
        {
            foreach (ObjectId i in ids)
            {
                DBObject member = i.Peek();
                if (member != null)
                {
                    member.LinkReactor(ObjectId, !erasing);
                }
            }
        }
    }
}
