/*
 * Copies dynamic block property values onto a block reference, either from a list of name/value
 * pairs, from another property collection, or from a second block reference in the same
 * transaction. Each setter walks the target's properties in order and skips read-only ones. A
 * property gets a value only when a source entry has the same name (or a mapped name) and, for
 * non-visibility properties, an identical allowed-value list. Values are converted to the target's
 * DXF type code before assignment. A failure on one property is written to the console and the
 * walk moves on, so the return value reports only whether the early checks passed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 绘图基础方法类
    /// </summary>
    public partial class MakeDrawingBase
    {
        /// <summary>
        /// 指定图元设置动态块属性
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="target"></param>
        /// <param name="blockAttrs"></param>
        public static bool SetDynamicProp(Transaction trans, ObjectId target, List<DynamicBlockAttr> blockAttrs)
        {
            // A null id or an empty or null list returns false before anything is opened, so no
            // write lock is taken on the object.
            if (target == ObjectId.Null || blockAttrs == null || blockAttrs.Count == 0) return false;

            // The cast throws if the id is not a block reference, and this line sits outside the
            // try, so that exception reaches the caller.
            BlockReference blockDb = (BlockReference)trans.GetObject(target, OpenMode.ForWrite);

            Point3d targetOrigin = blockDb.Position;
            DynamicBlockReferencePropertyCollection targetProperties = blockDb.DynamicBlockReferencePropertyCollection;
            string lastPropName = string.Empty;
            Point3d sourceOrigin = Point3d.Origin, targetNewOrigin = Point3d.Origin;
            foreach (DynamicBlockReferenceProperty targetProperty in targetProperties)
            {
                if (targetProperty.ReadOnly)//只读属性
                {
                    continue;
                }
                else if ("Origin".Equals(targetProperty.PropertyName))
                {
                    continue;
                }
                try
                {
                    lastPropName = targetProperty.PropertyName;
                    // Names are matched exactly and case-sensitively; if blockAttrs holds two
                    // entries named "Width", only the first one's value is applied.
                    var variable = blockAttrs.Where(I => I.Name == lastPropName);
                    if (variable == null || variable.Count() == 0)
                        continue;
                    // The value is assigned without type conversion, so a mismatched type or a
                    // value outside the allowed list throws here and is caught below.
                    targetProperty.Value = variable.First().Value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            // True only means the guard passed; it does not say how many properties were actually
            // set.
            return true;
        }

        /// <summary>
        /// 指定图元设置动态块属性
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="target"></param>
        /// <param name="sourceProps"></param>
        public static bool SetDynamicProp(Transaction trans, ObjectId target, DynamicBlockReferencePropertyCollection sourceProps, bool isIgnoreOrigin = true)
        {
            // The XData value is compared in upper case against "TRUE", so "True", "true" and
            // "TRUE" all make the method return false without opening the block.
            if (XDataTools.GetXDataValue(target, "IsNotDynamic", false) != null
                && true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(target, "IsNotDynamic", false).ToUpper())) return false;
            BlockReference blockDb = (BlockReference)trans.GetObject(target, OpenMode.ForWrite);

            Point3d oldOrigin = blockDb.Position;
            DynamicBlockReferencePropertyCollection target_bprops = blockDb.DynamicBlockReferencePropertyCollection;
            Dictionary<string, object> diff_props = new Dictionary<string, object>();
            string name = string.Empty;

            // Pairs each "Origin" entry with the property name seen just before it; for source
            // order Distance1, Origin, Angle1, Origin the dictionary becomes {Distance1: first
            // origin, Angle1: second origin}.
            foreach (DynamicBlockReferenceProperty item in sourceProps)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = item.PropertyName;
                }
                else
                {
                    if ("Origin".Equals(item.PropertyName))
                        diff_props.Add(name, item.Value);//后加入的
                    else
                        name = item.PropertyName;//替换之前的
                }
            }

            // Reset so that in the target walk, name again tracks the most recent non-read-only,
            // non-Origin property, matching the pairing built above.
            name = string.Empty;
            Point3d referenceOrigin = Point3d.Origin, currentOrigin = Point3d.Origin;

            foreach (DynamicBlockReferenceProperty target_p in target_bprops)
            {
                if (target_p.ReadOnly)//只读属性
                {
                    continue;
                }
                else if ("Origin".Equals(target_p.PropertyName))
                {
                    // A target Origin entry whose preceding property had no Origin on the source
                    // is skipped.
                    if (!diff_props.ContainsKey(name))
                    {
                        continue;
                    }
                    referenceOrigin = (Point3d)diff_props[name];
                    currentOrigin = (Point3d)target_p.Value;
                    // The stored value becomes target origin minus source origin; a source origin
                    // of (1,2,0) and a target origin of (4,6,0) give (3,4,0).
                    diff_props[name] = new Point3d(currentOrigin.X - referenceOrigin.X, currentOrigin.Y - referenceOrigin.Y, currentOrigin.Z - referenceOrigin.Z);
                }
                else
                {
                    // Updated before the source scan so that a following Origin entry is keyed to
                    // this property.
                    name = target_p.PropertyName;
                    foreach (DynamicBlockReferenceProperty source in sourceProps)
                    {
                        try
                        {
                            // With isIgnoreOrigin set, Origin entries on the source are never
                            // copied onto the target.
                            if (isIgnoreOrigin && ("Origin".Equals(target_p.PropertyName) || "Origin".Equals(source.PropertyName)))
                            {
                                continue;
                            }
                            if (source.PropertyName == target_p.PropertyName)
                            {
                                // For properties whose name contains 可见性, the source value is
                                // applied only if it is in the target's allowed list; otherwise
                                // the target keeps its current state.
                                if (source.PropertyName.Contains("可见性"))
                                {
                                    var v = target_p.GetAllowedValues();
                                    if (v.Contains(source.Value))
                                        target_p.Value = source.Value;
                                }
                                else
                                {
                                    // Non-visibility properties are copied only when both
                                    // allowed-value lists match item for item. A mismatch
                                    // continues the scan, so a later source entry with the same
                                    // name can still be tried.
                                    if (!IsSameAllowedValues(target_p.GetAllowedValues(), source.GetAllowedValues()))
                                    {
                                        continue;
                                    }
                                    // The value is converted by the target's PropertyTypeCode: 40
                                    // to Double, 70 to Int16, 90 to Int32. Any other code gets the
                                    // source value as is.
                                    switch (target_p.PropertyTypeCode)//Rotation属性值转换//类型识别的时候会把Double类型的单位一起识别出来
                                    {
                                        case (short)DxfCode.Real:
                                            // Convert.ToInt16 and Convert.ToInt32 round doubles
                                            // and throw on overflow; 40000.0 into an Int16
                                            // property throws, is caught, and leaves the property
                                            // unchanged.
                                            target_p.Value = Convert.ToDouble(source.Value);
                                            break;
                                        case (short)DxfCode.Int16:
                                            target_p.Value = Convert.ToInt16(source.Value);
                                            break;
                                        case (short)DxfCode.Int32:
                                            target_p.Value = Convert.ToInt32(source.Value);
                                            break;
                                        default:
                                            target_p.Value = source.Value;
                                            break;
                                    }
                                }
                                // Stops at the first source property with the matching name once
                                // it has been handled, even if a visibility value was rejected.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception skips the break, so the scan continues with the next
                            // source property.
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 修改动态块属性
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="isIgnoreOrigin"></param>
        /// <param name="matchPropName"></param>
        /// <returns></returns>
        public static bool ModifyDynamicProp(
            Transaction trans,
            ObjectId source,
            ObjectId target,
            bool isIgnoreOrigin = true,
            Dictionary<string, string> matchPropName = null)
        {
            // Here the IsNotDynamic flag is read from the source block, not the target.
            if (XDataTools.GetXDataValue(source, "IsNotDynamic", false) != null
                && true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(source, "IsNotDynamic", false).ToUpper())) return false;

            BlockReference sourceDb = (BlockReference)trans.GetObject(source, OpenMode.ForRead);
            // Both references must be dynamic blocks, otherwise false is returned; the source is
            // opened read-only and the target for write.
            if (!sourceDb.IsDynamicBlock) return false;
            DynamicBlockReferencePropertyCollection sourceProps = sourceDb.DynamicBlockReferencePropertyCollection;

            BlockReference targetDb = (BlockReference)trans.GetObject(target, OpenMode.ForWrite);
            if (!targetDb.IsDynamicBlock) return false;
            DynamicBlockReferencePropertyCollection targetProps = targetDb.DynamicBlockReferencePropertyCollection;

            Point3d targetOrigin = targetDb.Position;

            Dictionary<string, object> newTargetProps = new Dictionary<string, object>();

            string srcName = string.Empty;
            // Builds the same name-to-Origin pairing as the overload above, here from the source
            // block's own properties.
            foreach (DynamicBlockReferenceProperty item in sourceProps)
            {
                if (string.IsNullOrEmpty(srcName))
                {
                    srcName = item.PropertyName;
                }
                else
                {
                    if ("Origin".Equals(item.PropertyName) || "Origin".Equals(item.PropertyName))
                        newTargetProps.Add(srcName, item.Value);//后加入的
                    else
                        srcName = item.PropertyName;//替换之前的
                }
            }

            srcName = string.Empty;

            Point3d sourceOrigin = Point3d.Origin;
            Point3d targetNewOrigin = Point3d.Origin;

            string sourcePropertyName = string.Empty;
            string targetPropertyName = string.Empty;

            foreach (DynamicBlockReferenceProperty targetProperty in targetProps)
            {
                if (targetProperty.ReadOnly)//只读属性
                {
                    continue;
                }
                else if ("Origin".Equals(targetProperty.PropertyName))
                {
                    // Origin entries are keyed by the last non-read-only, non-Origin target
                    // property, as in the overload above.
                    if (!newTargetProps.ContainsKey(srcName))
                    {
                        continue;
                    }
                    sourceOrigin = (Point3d)newTargetProps[srcName];
                    targetNewOrigin = (Point3d)targetProperty.Value;
                    newTargetProps[srcName] = new Point3d(targetNewOrigin.X - sourceOrigin.X, targetNewOrigin.Y - sourceOrigin.Y, targetNewOrigin.Z - sourceOrigin.Z);
                }
                else
                {
                    srcName = targetProperty.PropertyName;
                    foreach (DynamicBlockReferenceProperty blockProp in sourceProps)
                    {
                        try
                        {
                            if (isIgnoreOrigin && ("Origin".Equals(targetProperty.PropertyName) || "Origin".Equals(blockProp.PropertyName)))
                            {
                                continue;
                            }
                            sourcePropertyName = blockProp.PropertyName;
                            targetPropertyName = targetProperty.PropertyName;
                            // Besides equal names, matchPropName maps a source name to a target
                            // name; with {"Width": "W"}, the source's Width value fills the
                            // target's W property.
                            if (sourcePropertyName.Equals(targetPropertyName) ||
                                (matchPropName != null && matchPropName.ContainsKey(sourcePropertyName) && matchPropName[sourcePropertyName] == targetPropertyName))
                            {
                                // The visibility test looks at the source property's name, so
                                // under a mapping it is the source name that must contain 可见性.
                                if (blockProp.PropertyName.Contains("可见性"))
                                {
                                    var v = targetProperty.GetAllowedValues();
                                    if (v.Contains(blockProp.Value))
                                        targetProperty.Value = blockProp.Value;
                                }
                                else
                                {
                                    if (!IsSameAllowedValues(targetProperty.GetAllowedValues(), blockProp.GetAllowedValues()))
                                    {
                                        continue;
                                    }
                                    // Same type-code conversion as in the overload above: 70 to
                                    // Int16, 90 to Int32, 40 to Double, anything else unchanged.
                                    switch (targetProperty.PropertyTypeCode)//Rotation属性值转换//类型识别的时候会把Double类型的单位一起识别出来
                                    {
                                        case (short)DxfCode.Int16:
                                            targetProperty.Value = Convert.ToInt16(blockProp.Value);//传入中转保存
                                            break;
                                        case (short)DxfCode.Int32:
                                            targetProperty.Value = Convert.ToInt32(blockProp.Value);//传入中转保存
                                            break;
                                        case (short)DxfCode.Real:
                                            targetProperty.Value = Convert.ToDouble(blockProp.Value);
                                            break;
                                        default:
                                            targetProperty.Value = blockProp.Value;
                                            break;
                                    }
                                }
                                // The first source property that matches and is handled ends the
                                // search for this target property.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compares two allowed-value arrays item by item in order. Null on either side gives
        /// false, two empty arrays give true, and [1,2] against [2,1] gives false.
        /// </summary>
        private static bool IsSameAllowedValues(object[] a, object[] b)
        {
            if (a == null || b == null)
                return false;
            if (a.Length != b.Length)
            {
                return false;
            }

            // Uses Equals on boxed values, so the types must match as well: 1 (Int16) and 1
            // (Int32) are not equal.
            for (int i = 0; i < a.Length; i++)
            {
                if (!a[i].Equals(b[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
