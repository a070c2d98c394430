/*
 * Entities derived from this class map to tables named after their runtime class, and their public
 * properties become columns. The class sends JSON save and delete requests to a remote save
 * endpoint, each carrying a table name, a lowercased operation and a property dictionary. It sends
 * form-encoded search requests to a remote search endpoint and returns the rows as a DataSet. It
 * also inserts, reads and deletes rows in the local database through generated SQL.
 * MakeModel(Control) copies values from tagged controls into the entity's properties.
 */
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using FSCommon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace ZenleVio.Model.DB
{
    /// <summary>
    /// 业务表 基类
    /// </summary>
    /// <remarks>
    /// 用来统一解决 “继承问题”、关联表显示问题、基础业务常用方法。
    /// 业务表都是从这个通用类连接。
    /// </remarks>
    public class base_dbtable
    {
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="datas">主表对象-KEY，条件-VALUE，先SAVE子表，后SAVE主表</param>
        /// <returns></returns>
        public bool DeleteData(Dictionary<base_dbtable, string> datas)
        {
            // A null or empty dictionary returns false before anything is deleted remotely or
            // locally.
            if (datas == null || datas.Count == 0) return false;

            // The first entry in the dictionary's enumeration order is split off, so it is deleted
            // on its own before all the other entries, both remotely and locally.
            Dictionary<base_dbtable, string> data1 = new Dictionary<base_dbtable, string>();
            data1.Add(datas.First().Key, datas.First().Value);

            //第一步，先删除子表
            if (!SaveDatabase(data1.Keys.ToList(), emDBHandle.Delete)) return false;

            // This removes the entry from the caller's dictionary, so after the call the caller's
            // dictionary no longer holds the first entry.
            datas.Remove(datas.First().Key);
            //第二步，删除主表
            if (!SaveDatabase(datas.Keys.ToList(), emDBHandle.Delete)) return false;

            //第三步，最后删除本地数据库
            string sql = "DELETE FROM {0} WHERE 1 = 1 AND {1};";
            string sql1 = string.Empty;
            int rows = 0;
            //先删除子表
            sql1 = string.Format(sql, data1.First().Key.GetClassName(data1.First().Key), data1.First().Value);
            if (string.IsNullOrEmpty(sql1) || !AppInstance.localdb.Execute(sql1, ref rows))
            {
                return false;
            }
            //再删除主表
            foreach (KeyValuePair<base_dbtable, string> item in datas)
            {
                // Entries with a null condition are skipped, so no statement ending in "AND " is
                // built for them.
                if (item.Key == null || item.Value == null) continue;
                sql1 = string.Format(sql, item.Key.GetClassName(item.Key), item.Value);
                if (string.IsNullOrEmpty(sql1) || !AppInstance.localdb.Execute(sql1, ref rows))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 保存到本地数据库
        /// </summary>
        /// <param name="datas">主表对象-KEY，子表列表-VALUE，先保存主表，后保存子表</param>
        /// <returns></returns>
        public bool SaveLocalDatabase(Dictionary<base_dbtable, List<base_dbtable>> datas)
        {
            // A null or empty dictionary returns false without executing anything.
            if (datas == null || datas.Count == 0) return false;

            string sql = string.Empty;
            //先保存主表数据
            List<string> sqls = new List<string>();//根目录表sql集合
            //再保存子表数据
            List<string> sqls1 = new List<string>();//文件列表sql集合
            List<base_dbtable> d1 = null;
            // Insert statements for the keys and for their child lists go into separate lists.
            // This makes every main-table insert, across all keys, run before any child insert.
            foreach (base_dbtable item in datas.Keys)
            {
                sqls.Add(SplitDictToSqlInsert(item));
                d1 = datas[item];
                // A key with a null or empty child list still gets its own insert.
                if (d1 == null || d1.Count == 0) continue;
                foreach (base_dbtable x in d1)
                {
                    sqls1.Add(SplitDictToSqlInsert(x));
                }
            }
            int rows = 0;
            // A failure does not stop the loop. Each failed statement shows its own message box,
            // and the statements after it still execute, so rows written before a failure stay in
            // place.
            bool saved = true;//有语句失败时返回false
            if (sqls.Count > 0)
            {
                foreach (var item in sqls)
                {
                    if (!AppInstance.localdb.Execute(item, ref rows))
                    {
                        saved = false;
                        Utilities.MsgBox(AppInstance.localdb.dbobj.LastDBErrorInfo);
                    }
                }
            }
            if (sqls1.Count > 0)
            {
                foreach (var item in sqls1)
                {
                    if (!AppInstance.localdb.Execute(item, ref rows))
                    {
                        saved = false;
                        Utilities.MsgBox(AppInstance.localdb.dbobj.LastDBErrorInfo);
                    }
                }
            }
            return saved;
        }

        /// <summary>
        /// 将实体类转成Insert的语句
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string SplitDictToSqlInsert(base_dbtable data)
        {
            string sql = "insert into {0} ({1}) values ({2});";
            string column = "";//列名，用于INSERT
            string value = "";//值，用于INSERT，字符型要加前后单引号
            // Properties marked with JsonIgnore are skipped, so the columns match the keys that
            // Model2Dict sends to the remote endpoint.
            PropertyInfo[] pis = GetPropertyInfos(data);
            for (int i = 0; i < pis.Length; i++)
            {
                PropertyInfo pi = pis[i];
                JsonIgnoreAttribute jsAttr = (JsonIgnoreAttribute)Attribute.GetCustomAttribute(pi, typeof(JsonIgnoreAttribute));
                if (jsAttr != null) continue;
                column += pi.Name + ",";//列名+“,”
                object obj = pi.GetValue(data, null);
                string typeName = pi.PropertyType.Name;
                // Only Double, Decimal and Int32 are written unquoted. Every other type, including
                // Int64, DateTime, Boolean and nullable types, is written as quoted ToString text,
                // and a null reference becomes SQL null.
                if ("Double".Equals(typeName) || "Decimal".Equals(typeName) || "Int32".Equals(typeName))
                {
                    if (obj == null) obj = 0;
                    value += obj.ToString() + ",";
                }
                else
                {
                    if (obj == null) value += "null,";
                    else
                        value += "'" + obj.ToString().Replace("'", "''") + "',";
                }
            }
            //去掉最后面的逗点
            if (column.EndsWith(",")) column = column.Substring(0, column.Length - 1);
            // For example, an Int32 id of 5 and a name of "a" give "insert into T (id,name) values
            // (5,'a');".
            if (value.EndsWith(",")) value = value.Substring(0, value.Length - 1);
            sql = string.Format(sql, GetClassName(data), column, value);
            return sql;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="datas">数据模型</param>
        /// <param name="dbHandle">操作类型</param>
        /// <returns>操作是否成功</returns>
        public bool SaveDatabase(List<base_dbtable> datas, emDBHandle dbHandle = emDBHandle.Insert)
        {
            // The whole list goes out in one request, and the result comes from PostSaveData. A
            // null list throws inside MakeModel, outside PostSaveData's catch.
            string saveUrl = AppInstance.SaveDataUrl;
            List<SaveDataModel> models = MakeModel(datas, dbHandle);
            string json = JsonHelper.SerializeNotNull(models);
            return PostSaveData(saveUrl, json);
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="orderby">排序</param>
        /// <param name="isPermis">是否进行权限过滤</param>
        /// <returns>结果集</returns>
        public DataSet SearchData(string condition, string orderby, bool isPermis)
        {
            try
            {
                string saveUrl = AppInstance.SearchDataUrl;
                // The body is form-encoded key=value pairs, not JSON. The table name comes from
                // this instance's class, and a null orderby or filter is sent as an empty value.
                string json = "table_name=" + GetClassName(this);
                json += "&orderByFieldName=" + (orderby == null ? string.Empty : WebUtility.UrlEncode(orderby));
                json += "&filter=" + (condition == null ? string.Empty : WebUtility.UrlEncode(condition));
                // The flag is appended only when true, so it is always "Y" when present. When
                // false, the parameter is left out.
                if (isPermis) json += "&is_permis=" + (isPermis ? "Y" : "N");

                string result = Utilities.PostData(saveUrl, json, true, 15000);
                // An empty response is thrown, caught below, shown in a message box, and results
                // in null.
                if (string.IsNullOrEmpty(result)) throw new Exception(Internationalize.GetResourceString("ERR_SAVEDATA_FAIL"));
                WebResult_Data oResult = (WebResult_Data)JsonHelper.DeSerialize(result, typeof(WebResult_Data));
                // The call succeeds when status is "200" or "OK" in any letter case. A null status
                // throws, and the catch below handles it.
                if ("200".Equals(oResult.status) || "OK".Equals(oResult.status.ToUpper()))
                {
                    DataSet ds = null;
                    // A successful response without rows also returns null, just as a failure
                    // does.
                    if (oResult.rows != null)
                    {
                        ds = new DataSet();
                        ds.Tables.Add(oResult.rows);
                    }
                    return ds;
                }
                else
                {
                    Utilities.MsgBox(oResult.message);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Utilities.MsgBox(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 类实体转换成具体对应的实体
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="orderby">排序</param>
        /// <returns></returns>
        public List<base_dbtable> SearchLocalModel(string condition, string orderby = null)
        {
            string sql = "select * from {0} {1} {2}";
            string tableName = GetClassName(this);
            // The keywords are added only for non-empty arguments. For example, "id=1" and "name"
            // give "select * from T  where id=1  order by name".
            if (!string.IsNullOrEmpty(condition)) condition = " where " + condition;
            if (!string.IsNullOrEmpty(orderby)) orderby = " order by " + orderby;
            sql = string.Format(sql, tableName, condition, orderby);
            DataSet ds = AppInstance.localdb.Execute(sql);
            // When there are no rows, the method returns null, not an empty list.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return null;
            List<base_dbtable> models = new List<base_dbtable>();
            // Type.GetType with a namespace-qualified name resolves only types in the calling
            // assembly or mscorlib.
            Type t = Type.GetType(this.GetType().FullName);
            base_dbtable model = null;
            PropertyInfo[] pros = null;
            foreach (DataRow item in ds.Tables[0].Rows)
            {
                // A new instance of the runtime type is created for each row with its
                // parameterless constructor.
                model = (base_dbtable)t.Assembly.CreateInstance(t.FullName);
                if (model == null) continue;
                pros = GetPropertyInfos(model);
                if (pros == null || pros.Count() == 0) continue;
                foreach (PropertyInfo item1 in pros)
                {
                    // Properties without a matching column keep their constructor defaults.
                    if (!ds.Tables[0].Columns.Contains(item1.Name)) continue;
                    // The switch matches on the CLR type name. A DBNull cell gives null for
                    // strings and 0 for numeric types, and properties of unlisted types are left
                    // unset.
                    switch (item1.PropertyType.Name)
                    {
                        case "String":
                            item1.SetValue(model, item[item1.Name] != DBNull.Value ? item[item1.Name].ToString() : null, null);
                            break;
                        case "Integer":
                        case "Int16":
                        case "Int32":
                            item1.SetValue(model, item[item1.Name] != DBNull.Value ? int.Parse(item[item1.Name].ToString()) : 0, null);
                            break;
                        case "Int64":
                        case "Long":
                            item1.SetValue(model, item[item1.Name] != DBNull.Value ? long.Parse(item[item1.Name].ToString()) : 0, null);
                            break;
                        case "Single":
                        case "Float":
                            item1.SetValue(model, item[item1.Name] != DBNull.Value ? float.Parse(item[item1.Name].ToString()) : 0, null);
                            break;
                        case "Double":
                            item1.SetValue(model, item[item1.Name] != DBNull.Value ? double.Parse(item[item1.Name].ToString()) : 0, null);
                            break;
                        case "Decimal":
                        case "DateTime":
                        case "Boolean":
                        case "Nullable`1":
                            //可空类型按其基础类型转换，空值保持默认
                            if (item[item1.Name] != DBNull.Value) item1.SetValue(model, Convert.ChangeType(item[item1.Name], Nullable.GetUnderlyingType(item1.PropertyType) ?? item1.PropertyType), null);
                            break;
                    }
                }
                models.Add(model);
            }
            return models;
        }

       #region private方法
        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="url">服务地址</param>
        /// <param name="json">POST内容数据</param>
        /// <returns></returns>
        protected bool PostSaveData(string url, string json)
        {
            try
            {
                // The JSON is posted as UTF-8 with content type application/json. Any thrown
                // exception ends in the catch below.
                string result = Utilities.PostData(url, json, System.Text.Encoding.UTF8, true, "application/json", "POST", 120000);
                if (string.IsNullOrEmpty(result)) throw new Exception(Internationalize.GetResourceString("ERR_SAVEDATA_FAIL"));
                WebAPIResult_Base oResult = (WebAPIResult_Base)JsonHelper.DeSerialize(result, typeof(WebAPIResult_Base));
                // The method returns true only for a status of "200" or "OK". Every failure path,
                // including exceptions, shows a message box and returns false.
                if ("200".Equals(oResult.status) || "OK".Equals(oResult.status.ToUpper()))
                {
                    return true;
                }
                else
                {
                    Utilities.MsgBox(oResult.message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Utilities.MsgBox(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 创建控件 数据模型的外键数据绑定
        /// </summary>
        /// <param name="parent">容器控件</param>
        public void MakeModel(Control parent)
        {
            PropertyInfo[] pi = null;
            Dictionary<PropertyInfo, string> mapInfos = null;
            pi = GetPropertyInfos(this);
            // The map holds every public property except Items, and the binding walk matches only
            // on the map's keys.
            mapInfos = MakePropertyInfo(this, pi);
            MakeModel(parent, this, mapInfos);
        }

        public static Dictionary<string, string> Model2Dict(object model)
        {
            PropertyInfo[] pi = GetPropertyInfos(model);
            Dictionary<string, string> propertylist = new Dictionary<string, string>();
            object obj;
            JsonIgnoreAttribute jsAttr;
            // The property value is read before the ignore check, but ignored properties never
            // reach the dictionary. Values are stored as ToString text, and null stays null.
            Array.ForEach(pi, p =>
            {
                obj = p.GetValue(model, null);
                jsAttr = (JsonIgnoreAttribute)Attribute.GetCustomAttribute(p, typeof(JsonIgnoreAttribute));
                if (jsAttr != null) return;//如果存在该特性，跳过该字段
                propertylist.Add(p.Name, obj == null ? null : obj.ToString());
            });
            return propertylist;
        }

        #region 解决父类继承问题
        /// <summary>
        /// 获取类名
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetClassName(object obj)
        {
            // Only the simple type name is returned, without the namespace, and that name is used
            // as the table name both remotely and locally. For example, an instance of class
            // order_item maps to table order_item.
            return obj.GetType().Name;
        }



        /// <summary>
        ///生成一个指定的实体对列表
        /// </summary>
        /// <param name="datas">数据对象集</param>
        /// <param name="dbHandle">操作模式</param>
        public List<SaveDataModel> MakeModel(List<base_dbtable> datas, emDBHandle dbHandle)
        {
            List<SaveDataModel> items = new List<SaveDataModel>();
            SaveDataModel item = null;
            foreach (base_dbtable data in datas)
            {
                item = new SaveDataModel();
                item.table_name = GetClassName(data);
                // The operation is sent as the lowercased enum name, so emDBHandle.Delete becomes
                // "delete".
                item.record_status = dbHandle.ToString().ToLower();
                item.data_json = new List<Dictionary<string, string>>();
                // Each entity becomes its own SaveDataModel, whose data_json holds exactly one
                // property dictionary.
                item.data_json.Add(Model2Dict(data));
                items.Add(item);
            }
            return items;
        }
        //生成控件，数据绑定，不涉及到树
        private void MakeModel(Control parent, object attr, Dictionary<PropertyInfo, string> mapInfo)
        {
            foreach (Control item in parent.Controls)
            {
                // Controls that contain children are searched recursively, and only leaf controls
                // are read.
                if (item.Controls.Count > 0) MakeModel(item, attr, mapInfo);
                else
                {
                    // A leaf control takes part only when its Tag holds the name of a property on
                    // the target object.
                    if (item.Tag == null || item.Tag.ToString().Length == 0) continue;
                    var matches = mapInfo.Where(q => q.Key.Name == item.Tag.ToString());
                    if (matches == null || matches.Count() == 0) continue;
                    object value = null;
                    switch (item.GetType().Name)
                    {
                        case "TextBox":
                            //文本转换为属性的类型，非文本属性的空文本取默认值
                            value = item.Text.Length == 0 && matches.First().Key.PropertyType != typeof(string) ? null : Convert.ChangeType(item.Text, matches.First().Key.PropertyType);
                            break;
                        case "ComboBox":
                            // The selected value is assigned as is, so its type must match the
                            // property's type.
                            value = (item as ComboBox).SelectedValue;
                            break;
                        // The match is on the exact type name, so other control types and
                        // subclasses of TextBox or ComboBox are ignored.
                        default:
                            continue;
                    }
                    matches.First().Key.SetValue(attr, value, null);
                }
            }
        }
        /// <summary>
        /// 获取对象的属性集
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static PropertyInfo[] GetPropertyInfos(object obj)
        {
            PropertyInfo[] pi = null;
            Type t = obj.GetType();
            // GetProperties() with no arguments returns public instance and static properties,
            // including inherited ones.
            pi = t.GetProperties();
            return pi;
        }
        //生成映射列表，控件和对象属性
        private static Dictionary<PropertyInfo, string> MakePropertyInfo(object attr, PropertyInfo[] pis)
        {
            Dictionary<PropertyInfo, string> propertylist = new Dictionary<PropertyInfo, string>();
            object obj;
            Array.ForEach(pis, p =>
            {
                // A property named Items is left out of the map, so it is never bound from a
                // control.
                if (!"Items".Equals(p.Name))
                {
                    obj = p.GetValue(attr, null);
                    propertylist.Add(p, obj == null ? null : obj.ToString());
                }                    
            });
            return propertylist;
        }
        #endregion
        #endregion
    }
}
