/*
 * Converts between typed drawing-attribute objects and the extended data stored on AutoCAD
 * entities. Factory methods build the BaseAttr subclass that matches an entity type. Some fill in
 * fixed values for axis, axis-number, dividing and code blocks. Others work from a catalog
 * DataRow, whose DWG is first imported as a block. AddUpdateProperty writes each public property
 * as its own xdata entry named after the property, and stores ConfigData, Widths and Depths in
 * Xrecords. GetProperty reverses this: it picks the attribute class from the stored DrawingType
 * entry, so that entry must exist before an entity can be read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using ZenleVio.CAD.Core;
using FSCommon;
using FSConfig;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// Stateless helpers: every method works only on its arguments, the active AutoCAD document and
    /// the entity's own xdata and Xrecords.
    /// </summary>
    public static class PropertyTools
    {
        /// <summary>
		/// 获取实体的tag名称
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTag(emEntityType type)
        {
            // Maps an entity type to the tag name used for it, for example FRAMEBOARD gives
            // "FrameBoardTag"; any type without a case here, such as TEXT, returns null, so
            // callers must handle a missing tag.
            string tag = null;

            switch (type)
            {
                case emEntityType.AXISTAG:
                    tag = "AxisTagTag";
                    break;
                case emEntityType.DEVICE:
                    tag = "DeviceTag";
                    break;
                case emEntityType.ASSEMBLY:
                    tag = "ModelTag";
                    break;
                case emEntityType.AXISDESCRIPTION:
                    tag = "AxisOtherTag";
                    break;
                case emEntityType.GRPNAME:
                    tag = "CodeTag";
                    break;
                case emEntityType.FRAMEBOARD:
                    tag = "FrameBoardTag";
                    break;
                case emEntityType.DIVIDING:
                    tag = "DividingTag";
                    break;
                case emEntityType.FLOOR:
                    tag = "FloorTag";
                    break;
                case emEntityType.AXIS:
                    tag = "AxisTag";
                    break;
                default:
                    tag = null;
                    break;
            }
            return tag;
        }

        /// <summary>
        /// 生成类型为轴线标签类属性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisAttr NewAxisAttr(emEntityStyle style, string name, string axisName, List<int> widths,
            List<int> depths, bool isSteel, double colWidth, string wDirection, string hDirection)
        {
            //修改类型为定位轴线
            AxisAttr attrs = GetAttr(emEntityType.AXIS) as AxisAttr;

            // GetAttr(AXIS) always returns an AxisAttr, so the "as" cast above is never null here;
            // BlockName takes the block name and Name takes the separate axis name.
            attrs.BlockName = name;
            attrs.Name = axisName;
            attrs.DrawingStyle = style;
            attrs.DrawingType = emEntityType.AXIS;
            // Every factory in this class stamps the same fixed version string, unlike
            // NewAttr(row, ...) which copies DRAWING_VERSION from the catalog row.
            attrs.DrawingVer = "1.0";
            attrs.IsNeedCode = false;
            attrs.GroupName = null;
            // This flag is what separates a plain axis from the AXISDESCRIPTION variant built by
            // NewAxisOtherAttr, which sets it to true.
            attrs.IsOtherAxis = false;
            attrs.Widths = widths;
            attrs.Depths = depths;
            attrs.IsSteel = isSteel;
            attrs.ColWidth = colWidth;
            attrs.WDirection = wDirection;
            attrs.HDirection = hDirection;
            return attrs;
        }

        /// <summary>
        /// 生成类型为轴线标签类属性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisOtherAttr NewAxisOtherAttr(emEntityStyle style, string name, List<int> widths,
            List<int> depths, bool isSteel, double colWidth)
        {
            // GetAttr(AXISDESCRIPTION) returns an AxisOtherAttr, so the cast succeeds; unlike
            // NewAxisAttr, no axis Name or direction strings are set.
            AxisOtherAttr attrs = GetAttr(emEntityType.AXISDESCRIPTION) as AxisOtherAttr;
            attrs.BlockName = name;
            attrs.DrawingStyle = style;
            attrs.DrawingType = emEntityType.AXISDESCRIPTION;
            attrs.DrawingVer = "1.0";
            attrs.IsNeedCode = false;
            attrs.GroupName = null;
            attrs.IsOtherAxis = true;
            attrs.Widths = widths;
            attrs.Depths = depths;
            attrs.IsSteel = isSteel;
            attrs.ColWidth = colWidth;

            return attrs;
        }

        /// <summary>
        /// 生成类型为轴号类属性
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisTagAttr NewAxisTagAttr(emEntityStyle style, string name)
        {
            // Axis-number attributes carry only the common BaseAttr fields; no size lists or
            // direction data are filled in.
            var attr = GetAttr(emEntityType.AXISTAG) as AxisTagAttr;
            attr.BlockName = name;
            attr.DrawingStyle = style;
            attr.DrawingType = emEntityType.AXISTAG;
            attr.DrawingVer = "1.0";
            attr.IsNeedCode = false;
            attr.GroupName = null;
            return attr;
        }

        /// <summary>
        /// Builds a dividing-line attribute as an ordinary AXIS-typed AxisAttr with a fixed block
        /// name and STRUCT style; Widths, Depths and the other axis fields keep the defaults of a
        /// new AxisAttr.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisAttr NewDividingAttr()
        {
            //修改类型为分割轴线
            var attrs = GetAttr(emEntityType.AXIS) as AxisAttr;
            attrs.BlockName = "剖分线_1";
            attrs.DrawingType = emEntityType.AXIS;
            attrs.DrawingVer = "1.0";
            attrs.IsNeedCode = false;
            attrs.DrawingStyle = emEntityStyle.STRUCT;
            attrs.GroupName = null;
            return attrs;
        }

        /// <summary>
        /// Builds a GRPNAME attribute; GetAttr has no GRPNAME case, so the object is a plain
        /// BaseAttr.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr NewCodeAttr()
        {
            var attrs = GetAttr(emEntityType.GRPNAME);
            // The block name comes from the code settings in the loaded configuration, not from a
            // parameter, so it changes only when that configuration changes.
            attrs.BlockName = ConfigHelper.Config.Settings.CodeSettings.blockname;
            attrs.DrawingStyle = emEntityStyle.STRUCT;
            attrs.DrawingType = emEntityType.GRPNAME;
            attrs.DrawingVer = "1.0";
            attrs.IsNeedCode = false;
            attrs.GroupName = null;
            return attrs;
        }

        /// <summary>
        /// 生成属性信息 其它类型继承主类
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr NewAttr(DataRow row)
        {
            string imageFileName = string.Empty;
            string name = string.Empty;
            // The document lock and transaction are needed because importing blocks changes the
            // active drawing database; both are released before the attribute itself is built.
            using (DocumentLock loc = BaseTools.ActiveDocument.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
                {
                    try
                    {
                        try
                        {
                            // Writes the DWG stored in the row to a file and returns that file's
                            // path; if no file exists at that path afterwards, the method returns
                            // null without importing anything.
                            imageFileName = CADUtilities.SaveImageFromDB(row);

                            if (!System.IO.File.Exists(imageFileName))
                            {
                                return null;
                            }

                            // First tries to import the DWG's block definitions. If that gives no
                            // name, the whole file is imported as a block. If that also gives no
                            // name, the localized error is thrown, caught below, shown to the
                            // user, and null is returned.
                            name = BlockTools.ImportBlocksFromDwg(BaseTools.CADDB, imageFileName);

                            if (string.IsNullOrEmpty(name))
                            {
                                name = BlockTools.ImportFileFromDwg(BaseTools.CADDB, imageFileName, null);

                                if (string.IsNullOrEmpty(name))
                                    throw new Exception(Internationalize.GetResourceString("ERR_DWG_IMPORTFAIL"));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in reading the image or importing is shown in a CAD
                            // message box and ends the call with null instead of propagating.
                            CADUtilities.CADMsgBox(ex.Message);
                            return null;
                        }
                    }
                    finally
                    {
                        // The transaction is committed in every case, including the early null
                        // returns, so any blocks imported before a failure stay in the drawing.
                        trans.Commit();
                    }
                }
            }

            // Runs outside the lock: it only reads the row and builds an in-memory object, using
            // the block name that was just imported.
            return NewAttr(row, name);
        }

        /// <summary>
        /// 生成属性信息 其它类型继承主类
        /// </summary>
        /// <param name="imgID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr NewAttr(string imgID)
        {
            // Looks up the catalog row by image id; an unknown id gives null instead of an
            // exception, and a found row goes through the import path above.
            DataRow row = CADUtilities.GetImageRow(imgID);
            if (row == null)
                return null;

            return NewAttr(row);
        }

        /// <summary>
        /// 生成属性信息 其它类型继承主类
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr NewAttr(DataRow row, string blockName)
        {
            BaseAttr attrs = null;

            if (row == null)
                return null;

            // DRAW_TYPE is parsed case-insensitively, so "device" and "DEVICE" both select the
            // DEVICE type. A value that matches no member makes Enum.Parse throw, which is not
            // caught here.
            emEntityType type = (emEntityType)Enum.Parse(typeof(emEntityType), row["DRAW_TYPE"].ToString(), true);

            //生成实体
            attrs = GetAttr(type);
            attrs.BlockName = blockName;
            attrs.DrawingStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), row["DRAW_STYLE"].ToString(), true);
            attrs.DrawingVer = row["DRAWING_VERSION"].ToString();
            // Catalog flags are true only for an exact uppercase "Y"; "y", "N", an empty string or
            // DBNull (whose ToString is empty) all give false.
            attrs.IsNeedCode = "Y".Equals(row["ISNEEDCODE"].ToString());

            //根据实体类型建立
            attrs.DrawingType = (emEntityType)Enum.Parse(typeof(emEntityType), row["DRAW_TYPE"].ToString(), true);

            // Only DEVICE rows get the catalog, policy and dynamic-size fields. For DEVICE,
            // GetAttr returned an EntityAttr, so the EntityAttr casts inside this block are valid.
            bool isDevice = (attrs.DrawingType == emEntityType.DEVICE);

            if (isDevice)
            {
                ((EntityAttr)attrs).CodePolicyNo = row["CODE_POLICY"].ToString();
                ((EntityAttr)attrs).CodePolicyName = DataBufferUtilities.GetCodePolicyName(row["CODE_POLICY"].ToString());
                ((EntityAttr)attrs).OrderByPriority = int.Parse(row["ORDER_PRIORITY"].ToString());

                // CATALOG_NO, CATALOG_NAME, CODE_POLICY, ORDER_PRIORITY and CODE_POS are read
                // without DBNull checks. A null ORDER_PRIORITY or CODE_POS becomes an empty string
                // and makes the parse throw, while the optional columns around them default to
                // empty or 0.
                attrs.CatalogNo = row["CATALOG_NO"].ToString();
                attrs.CatalogName = row["CATALOG_NAME"].ToString();
                ((EntityAttr)attrs).CodePos = (emCodePos)Enum.Parse(typeof(emCodePos), row["CODE_POS"].ToString(), true);
                ((EntityAttr)attrs).PricePolicyNo = row["PRICEPOLICY_NO"] == System.DBNull.Value ? string.Empty : row["PRICEPOLICY_NO"].ToString();
                ((EntityAttr)attrs).PricePolicyName = row["PRICEPOLICY_NAME"] == System.DBNull.Value ? string.Empty : row["PRICEPOLICY_NAME"].ToString();

                ((EntityAttr)attrs).SearchPolicyNo = row["D_SEARCHPOLICY_NO"] == System.DBNull.Value ? string.Empty : row["D_SEARCHPOLICY_NO"].ToString();
                ((EntityAttr)attrs).SearchPolicyName = row["D_SEARCHPOLICY_NAME"] == System.DBNull.Value ? string.Empty : row["D_SEARCHPOLICY_NAME"].ToString();
                ((EntityAttr)attrs).OffsetHeight = row["OFFSET_HEIGHT"] == System.DBNull.Value ? 0 : double.Parse(row["OFFSET_HEIGHT"].ToString());

                ((EntityAttr)attrs).IsMakeHole = true;
                ((EntityAttr)attrs).IsInvertedEmbed = "Y".Equals(row["ISINVERTEDEMBED"].ToString());
                ((EntityAttr)attrs).IsCopyVirtical = "Y".Equals(row["ISCOPYVIRTICAL"].ToString());
                ((EntityAttr)attrs).IsNotDynamic = "Y".Equals(row["ISNOTDYNAMIC"].ToString());
                ((EntityAttr)attrs).IsFloorHeigth = "Y".Equals(row["ISFLOORHEIGTH"].ToString());
                ((EntityAttr)attrs).DistansDynamic = row["DISTANCE_DYNAMIC"] == System.DBNull.Value ? string.Empty : row["DISTANCE_DYNAMIC"].ToString();

                // The dynamic length, width, height and offset stay as raw strings, and an empty
                // string means the column was null in the catalog.
                attrs.DynamicLength = row["DY_LENGTH"] == System.DBNull.Value ? string.Empty : row["DY_LENGTH"].ToString();
                attrs.DynamicWidth = row["DY_WIDTH"] == System.DBNull.Value ? string.Empty : row["DY_WIDTH"].ToString();
                attrs.DynamicHeight = row["DY_HEIGHT"] == System.DBNull.Value ? string.Empty : row["DY_HEIGHT"].ToString();
                attrs.DynamicOffset = row["DY_OFFSET"] == System.DBNull.Value ? string.Empty : row["DY_OFFSET"].ToString();

                // For devices the code flag also sets IsNeedConfig, so a device that needs a code
                // is also marked as needing configuration.
                if ("Y".Equals(row["ISNEEDCODE"].ToString()))
                    ((EntityAttr)attrs).IsNeedConfig = true;
            }

            // GROUP_NAME is read for every type; a null column becomes an empty string here,
            // whereas the fixed factories above set GroupName to null.
            attrs.GroupName = row["GROUP_NAME"] == System.DBNull.Value ? string.Empty : row["GROUP_NAME"].ToString();
            // A fresh GUID string is made on each call, so two attributes built from the same row
            // never share an ID.
            attrs.ID = FSCommon.Utilities.GuidString();
            return attrs;
        }

        /// <summary>
        /// 增加或修改扩展信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddUpdateProperty(this ObjectId id, string key, string value)
        {
            // An empty or missing value for the key counts as "not present": for example, a stored
            // "" is added again instead of modified.
            if (string.IsNullOrEmpty(XDataTools.GetXDataValue(id, key, false)))
                XDataTools.AddXData(id, key, value);
            else
                XDataTools.ModXData(id, key, value);
        }


        /// <summary>
        /// 增加或修改扩展信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddUpdateProperty(this ObjectId id, BaseAttr attr)
        {
            // A null or erased id is silently skipped, so callers get no signal that nothing was
            // written.
            if (id.IsNull || id.IsErased)
                return;

            TypedValueList typedList = null;
            // Properties come from the runtime type of attr, so a derived class such as AxisAttr
            // writes its own extra fields as well as the BaseAttr ones.
            PropertyInfo[] properties = attr.GetType().GetProperties();

            // Values are converted with ToString, so a list property would give only its type
            // name; this is why Widths, Depths and ConfigData are skipped below and stored as
            // Xrecords instead.
            Dictionary<string, string> dict = GetPropertyValues(attr, properties);
            foreach (var kv in dict)
            {
                try
                {
                    // ConfigData is written to an Xrecord after the loop, for EntityAttr only.
                    if ("ConfigData".Equals(kv.Key))
                    {
                        continue;
                    }
                    if ("Widths".Equals(kv.Key))
                    {
                        continue;
                    }
                    if ("Depths".Equals(kv.Key))
                    {
                        continue;
                    }

                    // Each property gets its own xdata entry: the registered application name is
                    // the property name and the single string value follows it, for example
                    // ("IsSteel", "True").
                    typedList = new TypedValueList();

                    typedList.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, kv.Key));
                    typedList.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, kv.Value));

                    // The old entry is removed before the new one is added, so repeated saves
                    // leave one value per key instead of appending another string to that key's
                    // list.
                    XDataTools.RemoveXData(id, kv.Key);
                    XDataTools.AddXData(id, kv.Key, typedList);
                }
                catch (Exception ex)
                {
                    // A failure on one property is only written to the console, and the remaining
                    // properties are still saved.
                    Console.WriteLine(ex.Message);
                }
            }

            // EntityAttr returns right after ConfigData is written, so only a non-EntityAttr
            // object reaches the Widths and Depths branch below.
            if (attr is EntityAttr)
            {
                DictTools.EditXrecord(id, "ConfigData", ((EntityAttr)attr).ConfigData);
                return;
            }

            if (attr is AxisAttr)
            {
                // The int lists are stored as JSON strings; GetProperty turns them back into
                // List<int> with BaseAttr.ToObject.
                DictTools.EditXrecord(id, "Widths", BaseAttr.ToJson(((AxisAttr)attr).Widths));
                DictTools.EditXrecord(id, "Depths", BaseAttr.ToJson(((AxisAttr)attr).Depths));
            }
        }

        #region 构件生成接口


        /// <summary>
        /// 删除扩展属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveOtherProperty(this ObjectId id, Transaction trans)
        {
            // Reads the current attribute first, only to learn which property names exist as xdata
            // keys on this entity; the entity's DrawingType therefore has to be readable.
            BaseAttr attr = id.GetProperty(trans);
            PropertyInfo[] pis = attr.GetType().GetProperties();
            Dictionary<string, string> dict = GetPropertyValues(attr, pis);

            foreach (var item in dict)
            {
                try
                {
                    // Removes only the per-property xdata entries; the ConfigData, Widths and
                    // Depths Xrecords are left in place. A failure on one key is logged and the
                    // loop continues.
                    XDataTools.RemoveXData(id, item.Key);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Same write pattern as AddUpdateProperty but for any object: every public property except
        /// Items, including lists, is stored as its ToString value, with no Xrecord handling and no
        /// null or erased-id check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddUpdateOtherProperty(this ObjectId id, object attr)
        {
            PropertyInfo[] properties = attr.GetType().GetProperties();
            Dictionary<string, string> dict = GetPropertyValues(attr, properties);

            TypedValueList typedList = null;

            foreach (var kv in dict)
            {
                try
                {
                    typedList = new TypedValueList();

                    typedList.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, kv.Key));
                    typedList.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, kv.Value));

                    // Remove-then-add keeps exactly one value per property name.
                    XDataTools.RemoveXData(id, kv.Key);
                    XDataTools.AddXData(id, kv.Key, typedList);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }


        /// <summary>
        /// 根据实体id获取实体属性
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr GetAttr(this ObjectId id)
        {
            // The class to build depends only on the DrawingType string stored in xdata. Parsing
            // here is case-sensitive, unlike NewAttr(row, ...), so the stored text must match the
            // enum member exactly, as emEntityType.ToString produces.
            string drawingType = XDataTools.GetXDataValue(id, "DrawingType", false); //有类型
            emEntityType type = (emEntityType)Enum.Parse(typeof(emEntityType), drawingType);


            BaseAttr attr = null;

            // Same type-to-class mapping as GetAttr(emEntityType); the two switches must be
            // changed together, or reading an entity back would create a different class from the
            // one written.
            switch (type)
            {
                case emEntityType.ASSEMBLY:
                    attr = new ProdModelAttr();
                    break;
                case emEntityType.TEXT:
                case emEntityType.SERIAL:
                case emEntityType.PROJSERIAL:
                case emEntityType.AXISDESC:
                    attr = new TextAttr();
                    break;
                case emEntityType.AXISTAG:
                    attr = new AxisTagAttr();
                    break;
                case emEntityType.DEVICE:
                    attr = new EntityAttr();
                    break;
                case emEntityType.FRAMEBOARD:
                    attr = new FrameBoardAttr();
                    break;
                case emEntityType.AXIS:
                    attr = new AxisAttr();
                    break;
                case emEntityType.AXISDESCRIPTION:
                    attr = new AxisOtherAttr();
                    break;
                case emEntityType.FLOOR:
                    attr = new FloorAttr();
                    break;
                // Types without their own class, for example GRPNAME or DIVIDING, fall back to a
                // plain BaseAttr.
                default:
                    attr = new BaseAttr();
                    break;
            }
            return attr;
        }

        /// <summary>
        /// 根据实体类型获取实体属性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr GetAttr(emEntityType type)
        {
            // Returns a new, empty attribute of the class for the given type: four text-like types
            // share TextAttr, and unlisted types get BaseAttr.
            BaseAttr attr = null;

            switch (type)
            {
                case emEntityType.ASSEMBLY:
                    attr = new ProdModelAttr();
                    break;
                case emEntityType.TEXT:
                case emEntityType.SERIAL:
                case emEntityType.PROJSERIAL:
                case emEntityType.AXISDESC:
                    attr = new TextAttr();
                    break;
                case emEntityType.AXISTAG:
                    attr = new AxisTagAttr();
                    break;
                case emEntityType.DEVICE:
                    attr = new EntityAttr();
                    break;
                case emEntityType.FRAMEBOARD:
                    attr = new FrameBoardAttr();
                    break;
                case emEntityType.AXIS:
                    attr = new AxisAttr();
                    break;
                case emEntityType.AXISDESCRIPTION:
                    attr = new AxisOtherAttr();
                    break;
                case emEntityType.FLOOR:
                    attr = new FloorAttr();
                    break;
                default:
                    attr = new BaseAttr();
                    break;
            }
            return attr;
        }

        /// <summary>
        /// 根据实体id，实体创建事物获取实体属性
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BaseAttr GetProperty(this ObjectId id, Transaction trans)
        {
            // Reverse of AddUpdateProperty: the class is chosen from the DrawingType xdata, then
            // each public property is filled from the xdata entry with the same name.
            BaseAttr attr = id.GetAttr();

            PropertyInfo[] pis = attr.GetType().GetProperties();

            object obj = null;

            foreach (var pi in pis)
            {
                obj = XDataTools.GetXDataValue(id, pi.Name, false);
                if (obj == null)
                    continue;

                // Missing or empty values are skipped, so those properties keep the defaults of a
                // newly constructed attribute; a stored "True" for a bool property, for example,
                // is parsed back to true.
                if (!string.IsNullOrEmpty(obj.ToString()))
                {
                    SetAttrProperty(attr, pi, obj.ToString());
                }
            }

            // Opened read-only within the caller's transaction; the caller owns the transaction
            // and must commit or dispose it.
            Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead, false);

            try
            {
                // Entities without valid geometric extents throw here; the exception is only
                // logged, and MinX and MinY keep their default values.
                Extents3d ext = ent.GeometricExtents;

                attr.MinX = ext.MinPoint.X;
                attr.MinY = ext.MinPoint.Y;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            const string strConfig = "ConfigData";

            // The Xrecord-backed fields are read in the same split as they are written: ConfigData
            // for EntityAttr, and the JSON Widths and Depths lists for AxisAttr.
            if (attr is EntityAttr)
            {
                ((EntityAttr)attr).ConfigData = DictTools.GetXrecord_value(id, strConfig);
            }
            else if (attr is AxisAttr)
            {
                // An absent Xrecord leaves the list property as the constructor set it, instead of
                // replacing it with null.
                obj = DictTools.GetXrecord_value(id, "Widths");
                if (obj != null)
                {
                    ((AxisAttr)attr).Widths = BaseAttr.ToObject(obj.ToString(), typeof(List<int>)) as List<int>;
                }

                obj = DictTools.GetXrecord_value(id, "Depths");
                if (obj != null)
                {
                    ((AxisAttr)attr).Depths = BaseAttr.ToObject(obj.ToString(), typeof(List<int>)) as List<int>;
                }
            }

            // The handle is taken from the live ObjectId, not from xdata, so it always matches the
            // entity that was read.
            attr.Handle = id.Handle.Value;

            return attr;
        }

        /// <summary>
        /// Fills any object from xdata entries named after its public properties, with the same
        /// string parsing as GetProperty but no Xrecords, extents or handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetOtherProperty(this ObjectId id, object target)
        {
            object obj = null;
            PropertyInfo[] pis = target.GetType().GetProperties();

            foreach (var pi in pis)
            {
                obj = XDataTools.GetXDataValue(id, pi.Name, false);
                if (obj == null)
                    continue;

                if (!string.IsNullOrEmpty(obj.ToString()))
                {
                    SetAttrProperty(target, pi, obj.ToString());
                    continue;
                }
            }
        }
        #endregion

        #region 内部实现

        /// <summary>
        /// 获取实体属性
        /// </summary>
        /// <param name="_object"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static PropertyInfo[] GetObjectProperties(object _object)
        {
            // Returns the public properties of the runtime type, not of the declared type.
            Type type = _object.GetType();
            PropertyInfo[] pis = type.GetProperties();
            return pis;
        }

        /// <summary>
        /// 获取实体属性
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="pis"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> GetPropertyValues(object attr, PropertyInfo[] pis)
        {
            // Keys are property names in reflection order. Values are ToString results, and a null
            // property value stays null instead of becoming an empty string.
            Dictionary<string, string> list = new Dictionary<string, string>();

            Array.ForEach(pis, p =>
            {
                // The Items property is never read or written as xdata.
                if (p.Name.Equals("Items"))
                    return;

                var obj = p.GetValue(attr, null);

                list.Add(p.Name, obj == null ? null : obj.ToString());
            });

            return list;
        }

        /// <summary>
        /// 设置属性值 扩展属性以字符传的方式存储 此处需要转化
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="pi"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAttrProperty(object attr, PropertyInfo pi, string value)
        {
            // Converts one stored string to the property's type by matching the lowercased type
            // name; for example, "Int64" maps "42" to a long and "Int32" maps it to an int.
            Type type = pi.PropertyType;
            object val = null;

            string piType = pi.PropertyType.Name.ToLower();

            if (piType == "boolean")
            {
                val = bool.Parse(value);
            }
            else if (piType == "int32" || piType == "int64")
            {
                // The boxed long must match an Int64 property exactly; a boxed int there would
                // make SetValue throw.
                val = piType == "int64" ? (object)long.Parse(value) : int.Parse(value);
            }
            else if (piType == "decimal")
            {
                val = decimal.Parse(value);
            }
            else if (piType == "double")
            {
                val = double.Parse(value);
            }
            else if (piType == "point3d")
            {
                val = new Point3d();
            }
            else if (pi.PropertyType.BaseType.Name.Equals("Enum"))
            {
                // Enum properties parse the stored member name with case-sensitive matching, which
                // fits the names written by ToString.
                val = Enum.Parse(pi.PropertyType, value);
            }
            else
            {
                // Any other type gets the raw string, so this path only works for string
                // properties or ones that accept a string.
                val = value;
            }
            // Parse failures, such as "abc" for an int, throw from this method; GetProperty and
            // GetOtherProperty do not catch them.
            pi.SetValue(attr, val, null);
        }
        #endregion
    }
}
