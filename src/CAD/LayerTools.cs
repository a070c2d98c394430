/*
 * Keeps the drawing's layer table in AutoCAD in order. It defines a fixed set of standard layers
 * with their colours and linetypes and creates them on demand. It maps a model attribute object to
 * one of those layer names, and offers helpers to change, switch, hide, list and delete layers.
 * Creation runs from CreateLayers or InitialLayer into CreateLayer, which validates the name,
 * calls AddLayer and then SetLayerColor, SetLayerLine and SetCurrentLayer. Most helpers open
 * objects through ObjectId.GetObject, so they need a transaction opened by the caller or by
 * CreateLayer and ModifyLayer. Existence checks and layer creation use
 * HostApplicationServices.WorkingDatabase.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ZenleVio.Model;
using FSCommon;
using System;
using System.Collections.Generic;

namespace ZenleVio.CAD
{
    /// <summary>
    /// layer图层工具类,
    /// 创建/修改/删除layer图层
    /// 1. 设置layer的颜色、线型、打开关闭等属性
    /// 2. 判断layer图层是否存在
    /// </summary>
    public static class LayerTools
    {
        /// <summary>
        /// 标准图层名(InitialLayer创建的图层)
        /// </summary>
        public static readonly List<string> LayerNames = new List<string>
        {
            "工艺编号图层", "基础图层", "默认图层", "未选配图层", "已选配图层", "预留图层", "客户自备图层", "待定义图层", "可选设备图层",
            "soltarel", "buyer", "exist", "future", "house", "Door", "hole", "ZYM", "DYM", "text", "interface", "repair", "connect",
            "DIM", "PL", "AP", "轴网_轴线", "轴网_标注"
        };

        /// <summary>
        /// 创建图层:列表中有图层不存在时,创建当前文档的标准图层
        /// </summary>
        /// <param name="layerNames"></param>
        public static void CreateLayers(List<string> layerNames)
        {
            // Any single missing name triggers InitialLayer for the whole standard set, not only
            // for the missing names. InitialLayer skips layers that already exist, so existing
            // layers keep their settings. An empty list creates nothing.
            if (layerNames.Exists(name => !IsHaveLayer(name)))
            {
                // The standard layers are always built for the active document; the names passed
                // in only decide whether this runs.
                InitialLayer(BaseTools.ActiveDocument);
            }
        }

        /// <summary>
        /// 创建全局图层-图层范围
        /// </summary>
        /// <param name="doc"></param>
        public static void InitialLayer(this Document doc)
        {
            //手工创建全局图层

            if (doc == null) doc = BaseTools.ActiveDocument;
            // A null doc falls back to the active document, and if there is still none, nothing is
            // created.
            if (doc != null)
            {
                Database db = doc.Database;
                // This outer transaction is the top transaction for the IsHaveLayer checks below,
                // which open layer records through GetObject. Each CreateLayer call nests its own
                // transaction inside it.
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    // Each layer is guarded by IsHaveLayer, so an existing layer keeps its colour
                    // and linetype. The arguments are an ACI colour index, a linetype name and a
                    // 1/0 flag for making the layer current.
                    try
                    {
                        //创建图层
                        if (!IsHaveLayer("工艺编号图层"))                    //工艺编号图层
                            CreateLayer(doc, "工艺编号图层", 7, "Continuous", 0);

                        if (!IsHaveLayer("基础图层"))                //基础图层
                            CreateLayer(doc, "基础图层", 7, "Continuous", 0);

                        // Only this layer passes 1, so it becomes the current layer, and only when
                        // it has to be created here; an existing 默认图层 is not made current.
                        if (!IsHaveLayer("默认图层"))             //默认图层
                            CreateLayer(doc, "默认图层", 70, "Continuous", 1);

                        if (!IsHaveLayer("未选配图层"))          //未选配图层
                            CreateLayer(doc, "未选配图层", 7, "Continuous", 0);

                        if (!IsHaveLayer("已选配图层"))           //已选配图层
                            CreateLayer(doc, "已选配图层", 7, "Continuous", 0);

                        // Non-continuous linetypes such as ACAD_ISO02W100, DASHED, DASHED2, Center
                        // and CENTER2 are loaded by name in SetLayerLine when the layer is
                        // created.
                        if (!IsHaveLayer("预留图层"))            //预留图层
                            CreateLayer(doc, "预留图层", 4, "ACAD_ISO02W100", 0);

                        if (!IsHaveLayer("客户自备图层"))        //客户自备图层
                            CreateLayer(doc, "客户自备图层", 6, "DASHED", 0);

                        if (!IsHaveLayer("待定义图层"))            //待定义图层
                            CreateLayer(doc, "待定义图层", 10, "ACAD_ISO02W100", 0);

                        if (!IsHaveLayer("可选设备图层"))        //可选设备图层
                            CreateLayer(doc, "可选设备图层", 3, "ACAD_ISO02W100", 0);

                        if (!IsHaveLayer("soltarel"))          //图层
                            CreateLayer(doc, "soltarel", 7, "Continuous", 0);

                        if (!IsHaveLayer("buyer"))          //图层
                            CreateLayer(doc, "buyer", 6, "Continuous", 0);

                        if (!IsHaveLayer("exist"))          //图层
                            CreateLayer(doc, "exist", 8, "Continuous", 0);

                        if (!IsHaveLayer("future"))          //图层
                            CreateLayer(doc, "future", 4, "DASHED2", 0);

                        if (!IsHaveLayer("house"))            //房间图层
                            CreateLayer(doc, "house", 254, "Continuous", 0);

                        if (!IsHaveLayer("Door"))            //门图层
                            CreateLayer(doc, "Door", 254, "Continuous", 0);

                        if (!IsHaveLayer("Door"))            //门图层
                            CreateLayer(doc, "Door", 253, "Center2", 0);

                        if (!IsHaveLayer("hole"))         //洞口图层
                            CreateLayer(doc, "hole", 7, "Continuous", 0);

                        if (!IsHaveLayer("ZYM"))          //图层
                            CreateLayer(doc, "ZYM", 7, "Continuous", 0);

                        if (!IsHaveLayer("DYM"))          //图层
                            CreateLayer(doc, "DYM", 4, "Center", 0);

                        if (!IsHaveLayer("text"))            //文字图层
                            CreateLayer(doc, "text", 255, "Continuous", 0);

                        if (!IsHaveLayer("interface"))                //接口图层
                            CreateLayer(doc, "interface", 251, "DASHED2", 0);

                        if (!IsHaveLayer("repair"))                //修改图层
                            CreateLayer(doc, "repair", 1, "Continuous", 0);

                        if (!IsHaveLayer("connect"))                //连接图层
                            CreateLayer(doc, "connect", 7, "Continuous", 0);

                        if (!IsHaveLayer("DIM"))                //标注图层
                            CreateLayer(doc, "DIM", 3, "Continuous", 0);

                        if (!IsHaveLayer("PL"))
                            CreateLayer(doc, "PL", 40, "Continuous", 0);

                        if (!IsHaveLayer("AP"))
                            CreateLayer(doc, "AP", 5, "Continuous", 0);

                        // The layers created in this block are the same names held in LayerNames,
                        // which CreateLayers checks before calling this method.
                        if (!IsHaveLayer("轴网_轴线"))            //轴线图层
                            CreateLayer(doc, "轴网_轴线", 1, "CENTER2", 0);

                        if (!IsHaveLayer("轴网_标注"))            //轴线标注
                            CreateLayer(doc, "轴网_标注", 7, "Continuous", 0);
                    }
                    catch (System.Exception ex)
                    {
                        // An exception not handled inside CreateLayer skips the remaining layers.
                        // Its message goes only to the console, and finally still commits the
                        // layers made so far.
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        tran.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 图层颜色获取  layername
        /// </summary>
        /// <param name="bAttr"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static string GetLayer(BaseAttr bAttr, string layerName)
        {
            string returnLayer;

            // A null attribute maps to the default layer.
            if (bAttr == null)
            {
                return "默认图层";
            }

            // Only these three attribute kinds are classified; every other BaseAttr subtype also
            // gets 默认图层.
            bool isAttr = bAttr is EntityAttr;
            bool isAxis = bAttr is Model.AxisAttr;
            bool isAxisTag = bAttr is Model.AxisTagAttr;

            if (!isAttr && !isAxis && !isAxisTag)
            {
                return "默认图层";
            }

            //轴线标注
            if (isAxisTag)
            {
                // Axis tags go to the dimension layer before the drawing style is read.
                return "DIM";
            }

            // From here only EntityAttr and AxisAttr inputs remain. EntityAttr flags are read only
            // when isAttr is true, and otherwise the branches fall back to soltarel.
            emEntityStyle drawingStyle = bAttr.DrawingStyle;

            switch (drawingStyle)
            {
                // In these architectural styles, customer-supplied is tested before reserved, the
                // reverse of the default branch. An entity with both IsSelf and IsReserve
                // therefore goes to buyer here but to 预留图层 below.
                case emEntityStyle.CustomArchitecture:
                case emEntityStyle.hole:
                case emEntityStyle.electricalSwitch:
                case emEntityStyle.wallOut:
                case emEntityStyle.embedBox:
                    if (!isAttr)
                    {
                        returnLayer = "soltarel";
                    }
                    else if (((EntityAttr)bAttr).IsSelf)          //自备
                    {
                        returnLayer = "buyer";
                    }
                    else if (((EntityAttr)bAttr).IsReserve)       //预留
                    {
                        returnLayer = "future";
                    }
                    else
                    {
                        returnLayer = "soltarel";
                    }
                    break;
                // Show-style entities from a customer original file go to DYM when
                // inverted-embedded and otherwise to ZYM; other show entities go to hole.
                case emEntityStyle.show:
                    if (!isAttr)
                    {
                        returnLayer = "soltarel";
                    }
                    else if (bAttr.DrawingType == emEntityType.CustomerOriginalFile)
                    {
                        returnLayer = ((EntityAttr)bAttr).IsInvertedEmbed ? "DYM" : "ZYM";
                    }
                    else
                    {
                        returnLayer = "hole";
                    }
                    break;
                default:
                    // layerName is read only here. A caller asking for 待定义图层 keeps it, even when
                    // the input is not an EntityAttr.
                    if ("待定义图层".Equals(layerName))
                    {
                        returnLayer = layerName;
                    }
                    else if (!isAttr)
                    {
                        returnLayer = "soltarel";
                    }
                    else
                    {
                        EntityAttr entityAttr = (EntityAttr)bAttr;

                        //颜色图层判断
                        if (entityAttr.IsReserve)                 //预留
                        {
                            returnLayer = "预留图层";
                        }
                        else if (entityAttr.IsSelf)               //客户自备
                        {
                            returnLayer = "客户自备图层";
                        }
                        else if (entityAttr.IsOption)             //可选
                        {
                            returnLayer = "可选设备图层";
                        }
                        else if (entityAttr.IsTemp || entityAttr.IsNew || entityAttr.IsOnlyOffer)
                        {
                            returnLayer = "已选配图层";
                        }
                        else if (!entityAttr.IsNeedConfig)        //无需选配
                        {
                            // Items that need no configuration are placed with the configured
                            // ones.
                            returnLayer = "已选配图层";
                        }
                        else if (!string.IsNullOrEmpty(entityAttr.MaterialNo) && !entityAttr.IsConfig)
                        {
                            returnLayer = "未选配图层";
                        }
                        else if (entityAttr.IsConfig)             //已选配
                        {
                            // Reached only when MaterialNo is empty, since a non-empty MaterialNo
                            // with IsConfig true would also land here and a false IsConfig was
                            // taken above.
                            returnLayer = "已选配图层";
                        }
                        else
                        {
                            returnLayer = "默认图层";
                        }
                    }
                    break;
            }
            return returnLayer;
        }

        /// <summary>
        /// 创建图层,以cad中定义的相应颜色，默认换行
        /// </summary>
        /// <param name="layername">要创建图层的名字</param>
        /// <param name="colorIndex">图层颜色索引值</param>
        /// <param name="linetypeName">图层线型的名字</param>
        /// <param name="isCurrent">是否是当前图层, 0-不是当前图层； 1-是当前图层</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreateLayer(Document doc, string layername, short colorIndex, string linetypeName, int isCurrent)
        {
            //颜色
            Color cl = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            // Converts the index to an ACI colour and delegates to the Color overload, which does
            // the work in its own transaction.
            CreateLayer(doc, layername, cl, linetypeName, isCurrent);
        }


        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="layername">要创建图层的名字</param>
        /// <param name="color">图层颜色</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CreateLayer(Document doc, string layername, Color color, string linetypeName, int isCurrent)
        {
            // A null document returns without creating anything.
            if (doc == null)
            {
                return;
            }

            // CAD对象（数据库，编辑器等）
            Database db = HostApplicationServices.WorkingDatabase;

            // doc supplies only the editor for error messages; the layer itself goes into the
            // working database.
            Editor ed = doc.Editor;

            // 开启事务
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // 检查是否有效图层名
                    // 如果非法，抛出异常
                    SymbolUtilityServices.ValidateSymbolName(layername, false);

                    // 新建图层（已存在则取已有图层）
                    bool isAdded = db.AddLayer(layername) != ObjectId.Null;
                    // AddLayer returns the id of the existing layer when the name is already
                    // taken, so isAdded is also true for existing layers. Their colour, linetype
                    // and lineweight are then overwritten. Callers that must keep an existing
                    // layer unchanged check IsHaveLayer first, as InitialLayer does.
                    if (isAdded)
                    {
                        // 基于此图层设置图层颜色
                        SetLayerColor(db, layername, color);
                        // 基于此图层设置图层线型
                        SetLayerLine(db, tran, layername, linetypeName);

                        // 设置被选中的图层为当前的图层
                        if (isCurrent == 1)
                        {
                            // A false result from SetCurrentLayer, meaning the layer was already
                            // current, is ignored.
                            SetCurrentLayer(db, layername);
                        }
                    }
                }

                // 任何CAD运行环境错误都抛出异常
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Only AutoCAD runtime exceptions are caught and echoed to the command line,
                    // and the commit after the catch then keeps whatever changed before the
                    // failure. Other exception types propagate, and the uncommitted transaction is
                    // rolled back when the using block disposes it.
                    ed.WriteMessage(ex.Message + "\n");
                }

                // 事务提交
                tran.Commit();
            }
        }
        /// <summary>
        /// 判断图层是否存在（同IsHaveLayer）
        /// </summary>
        public static bool LayerExists(this string layerName)
        {
            // Extension form of IsHaveLayer, so callers can write name.LayerExists().
            return IsHaveLayer(layerName);
        }

        /// <summary>
        /// 判断图层是否存在
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static bool IsHaveLayer(string layerName)
        {
            Database db;
            bool result;

            // 环境数据库

            db = HostApplicationServices.WorkingDatabase;

            // GetAllLayers opens every record through GetObject, so a transaction on the working
            // database must already be open. An empty or null list returns false at once.
            List<LayerTableRecord> lstLayers = db.GetAllLayers();
            if (lstLayers == null || lstLayers.Count == 0)
                return false;

            result = false;
            foreach (var layer in lstLayers)
            {
                // The match is exact, case-sensitive string equality, so a request for "door" does
                // not match a layer named "Door".
                if (layer.Name == layerName)
                {
                    result = true;
                    break;
                }


            }
            return result;
        }
        /// <summary>
        /// 修改图层的颜色和线型，要求图层命令必须按照CAD规定
        /// </summary>
        /// <param name="layername"></param>
        /// <param name="colorindex"></param>
        /// <param name="linetypeName"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ModifyLayer(string layername, int colorindex, string linetypeName)
        {
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The int is cast to short for the ACI setter. If the layer does not exist,
                    // both setters return false and nothing changes, and those results are not
                    // checked here.
                    SetLayerColor(db, layername, (short)colorindex);

                    // 修改被选中图层的线型
                    SetLayerLine(db, tran, layername, linetypeName);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Runtime errors are shown in a message box. The commit below still keeps any
                    // change made before the error.
                    CADUtilities.CADMsgBox(ex.Message);
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// 新建图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId AddLayer(this Database db, string layerName)
        {
            // The table is opened read-only through the caller's top transaction and upgraded only
            // when a new record has to be added.
            LayerTable lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            //判断是否已存在同名图层。若没有，则创建
            bool bo = lt.Has(layerName);
            if (!bo)
            {
                // The nested transaction registers the new record through AddNewlyCreatedDBObject.
                // Committing it passes the change to the enclosing transaction, which must still
                // commit for the layer to persist.
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    LayerTableRecord newLayer = new LayerTableRecord();
                    newLayer.Name = layerName;
                    // UpgradeOpen and DowngradeOpen bracket the write, so the table is back in
                    // read mode for the lookup below.
                    lt.UpgradeOpen();
                    lt.Add(newLayer);
                    db.TransactionManager.AddNewlyCreatedDBObject(newLayer, true);
                    lt.DowngradeOpen();
                    tran.Commit();
                }
            }
            // For an existing name this is the existing record's id, so a successful call always
            // returns a real id, whether the layer was new or not.
            ObjectId ltId = lt[layerName];
            return ltId;
        }

        /// <summary>
        /// 修改图层的颜色
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLayerColor(this Database db, string layerName, short colorIndex)
        {
            LayerTableRecord layer = null;
            bool isOk = false;
            LayerTable lt;
            ObjectId ltId;
            //layer表服务
            lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            // Returns false and changes nothing when the layer is missing. Otherwise the record is
            // opened for write, recoloured and downgraded back to read.
            bool bo = lt.Has(layerName);
            if (bo)
            {
                ltId = lt[layerName];
                layer = (LayerTableRecord)ltId.GetObject(OpenMode.ForWrite);
                layer.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                isOk = true;
                layer.DowngradeOpen();
            }
            return isOk;
        }

        /// <summary>
        /// 修改图层的颜色
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLayerColor(this Database db, string layerName, Color color)
        {
            LayerTableRecord layer = null;
            bool isOk = false;
            LayerTable lt;
            ObjectId ltId;
            //layer表服务
            lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            // Same steps as the index overload but assigns a ready Color, so true colours can be
            // set as well as ACI indexes.
            bool bo = lt.Has(layerName);
            if (bo)
            {
                ltId = lt[layerName];
                layer = (LayerTableRecord)ltId.GetObject(OpenMode.ForWrite);
                layer.Color = color;
                isOk = true;
                layer.DowngradeOpen();
            }
            return isOk;
        }

        /// <summary>
        /// 修改图层线型
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLayerLine(this Database db, Transaction trans, string layerName, string lineTypeName)
        {
            LayerTableRecord layer;
            bool isOk = false;
            LayerTable lt;
            ObjectId layerId;
            ObjectId ltId;
            // A null or empty linetype name returns false without touching the layer, so the
            // lineweight is not reset either.
            bool bo = string.IsNullOrEmpty(lineTypeName);
            if (!bo)
            {
                //layer表服务
                lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
                bo = lt.Has(layerName);
                if (bo)
                {
                    layerId = lt[layerName];
                    layer = (LayerTableRecord)layerId.GetObject(OpenMode.ForWrite);
                    // Every call that finds the layer also sets its lineweight to 0.00 mm,
                    // replacing whatever lineweight it had.
                    layer.LineWeight = LineWeight.LineWeight000;
                    ltId = LineTypeTools.LoadLineType(db, lineTypeName);
                    // If LoadLineType yields ObjectId.Null, the layer keeps its old linetype, yet
                    // the method still returns true. A true result only means the layer was found.
                    if (ltId != ObjectId.Null)
                    {
                        layer.LinetypeObjectId = ltId;
                    }
                    layer.DowngradeOpen();
                    isOk = true;
                }
            }
            return isOk;
        }

        /// <summary>
        /// 图层打开与关闭
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetLayerOff(this Database db, string layerName, bool isOff)
        {
            LayerTableRecord layer = null;
            bool isOk = false;
            LayerTable lt;
            ObjectId ltId;
            //layer表服务
            lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            // isOff true hides the layer and false shows it; the result is false only when the
            // layer is missing.
            bool bo = lt.Has(layerName);
            if (bo)
            {
                ltId = lt[layerName];
                layer = (LayerTableRecord)ltId.GetObject(OpenMode.ForWrite);
                layer.IsOff = isOff;
                layer.DowngradeOpen();
                isOk = true;
            }
            return isOk;
        }

        /// <summary>
        /// 设置当前图层,图层不存在或已是当前图层时返回false
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetCurrentLayer(this Database db, string layerName)
        {
            LayerTable lt;
            ObjectId ltId;
            lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            bool bo = lt.Has(layerName);
            if (bo)
            {
                ltId = lt[layerName];
                // bo is reused: from here on it means the layer needs switching. The method
                // returns true only when Clayer actually changed, for example false when asked for
                // the layer that is already current.
                bo = db.Clayer != ltId;
                if (bo)
                {
                    db.Clayer = ltId;
                }
            }
            return bo;
        }

        /// <summary>
        /// 获取全部图层
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<LayerTableRecord> GetAllLayers(this Database db)
        {
            var lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            List<LayerTableRecord> layerList = new List<LayerTableRecord>();
            // Each record is opened read-only through the caller's transaction, so the returned
            // objects are usable only while that transaction stays open.
            foreach (ObjectId layerId in lt)
            {
                var layer = (LayerTableRecord)layerId.GetObject(OpenMode.ForRead);
                layerList.Add(layer);
            }
            return layerList;
        }

        /// <summary>
        /// 删除图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static bool DeleteLayer(this Database db, string layerName)
        {
            LayerTable lt;
            ObjectId ltId = ObjectId.Null;
            LayerTableRecord ltRecord;
            bool isOk = false;
            lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            //定义图层（0）和视口图层（defpoints）不可删除
            bool bo = layerName == "0";
            if (!bo)
            {
                bo = layerName == "Defpoints";
            }
            if (!bo)
            {
                bo = lt.Has(layerName);
                if (bo)
                {
                    ltId = lt[layerName];
                    //当前图层不可删除
                    if (ltId != db.Clayer)
                    {
                        ltRecord = (LayerTableRecord)ltId.GetObject(OpenMode.ForRead);
                        // GenerateUsageData fills in IsUsed on the layer records, so the check
                        // below reflects whether entities still reference this layer; a used layer
                        // is kept and false is returned.
                        lt.GenerateUsageData();
                        if (ltRecord.IsUsed)
                        {
                            isOk = false;
                        }
                        else
                        {
                            ltRecord.UpgradeOpen();
                            // Erase(true) marks the record erased inside the caller's transaction,
                            // and the removal persists only if that transaction commits.
                            ltRecord.Erase(true);
                            isOk = true;
                        }
                    }
                }
            }
            return isOk;
        }

        /// <summary>
        /// 获取所有图层的ObjectID
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<ObjectId> GetAllLayerObjectIds(this Database db)
        {
            // Collects ids without opening any layer record, which is cheaper than GetAllLayers
            // when only the ids are needed.
            var lt = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
            List<ObjectId> layerList = new List<ObjectId>();
            foreach (ObjectId layerId in lt)
            {
                layerList.Add(layerId);
            }
            return layerList;
        }

    }
}
