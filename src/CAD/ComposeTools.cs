/*
 * Turns a selection of drawing entities into a compose record with one item per block reference,
 * text or line, each holding its offset from a chosen base point, and later rebuilds the block
 * items as a draggable group. ParseCompose reads the entities inside the caller's transaction and
 * resolves each block name to a drawing row in the local database. SaveCompose writes the result
 * to the cloud and then to the local database. MoveJigEnts reads the stored items back, recreates
 * block references around the origin and lets the user drag them into the current space within the
 * caller's transaction. Block names are matched loosely both ways: a trailing "_number" is
 * stripped when parsing, and "_" plus the drawing version is appended when rebuilding.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.GeneralLibrary;
using ZenleVio.Model.DB;
using FSCommon;
using FSCommon.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// Every member is static; the only shared state is the local database reached through
    /// AppInstance.localdb.
    /// </summary>
    public class ComposeTools
    {
        /// <summary>
        /// 根据实体生成一个存入数据库里的组合集对象数据。
        /// </summary>
        /// <param name="idlist">实体集</param>
        /// <param name="position">组合集的起始位置</param>
        /// <returns>如果实体集为空返回组合集只包含BasePos_X,BasePos_Y,BasePos_Z和ComposeID，如果实体集有实体返回包含所有信息的组合集</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static dsbase_compose ParseCompose(Transaction trans, List<ObjectId> idlist, Point3d position)
        {
            //声明返回对象，并初始化
            dsbase_compose compose = new dsbase_compose();
            // Format "N" gives 32 hex digits without hyphens, upper-cased here; item ids use the
            // same form.
            compose.compose_id = System.Guid.NewGuid().ToString("N").ToUpper();
            compose.basepos_x = position.X;
            compose.basepos_y = position.Y;
            compose.basepos_z = position.Z;
            compose.status = "0";
            //判断传人的实体集是否为且，如果为空或者没有值直接返回compose
            if (idlist == null || idlist.Count == 0) 
                return compose;
            
            // One try covers the whole loop, so any failure on any entity, including an unresolved
            // block name, shows a message box and returns null rather than a partial compose.
            try
            {
                // items is created only after the empty-selection return, so a null or empty list
                // yields a compose whose items keeps its default value.
                compose.items = new List<dsbase_compose_item>();
                dsbase_compose_item item;
                BlockReference img;
                Entity ent;
                DBObject obj;
                DataSet ds;
                string sql = string.Empty;
                int seq = 0;
                //循环发传人实体集的实体
                foreach (ObjectId id in idlist)
                {
                    //排除非空并且被删除的实体，以及本身并非在块定义中的实体。
                    if (id == ObjectId.Null || id.IsErased || !BlockTools.IsOwnerBlock(id)) continue;

                    // seq is advanced before the type check, so an entity of an unhandled type
                    // still uses a number and later items' seq values can skip one.
                    seq++;
                    item = new dsbase_compose_item();
                    item.compose_item_id = Guid.NewGuid().ToString("N").ToUpper();
                    item.compose_id = compose.compose_id;
                    // The entity's class name is stored, and the block test below relies on it.
                    obj =trans.GetObject(id, OpenMode.ForRead, false);
                    item.img_type = obj.GetType().Name;
                    item.seq = seq;
                    // Handle.Value is a long, so the handle is stored in decimal: a handle shown
                    // as hex 2A becomes "42".
                    item.handle = id.Handle.Value.ToString();
                    item.iskey = emITorF.N.ToString();
                    item.status = "0";
                    //如果是块参照或者自定义图块
                    if (item.img_type.Contains(emEntityObjType.BlockReference.ToString()) || item.img_type.Contains(emEntityObjType.ObjectId.ToString()))
                    {
                        item.img_name = BlockTools.BlockName(id);
                        img = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
                        item.scale_x = img.ScaleFactors.X;
                        item.scale_y = img.ScaleFactors.Y;
                        item.scale_z = img.ScaleFactors.Z;
                        sql = SqlHelper.con_getdrawingforimgname;
                        sql = string.Format(sql, SqlText(item.img_name));
                        ds = AppInstance.localdb.Execute(sql);
                        //如果查询结果为空，则查看以"_"分割的两段字符串是否是一个是int类型，中间是"_"的4和5种情况
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            string suffix = string.Empty;
                            // Only the text after the last underscore is tested: "Pump_3" is
                            // retried as "Pump", while "Pump_A" keeps its name and the second
                            // query repeats the first.
                            int index = item.img_name.LastIndexOf('_');
                            if (index > -1)
                            {
                                suffix = item.img_name.Substring(index + 1);
                                if (DataTypeHelper.IsInt(suffix)) item.img_name = item.img_name.Substring(0, index);
                            }
                            sql = SqlHelper.con_getdrawingforimgname;
                            sql = string.Format(sql, SqlText(item.img_name));
                            ds = AppInstance.localdb.Execute(sql);
                        }
                        // This throw is caught below, so one block without a drawing row discards
                        // the whole compose.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) throw new Exception(item.img_name + " don't exists");
                        item.drawing_id = ds.Tables[0].Rows[0]["DRAWING_ID"].ToString();
                        // Offsets are relative to the base point: a block at (110, 50, 0) with
                        // position (100, 20, 0) gives (10, 30, 0).
                        item.offset_x = img.Position.X - position.X;
                        item.offset_y = img.Position.Y - position.Y;
                        item.offset_z = img.Position.Z - position.Z;
                        item.rotate = img.Rotation;
                        // dynamic_json is set only for dynamic blocks and otherwise keeps its
                        // default.
                        if (DynamicBlockTools.IsDynamic(id)) item.dynamic_json = DynamicBlockTools.GetDynPropertiesJson(id);
                    }
                    //如果是文本
                    else if (obj is DBText)
                    {
                        ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                        item.text_str = ((DBText)ent).TextString;
                        item.offset_x = ((DBText)ent).Position.X - position.X;
                        item.offset_y = ((DBText)ent).Position.Y - position.Y;
                        item.offset_z = ((DBText)ent).Position.Z - position.Z;
                    }
                    //如果是线
                    else if (obj is Line)
                    {
                        ent = (Entity)trans.GetObject(id, OpenMode.ForRead);
                        item.startpos_x = ((Line)ent).StartPoint.X;
                        item.startpos_y = ((Line)ent).StartPoint.Y;
                        item.startpos_z = ((Line)ent).StartPoint.Z;
                        item.endpos_x = ((Line)ent).EndPoint.X;
                        item.endpos_y = ((Line)ent).EndPoint.Y;
                        item.endpos_z = ((Line)ent).EndPoint.Z;
                        // A line keeps its absolute end points, and its offset is measured from
                        // the start point.
                        item.offset_x = ((Line)ent).StartPoint.X - position.X;
                        item.offset_y = ((Line)ent).StartPoint.Y - position.Y;
                        item.offset_z = ((Line)ent).StartPoint.Z - position.Z;
                    }
                    else//其他类型不处理
                    {
                        // Skipped entities add no item, but their seq number is already used.
                        continue;
                    }
                    //如果是单独成题时把
                    if (compose.draw_style == emEntityStyle.Pie.ToString()) item.offset_h = 0;
                    else item.offset_h = item.offset_y;
                    compose.items.Add(item);
                }
            }
            catch (Exception ex)
            {
                FSCommon.Utilities.MsgBox(ex.Message);
                return null;
            }
            
            return compose;
        }


        /// <summary>
        /// 保存一个组合集对象到数据库，先保存组合集本表和子表数据到云端，成功后再保存到本地数据库
        /// </summary>
        /// <param name="compose">组合集对象</param>
        /// <returns>组合集对象保存是否成功</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool SaveCompose(dsbase_compose compose)
        {
            bool localSaved = false;
            bool cloudSaved = false;
            // The cloud save takes a flat list with the header first and then the items, while the
            // local save takes the header as a key with its items as the child list.
            Dictionary<base_dbtable, List<base_dbtable>> coll_local = new Dictionary<base_dbtable, List<base_dbtable>>();
            List<base_dbtable> coll_cloud = new List<base_dbtable>();
            coll_cloud.Add(compose);
            coll_local.Add(compose, new List<base_dbtable>());

            if (compose.items != null && compose.items.Count > 0)
            {
                foreach (dsbase_compose_item item in compose.items)
                {
                    coll_cloud.Add(item);
                    coll_local[compose].Add(item);
                }
            }
            // The local save is attempted only after the cloud save succeeds.
            cloudSaved = compose.SaveDatabase(coll_cloud);
            if (cloudSaved)
            {
                localSaved = compose.SaveLocalDatabase(coll_local);
            }
            // true only when both saves succeed; a cloud save that succeeds followed by a failed
            // local save still returns false.
            return localSaved;
        }

        /// <summary>
        /// 根据组合集本表ID获取所有需要移动jig的实体，并移动jig动画方法
        /// </summary>
        /// <param name="trans">当前图形文档事务处理</param>
        /// <param name="composeID">组合集本表ID</param>
        /// <returns>组合集的起点</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static Point3d MoveJigEnts(Transaction trans, string composeID)
        {
            //处理本地组合集对象
            dsbase_compose_item composeitem = new dsbase_compose_item();
            // Only items of this compose with status '0' are loaded; the id is quote-escaped
            // before being placed into the filter text.
            List<base_dbtable> coll = composeitem.SearchLocalModel("COMPOSE_ID = '" + SqlText(composeID) + "' AND STATUS = '0'");
            // A compose without items (e.g. saved from an empty selection) has nothing to drag and
            // returns the origin, as a cancelled drag does.
            if (coll == null) return Point3d.Origin;
             
            EntityList ents = new EntityList(new Entity[0]);
            BlockReference img = null;
            Point3d basePt = Point3d.Origin;
            Point3d newPt = Point3d.Origin;
            ObjectId blockID = ObjectId.Null;
            Scale3d scale;
            string blockName = string.Empty;
            dsbase_compose_item item = null;
            double rotate = 0;
            DataRow row = null;

            foreach (base_dbtable dbtable in coll)
            {
                item = (dsbase_compose_item)dbtable;

                //可能有部分图纸数据不完整
                if (string.IsNullOrEmpty(item.drawing_id))
                {
                    continue;
                }
                // ParseCompose sets drawing_id only for block references, so text and line items
                // are skipped, as are items whose drawing row is no longer found.
                row = CADUtilities.GetImageRow(item.drawing_id);
                if (row == null) continue;
                PropertyTools.NewAttr(row);
                // basePt stays at the origin, so each reference is placed at its stored offset and
                // the group is positioned by the drag.
                newPt = new Point3d(basePt.X + item.offset_x, basePt.Y + item.offset_y, basePt.Z + item.offset_z);
                scale = new Scale3d(item.scale_x, item.scale_y, item.scale_z);
                rotate = item.rotate;
                blockName = item.img_name;
                blockID = BlockTools.GetBlockRecordId(blockName);
                if (blockID == ObjectId.Null)
                {
                    // Fallback to the versioned name, e.g. "Pump" with DRAWING_VERSION 2 becomes
                    // "Pump_2", the reverse of the suffix stripping in ParseCompose.
                    blockName = item.img_name + "_" + row["DRAWING_VERSION"].ToString();
                    blockID = BlockTools.GetBlockRecordId(blockName);
                }
                if (blockID == ObjectId.Null)
                {
                    continue;
                }
                // These references are not yet in any database; they exist only in the jig until
                // the drag is accepted.
                img = new BlockReference(newPt, blockID);
                
                img.ScaleFactors = scale;
                img.Rotation = rotate;
                ents.Add(img);
            }
            EntsMoveJig jig = new EntsMoveJig(ents);
            // Drag runs even when no reference was built, in which case ents is empty.
            PromptResult ppr = BaseTools.ActiveEditor.Drag(jig);
            if (ppr.Status == PromptStatus.OK)
            {
                // The returned point is the jig's OldPosition after the accepted drag.
                newPt = jig.OldPosition;
                // 拖动确定后，组合的图元加入当前空间
                BlockTableRecord space = (BlockTableRecord)trans.GetObject(BaseTools.CADDB.CurrentSpaceId, OpenMode.ForWrite);
                foreach (Entity ent in ents)
                {
                    space.AppendEntity(ent);
                    // Each new entity is registered with the caller's transaction, which must be
                    // committed for the group to stay in the drawing.
                    trans.AddNewlyCreatedDBObject(ent, true);
                }
            }
            else
            {
                newPt = Point3d.Origin;
                // The temporary references never reach the drawing, so they are disposed here.
                foreach (Entity ent in ents)
                {
                    ent.Dispose();
                }
            }

            return newPt;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote, e.g. O'Neil becomes O''Neil; null becomes an empty
            // string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
