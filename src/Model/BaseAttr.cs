/*
 * Holds the shared attributes of a placed device legend: its CAD handle, legend style, type and
 * version, catalog, and floor placement. The attributes on each property set how it shows in a
 * property grid (category, label, read-only, hidden). `JsonIgnore` decides which properties are
 * left out of JSON. `GetLayerName` looks up the live entity through `Handle` and passes its
 * current layer to `LayerTools`. `GetBlockPath` finds a block file from `GroupName` and a style
 * name. The instance and static `ToJson`/`ToObject` methods hand off to `JsonHelper`.
 */
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using ZenleVio.Property;
using FSCommon;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD;
using EnumConverter = ZenleVio.Property.EnumConverter;
namespace ZenleVio.Model
{
    /// <summary>
    /// 设备基本信息
    /// </summary>
    public class BaseAttr
    {
        /// <summary>
        /// 位置
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public double MinX { get; set; }
        /// <summary>
        /// The position, `CurCodePos` and `TID` are hidden from the grid and not written to JSON,
        /// so an object rebuilt by `ToObject` has them at their defaults.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public double MinY { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string CurCodePos { get; set; }
        [Browsable(false)]
        public string ID { get; set; }
        [Browsable(false)]
        [JsonIgnore]
        public string TID { get; set; }
        /// <summary>
        /// This is the link to the drawing entity that `GetLayerName` uses. It is read-only in the
        /// grid but can still be set from code, and it is written to JSON.
        /// </summary>
        [DisplayName("A句柄")]
        [Category("通用")]
        [ReadOnly(true)]
        public Int64 Handle { get; set; }
        [DisplayName("A相关")]
        [Category("通用")]
        [ReadOnly(true)]
        public string RefHandle { get; set; }
        [DisplayName("B图块名称")]
        [Description("小样图块名称")]
        [ReadOnly(true)]
        [Category("通用")]
        public string BlockName { get; set; }
        /// <summary>
        /// `GroupName` is not written to JSON. An object rebuilt from JSON has it null until it is
        /// set again, and `GetBlockPath` depends on it.
        /// </summary>
        [DisplayName("C组名称")]
        [ReadOnly(true)]
        [Description("小样图块组名称")]
        [Category("通用")]
        [JsonIgnore]
        public string GroupName { get; set; }
        [TypeConverter(typeof(EnumConverter))]
        [DisplayName("C图例样式")]
        [Description("决定小样图样式")]
        [Category("通用")]
        [ReadOnly(true)]
        public emEntityStyle DrawingStyle { get; set; }
        [TypeConverter(typeof(EnumConverter))]
        [DisplayName("D图例类型")]
        [Description("决定小样图代表含义")]
        [ReadOnly(true)]
        [Category("通用")]
        public emEntityType DrawingType { get; set; }
        [DisplayName("E图例版本")]
        [DefaultValue("1")]
        [ReadOnly(true)]
        [Description("小样图当前的版本")]
        [Category("通用")]
        public string DrawingVer { get; set; }
        [DisplayName("F是否需要编号")]
        [ReadOnly(true)]
        [DefaultValue(false)]
        [Category("通用")]
        [Description("小样图是否需要编号")]
        public bool IsNeedCode { get; set; }
        [Browsable(false)]
        public string CatalogNo { get; set; }
        [DisplayName("G类别名称")]
        [ReadOnly(true)]
        [Description("类别名称")]
        [Category("通用")]
        public string CatalogName { get; set; }
        /// <summary>
        /// All five dynamic-property names are hidden and not serialized, so they live only in
        /// memory.
        /// </summary>
        [DisplayName("H动态图例")]
        [TypeConverter(typeof(PropertyDynamicComboSelector))]
        [Category("通用")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(false)]
        [Description("小样图动态属性")]
        public string DynamicName { get; set; }
        [Browsable(false)]
        [DisplayName("H动态宽名称")]
        [Category("通用")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Description("小样图动态属性")]
        public string DynamicWidth { get; set; }
        [DisplayName("H动态长名称")]
        [Category("通用")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(false)]
        [Description("小样图动态属性")]
        public string DynamicLength { get; set; }
        [DisplayName("H动态高名称")]
        [Category("通用")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(false)]
        [Description("小样图动态属性")]
        public string DynamicHeight { get; set; }
        [DisplayName("H动态偏移名称")]
        [Category("通用")]
        [ReadOnly(true)]
        [JsonIgnore]
        [Browsable(false)]
        [Description("小样图动态属性")]
        public string DynamicOffset { get; set; }
        /// <summary>
        /// `FloorNo` and `Floor` are hidden from the grid but still written to JSON, unlike the
        /// position fields.
        /// </summary>
        [Browsable(false)]
        public string FloorNo { get; set; }
        [Browsable(false)]
        public string Floor { get; set; }
        [DisplayName("A楼层")]
        [Category("设计")]
        [Description("设备放置楼层")]
        [TypeConverter(typeof(EnumConverter))]
        public emFloor DeviceFloor { get; set; }
        [Category("设计")]
        [DisplayName("B立面楼层基准点")]
        [Description("立面图以哪个点计算楼层")]
        [TypeConverter(typeof(EnumConverter))]
        public emCalcFloorPosition CalcFloorPosition { get; set; } 
        /// <summary>
        /// 图元应在的图层：按图例样式和设备状态取得，图元已在"待定义图层"上时保留
        /// </summary>
        /// <returns></returns>
        public string GetLayerName()
        {
            // This stays null when the handle resolves to no object or to a non-entity.
            // `LayerTools` then decides the layer with no current layer to keep.
            string layerName = null;
            ObjectId id = BlockTools.GetObjectId(Handle);
            if (!id.IsNull)
            {
                // `GetObject` opens the object through the database's top transaction, so callers
                // must already have a transaction started. The `as` cast gives null for
                // non-entities, which the `?.` below handles.
                Entity ent = id.GetObject(OpenMode.ForRead) as Entity;
                layerName = ent?.Layer;
            }
            return LayerTools.GetLayer(this, layerName);
        }
        /// <summary>
        /// 小样图块名称
        /// </summary>
        /// <returns></returns>
        public string GetBlockName()
        {
            return BlockName;
        }
        /// <summary>
        /// 小样图块文件的本地路径：按组名称和图例样式（为空时取本图例样式）从图库取得
        /// </summary>
        /// <param name="drawStyle">图例样式</param>
        /// <returns></returns>
        public string GetBlockPath(string drawStyle)
        {
            // If `drawStyle` is null or empty, the enum member name of `DrawingStyle` is used
            // instead. An explicit style name lets the caller ask for a block in a style other
            // than the stored one.
            return CADUtilities.GetImagePathForLocalFile(GroupName, string.IsNullOrEmpty(drawStyle) ? DrawingStyle.ToString() : drawStyle);
        }
        /// <summary>
        /// 转化为json
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // This serializes the runtime object, so the JSON includes any subclass properties.
            return JsonHelper.SerializeNotNull(this);
        }
        /// <summary>
        /// json序列为对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public object ToObject(string json)
        {
            // This builds a new `BaseAttr` from the JSON, not a subclass, and leaves this instance
            // unchanged. The caller must use the return value.
            return JsonHelper.DeSerialize(json, typeof(BaseAttr));
        }
        /// <summary>
        /// 转json
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(object obj)
        {
            string json = null;
            // A null argument returns null without calling `JsonHelper`.
            if (obj != null)
            {
                json = JsonHelper.SerializeNotNull(obj);
            }
            return json;
        }
        /// <summary>
        /// json序列为对象
        /// </summary>
        /// <param name="json"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object ToObject(string json, Type type)
        {
            // `type` chooses the class that is built, and the caller casts the returned object to
            // it.
            return JsonHelper.DeSerialize(json, type);
        }
    }
}
