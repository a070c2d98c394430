// Stand-in for the AutoCAD .NET API: drawing files (the stand-in's own format) and copying between databases (Insert, Wblock, WblockCloneObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// File format: a text line identifying the stand-in, then a BinaryFormatter image of the header, the handle
    /// seed and every live object, ObjectIds written as handles. Reading gives back the same handles.
    /// </summary>
    public partial class Database
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("AutoCAD.Stub drawing 1\n");

        [Serializable]
        private sealed class Image
        {
            internal Header Header;
            internal long Seed;
            internal List<DBObject> Objects;
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            SaveAs(fileName, false, version, new SecurityParameters());
        }

        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, SecurityParameters security)
        {
            byte[] data = IdContext.ForDatabase(null, null).Save(TakeImage());
            if (bBakAndRename && File.Exists(fileName))
            {
                File.Copy(fileName, Path.ChangeExtension(fileName, ".bak"), true);
            }
            // The output is the stub's own serialised format, not a DWG file, so the version and
            // security arguments have no effect here, whereas AutoCAD writes a DWG of the
            // requested version with the given security settings.
            using (FileStream fs = File.Create(fileName))
            {
                fs.Write(Magic, 0, Magic.Length);
                fs.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Only files written by this stub's SaveAs can be read: a real DWG fails the header check
        /// with eBadDwgHeader, and allowCPConversion and password are ignored, whereas AutoCAD
        /// reads DWG files and uses the password to open encrypted drawings.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
            }
            byte[] all;
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, mode | FileShare.Read))
            using (var ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                all = ms.ToArray();
            }
            if (all.Length < Magic.Length || !all.Take(Magic.Length).SequenceEqual(Magic))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDwgHeader, "eBadDwgHeader: " + fileName);
            }
            var image = (Image)IdContext.ForDatabase(this, null).Load(all.Skip(Magic.Length).ToArray());
            LoadImage(image);
        }

        /// <summary>The file was read completely; nothing stays open.</summary>
        public void CloseInput(bool closeFile)
        {
        }

        /// <summary>A new drawing holding copies of the given objects in its model space, with that base point.</summary>
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            var result = new Database(true, true);
            new Cloner(this, result, DuplicateRecordCloning.Ignore, null).Run(outObjIds.Cast<ObjectId>(), result.ModelSpaceId);
            result.Insbase = basePoint;
            return result;
        }

        /// <summary>Defines (or redefines) a block from the model space of another drawing; returns its id.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // The preserveSourceDatabase argument is ignored and the source drawing is only read,
            // whereas AutoCAD takes it into account when deciding whether the source database is
            // kept intact.
            var source = dataBase.ModelSpaceId.Peek() as BlockTableRecord;
            var table = hdr.BlockTable.Peek() as BlockTable;
            if (source == null || table == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);
            }
            var block = table.Find(blockName) as BlockTableRecord;
            if (block == null)
            {
                block = new BlockTableRecord { name = blockName };
                table.Attach(block);
            }
            else
            {
                Touch(block);
                block.Clear();
            }
            block.origin = dataBase.Insbase;
            var ids = new List<ObjectId>();
            foreach (ObjectId id in source)
            {
                ids.Add(id);
            }
            new Cloner(dataBase, this, DuplicateRecordCloning.Ignore, null).Run(ids, block.ObjectId);
            return block.ObjectId;
        }

        /// <summary>Deep-copies objects of this drawing into the owner (block, table or dictionary) of another one.</summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mappingObject, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // The deferTranslation argument is ignored: every reference is translated before this
            // returns, whereas AutoCAD leaves references untranslated when it is true.
            if (id.Database == null)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            }
            new Cloner(this, id.Database, cloning, mappingObject).Run(identifiers.Cast<ObjectId>(), id);
        }

        private Image TakeImage()
        {
            return new Image { Header = hdr, Seed = seed, Objects = objects.Values.Where(o => !o.erased).ToList() };
        }

        private void LoadImage(Image image)
        {
            objects = new Dictionary<long, DBObject>();
            foreach (DBObject o in image.Objects)
            {
                Place(o, o.handle, o.ownerId);
                o.ResetState(false);
            }
            hdr = image.Header;
            seed = image.Seed;
        }

        private SymbolTable TableLike(SymbolTable other)
        {
            return new[] { hdr.BlockTable, hdr.LayerTable, hdr.LinetypeTable, hdr.TextStyleTable, hdr.DimStyleTable, hdr.RegAppTable, hdr.ViewTable }
                .Select(i => i.Peek() as SymbolTable).FirstOrDefault(t => t != null && t.GetType() == other.GetType());
        }

        /// <summary>
        /// Deep clone from one database into another. The objects asked for and everything they own get new
        /// handles; other references are mapped: symbol-table records by name (cloned when the destination lacks
        /// them; a record asked for is overwritten when cloning is Replace), tables and named-dictionary entries
        /// to the destination's, anything else to Null.
        /// </summary>
        private sealed class Cloner
        {
            private readonly Database src;
            private readonly Database dst;
            private readonly DuplicateRecordCloning cloning;
            private readonly IdMapping mapping;
            private readonly Dictionary<long, long> map = new Dictionary<long, long>();
            private readonly List<Plan> plans = new List<Plan>();
            private readonly Queue<Plan> work = new Queue<Plan>();

            private sealed class Plan
            {
                internal DBObject Source;
                internal long Target;
                internal ObjectId Owner;
                internal Action<ObjectId> Attach;
                internal DBObject Replaces;
                internal byte[] Data;
            }

            internal Cloner(Database src, Database dst, DuplicateRecordCloning cloning, IdMapping mapping)
            {
                this.src = src;
                this.dst = dst;
                this.cloning = cloning;
                this.mapping = mapping;
            }

            internal void Run(IEnumerable<ObjectId> ids, ObjectId ownerId)
            {
                DBObject owner = ownerId.Peek();
                foreach (ObjectId id in ids)
                {
                    Primary(id, owner);
                }
                while (work.Count > 0)
                {
                    Process(work.Dequeue());
                }
                var created = new List<DBObject>();
                foreach (Plan p in plans)
                {
                    var obj = (DBObject)IdContext.ForDatabase(dst, Translate).Load(p.Data);
                    obj.handle = p.Target;
                    obj.erased = false;
                    obj.DropNullReactors();
                    if (p.Owner.Database == dst)
                    {
                        obj.ownerId = p.Owner;
                    }
                    if (p.Replaces != null)
                    {
                        dst.Touch(p.Replaces);
                        var block = p.Replaces as BlockTableRecord;
                        if (block != null)
                        {
                            block.Clear();
                        }
                        p.Replaces.CopyFieldsFrom(obj);
                        continue;
                    }
                    dst.Place(obj, p.Target, obj.ownerId);
                    obj.ResetState(true);
                    if (p.Attach != null)
                    {
                        p.Attach(obj.ObjectId);
                    }
                    if (dst.TopTx != null)
                    {
                        dst.TopTx.NewObjects.Add(obj);
                    }
                    created.Add(obj);
                }
                if (mapping != null)
                {
                    foreach (KeyValuePair<long, long> m in map.Where(m => m.Value != 0))
                    {
                        mapping.Pairs[new ObjectId(src, m.Key)] = new ObjectId(dst, m.Value);
                    }
                }
                foreach (DBObject obj in created)
                {
                    dst.ObjectAppended?.Invoke(dst, new ObjectEventArgs(obj));
                    if (obj.writer == null)
                    {
                        obj.ResetState(false);
                    }
                }
            }

            private long Translate(long handle)
            {
                long h;
                return map.TryGetValue(handle, out h) ? h : 0;
            }

            private void Primary(ObjectId id, DBObject owner)
            {
                DBObject s = id.Database == src ? id.Peek() : null;
                if (s == null || s.erased || map.ContainsKey(s.handle) || owner == null)
                {
                    return;
                }
                var record = s as SymbolTableRecord;
                var table = owner as SymbolTable;
                var block = owner as BlockTableRecord;
                var dict = owner as DBDictionary;
                if (record != null && table != null)
                {
                    SymbolTableRecord existing = table.Find(record.name);
                    if (existing == null)
                    {
                        Add(s, dst.seed++, owner.ObjectId, i => { dst.Touch(table); table.records.Add(i); }, null);
                    }
                    else if (cloning == DuplicateRecordCloning.Replace)
                    {
                        Add(s, existing.handle, owner.ObjectId, null, existing);
                    }
                    else
                    {
                        map[s.handle] = existing.handle;
                    }
                }
                else if (block != null)
                {
                    Add(s, dst.seed++, owner.ObjectId, i => { dst.Touch(block); block.Link(i); }, null);
                }
                else if (dict != null)
                {
                    var sourceDict = s.ownerId.Peek() as DBDictionary;
                    string key = (sourceDict == null ? null : sourceDict.KeyOf(s.ObjectId)) ?? "*";
                    Add(s, dst.seed++, owner.ObjectId, i => { dst.Touch(dict); dict.Put(key == "*" ? "*A" + i.Value : key, i); }, null);
                }
                else
                {
                    Add(s, dst.seed++, owner.ObjectId, null, null);
                }
            }

            private void Add(DBObject s, long target, ObjectId owner, Action<ObjectId> attach, DBObject replaces)
            {
                map[s.handle] = target;
                var p = new Plan { Source = s, Target = target, Owner = owner, Attach = attach, Replaces = replaces };
                plans.Add(p);
                work.Enqueue(p);
            }

            private void Process(Plan p)
            {
                foreach (ObjectId owned in p.Source.OwnedIds())
                {
                    DBObject o = owned.Database == src ? owned.Peek() : null;
                    if (owned.IsNull || map.ContainsKey(owned.Value))
                    {
                        continue;
                    }
                    if (o == null || o.erased)
                    {
                        // keeps the owner's list consistent: the id points nowhere, i.e. reads as erased
                        map[owned.Value] = dst.seed++;
                        continue;
                    }
                    Add(o, dst.seed++, ObjectId.Null, null, null);
                }
                IdContext c = IdContext.ForDatabase(null, null);
                c.Referenced = new HashSet<long>();
                p.Data = c.Save(p.Source);
                foreach (long h in c.Referenced.Where(h => !map.ContainsKey(h)))
                {
                    Resolve(h);
                }
                var entity = p.Source as Entity;
                if (entity != null)
                {
                    ByName(src.hdr.LayerTable, entity.Layer);
                    ByName(src.hdr.LinetypeTable, entity.Linetype);
                }
                foreach (string app in p.Source.XDataApps())
                {
                    ByName(src.hdr.RegAppTable, app);
                }
            }

            private void ByName(ObjectId tableId, string name)
            {
                var table = tableId.Peek() as SymbolTable;
                SymbolTableRecord r = table == null || name == null ? null : table.Find(name);
                if (r != null && !map.ContainsKey(r.handle))
                {
                    Resolve(r.handle);
                }
            }

            private void Resolve(long handle)
            {
                DBObject o = src.Lookup(handle);
                map[handle] = 0;
                var srcNod = src.hdr.Nod.Peek() as DBDictionary;
                var dstNod = dst.hdr.Nod.Peek() as DBDictionary;
                if (o == null || o.erased)
                {
                    return;
                }
                var table = o as SymbolTable;
                if (table != null)
                {
                    SymbolTable t = dst.TableLike(table);
                    map[handle] = t == null ? 0 : t.handle;
                    return;
                }
                if (o == srcNod)
                {
                    map[handle] = dstNod == null ? 0 : dstNod.handle;
                    return;
                }
                var record = o as SymbolTableRecord;
                var owner = o.ownerId.Peek();
                if (record != null && owner is SymbolTable)
                {
                    SymbolTable t = dst.TableLike((SymbolTable)owner);
                    SymbolTableRecord existing = t == null ? null : t.Find(record.name);
                    if (existing != null)
                    {
                        map[handle] = existing.handle;
                    }
                    else if (t != null)
                    {
                        Add(o, dst.seed++, t.ObjectId, i => { dst.Touch(t); t.records.Add(i); }, null);
                    }
                    return;
                }
                var ownerDict = owner as DBDictionary;
                if (ownerDict == null || o is Group || srcNod == null || dstNod == null)
                {
                    return;
                }
                if (ownerDict == srcNod)
                {
                    ObjectId same = dstNod.Find(srcNod.KeyOf(o.ObjectId));
                    map[handle] = same.IsErased ? 0 : same.Value;
                    return;
                }
                string outerKey = ownerDict.ownerId.Peek() == srcNod ? srcNod.KeyOf(ownerDict.ObjectId) : null;
                var target = outerKey == null ? null : dstNod.Find(outerKey).Peek() as DBDictionary;
                if (target != null)
                {
                    string key = ownerDict.KeyOf(o.ObjectId);
                    ObjectId existing = target.Find(key);
                    if (!existing.IsNull && !existing.IsErased)
                    {
                        map[handle] = existing.Value;
                    }
                    else
                    {
                        Add(o, dst.seed++, target.ObjectId, i => { dst.Touch(target); target.Put(key, i); }, null);
                    }
                }
            }
        }
    }
}
