/*
 * Copies data from a source block reference to the entities linked to it through RefHandleTools:
 * attribute values go through BlockTools, and dynamic-block parameters go through
 * ModifyDynamicProp. The linked set comes from RefHandleTools.GetRefHandleIds.
 * ModifyDynamicPropForRefHandle also follows one extra level of links from each child. XData flags
 * (IsNotDynamic, IsCopyVirtical, IsCopyObj, DrawingStyle) decide which sources and children take
 * part. SetDynamicProp writes a list of DynamicPropItem values onto a target's dynamic properties,
 * converting each value to the target property's type code. Objects are opened through a
 * transaction, either passed in or the database's top transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CZStudio.CommonLibrary.GeneralLibrary.Serializer;
using Autodesk.AutoCAD.Runtime;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {

        #region --- 块操作 

        /// <summary>
        /// 用于修改Prop的Block，不使用队列处理
        /// </summary>
        public static void ModifyPropBlockForRefHandle(Transaction trans, ObjectId source)
        {
            //如果不是动态块就不参与计算
            if (!IsDynamicEnabled(source, trans))
                return;

            List<ObjectId> ids_all = new List<ObjectId>();
            IEnumerable<ObjectId> blockIds = null;

            // The children are the ids in the source's RefHandle links, and with no links there is
            // nothing to update.
            List<ObjectId> childids = RefHandleTools.GetRefHandleIds(source, true);
            if (childids == null || childids.Count == 0)
                return;

            // blockIds is evaluated lazily, so Count() and First() each rescan childids. First()
            // runs before Remove, so only the first live BlockReference is dropped from the update
            // set and any later block references stay in it.
            blockIds = childids.Where(m => m.IsOk() && m.GetObject(OpenMode.ForRead) is BlockReference);
            if (blockIds != null && blockIds.Count() > 0)
            {
                childids.Remove(blockIds.First());
            }
            ids_all.AddRange(childids);

            //修改属性
            var attInfo = BlockTools.GetAttributesInBlockReference(source);
            // A source without attributes ends the method before any child is touched.
            if (attInfo == null || attInfo.Count == 0)
                return;

            // Each remaining child gets the source's attribute values. The check also skips the
            // source if it appears among its own links.
            foreach (ObjectId child in childids)
            {
                //空对象、删除对象或源对象则跳过
                if (child == ObjectId.Null || child.IsErased || child == source)
                    continue;

                //修改提取的数值参与计算
                BlockTools.UpdateAttributesInBlock(child, attInfo);
            }
        }

        /// <summary>
        /// 用于修改参照的Block，不使用队列处理
        /// </summary>
        public static void ModifyDynamicPropForRefHandle( Transaction trans, ObjectId source)
        {
            // bTrue.ToString() is "True", so each flag test below matches the XData text "true" in
            // any letter case. Any of the three flags set on the source stops all propagation.
            bool bTrue = true;

            //不参与计算
            if (XDataTools.GetXDataValue(source, "IsNotDynamic") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsNotDynamic").ToLower())
                return;
            //垂直拷贝
            if (XDataTools.GetXDataValue(source, "IsCopyVirtical") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsCopyVirtical").ToLower())
                return;
            //如果是拷贝的非参数化的对象，则跳出 IsCopyObj 拷贝
            if (XDataTools.GetXDataValue(source, "IsCopyObj") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsCopyObj").ToLower())
                return;

            List<ObjectId> ids_all = new List<ObjectId>();
            List<ObjectId> childids = RefHandleTools.GetRefHandleIds(source, true);
            if (childids == null || childids.Count == 0)
                return;

            // As in ModifyPropBlockForRefHandle, only the first linked block reference is removed,
            // and the rest of childids becomes the starting work list ids_all.
            IEnumerable<ObjectId> childDyn = childids.Where(m => m.IsOk() && IsRefHandleBlockOrDynamic(m, source));
            if (childDyn != null && childDyn.Count() > 0)
            {
                childids.Remove(childDyn.First());
            }
            ids_all.AddRange(childids);

            // outids collects ids that must not receive parameters: null or erased ids, the source
            // itself, and entities styled CopyWithDynamic under a CopyWithDynamic source.
            List<ObjectId> outids = new List<ObjectId>();
            var copyWithDynamic = FSCommon.emEntityStyle.CopyWithDynamic;
            foreach (ObjectId id in childids)
            {
                if (id == ObjectId.Null || id.IsErased) //删除的对象
                {
                    outids.Add(id);
                }
                else if (id.Handle.Value == source.Handle.Value)
                {
                    outids.Add(id);
                }
                else if (copyWithDynamic.ToString() == XDataTools.GetXDataValue(source, "DrawingStyle") && copyWithDynamic.ToString() == XDataTools.GetXDataValue(id, "DrawingStyle"))
                {
                    outids.Add(id);
                }
                else
                {
                    // Other children are expanded one level: their own linked ids join ids_all,
                    // but the links of those grandchildren are not followed.
                    List<ObjectId> subids = RefHandleTools.GetRefHandleIds(id, true);
                    // A linked block with no links of its own adds nothing more; the other
                    // children are still gathered.
                    if (subids == null || subids.Count == 0) continue;

                    // For example, if the source links to [A, B] and A is the first block
                    // reference, A is dropped and ids_all = [B]. If B links to [source, C], source
                    // is skipped and C is appended, giving ids_all = [B, C].
                    foreach (ObjectId item in subids)
                    {
                        if (item.Handle.Value == source.Handle.Value)
                            continue;
                        if (item == ObjectId.Null || item.IsErased)
                            continue;
                        // This check keeps ids_all free of duplicates when several children link
                        // to the same entity.
                        if (ids_all.Contains(item))
                            continue;

                        if (copyWithDynamic.ToString() == XDataTools.GetXDataValue(source, "DrawingStyle") && copyWithDynamic.ToString() == XDataTools.GetXDataValue(item, "DrawingStyle"))
                        {
                            outids.Add(item);
                        }
                        else
                        {
                            ids_all.Add(item);
                        }
                    }
                }
            }

            //处理动态修改参数
            foreach (ObjectId child in ids_all)
            {
                // ids_all still holds every direct child, including the ones placed in outids
                // above, so they are filtered out here.
                if (outids.Contains(child))
                    continue;

                // Parameters are copied only when both source and child pass IsDynamicEnabled.
                if (IsDynamicEnabled(source) && IsDynamicEnabled(child))
                {
                    ModifyDynamicProp(trans, source, child, true);
                }
            }
        }

        /// <summary>
        /// 是否参与动态块计算：是动态块，且没有标记IsNotDynamic
        /// </summary>
        public static bool IsDynamicEnabled(ObjectId id, Transaction trans)
        {
            // The as-cast yields null for non-block entities, so those count as not dynamic.
            // Because of short-circuiting, the XData lookup runs only for dynamic block
            // references, and "true" matches in any case.
            var br = trans.GetObject(id, OpenMode.ForRead) as BlockReference;
            return br != null && br.IsDynamicBlock && !true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(id, "IsNotDynamic", false).ToUpper());
        }

        /// <summary>
        /// 是否参与动态块计算（在当前事务中打开对象）
        /// </summary>
        public static bool IsDynamicEnabled(ObjectId id)
        {
            // TopTransaction is null when no transaction is running on the id's database, so this
            // overload must be called inside an active transaction.
            return IsDynamicEnabled(id, id.Database.TransactionManager.TopTransaction);
        }

        /// <summary>
        /// 对象是否为源对象RefHandle中关联的块参照（普通块或动态块）
        /// </summary>
        public static bool IsRefHandleBlockOrDynamic(ObjectId id, ObjectId source)
        {
            // The source's link list is fetched again on every call, so filtering n ids with this
            // method reads that list n times.
            return id.GetObject(OpenMode.ForRead) is BlockReference && RefHandleTools.GetRefHandleIds(source, true).Contains(id);
        }
        #endregion

        /// <summary>
        /// Sets one named dynamic parameter on the source block reference itself. It returns false
        /// only when one of the three XData flags is true, and still returns true when no property
        /// matches or the assignment throws.
        /// </summary>
        public static bool ModifyDynamicProp(Transaction trans, ObjectId source, string propName, object value)
        {
            bool bRet = true;
            bool bTrue = true;

            if (XDataTools.GetXDataValue(source, "IsCopyVirtical") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsCopyVirtical").ToLower())
                return false;
            if (XDataTools.GetXDataValue(source, "IsCopyObj") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsCopyObj").ToLower())
                return false;
            if (XDataTools.GetXDataValue(source, "IsNotDynamic") != null && bTrue.ToString().ToLower() == XDataTools.GetXDataValue(source, "IsNotDynamic").ToLower())
                return false;

            BlockReference pbr = null;
            DynamicBlockReferencePropertyCollection dbrpc=null;
            // The direct cast throws InvalidCastException if source is not a BlockReference. The
            // object is opened for write so property values can be assigned.
            pbr = (BlockReference)trans.GetObject(source, OpenMode.ForWrite, false);
            dbrpc = pbr.DynamicBlockReferencePropertyCollection;

            foreach (DynamicBlockReferenceProperty prop in dbrpc)
            {
                try
                {
                    // Origin parameters, under either the English or the localized name, are never
                    // written by name here.
                    if ("Origin".Equals(prop.PropertyName) || "原点".Equals(prop.PropertyName))
                    {
                        continue;
                    }

                    // Names are compared case-sensitively, and only the first match is written
                    // before the loop stops.
                    if (prop.PropertyName.Equals(propName))
                    {
                        prop.Value = value;
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
            return bRet;
        }

        /// <summary>
        /// 获取图元块所有的动态属性
        /// </summary>
        public static DynamicBlockReferencePropertyCollection GetDynamicProp(Transaction trans, ObjectId source)
        {
            // The object is opened for write so that values assigned through the returned
            // properties can be applied within the same transaction. The cast throws for non-block
            // entities.
            var ban = (BlockReference)trans.GetObject(source, OpenMode.ForWrite, false);
            var dic = ban.DynamicBlockReferencePropertyCollection;

            return dic;
        }

        /// <summary>
        /// 设置图元块的动态属性
        /// </summary>
        public static bool SetDynamicProp(Transaction trans, ObjectId target, List<DynamicPropItem> sourceProps, bool isIgnoreOrigin = true)
        {
            var br = (BlockReference)trans.GetObject(target, OpenMode.ForWrite);
            //保存原图位置
            var pPos = br.Position;

            DynamicBlockReferencePropertyCollection pc = br.DynamicBlockReferencePropertyCollection;

            Dictionary<string, object> dic = new Dictionary<string, object>();
            string linkName=string.Empty;

            Autodesk.AutoCAD.Geometry.Point3d p1, p2;
            // The first pass maps each origin entry to the name of the non-origin item just before
            // it in sourceProps.
            foreach (DynamicPropItem sourceProp in sourceProps)
            {
                //只读属性不参与
                if (sourceProp.ReadOnly)
                {
                    continue;
                }

                // The first writable item only seeds linkName and is never tested as an origin
                // itself.
                if (string.IsNullOrEmpty(linkName))
                {
                    linkName = sourceProp.Name;
                    continue;
                }
                
                // The English name "Origin" and the localized name are both matched, as in
                // ModifyDynamicProp.
                if ("Origin".Equals(sourceProp.Name) || "原点".Equals(sourceProp.Name))
                {
                    if (sourceProp.Value == null)
                        continue;

                    // For example, [Distance1, Origin, Angle1, Origin] gives dic keys Distance1
                    // and Angle1, each holding its origin point deserialized from the value's
                    // string form. Dictionary.Add throws if two origins follow the same name.
                    DPoint ptt = (DPoint)sourceProp.Value.ToString().DeSerializeNotNull(typeof(DPoint));
                    dic.Add(linkName, new Autodesk.AutoCAD.Geometry.Point3d(ptt.X, ptt.Y, ptt.Z));
                }
                else
                    linkName = sourceProp.Name;
            }

            // The second pass walks the target's properties with the same pairing rule, but here
            // only the English name Origin is matched.
            linkName = string.Empty;
            p1 = new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0);
            p2 = new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0);
            foreach (DynamicBlockReferenceProperty prop in pc)
            {
                //只读属性不参与
                if (prop.ReadOnly)
                {
                    continue;
                }

                if ("Origin".Equals(prop.PropertyName))
                {
                    if (!dic.ContainsKey(linkName))
                        continue;

                    p1 = (Autodesk.AutoCAD.Geometry.Point3d)dic[linkName];
                    p2 = (Autodesk.AutoCAD.Geometry.Point3d)prop.Value;
                    // The stored point becomes the target origin minus the source origin. For
                    // example, source (1,2,0) and target (4,6,0) give (3,4,0).
                    dic[linkName] = new Autodesk.AutoCAD.Geometry.Point3d(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
                }
                else
                {
                    linkName = prop.PropertyName;
                    try
                    {
                        // Where never returns null, so only the empty case matters. When several
                        // source items share the name, the first one is used.
                        IEnumerable<DynamicPropItem> propItems = sourceProps.Where(r => r.Name == prop.PropertyName);

                        if (propItems == null || propItems.Count() == 0)
                            continue;
                        // For names containing 可见性, the value is written only if it is among the
                        // allowed values. Contains uses Equals, so both the type and the value
                        // must match, and any other value leaves the property unchanged.
                        if (prop.PropertyName.Contains("可见性"))
                        {
                            System.Array A = prop.GetAllowedValues();
                            if (((object[])A).Contains(propItems.First().Value))
                            {
                                prop.Value = propItems.First().Value;
                            }
                        }
                        else
                            switch (prop.PropertyTypeCode)
                            {
                                // This continue applies to the enclosing foreach, so properties
                                // with this type code are skipped.
                                case (short)DxfCode.AttributePrompt:
                                    continue;
                                // Convert rounds a double to the nearest even integer, so 2.5
                                // becomes 2 and 3.5 becomes 4. Out-of-range values throw
                                // OverflowException, which is caught below.
                                case (short)DxfCode.Int16:
                                    prop.Value = Convert.ToInt16(propItems.First().Value);
                                    break;
                                case (short)DxfCode.Int32:
                                    prop.Value = Convert.ToInt32(propItems.First().Value);
                                    break;
                                case (short)DxfCode.Real:
                                    prop.Value = Convert.ToDouble(propItems.First().Value);
                                    break;
                                // Other type codes receive the source value unconverted.
                                default:
                                    {
                                        prop.Value = propItems.First().Value;
                                        break;
                                    }
                            }
                    } 
                    catch (System.Exception e)
                    {
                        // A failure on one property is printed and the loop moves on to the next,
                        // so the method still returns true.
                        System.Console.WriteLine(e.Message);
                    }
                }
            }

            return true;
        }
    }
}
