/*
 * Builds the hole and section views that carry selected embedded devices and cut outlines between
 * the upper and under frames of floors, and separately counts embedded parts by specification.
 * MakeVerticalViewAndHoleView finds the requested floor's Upper and Under frames and gathers ids
 * from a selection or from inside a frame outline. It copies cut entities through MakeCutting and
 * hands the filtered devices to MoveHoleFrameTarget. It then follows each device's cross-floor
 * links, repositioning every linked copy with UpdateObjectPosition against its own floor's frames.
 * GetHoleDrawingTag is independent: it reads extended data inside block definitions and returns a
 * count for each distinct type, model, load and vibration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using ZenleVio.CAD.Core;

using FSCommon;

namespace ZenleVio.CAD.DrawingTools
{
    /// <summary>
    /// 孔洞相关绘图命令集合
    /// </summary>
    public class HoleDrawingTools : MakeDrawingBase
    {
        /// <summary>
        /// 生成下层的孔洞和剖面
        /// </summary>
        public static List<ObjectId> MakeVerticalViewAndHoleView(Transaction trans,emEntityType handleType, string floor, emHoleDirection holeDirection, List<ObjectId> selids = null, List<ObjectId> invertedList = null)
        {
            // Axis mode searches drawing axes and other modes search frame boards; the same
            // frameIds list is reused later to find each linked floor's Upper and Under frames by
            // FloorNo.
            List<ObjectId> frameIds = null;
            if (handleType == emEntityType.DrawingAxis)
                frameIds = AxisTools.FindAllAxis();
            else
                frameIds = FrameBoardTools.FindAllFrameBoard();
            if (frameIds.Count == 0)
                throw new Exception(Internationalize.GetResourceString("ERR_NOTFRAME"));


            BlockReference upFloorBr = null, downFloorBr = null;
            upFloorBr = handleType == emEntityType.DrawingAxis ? GetAxis(trans, frameIds, emEntityStyle.Upper, floor) : GetFrameBoard(trans, frameIds, emEntityStyle.Upper, floor);
            if (upFloorBr == null)
                throw new Exception(Internationalize.GetResourceString("ERR_NOTFRAME"));

            // Both the Upper and Under frame of the requested floor must exist, because
            // MakeCutting offsets copies by the difference between their positions.
            downFloorBr = handleType == emEntityType.DrawingAxis ? GetAxis(trans, frameIds, emEntityStyle.Under, floor) : GetFrameBoard(trans, frameIds, emEntityStyle.Under, floor);
            if (downFloorBr == null)
                throw new Exception(Internationalize.GetResourceString("ERR_NOTFRAME"));

            List<ObjectId> holeIds = null, filterIds = null;
            // A null or empty selids falls back to the editor's current selection.
            if (selids == null || selids.Count == 0)
                holeIds = BlockTools.GetSelectionObjectIds(CADDB, ActiveEditor, false);
            else
                holeIds = selids;
            bool isForceRun = false;
            #region  框选
            // A single picked hole or axis only triggers the run: the list is cleared, so the run
            // works from invertedList and, for Up, the ceiling board scan below. Any other single
            // entity sets isForceRun, which skips that scan.
            if (holeIds != null && holeIds.Count == 1)
            {
                string entityType = XDataTools.GetXDataValue(holeIds[0], "DrawingType");
                if (emEntityType.DrawingHole.ToString().Equals(entityType)|| emEntityType.DrawingAxis.ToString().Equals(entityType))
                    holeIds.Clear();
                else
                    isForceRun = true;
            }
            else
            {
                if (holeIds == null || holeIds.Count == 0)
                {
                    if (upFloorBr == null)
                        throw new Exception(Internationalize.GetResourceString("ERR_NOTFRAME"));

                    // With nothing selected, ids come from inside the upper frame's outline for Up
                    // or the under frame's outline for Down; any other direction throws.
                    if (holeDirection == emHoleDirection.Up)
                        holeIds = FilterTools.ExecuteByPolygon(upFloorBr);
                    else if (holeDirection == emHoleDirection.Down)
                        holeIds = FilterTools.ExecuteByPolygon(downFloorBr);
                    else
                        throw new Exception(Internationalize.GetResourceString("ERR_GETSELBLOCK_FAIL"));

                    if (holeIds == null || holeIds.Count == 0)
                    {
                        // Null rather than an empty list signals that nothing was found, so
                        // callers must handle a null result.
                        return null;
                    }
                }
            }
            #endregion

            #region  过滤图层的孔洞
            if (invertedList != null && invertedList.Count > 0)
            {
                if (holeIds == null)
                    holeIds = new List<ObjectId>();

                holeIds.AddRange(invertedList);
            }
            if (!isForceRun)
            {
                // Only an Up run whose caller gave no invertedList pulls devices from the upper
                // base board layer. The filtered result replaces invertedList, so it is also what
                // MoveHoleFrameTarget receives below.
                if (holeDirection == emHoleDirection.Up && (invertedList == null || invertedList.Count == 0))
                {
                    //获取上方板信息
                    BlockReference br_upbaselayer = MakeDrawingBase.FindFloor(trans, emEntityStyle.Upper, emEntityType.BoardLayer, floor, emFindFloor.BaseLayer);
                    if (br_upbaselayer != null)
                    {
                        List<ObjectId> board_CeilingCutlist = FilterTools.ExecuteByPolygon(br_upbaselayer);
                        if (board_CeilingCutlist != null && board_CeilingCutlist.Count > 0)
                        {
                            invertedList = MakeDrawingBase.FilterDeviceList(board_CeilingCutlist, true);

                            if (invertedList != null)
                                holeIds.AddRange(invertedList);
                        }
                    }
                }
            }
            #endregion

            // Entities tagged DrawingCut are copied by MakeCutting. FilterDeviceList with false
            // then gives the devices for the move step, after which holeIds is released.
            filterIds = holeIds.Where(w => emEntityType.DrawingCut.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingType"))).ToList();
            if (filterIds != null && filterIds.Count() > 0)
                MakeCutting(trans, upFloorBr, downFloorBr, filterIds.ToList());
            List<ObjectId> deviceList = MakeDrawingBase.FilterDeviceList(holeIds, false);
            holeIds.Clear();
            holeIds = null;
            if (deviceList == null || deviceList.Count == 0) return null;

            List<ObjectId> verticalViewIds = null;
            List<ObjectId> otherids = null;
            // For Up, the ids returned by MoveHoleFrameTarget become this method's result. For
            // Down that return value is discarded, so a Down run always returns null.
            if (holeDirection == emHoleDirection.Up)
                verticalViewIds = MoveHoleFrameTarget(trans, handleType, deviceList, upFloorBr, downFloorBr, holeDirection, invertedList, ref otherids);
            else if (holeDirection == emHoleDirection.Down)
                MoveHoleFrameTarget(trans, handleType, deviceList, upFloorBr, downFloorBr, holeDirection, null, ref otherids);
            BlockReference prepBlkRef = null, curBlkRef = null;

            foreach (ObjectId oid in deviceList)
            {
                // Only devices whose IsCopyVirtical value reads true in any letter case are
                // propagated to linked floors; true.ToString() gives "True", compared upper-cased
                // as "TRUE".
                if (!true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(oid, "IsCopyVirtical").ToUpper()))
                {
                    continue;
                }
                else
                {
                    if (holeDirection == emHoleDirection.Up)
                    {
                        if (emEntityStyle.Upper.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle")))
                        {
                            // For Up, the Upper-style copies linked by ref handle are visited, and
                            // links on the device's own FloorNo are skipped. A linked floor with
                            // no Under or Upper frame in frameIds is skipped too.
                            List<ObjectId> linkedIds = RefHandleTools.GetRefHandleIds(oid, true);
                            if (linkedIds != null && linkedIds.Count > 0)
                            {
                                linkedIds = linkedIds.Where(w => emEntityStyle.Upper.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle"))).ToList();
                                foreach (ObjectId floorCutId in linkedIds)
                                {
                                    if (XDataTools.GetXDataValue(oid, "FloorNo") == XDataTools.GetXDataValue(floorCutId, "FloorNo")) continue;
                                    var underFloorIds = frameIds.Where(w => emEntityStyle.Under.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle")) && XDataTools.GetXDataValue(w, "FloorNo") == XDataTools.GetXDataValue(floorCutId, "FloorNo"));
                                    if (underFloorIds == null || underFloorIds.Count() == 0)
                                        continue;
                                    prepBlkRef = trans.GetObject(underFloorIds.First(), OpenMode.ForRead) as BlockReference;
                                    var upperFloorIds = frameIds.Where(w => emEntityStyle.Upper.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle")) && XDataTools.GetXDataValue(w, "FloorNo") == XDataTools.GetXDataValue(floorCutId, "FloorNo"));
                                    if (upperFloorIds == null || upperFloorIds.Count() == 0)
                                        continue;

                                    curBlkRef = trans.GetObject(upperFloorIds.First(), OpenMode.ForRead) as BlockReference;
                                    // Links are written in both directions. Every device already
                                    // referenced by the copy is then linked to both the source and
                                    // the copy, with handle comparisons preventing self-links.
                                    RefHandleTools.AddRefHandle(oid, floorCutId);
                                    RefHandleTools.AddRefHandle(floorCutId, oid);
                                    List<ObjectId> holeoids = MakeDrawingBase.FindAllDeviceByRefHandle(trans, floorCutId, true);
                                    if (holeoids != null && holeoids.Count > 0)
                                    {
                                        foreach (ObjectId deviceId in holeoids)
                                        {
                                            if (oid.Handle != deviceId.Handle)
                                                RefHandleTools.AddRefHandle(oid, deviceId);
                                            if (floorCutId.Handle != deviceId.Handle)
                                                RefHandleTools.AddRefHandle(floorCutId, deviceId);
                                        }
                                    }


                                    // The copy is repositioned from the source floor's upper frame
                                    // position to its own floor's upper frame position. It is then
                                    // moved as a one-item list with curBlkRef as upper and
                                    // prepBlkRef as under.
                                    UpdateObjectPosition(trans, oid, floorCutId, upFloorBr.Position, curBlkRef.Position);


                                    MoveHoleFrameTarget(trans, handleType, new List<ObjectId> { floorCutId }, curBlkRef, prepBlkRef, holeDirection, invertedList, ref otherids);
                                }
                            }
                        }
                    }
                    else if (holeDirection == emHoleDirection.Down)
                    {
                        if (emEntityStyle.Under.ToString().Equals(XDataTools.GetXDataValue(oid, "DrawingStyle")))
                        {
                            // Down mirrors Up, using Under-style devices found by
                            // FindAllDeviceByRefHandle and writing no new ref handles. Here
                            // prepBlkRef is the linked floor's Upper frame and positions are
                            // measured from the under frames.
                            List<ObjectId> linkedIds = MakeDrawingBase.FindAllDeviceByRefHandle(trans, oid, true);
                            if (linkedIds != null && linkedIds.Count > 0)
                            {
                                linkedIds = linkedIds.Where(w => emEntityStyle.Under.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle"))).ToList();
                                foreach (ObjectId floorHoleId in linkedIds)
                                {
                                    if (XDataTools.GetXDataValue(oid, "FloorNo") == XDataTools.GetXDataValue(floorHoleId, "FloorNo"))
                                        continue;

                                    var upperFloorIds = frameIds.Where(w => emEntityStyle.Upper.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle")) && XDataTools.GetXDataValue(w, "FloorNo") == XDataTools.GetXDataValue(floorHoleId, "FloorNo"));
                                    if (upperFloorIds == null || upperFloorIds.Count() == 0)
                                        continue;
                                    prepBlkRef = trans.GetObject(upperFloorIds.First(), OpenMode.ForRead) as BlockReference;

                                    var underFloorIds = frameIds.Where(w => emEntityStyle.Under.ToString().Equals(XDataTools.GetXDataValue(w, "DrawingStyle")) && XDataTools.GetXDataValue(w, "FloorNo") == XDataTools.GetXDataValue(floorHoleId, "FloorNo"));
                                    if (underFloorIds == null || underFloorIds.Count() == 0)
                                        continue;
                                    curBlkRef = trans.GetObject(underFloorIds.First(), OpenMode.ForRead) as BlockReference;
                                    UpdateObjectPosition(trans, oid, floorHoleId, downFloorBr.Position, curBlkRef.Position);

                                    MoveHoleFrameTarget(trans, handleType, new List<ObjectId> { floorHoleId }, prepBlkRef, curBlkRef, holeDirection, null, ref otherids);
                                }
                            }
                        }
                    }
                }
            }
            return verticalViewIds;

        }





        /// <summary>
        /// 复制孔洞中的Polyline、Hatch及块参照对象
        /// </summary>
        private static void MakeCutting(Transaction trans, BlockReference upper, BlockReference under, List<ObjectId> cutIds)
        {
            if (cutIds == null || cutIds.Count == 0) return;
            // deltaPoint runs from the under frame to the upper frame, and each copy is shifted by
            // its negative. Example: upper at (10000,0,0) and under at (0,0,0) give delta
            // (10000,0,0), so a polyline starting at (10500,200,0) is copied to (500,200,0).
            Vector3d deltaPoint = upper.Position - under.Position;
            Dictionary<ObjectId, Point3d[]> allBlockDictionary = new Dictionary<ObjectId, Point3d[]>();
            Point3d p1 = Point3d.Origin, p2 = Point3d.Origin;

            foreach (ObjectId entId in cutIds)
            {
                DBObject dbo = trans.GetObject(entId, OpenMode.ForRead, false);
                // The base point depends on the type: a polyline's start point, a hatch's extents
                // minimum or a block's insertion point. Ids of other types are ignored.
                if (dbo is Polyline)
                {
                    Polyline polyLine = (Polyline)dbo;
                    p1 = polyLine.StartPoint;
                    p2 = p1 - deltaPoint;
                    BlockTools.Copy(entId, p1, p2);
                }
                else if (dbo is Hatch)
                {
                    Hatch hatch = (Hatch)dbo;
                    p1 = hatch.GeometricExtents.MinPoint;
                    p2 = p1 - deltaPoint;
                    BlockTools.Copy(entId, p1, p2);
                }
                else if (dbo is BlockReference)
                {
                    BlockReference br = (BlockReference)dbo;
                    p1 = br.Position;
                    p2 = p1 - deltaPoint;
                    // Block references are collected and copied only after every polyline and
                    // hatch. cutIds must not repeat a block reference id, because Dictionary.Add
                    // throws on a duplicate key.
                    allBlockDictionary.Add(entId, new Point3d[] { p1, p2 });
                }
            }
            if (allBlockDictionary != null && allBlockDictionary.Count > 0)
            {
                foreach (KeyValuePair<ObjectId, Point3d[]> kvp in allBlockDictionary)
                {
                    BlockTools.Copy(kvp.Key, kvp.Value[0], kvp.Value[1]);
                }
            }
        }

        /// <summary>
        /// 获取孔洞绘图字段
        /// </summary>
        public static Dictionary<MakeDrawingBase.EmbeddedTypeModel, int> GetHoleDrawingTag(Transaction trans, List<BlockReference> ents)
        {
            //初始化返回的集合，包括：埋件类型、埋件型号、载荷、振动及数量
            var EmbeddedTypeAndModelCollection = new Dictionary<EmbeddedTypeModel, int>();

            var activeDoc = acApp.DocumentManager.MdiActiveDocument;
            var activeEditor = activeDoc.Editor;
            var database = activeDoc.Database;


            //获取每一层的BlockReference列表
            foreach (BlockReference upBR in ents)
            {
                // Each reference's block definition is scanned, so the block references nested
                // inside it are counted, not the references in ents themselves. Non-block entities
                // and invisible blocks are skipped.
                BlockTableRecord upBTR = (BlockTableRecord)trans.GetObject(upBR.BlockTableRecord, OpenMode.ForRead);
                //获取每一层BlockReference内的BlockReference列表
                foreach (ObjectId blockObjectId in upBTR)
                {
                    var br = trans.GetObject(blockObjectId, OpenMode.ForRead) as BlockReference;

                    if (br == null)
                        continue;
                    if (!br.Visible)
                        continue;

                    //判断BlockReference是否为预埋设备
                    var pma = (TypedValueList)br.GetXDataForApplication("埋件荷载");
                    // Only blocks holding at least six extended-data values under the named
                    // application count as embedded parts. Indexes 2, 3 and 4 are cast to string,
                    // so any other value type there throws.
                    if (pma == null || pma.Count < 6)
                        continue;

                    string bh = (string)pma[2].Value;
                    // The code at index 2 is split: its first three characters map to a type
                    // through GetEmbeddedTypeByCode, the fourth is skipped, and the rest, with '_'
                    // turned into '-', is the model. For example, "ABC_12_3" gives code "ABC" and
                    // model "12-3". A code shorter than four characters makes Substring throw.
                    string type = MakeDrawingBase.GetEmbeddedTypeByCode(bh.Substring(0, 3));
                    string model = bh.Substring(4).Replace('_', '-');

                    string load = (string)pma[3].Value;
                    string vibration = (string)pma[4].Value;

                    //判断是否已经存在同规格的预埋构件
                    var item = new EmbeddedTypeModel { EmbeddedType = type, EmbeddedModel = model, Load = load, Vibration = vibration };
                    // Entries merge according to EmbeddedTypeModel's equality. A new key starts at
                    // 0 and is incremented at once, so each occurrence adds one.
                    if (!EmbeddedTypeAndModelCollection.ContainsKey(item))
                        EmbeddedTypeAndModelCollection.Add(item, 0);
                    EmbeddedTypeAndModelCollection[item]++;
                }
            }
            return EmbeddedTypeAndModelCollection;
        }
    }
}
