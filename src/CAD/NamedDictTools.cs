/*
 * Stores and reads lists of typed values in the drawing database under two keys. A group entry in
 * the named objects dictionary owns an extension dictionary, which holds one Xrecord per property
 * name. GetValues follows that path read-only and returns null when the group or property is
 * absent. AddOrUpdateValues creates whatever is missing on the way, then overwrites or adds the
 * Xrecord. Both open objects through ObjectId.GetObject, and AddNewlyCreatedDBObject registers new
 * objects with the open transaction, so callers must run them inside one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD.Core;
using System;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 命名字典工具
    /// </summary>
    public static class NamedDictTools
    {
        /// <summary>
        /// 取得一组xrecord
        /// </summary>
        public static TypedValueList GetValues(string dictName, string propName)
        {
            var database = BaseTools.CADDB;
            var ndObj = database.NamedObjectsDictionaryId;

            // The root dictionary is opened for read only; lookups alone need no write access.
            var dict = (DBDictionary)ndObj.GetObject(OpenMode.ForRead);

            TypedValueList ret;
            if (!dict.Contains(dictName))
            {
                return null;
            }

            var id = dict.GetAt(dictName);
            // The property Xrecords live in the group object's extension dictionary, not in the
            // group dictionary itself.
            id = id.GetObject(OpenMode.ForRead).ExtensionDictionary;
            dict = (DBDictionary)id.GetObject(OpenMode.ForRead);
            // A property never saved in the group gives null too.
            if (!dict.Contains(propName))
            {
                return null;
            }
            id = dict.GetAt(propName); //使用属性名作为键

            var xrec = (Xrecord)id.GetObject(OpenMode.ForRead);

            // The Xrecord's ResultBuffer is turned into a TypedValueList by an explicit
            // conversion.
            ret = (TypedValueList)xrec.Data;

            return ret;
        }

        /// <summary>
        /// 保存一组相同属性的xrecord(如果名称存在就覆盖，不存在就新增)
        /// </summary>
        /// <param name="list"></param>
        public static void AddOrUpdateValues(string dictName, string propName, TypedValueList list)
        {
            var database = BaseTools.CADDB;

            //用户主要数据
            var ndObj = database.NamedObjectsDictionaryId;

            var dict = (DBDictionary)ndObj.GetObject(OpenMode.ForRead);
            ObjectId id;
            bool exists = dict.Contains(dictName);
            if (!exists)
            {
                //如果没有,就创建一个子字典
                var groupDict = new DBDictionary();
                // SetAt needs write access, so the dictionary is upgraded and then returned to
                // read mode.
                dict.UpgradeOpen(); //升级为写入
                dict.SetAt(dictName, groupDict);
                dict.DowngradeOpen(); //降级为读取
                // A new object must be added to the transaction, or it is not committed with the
                // database.
                database.TransactionManager.AddNewlyCreatedDBObject(groupDict, true); //添加到事务
            }

            id = dict.GetAt(dictName);
            var obj = id.GetObject(OpenMode.ForRead);
            id = obj.ExtensionDictionary;
            // An object has no extension dictionary until one is created, so its id is null here.
            if (id.IsNull)
            {
                //如果不存在就创建一个
                obj.UpgradeOpen(); //升级为写入
                obj.CreateExtensionDictionary();
                obj.DowngradeOpen();
            }
            // The id is read again because after creation the earlier value is still null.
            id = obj.ExtensionDictionary;

            var propDict = (DBDictionary)id.GetObject(OpenMode.ForRead);

            exists = propDict.Contains(propName);
            if (exists)
            {
                //如果存在就覆盖
                var xrecNative = propDict.GetAt(propName).GetObject(OpenMode.ForWrite) as Xrecord;
                // Assigning Data replaces the whole stored list, so an update overwrites the old
                // values.
                xrecNative.Data = (ResultBuffer)list;
                xrecNative.DowngradeOpen();
                return;
            }

            //如果不存在就新增
            var xrec = new Xrecord();
            xrec.Data = (ResultBuffer)list;
            propDict.UpgradeOpen(); //升级为写入
            // 添加到扩展字典并设置数据
            id = propDict.SetAt(propName, xrec); //使用属性名作为键
            // The new Xrecord is registered with the transaction after SetAt, just as the group
            // dictionary was.
            database.TransactionManager.AddNewlyCreatedDBObject(xrec, true); //添加到事务

            propDict.DowngradeOpen(); //降级为读取
            return;
        }

    }
}
