/*
 * Stores and reads single values as AutoCAD extended data, using one registered application per
 * key with the layout [1001 key, value]. Readers open the object in their own transaction, take
 * entry 1 of that application's buffer and return it as invariant text; the typed helpers convert
 * that text. Writers build the two-entry buffer, register the key as an application if needed and
 * assign the buffer to the object opened for write. Every string writer ends in AddXData with a
 * text value, while the double and integer writers store real and 32-bit integer entries.
 */
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD.Core;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 按名称读取的扩展数据键
    /// </summary>
    public enum DxfCodeXdata
    {
        /// <summary>
        /// The member's name is used as the key string, so renaming it changes which data is read.
        /// </summary>
        DrawingStyle
    }

    /// <summary>
    /// 扩展数据工具：每个键是一个同名的注册应用程序，其扩展数据为[1001 键, 值]。
    /// 按ObjectId操作时自行打开对象（在调用方事务之内嵌套一个事务）
    /// </summary>
    public static class XDataTools
    {
        /// <summary>
        /// 读取扩展数据的值（文字）；没有该键时返回空字符串
        /// </summary>
        public static string GetXDataValue(this ObjectId id, string key)
        {
            return GetXDataValue(id, key, false);
        }

        /// <summary>
        /// 读取扩展数据的值（文字）；没有该键或对象不可读时返回空字符串
        /// </summary>
        /// <param name="openErased">是否也读取已删除的对象</param>
        public static string GetXDataValue(this ObjectId id, string key, bool openErased)
        {
            // A null id, or an erased one unless openErased is set, returns the empty string
            // without opening a transaction.
            if (id.IsNull || (id.IsErased && !openErased))
            {
                return string.Empty;
            }
            using (Transaction trans = id.Database.TransactionManager.StartTransaction())
            {
                // The third argument of GetObject lets an erased object be opened when openErased
                // is true.
                string value = GetXDataValue(trans.GetObject(id, OpenMode.ForRead, openErased), key);
                trans.Commit();
                return value;
            }
        }

        /// <summary>
        /// 读取已打开对象的扩展数据值（文字）；没有该键时返回空字符串
        /// </summary>
        public static string GetXDataValue(DBObject obj, string key)
        {
            ResultBuffer buffer = obj.GetXDataForApplication(key);
            // An absent application gives a null buffer. It is treated as an empty array, so the
            // length check returns the empty string.
            TypedValue[] values = buffer == null ? new TypedValue[0] : buffer.AsArray();
            // 第0项是应用程序名，第1项是值
            return values.Length < 2 ? string.Empty : Convert.ToString(values[1].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 读取扩展数据值并转换为T（枚举按名称解析）；没有该键时返回T的默认值
        /// </summary>
        public static T GetXDataValue<T>(this ObjectId id, DxfCodeXdata key)
        {
            string value = GetXDataValue(id, key.ToString());
            if (string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            if (typeof(T).IsEnum)
            {
                // Enum.Parse matches the stored member name and throws when the text names no
                // member.
                return (T)Enum.Parse(typeof(T), value);
            }
            // Other types go through Convert.ChangeType with the invariant culture, so "1.5" reads
            // as 1.5 whatever the system locale.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 读取扩展数据的数值；没有该键或不是数值时返回0
        /// </summary>
        public static double GetXDataDouble(ObjectId id, string key)
        {
            double value;
            // TryParse leaves value at 0 when the text is empty or not a number, and that 0 is
            // returned.
            double.TryParse(GetXDataValue(id, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// 添加扩展数据（文字）
        /// </summary>
        public static void AddXData(ObjectId id, string key, string value)
        {
            SetXData(id, key, new TypedValue((int)DxfCode.ExtendedDataAsciiString, value ?? string.Empty));
        }

        /// <summary>
        /// 设置扩展数据（文字）
        /// </summary>
        public static void SetXDataValue(ObjectId id, string key, string value)
        {
            AddXData(id, key, value);
        }

        /// <summary>
        /// 写入（没有时添加）文字扩展数据
        /// </summary>
        public static void AppendStringXdata(ObjectId id, string key, string value)
        {
            AddXData(id, key, value);
        }

        /// <summary>
        /// 添加扩展数据：values为[1001 键, 值...]
        /// </summary>
        public static void AddXData(ObjectId id, string key, TypedValueList values)
        {
            using (Transaction trans = id.Database.TransactionManager.StartTransaction())
            {
                // The key must be registered as an application before XData naming it is assigned,
                // so this step runs first in the same transaction.
                RegApp(trans, id.Database, key);
                trans.GetObject(id, OpenMode.ForWrite).XData = values;
                trans.Commit();
            }
        }

        /// <summary>
        /// 修改扩展数据（没有时添加），值存为文字
        /// </summary>
        public static void ModXData(ObjectId id, string key, object value)
        {
            // Invariant conversion writes decimals as "1.5" regardless of locale, matching how
            // GetXDataValue reads them back.
            AddXData(id, key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 修改对象的扩展数据（没有时添加），值存为文字
        /// </summary>
        public static void ModXData(DBObject obj, string key, object value)
        {
            ModXData(obj.ObjectId, key, value);
        }

        /// <summary>
        /// 写入（没有时添加）实数扩展数据
        /// </summary>
        public static void AppendDoubleXdata(ObjectId id, string key, double value)
        {
            SetXData(id, key, new TypedValue((int)DxfCode.ExtendedDataReal, value));
        }

        /// <summary>
        /// 写入（没有时添加）整数扩展数据
        /// </summary>
        public static void AppendIntegerXdata(ObjectId id, string key, int value)
        {
            SetXData(id, key, new TypedValue((int)DxfCode.ExtendedDataInteger32, value));
        }

        /// <summary>
        /// 删除该键的扩展数据
        /// </summary>
        public static void RemoveXData(ObjectId id, string key)
        {
            using (Transaction trans = id.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = trans.GetObject(id, OpenMode.ForRead);
                if (obj.GetXDataForApplication(key) != null)
                {
                    // The object is reopened for write only when the key actually has data, so
                    // objects without it are left untouched.
                    obj.UpgradeOpen();
                    // 只含应用程序名的扩展数据删除该应用程序的全部数据
                    obj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, key));
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// 把该键的扩展数据设为[1001 键, value]
        /// </summary>
        private static void SetXData(ObjectId id, string key, TypedValue value)
        {
            TypedValueList values = new TypedValueList();
            // Entry 0 must be the application name; readers take the value from entry 1.
            values.Add(DxfCode.ExtendedDataRegAppName, key);
            values.Add(value);
            AddXData(id, key, values);
        }

        /// <summary>
        /// 注册应用程序名（已注册时不动）
        /// </summary>
        private static void RegApp(Transaction trans, Database db, string key)
        {
            RegAppTable table = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead);
            // An existing name is left as it is. A new record is added and registered with the
            // transaction so that it is committed along with it.
            if (table.Has(key))
            {
                return;
            }
            table.UpgradeOpen();
            RegAppTableRecord record = new RegAppTableRecord();
            record.Name = key;
            table.Add(record);
            trans.AddNewlyCreatedDBObject(record, true);
        }
    }
}
