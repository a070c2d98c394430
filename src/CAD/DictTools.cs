/*
 * Stores and reads string values as Xrecords, either in an object's extension dictionary or in a
 * given dictionary, inside an AutoCAD drawing database. The add path opens the owner, creates its
 * extension dictionary if it has none, and adds an Xrecord under a key only when that key is
 * absent. Read paths return either the whole TypedValueList or the first value as a string. The
 * edit methods read all keys first, remove an existing entry, then call AddXrecord, so an edit is
 * always a delete followed by a fresh insert. Methods that call ObjectId.GetObject without opening
 * their own transaction need the caller to have a top transaction running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using ZenleVio.CAD.Core;

namespace ZenleVio.CAD
{
    public static class DictTools
    {
        /// <summary>
        /// 在指定id的对象上,添加xrecord.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="searchKey"></param>
        /// <param name="values"></param>
        /// <returns>记录objectID</returns>
        public static ObjectId AddXrecord(this ObjectId id, string searchKey, TypedValueList values)
        {// 添加xrecord资料
            // GetObject on the ObjectId uses the top transaction, so a caller must already have
            // one open, or this call fails.
            DBObject e = id.GetObject(OpenMode.ForRead);
            ObjectId oriExtDictId = e.ExtensionDictionary;

            DBDictionary extDict;
            bool hasKey;
            Xrecord xrc;

            // The extension dictionary is created on demand; the object is opened for write only
            // for this step and then returned to read mode.
            if (oriExtDictId.IsNull)
            {
                e.UpgradeOpen();
                e.CreateExtensionDictionary();
                e.DowngradeOpen();
            }
            // Read again because the id taken before creation was Null.
            oriExtDictId = e.ExtensionDictionary;

            extDict = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForRead);
            hasKey = extDict.Contains(searchKey);

            // An existing key is left untouched and Null is returned, so callers that want to
            // replace a value must remove the entry first, as the edit methods do.
            if (hasKey)
            {
                return ObjectId.Null;
            }
            else
            {
                xrc = new Xrecord();
                xrc.Data = values;
                // SetAt needs the dictionary open for write; it gives the new Xrecord its
                // ObjectId, which is returned once the Xrecord has been added to the transaction.
                extDict.UpgradeOpen();
                // 保存到扩展字典
                ObjectId xrecId = extDict.SetAt(searchKey, xrc);
                // Registers the new Xrecord with the transaction so it is committed or discarded
                // with it; the object's own Database supplies the transaction manager.
                id.Database.TransactionManager.AddNewlyCreatedDBObject(xrc, true);
                extDict.DowngradeOpen();
                return xrecId;
            }
        }


        /// <summary>
        /// 在指定id的对象上,获取xrecord.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="searchKey"></param>
        /// <returns>list</returns>
        public static TypedValueList GetXrecord(this ObjectId id, string searchKey)
        {
            // Returns the full Data list of the Xrecord under searchKey, or null when the object
            // has no extension dictionary or the key is missing; needs a caller's transaction.
            DBObject e = id.GetObject(OpenMode.ForRead);
            ObjectId oriExtDictId = e.ExtensionDictionary;

            if (oriExtDictId.IsNull)
            {
                return null;
            }


            DBDictionary dbdict = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForRead);
            bool hasKey = dbdict.Contains(searchKey);

            if (hasKey)
            {
                ObjectId xrecordId = dbdict.GetAt(searchKey);
                Xrecord xrc = (Xrecord)xrecordId.GetObject(OpenMode.ForRead);

               TypedValueList values = xrc.Data;

                return values;
            }
            return null;
        }

        /// <summary>
        /// 在指定id的对象上,获取xrecord里第一个数据.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="searchKey"></param>
        /// <returns>string</returns>
        public static string GetXrecord_value(this ObjectId id, string searchKey)
        {
            // Same lookup as GetXrecord, but only the first TypedValue is converted with ToString,
            // so an Xrecord holding (Text, "A1") and (Int32, 5) yields "A1".
            DBObject e = id.GetObject(OpenMode.ForRead);
            ObjectId oriExtDictId = e.ExtensionDictionary;

            if (oriExtDictId.IsNull)
            {
                return null;
            }


            DBDictionary dbdict = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForRead);
            bool hasKey = dbdict.Contains(searchKey);

            if (hasKey)
            {
                ObjectId xrecordId = dbdict.GetAt(searchKey);
                Xrecord xrc = (Xrecord)xrecordId.GetObject(OpenMode.ForRead);

                TypedValueList values = xrc.Data;
                // Index 0 is read without a count check, so an Xrecord with empty data throws here
                // instead of returning null.
                TypedValue tv = values[0];
                string s = tv.Value.ToString();
                return s;
            }
            return null;
        }
        

        /// <summary>
        /// 在指定对象上,获取xrecord里第一个数据.
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="searchKey"></param>
        /// <returns>string</returns>
        public static string GetXrecord_value(this Entity ent, string searchKey)
        {
            // Forwards to the ObjectId overload through the entity's Id, so the same transaction
            // requirement applies.
            return ent.Id.GetXrecord_value(searchKey);
        }

        /// <summary>
        /// 在指定字典id上,获取其中所有xrecord.
        /// </summary>
        /// <param name="dictId"></param>
        /// <returns>xrecord里的字典</returns>
        public static Dictionary<string, string> GetXrecordForDictID(this ObjectId dictId)
        {
            // Unlike the methods above, this reads the entries of dictId itself rather than an
            // extension dictionary, and runs in its own transaction on the database from
            // BaseTools.CADDB.
            Dictionary<string, string> res = new Dictionary<string, string>();

            using (Transaction tran = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {

                    // Returning here leaves the using block without Commit, and the caller gets
                    // null rather than an empty dictionary.
                    if (dictId.IsNull) return null;
                    DBDictionary dbdict = (DBDictionary)dictId.GetObject(OpenMode.ForRead);

                    foreach (DBDictionaryEntry dbde in dbdict)
                    {
                        ObjectId xrecordId = dbde.Value;
                        string key = dbde.Key;

                        // Entries under these four keys are skipped, so only the remaining entries
                        // are cast to Xrecord and read.
                        if (key == "AcDbBlockRepresentation" || key == "ACAD_DIMASSOC" || key == "ACAD_FIELD" || key == "AcDbContextDataManager")
                        {

                        }
                        else
                        {
                            Xrecord xrc = (Xrecord)xrecordId.GetObject(OpenMode.ForRead);
                            TypedValueList values = xrc.Data;
                            // Each key maps to the string form of its first value; keys in a
                            // DBDictionary are unique, so Add does not meet a duplicate.
                            res.Add(key, values[0].Value.ToString());
                        }
                    }

                }
                catch (System.Exception e)
                {
                    // Any failure stops the loop, and res keeps what was added so far; if the
                    // third entry fails, the first two are still returned.
                    Console.WriteLine(e.Message);
                }
                // Commit runs after the catch, so it is reached on both the normal and the
                // exception path.
                tran.Commit();
            }
            return res;
        }

        /// <summary>
        /// 在指定字典id的对象上,获取xrecord里第一个数据（同GetXrecordByKey_value）
        /// </summary>
        public static string GetYCXrecordFromDict(this ObjectId dictId, string searchKey)
        {
            // Delegates directly; it shares the result and null cases of GetXrecordByKey_value.
            return GetXrecordByKey_value(dictId, searchKey);
        }

        /// <summary>
        /// 在指定字典id的对象上,获取xrecord里第一个数据.
        /// </summary>
        /// <param name="dictId"></param>
        /// <param name="searchKey"></param>
        /// <returns>string</returns>
        public static string GetXrecordByKey_value(this ObjectId dictId, string searchKey)
        {
            // Opens its own transaction on the working database, so the caller needs no
            // transaction; the GetObject calls below use it as the top transaction.
            Database workingDatabase = HostApplicationServices.WorkingDatabase;
            using (Transaction transaction = workingDatabase.TransactionManager.StartTransaction())
            {
                try
                {
                    // Null is returned for a null id, a missing key or any exception, so the
                    // caller cannot tell these cases apart.
                    if (dictId.IsNull) return null;
                    DBDictionary dbdict = (DBDictionary)dictId.GetObject(OpenMode.ForRead);

                    //查找目标对象XRECORD是否存在
                    if (!dbdict.Contains(searchKey)) return null;

                    ObjectId xrecordId = dbdict.GetAt(searchKey);
                    Xrecord xrc = (Xrecord)xrecordId.GetObject(OpenMode.ForRead);

                    TypedValueList values = xrc.Data;
                    TypedValue tv = values[0];
                    string s = tv.Value.ToString();
                    return s;
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }
                finally
                {
                    // The finally block commits on every path, including the early returns and the
                    // catch.
                    transaction.Commit();
                }
            }
        }
      


        /// <summary>
        /// 在指定id的对象上,获取字段
        /// </summary>
        /// <param name="id"></param>
        /// <returns>获取的字段</returns>
        public static Dictionary<string, string> GetXrecord(this ObjectId id)
        {
            // Reads every entry of the object's extension dictionary into key to first-value
            // pairs, skipping the same four keys as GetXrecordForDictID.
            Dictionary<string, string> res = new Dictionary<string, string>();
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {

                // A null id gives an empty dictionary, while an object without an extension
                // dictionary gives null; the edit methods rely on null to mean there is nothing to
                // remove yet.
                if (id == ObjectId.Null) return new Dictionary<string, string>();
                DBObject e = id.GetObject(OpenMode.ForRead);
                ObjectId extDictId = e.ExtensionDictionary;

                if (extDictId.IsNull) return null;

                DBDictionary dbdict = (DBDictionary)extDictId.GetObject(OpenMode.ForRead);
         

                foreach (DBDictionaryEntry dbde in dbdict)
                {
                    ObjectId xrecordId = dbde.Value;
                    string key = dbde.Key;

                    if (key == "AcDbBlockRepresentation" || key == "ACAD_DIMASSOC" || key == "ACAD_FIELD" || key == "AcDbContextDataManager")
                    {

                    }
                    else
                    {
                        Xrecord xrc = (Xrecord)xrecordId.GetObject(OpenMode.ForRead);
                        TypedValueList values = xrc.Data;
                        // Like the other readers, only values[0] is kept, so an Xrecord with
                        // several values loses all but its first.
                        res.Add(key, values[0].Value.ToString());
                    }
                }

                tran.Commit();
            }
            return res;
        }

        /// <summary>
        /// 在指定实体上,获取实体字段
        /// </summary>
        /// <param name="ent"></param>
        /// <returns>获取的字段</returns>
        public static Dictionary<string, string> GetXrecord(this Entity ent)
        {
            // Null or erased entities return null, the same result as an object with no extension
            // dictionary.
            if (ent == null || ent.IsErased) return null;

            return GetXrecord(ent.Id);
        }


      

        /// <summary>
        /// 在指定ID的实体上编辑字段
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void EditXrecord(this ObjectId objid, string key, string value)
        {
            // The empty dictionary created here is replaced at once by the result of GetXrecord.
            Dictionary<string, string> dicKeyAndValue = new Dictionary<string, string>();
            dicKeyAndValue = GetXrecord(objid);

            // Null means no extension dictionary yet; AddXrecord then creates it and stores value
            // as a single Text item.
            if (dicKeyAndValue == null)
            {
                TypedValueList values = new TypedValueList();
                values.Add(DxfCode.Text, value);

                AddXrecord(objid, key, values);
            }
            else
            {
                DBObject e = objid.GetObject(OpenMode.ForRead);

                // An existing key is removed first because AddXrecord refuses to overwrite; the
                // new Xrecord then gets a new ObjectId under the same key.
                if (dicKeyAndValue.ContainsKey(key))
                {
                    // These GetObject calls and the AddXrecord calls need a caller's transaction,
                    // since GetXrecord's own transaction has already ended.
                    ObjectId oriExtDictId = e.ExtensionDictionary;
                    DBDictionary dbdict = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForWrite);
                    dbdict.Remove(key);
                    dbdict.DowngradeOpen();

                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);

                    AddXrecord(e.Id, key, values);
                }
                else
                {

                    // A new key in an existing extension dictionary is added straight away, with
                    // nothing to remove.
                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);

                    AddXrecord(e.Id, key, values);
                }
            }
        }


        /// <summary>
        /// 添加一个字典
        /// </summary>
        /// <param name="db"></param>
        /// <param name="searchKey">字典名</param>
        /// <returns>生成的字典id,字典已存在时为空id</returns>
        public static ObjectId AddNamedDictionary(this Database db, string searchKey)
        {
            // Stays Null when the dictionary already exists or an exception occurs, so a Null
            // result does not tell the caller which case happened.
            ObjectId dictId = ObjectId.Null;

            try
            {
                ObjectId namedDictId = db.NamedObjectsDictionaryId;

                // Reads the named objects dictionary through the caller's transaction, which must
                // be active for this and for AddNewlyCreatedDBObject.
                DBDictionary dbNamed = (DBDictionary)namedDictId.GetObject(OpenMode.ForRead);
                bool hasDict;
                DBDictionary newDict;

                // 判断字典当中是否存在指定的字典，指定字典名称为searchKey. 如果存在返回true,否则返回false
                hasDict = dbNamed.Contains(searchKey);

                if (!hasDict)
                {
                    newDict = new DBDictionary();
                    dbNamed.UpgradeOpen();
                    // The named objects dictionary is opened for write only around SetAt and then
                    // returned to read mode.
                    dictId = dbNamed.SetAt(searchKey, newDict);
                    dbNamed.DowngradeOpen();

                    // The new dictionary is added to the transaction after SetAt has given it its
                    // id, so it is kept or discarded with that transaction.
                    db.TransactionManager.AddNewlyCreatedDBObject(newDict, true);
                }

            }
            catch (System.Exception ex)
            {
                // Failures are shown through CADUtilities.CADMsgBox and not rethrown.
                CADUtilities.CADMsgBox(ex.Message);
            }

            return dictId;
        }



        /// <summary>
        /// 在已打开的事务中，编辑xrecord
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="dbdict"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void edit_xrecord_single(Transaction trans, DBDictionary dbdict, string key, string value)
        {
            // Works on the extension dictionary of dbdict, not on the entries of dbdict itself, so
            // the key and value land beside the dictionary rather than inside it.
            Dictionary<string, string> dicKeyAndValue = new Dictionary<string, string>();
            // GetXrecord starts a nested transaction on the working database, so dbdict is
            // expected to belong to that database.
            dicKeyAndValue = GetXrecord(dbdict.Id);

            if (dicKeyAndValue == null)
            {
                TypedValueList values = new TypedValueList();
                values.Add(DxfCode.Text, value);

                AddXrecord(dbdict.Id, key, values);
            }
            else
            {
                // Same remove-then-add sequence as EditXrecord, applied to dbdict's extension
                // dictionary.
                if (dicKeyAndValue.ContainsKey(key))
                {
                    ObjectId oriExtDictId = dbdict.ExtensionDictionary;
                    DBDictionary dbdictEnt = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForWrite);
                    dbdictEnt.Remove(key);
                    dbdictEnt.DowngradeOpen();

                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);

                    AddXrecord(dbdict.Id, key, values);
                }
                else
                {
                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);

                    AddXrecord(dbdict.Id, key, values);
                }
            }

            return;
        }


        /// <summary>
        /// 在指定实体上编辑xrecord
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void edit_xrecord_single(Entity ent, string key, string value)
        {
            // Wraps the whole read, remove and add in one transaction that AddXrecord and
            // GetXrecord use, so no outer transaction is needed.
            Database db = HostApplicationServices.WorkingDatabase;
            Dictionary<string, string> dicKeyAndValue = new Dictionary<string, string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // GetXrecord opens a transaction nested inside tr, so its reads see the same
                // state.
                dicKeyAndValue = GetXrecord(ent.Id);

                if (dicKeyAndValue == null)
                {
                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);
                    // 保存到扩展字典
                    AddXrecord(ent.Id, key, values);

                }
                else
                {
                    if (dicKeyAndValue.ContainsKey(key))
                    {
                        // The entity's extension dictionary is opened for write only to remove the
                        // old entry, then returned to read mode before AddXrecord adopts it again.
                        ObjectId extDictId = ent.ExtensionDictionary;

                        DBDictionary dbdict = (DBDictionary)extDictId.GetObject(OpenMode.ForWrite);
                        dbdict.Remove(key);
                        dbdict.DowngradeOpen();

                        TypedValueList values = new TypedValueList();
                        values.Add(DxfCode.Text, value);

                        AddXrecord(ent.Id, key, values);
                    }
                    else
                    {
                        TypedValueList values = new TypedValueList();
                        values.Add(DxfCode.Text, value);

                        AddXrecord(ent.Id, key, values);
                    }
                }

                // Commit is reached only when no step throws; an exception leaves the using block
                // without committing, and the edit is undone.
                tr.Commit();
            }



            return;
        }

        /// <summary>
        /// 在指定ID的实体上编辑字段
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void edit_xrecord_single(ObjectId objid, string key, string value)
        {
            // GetXrecord runs before tr is started, in its own short transaction; the remove and
            // add below then run inside tr.
            Database db = HostApplicationServices.WorkingDatabase;
            Dictionary<string, string> dicKeyAndValue = new Dictionary<string, string>();
            dicKeyAndValue = GetXrecord(objid);
            Transaction tr = db.TransactionManager.StartTransaction();
            try
            {
                if (dicKeyAndValue == null)
                {
                    TypedValueList values = new TypedValueList();
                    values.Add(DxfCode.Text, value);
                    // 保存到扩展字典
                    AddXrecord(objid, key, values);
                }
                else
                {
                    // tr.GetObject is used directly here, while the calls below go through
                    // ObjectId.GetObject, which also resolves to tr as the top transaction.
                    DBObject e = tr.GetObject(objid, OpenMode.ForRead);

                    if (dicKeyAndValue.ContainsKey(key))
                    {
                        ObjectId oriExtDictId = e.ExtensionDictionary;

                        // Opened for write to remove the old entry; AddXrecord then upgrades it
                        // again to insert the replacement.
                        DBDictionary dbdict = (DBDictionary)oriExtDictId.GetObject(OpenMode.ForWrite);
                        dbdict.Remove(key);
                        dbdict.DowngradeOpen();

                        TypedValueList values = new TypedValueList();
                        values.Add(DxfCode.Text, value);

                        AddXrecord(e.Id, key, values);
                    }
                    else
                    {
                        TypedValueList values = new TypedValueList();
                        values.Add(DxfCode.Text, value);

                        AddXrecord(e.Id, key, values);
                    }
                }

                tr.Commit();
            }
            finally
            {
                // Dispose runs whether or not Commit was reached, so a failed edit is rolled back
                // instead of left open.
                tr.Dispose();
            }
        }

        /// <summary>
        /// 在指定命名字典上,获取指定key的字段
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dictionaryName"></param>
        /// <param name="key"></param>
        /// <returns>获取的字段</returns>
        public static string GetNamedDictionary_value(this Database db,string dictionaryName, string key)
        {
            // Needs a caller's transaction, because every GetObject here and in GetXrecord_value
            // uses the top transaction.
            string res=null;

            ObjectId namedDictId = db.NamedObjectsDictionaryId;
            DBDictionary namedDict = (DBDictionary)namedDictId.GetObject(OpenMode.ForRead);

            // GetAt is called without a Contains check, unlike the other lookups in this class.
            ObjectId dictId = namedDict.GetAt(dictionaryName);

            DBDictionary dictEnt = (DBDictionary)dictId.GetObject(OpenMode.ForRead);

            // GetXrecord_value reads the extension dictionary of the named dictionary, not its own
            // entries, and returns the first value of the Xrecord under key, or null.
            res = dictEnt.Id.GetXrecord_value(key);

            return res;
        }


       

    }
}
