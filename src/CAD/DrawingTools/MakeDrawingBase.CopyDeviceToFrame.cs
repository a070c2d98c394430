/*
 * Places a copied device block into a target drawing frame and updates its stored floor
 * attributes, where a frame is a plan, hole, front elevation or left elevation view. The new
 * position is worked out from where the source device sits within its own frame. The single method
 * opens six block references in the caller's transaction, reads each frame's DrawingStyle extended
 * data, and branches on the pair of source and target styles. Floor order comes from sorting
 * allFrames or allElevations by their DesignHeight extended data. Elevation targets may swap the
 * device for a different view block, so newObjId is passed by ref and can come back as a different
 * id. The returned list holds the placed device and, for some elevation-to-plan copies, the source
 * device as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FSCommon;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Autodesk.AutoCAD.Colors;
using ZenleVio.Model;
using ZenleVio;

namespace ZenleVio.CAD.DrawingTools
{
	public partial class MakeDrawingBase
	{
		/// <summary>
		/// Moves the already-created copy newObjId into targetFrameBRId and rewrites its Floor,
		/// FloorNo, DeviceFloor and, for some branches, OffsetHeight. The root device and root
		/// frame are the original that a batch of copies comes from. The source device and source
		/// frame give the offset being reproduced. floorIndex shifts the chosen floor in
		/// elevation-to-plan and elevation-to-hole copies, and allFloorHeights is only passed on to
		/// CalcFloorIndexInElevation. Throws if any id is not a block reference or if a frame
		/// lookup fails. Returns an empty list for style pairs it does not handle.
		/// </summary>
		private static List<ObjectId> CopyDeviceToFrame(Transaction trans, ObjectId rootBRId, ObjectId rootFrameBRId, ObjectId srcBRId, ObjectId srcFrameBRId, ref ObjectId newObjId, ObjectId targetFrameBRId, bool isUpperCopy, List<double> allFloorHeights, List<ObjectId> allFrames, List<ObjectId> allElevations, int floorIndex)
		{
			// The root device supplies the offsets for non-root copies and the mirror and rotation
			// that pick the elevation view block.
			BlockReference blockReference = trans.GetObject(rootBRId, OpenMode.ForRead) as BlockReference;
			if (blockReference == null)
			{
				throw new Exception("传入的原根设备ObjectId错误或不是一个块参照");
			}
			BlockReference blockReference2 = trans.GetObject(rootFrameBRId, OpenMode.ForRead) as BlockReference;
			if (blockReference2 == null)
			{
				throw new Exception("传入的原根设备轴网ObjectId错误或不是一个块参照");
			}
			BlockReference blockReference3 = trans.GetObject(srcBRId, OpenMode.ForRead) as BlockReference;
			if (blockReference3 == null)
			{
				throw new Exception("传入的原设备ObjectId错误或不是一个块参照");
			}
			BlockReference blockReference4 = trans.GetObject(srcFrameBRId, OpenMode.ForRead) as BlockReference;
			if (blockReference4 == null)
			{
				throw new Exception("传入的原轴网ObjectId错误或不是一个块参照");
			}
			// The target device is opened for write because its transform and position change, and
			// it may be erased and replaced.
			BlockReference blockReference5 = trans.GetObject(newObjId, OpenMode.ForWrite) as BlockReference;
			if (blockReference5 == null)
			{
				throw new Exception("传入的目标设备ObjectId错误或不是一个块参照");
			}
			BlockReference blockReference6 = trans.GetObject(targetFrameBRId, OpenMode.ForRead) as BlockReference;
			if (blockReference6 == null)
			{
				throw new Exception("传入的目标轴网ObjectId错误或不是一个块参照");
			}
			// Stays empty when no branch matches or when a shifted floor index runs past the top
			// floor, so callers must handle an empty result.
			List<ObjectId> list = new List<ObjectId>();
			// Enum.Parse throws unless the DrawingStyle value is an emEntityStyle member name, so
			// both frames must carry that extended data.
			emEntityStyle srcFrameStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), XDataTools.GetXDataValue(srcFrameBRId, "DrawingStyle", false));
			emEntityStyle targetFrameStyle = (emEntityStyle)Enum.Parse(typeof(emEntityStyle), XDataTools.GetXDataValue(targetFrameBRId, "DrawingStyle", false));
			if (srcFrameStyle == emEntityStyle.PlaneGraph)
			{
				//在平面复制
				double num = blockReference3.Position.X - blockReference4.Position.X;
				// num and num2 are the device's X and Y offset inside its frame. num3 is the
				// device's OffsetHeight and num4 is the frame's DesignHeight, and each
				// double.Parse throws if the stored text is not a number.
				double num2 = blockReference3.Position.Y - blockReference4.Position.Y;
				double num3 = double.Parse(XDataTools.GetXDataValue(blockReference3.ObjectId, "OffsetHeight", false));
				double num4 = double.Parse(XDataTools.GetXDataValue(blockReference4.ObjectId, "DesignHeight", false));
				BaseAttr property = PropertyTools.GetProperty(rootBRId, trans);
				BaseAttr property2 = PropertyTools.GetProperty(targetFrameBRId, trans);
				BaseAttr property3 = PropertyTools.GetProperty(srcFrameBRId, trans);
				BaseAttr property4 = PropertyTools.GetProperty(srcBRId, trans);
				// The source device first takes the floor fields of its own frame and is saved,
				// before the copy is placed.
				property4.Floor = property3.Floor;
				property4.FloorNo = property3.FloorNo;
				property4.DeviceFloor = property3.DeviceFloor;
				PropertyTools.AddUpdateProperty(srcBRId, property4);
				// When the copy is the root itself, the root only takes the target frame's floor
				// fields. In every other case, the offsets are re-measured from the root device in
				// the root frame, so all copies of one root share the root's offset.
				if (newObjId == rootBRId)
				{
					property.Floor = property2.Floor;
					property.FloorNo = property2.FloorNo;
					property.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(rootBRId, property);
				}
				else
				{
					num = blockReference.Position.X - blockReference2.Position.X;
					num2 = blockReference.Position.Y - blockReference2.Position.Y;
					num3 = double.Parse(XDataTools.GetXDataValue(blockReference.ObjectId, "OffsetHeight", false));
					num4 = double.Parse(XDataTools.GetXDataValue(blockReference2.ObjectId, "DesignHeight", false));
				}
				// For an upward copy, num4 becomes the design height of the frame just above the
				// root frame in height order. With frame heights 0, 3000 and 6000 and the root
				// frame at 3000, the index goes from 1 to 2 and num4 is 6000.
				if (isUpperCopy)
				{
					List<BlockReference> list2 = (from d in allFrames
												  select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list3 = (from b in list2
																	   select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list3 = list3.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					int num5 = list3.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == rootFrameBRId);
					if (num5 < 0)
					{
						throw new Exception("取根设备楼层序号异常!" + num5);
					}
					// At the top frame the next index is clamped to the last one. With the root
					// frame at 6000, index 3 becomes 2 and num4 stays 6000.
					int num6 = num5 + 1;
					if (num6 > list3.Count - 1)
					{
						num6 = list3.Count - 1;
					}
					//多层携带设备高度
					num4 = list3[num6].H;
				}
				// Plan to plan: the copy takes the source transform and sits at the same X and Y
				// offset from the target frame.
				if (targetFrameStyle == emEntityStyle.PlaneGraph)
				{
					// Setting BlockTransform also moves the block, so the position has to be
					// assigned after it, or the copy would land at the source location.
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + new Vector3d(num, num2, 0.0);
					BaseAttr property5 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					property5.Floor = property2.Floor;
					property5.FloorNo = property2.FloorNo;
					property5.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property5);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.HoleGraph)
				{
					// The copy's property must be an EntityAttr. When IsCopyVirtical is set, the
					// given target frame is used as is; otherwise a hole frame is picked by floor
					// order.
					EntityAttr entityAttr = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
					if (!entityAttr.IsCopyVirtical)
					{
						List<BlockReference> list4 = (from d in allFrames
													  select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list5 = (from b in list4
																		   select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list5 = list5.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						List<BlockReference> list6 = (from d in allElevations
													  select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list7 = (from b in list6
																		   select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list7 = list7.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						// The source frame's index among the height-sorted plan frames selects the
						// hole frame at the same index among the height-sorted elevations. An
						// upward copy takes the next index up, for example plan index 1 selects
						// elevation index 2. If the index is out of range, the passed target frame
						// is kept.
						int num7 = list5.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == srcFrameBRId);
						if (num7 < 0)
						{
							throw new Exception("计算根设备所在轴网异常!" + num7);
						}
						if (isUpperCopy)
						{
							num7++;
							if (num7 < list7.Count)
							{
								blockReference6 = list7[num7].BR;
							}
						}
						else if (num7 < list7.Count)
						{
							blockReference6 = list7[num7].BR;
						}
					}
					// Same placement as plan to plan, against whichever hole frame was chosen
					// above.
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + new Vector3d(num, num2, 0.0);
					BaseAttr property6 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					property6.Floor = property2.Floor;
					property6.FloorNo = property2.FloorNo;
					property6.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property6);
					// The hole tag is rebuilt only after the move and property update, so it
					// reflects the new position and floor.
					RemoveAndRebuildHoleTag(trans, blockReference5);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.FrontElevation)
				{
					// Plan to front elevation: the plan X offset stays horizontal and the height
					// becomes the vertical offset.
					BaseAttr property6 = PropertyTools.GetProperty(newObjId, trans);
					string blockName = property6.BlockName;
					string groupName = property6.GroupName;
					// The view block depends on the root device's orientation. A negative X scale
					// counts as mirrored, and GetFrontElevationFlag turns that and the rotation
					// into a view flag.
					bool isMirror = blockReference.ScaleFactors.X < 0.0;
					double rotation = blockReference.Rotation;
					emEntityStyle frontElevationFlag = MakeDrawingBase.GetFrontElevationFlag(isMirror, rotation);
					string imagePathForLocalFile = CADUtilities.GetImagePathForLocalFile(groupName, frontElevationFlag.ToString());
					// With no image file for this group and view, the existing block is kept and
					// only moved.
					if (!string.IsNullOrEmpty(imagePathForLocalFile))
					{
						string text = BlockTools.ImportBlocksFromDwg(BaseTools.CADDB, imagePathForLocalFile);
						// If the imported block has the same name as the current one, the view is
						// already correct and only the position changes.
						if (text == blockName)
						{
							if (isUpperCopy)
							{
								// An upward copy hangs the device below the design height and
								// other copies sit above it. With num4 = 3000 and num3 = 500, the
								// Y offset is 2500 for an upward copy and 3500 otherwise.
								blockReference5.Position = (blockReference6.Position + new Vector3d(num, num4 - num3, 0.0));
							}
							else
							{
								blockReference5.Position = (blockReference6.Position + new Vector3d(num, num4 + num3, 0.0));
							}
						}
						else
						{
							Point3d position;
							if (isUpperCopy)
							{
								position = blockReference6.Position + new Vector3d(num, num4 - num3, 0.0);
							}
							else
							{
								position = blockReference6.Position + new Vector3d(num, num4 + num3, 0.0);
							}
							// Dynamic block properties are read before the erase so the
							// replacement block can be given the same parameter values.
							DynamicBlockReferencePropertyCollection dynamicProp = MakeDrawingBase.GetDynamicProp(trans, blockReference5.ObjectId);
							// The link from the root to the old id is removed before erasing, and
							// a link to the replacement id is added further down.
							RefHandleTools.RemoveRefHandle(blockReference.ObjectId, newObjId);
							blockReference5.Erase();
							// The replacement gets the computed position and the old block's
							// rotation. Because newObjId is a ref parameter, the caller receives
							// the new id.
							newObjId = MakeDrawingBase.PutTargetObject(trans, imagePathForLocalFile, groupName, blockReference, position, blockReference5.Rotation);
							// The property record read from the old block is re-pointed to the new
							// entity's handle and block name before it is saved on the new id.
							property6.Handle = newObjId.Handle.Value;
							property6.BlockName = text;
							if (dynamicProp != null)
							{
								MakeDrawingBase.SetDynamicProp(trans, newObjId, dynamicProp, true);
							}
						}
					}
					else if (isUpperCopy)
					{
						blockReference5.Position = (blockReference6.Position + new Vector3d(num, num4 - num3, 0.0));
					}
					else
					{
						blockReference5.Position = (blockReference6.Position + new Vector3d(num, num4 + num3, 0.0));
					}
					// Floor fields come from the root device, not the target frame. The record is
					// then saved, the root link is restored and the layer is set from the
					// properties.
					BaseAttr property7 = PropertyTools.GetProperty(rootBRId, trans);
					property6.Floor = property7.Floor;
					property6.FloorNo = property7.FloorNo;
					property6.DeviceFloor = property7.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property6);
					RefHandleTools.AddRefHandle(blockReference.ObjectId, newObjId);
					BlockTools.SetLayer(newObjId, property6);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.LeftElevation)
				{
					// Plan to left elevation: the plan Y offset, negated, becomes the horizontal
					// offset. A device 1200 above its frame in plan ends up 1200 to the left of
					// the frame.
					BaseAttr property9 = PropertyTools.GetProperty(newObjId, trans);
					string blockName2 = property9.BlockName;
					string groupName2 = property9.GroupName;
					bool isMirror2 = blockReference.ScaleFactors.X < 0.0;
					double rotation2 = blockReference.Rotation;
					emEntityStyle leftElevationFlag = MakeDrawingBase.GetLeftElevationFlag(isMirror2, rotation2);
					string imagePathForLocalFile2 = CADUtilities.GetImagePathForLocalFile(groupName2, leftElevationFlag.ToString());
					if (!string.IsNullOrEmpty(imagePathForLocalFile2))
					{
						string text2 = BlockTools.ImportBlocksFromDwg(BaseTools.CADDB, imagePathForLocalFile2);
						if (text2 == blockName2)
						{
							if (isUpperCopy)
							{
								// Vertical placement follows the same rule as the front view, for
								// example 3000 − 500 = 2500 for an upward copy.
								blockReference5.Position = (blockReference6.Position + new Vector3d(-num2, num4 - num3, 0.0));
							}
							else
							{
								blockReference5.Position = (blockReference6.Position + new Vector3d(-num2, num4 + num3, 0.0));
							}
						}
						else
						{
							Point3d position2;
							if (isUpperCopy)
							{
								position2 = blockReference6.Position + new Vector3d(-num2, num4 - num3, 0.0);
							}
							else
							{
								position2 = blockReference6.Position + new Vector3d(-num2, num4 + num3, 0.0);
							}
							DynamicBlockReferencePropertyCollection dynamicProp2 = MakeDrawingBase.GetDynamicProp(trans, blockReference5.ObjectId);
							RefHandleTools.RemoveRefHandle(blockReference.ObjectId, newObjId);
							blockReference5.Erase();
							newObjId = MakeDrawingBase.PutTargetObject(trans, imagePathForLocalFile2, groupName2, blockReference, position2, blockReference5.Rotation);
							property9.Handle = newObjId.Handle.Value;
							property9.BlockName = text2;
							if (dynamicProp2 != null)
							{
								MakeDrawingBase.SetDynamicProp(trans, newObjId, dynamicProp2, true);
							}
						}
					}
					else if (isUpperCopy)
					{
						blockReference5.Position = (blockReference6.Position + new Vector3d(-num2, num4 - num3, 0.0));
					}
					else
					{
						blockReference5.Position = (blockReference6.Position + new Vector3d(-num2, num4 + num3, 0.0));
					}
					BaseAttr property10 = PropertyTools.GetProperty(rootBRId, trans);
					property9.Floor = property10.Floor;
					property9.FloorNo = property10.FloorNo;
					property9.DeviceFloor = property10.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property9);
					RefHandleTools.AddRefHandle(blockReference.ObjectId, newObjId);
					BlockTools.SetLayer(newObjId, property9);
					list.Add(newObjId);
					return list;
				}
			}
			else if (srcFrameStyle == emEntityStyle.HoleGraph)
			{
				// Hole source: the offsets, the floor write-back, the root re-basing and the
				// upward design height are worked out exactly as for a plan source.
				double num = blockReference3.Position.X - blockReference4.Position.X;
				double num2 = blockReference3.Position.Y - blockReference4.Position.Y;
				double num3 = double.Parse(XDataTools.GetXDataValue(blockReference3.ObjectId, "OffsetHeight", false));
				double num4 = double.Parse(XDataTools.GetXDataValue(blockReference4.ObjectId, "DesignHeight", false));
				BaseAttr property = PropertyTools.GetProperty(rootBRId, trans);
				BaseAttr property2 = PropertyTools.GetProperty(targetFrameBRId, trans);
				BaseAttr property3 = PropertyTools.GetProperty(srcFrameBRId, trans);
				BaseAttr property4 = PropertyTools.GetProperty(srcBRId, trans);
				property4.Floor = property3.Floor;
				property4.FloorNo = property3.FloorNo;
				property4.DeviceFloor = property3.DeviceFloor;
				PropertyTools.AddUpdateProperty(srcBRId, property4);
				if (newObjId == rootBRId)
				{
					property.Floor = property2.Floor;
					property.FloorNo = property2.FloorNo;
					property.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(rootBRId, property);
				}
				else
				{
					num = blockReference.Position.X - blockReference2.Position.X;
					num2 = blockReference.Position.Y - blockReference2.Position.Y;
					num3 = double.Parse(XDataTools.GetXDataValue(blockReference.ObjectId, "OffsetHeight", false));
					num4 = double.Parse(XDataTools.GetXDataValue(blockReference2.ObjectId, "DesignHeight", false));
				}
				if (isUpperCopy)
				{
					List<BlockReference> list9 = (from d in allFrames
												  select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list10 = (from b in list9
																		select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list10 = list10.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					int num5 = list10.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == rootFrameBRId);
					if (num5 < 0)
					{
						throw new Exception("取根设备楼层序号异常!" + num5);
					}
					int num6 = num5 + 1;
					if (num6 > list10.Count - 1)
					{
						num6 = list10.Count - 1;
					}
					//多层携带设备高度
					num4 = list10[num6].H;
				}
				// Hole to plan goes the reverse way from plan to hole: the source frame is looked
				// up among the sorted elevations and its index picks a plan frame.
				if (targetFrameStyle == emEntityStyle.PlaneGraph)
				{
					EntityAttr entityAttr = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
					if (!entityAttr.IsCopyVirtical)
					{
						List<BlockReference> list11 = (from d in allFrames
													   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list12 = (from b in list11
																			select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list12 = list12.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						List<BlockReference> list13 = (from d in allElevations
													   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list14 = (from b in list13
																			select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list14 = list14.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						// Throws when the source hole frame is not among allElevations.
						int num7 = list14.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == srcFrameBRId);
						if (num7 < 0)
						{
							throw new Exception("计算根设备洞孔所在轴网异常!" + num7);
						}
						if (isUpperCopy)
						{
							// An upward copy steps one index down, for example elevation index 2
							// maps to plan index 1. At index 0 the result is −1, which fails the
							// range test, so the passed target frame is kept.
							num7--;
							if (num7 >= 0 && num7 < list12.Count)
							{
								blockReference6 = list12[num7].BR;
							}
						}
						else if (num7 < list12.Count)
						{
							blockReference6 = list12[num7].BR;
						}
					}
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + new Vector3d(num, num2, 0.0);
					BaseAttr property5 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					property5.Floor = property2.Floor;
					property5.FloorNo = property2.FloorNo;
					property5.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property5);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.HoleGraph)
				{
					// Hole to hole: when IsCopyVirtical is not set, a hole frame is picked by
					// floor order before placing.
					EntityAttr entityAttr2 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
					if (!entityAttr2.IsCopyVirtical)
					{
						List<BlockReference> list15 = (from d in allFrames
													   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list16 = (from b in list15
																			select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list16 = list16.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						List<BlockReference> list17 = (from d in allElevations
													   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
						List<HeightItem<double, ObjectId, BlockReference>> list18 = (from b in list17
																			select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
						list18 = list18.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
						// The source frame is searched among the plan frames, and the resulting
						// index selects from the elevations. An upward copy takes the next index
						// up, and if the index is out of range the passed target frame is kept.
						int num8 = list16.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == srcFrameBRId);
						if (num8 < 0)
						{
							throw new Exception("计算根设备所在轴网异常!" + num8);
						}
						if (isUpperCopy)
						{
							num8++;
							if (num8 < list18.Count)
							{
								blockReference6 = list18[num8].BR;
							}
						}
						else if (num8 < list18.Count)
						{
							blockReference6 = list18[num8].BR;
						}
					}
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + new Vector3d(num, num2, 0.0);
					BaseAttr property6 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					property6.Floor = property2.Floor;
					property6.FloorNo = property2.FloorNo;
					property6.DeviceFloor = property2.DeviceFloor;
					PropertyTools.AddUpdateProperty(newObjId, property6);
					// The tag is rebuilt after the move so it matches the new location.
					RemoveAndRebuildHoleTag(trans, blockReference5);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.FrontElevation)
				{
					// Hole to front elevation imports the view block without first checking for an
					// empty path, unlike the plan-source branch.
					BaseAttr property8 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					string blockName = property8.BlockName;
					string groupName = property8.GroupName;
					bool isMirror = blockReference.ScaleFactors.X < 0.0;
					double rotation = blockReference.Rotation;
					emEntityStyle frontElevationFlag = MakeDrawingBase.GetFrontElevationFlag(isMirror, rotation);
					string imagePathForLocalFile = CADUtilities.GetImagePathForLocalFile(groupName, frontElevationFlag.ToString());
					string text = BlockTools.ImportBlocksFromDwg(BaseTools.CADDB, imagePathForLocalFile);
					Point3d position3;
					if (isUpperCopy)
					{
						position3 = blockReference6.Position + new Vector3d(num, num4 - num3, 0.0);
					}
					else
					{
						position3 = blockReference6.Position + new Vector3d(num, num4 + num3, 0.0);
					}
					// When the block already matches, only the position changes, and the stored
					// floor fields, root link and layer are left as they were.
					if (text == blockName)
					{
						blockReference5.Position = position3;
						newObjId = blockReference5.ObjectId;
					}
					else
					{
						DynamicBlockReferencePropertyCollection dynamicProp3 = MakeDrawingBase.GetDynamicProp(trans, blockReference5.ObjectId);
						RefHandleTools.RemoveRefHandle(blockReference.ObjectId, newObjId);
						blockReference5.Erase();
						newObjId = MakeDrawingBase.PutTargetObject(trans, imagePathForLocalFile, groupName, blockReference, position3, blockReference5.Rotation);
						property8.Handle = newObjId.Handle.Value;
						property8.BlockName = text;
						if (dynamicProp3 != null)
						{
							MakeDrawingBase.SetDynamicProp(trans, newObjId, dynamicProp3, true);
						}
						// The root's properties are re-read here and copied onto the replacement,
						// together with relinking and the layer update.
						property = PropertyTools.GetProperty(rootBRId, trans);
						property8.Floor = property.Floor;
						property8.FloorNo = property.FloorNo;
						property8.DeviceFloor = property.DeviceFloor;
						PropertyTools.AddUpdateProperty(newObjId, property8);
						RefHandleTools.AddRefHandle(blockReference.ObjectId, newObjId);
						BlockTools.SetLayer(newObjId, property8);
					}
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.LeftElevation)
				{
					// Hole to left elevation: same as the front case but with −num2 as the
					// horizontal offset.
					BaseAttr property9 = PropertyTools.GetProperty(blockReference5.ObjectId, trans);
					string blockName2 = property9.BlockName;
					string groupName2 = property9.GroupName;
					bool isMirror2 = blockReference.ScaleFactors.X < 0.0;
					double rotation2 = blockReference.Rotation;
					emEntityStyle leftElevationFlag = MakeDrawingBase.GetLeftElevationFlag(isMirror2, rotation2);
					string imagePathForLocalFile2 = CADUtilities.GetImagePathForLocalFile(groupName2, leftElevationFlag.ToString());
					string text2 = BlockTools.ImportBlocksFromDwg(BaseTools.CADDB, imagePathForLocalFile2);
					Point3d position4;
					if (isUpperCopy)
					{
						position4 = blockReference6.Position + new Vector3d(-num2, num4 - num3, 0.0);
					}
					else
					{
						position4 = blockReference6.Position + new Vector3d(-num2, num4 + num3, 0.0);
					}
					// When the block already matches, only the position is set and the properties
					// stay untouched.
					if (text2 == blockName2)
					{
						blockReference5.Position = position4;
						newObjId = blockReference5.ObjectId;
					}
					else
					{
						DynamicBlockReferencePropertyCollection dynamicProp4 = MakeDrawingBase.GetDynamicProp(trans, blockReference5.ObjectId);
						RefHandleTools.RemoveRefHandle(blockReference.ObjectId, newObjId);
						blockReference5.Erase();
						newObjId = MakeDrawingBase.PutTargetObject(trans, imagePathForLocalFile2, groupName2, blockReference, position4, blockReference5.Rotation);
						property9.Handle = newObjId.Handle.Value;
						property9.BlockName = text2;
						if (dynamicProp4 != null)
						{
							MakeDrawingBase.SetDynamicProp(trans, newObjId, dynamicProp4, true);
						}
						property = PropertyTools.GetProperty(rootBRId, trans);
						property9.Floor = property.Floor;
						property9.FloorNo = property.FloorNo;
						property9.DeviceFloor = property.DeviceFloor;
						PropertyTools.AddUpdateProperty(newObjId, property9);
						RefHandleTools.AddRefHandle(blockReference.ObjectId, newObjId);
						BlockTools.SetLayer(newObjId, property9);
					}
					list.Add(newObjId);
					return list;
				}
			}
			else if (srcFrameStyle == emEntityStyle.FrontElevation)
			{
				// For an elevation source, the root device's EntityAttr supplies the floor fields
				// and OffsetHeight copied onto the target in every branch that reaches a copy.
				EntityAttr entityAttr13 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
				if (targetFrameStyle == emEntityStyle.FrontElevation)
				{
					// Front to front: the full 3D offset of the source device from its frame is
					// reproduced, after the transform copy, which also moves the block.
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + (blockReference3.Position - blockReference4.Position);
					EntityAttr entityAttr14 = PropertyTools.GetProperty(newObjId, trans) as EntityAttr;
					entityAttr14.Floor = entityAttr13.Floor;
					entityAttr14.FloorNo = entityAttr13.FloorNo;
					entityAttr14.DeviceFloor = entityAttr13.DeviceFloor;
					entityAttr14.OffsetHeight = entityAttr13.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr14);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.LeftElevation)
				{
					// Front to left: the copy keeps its current X and only its vertical offset is
					// aligned, with Z forced to 0. With target frame Y 5000 and source device 700
					// above its frame, Y becomes 5700.
					blockReference5.Position = new Point3d(blockReference5.Position.X, blockReference6.Position.Y + blockReference3.Position.Y - blockReference4.Position.Y, 0.0);
					EntityAttr entityAttr16 = PropertyTools.GetProperty(newObjId, trans) as EntityAttr;
					entityAttr16.Floor = entityAttr13.Floor;
					entityAttr16.FloorNo = entityAttr13.FloorNo;
					entityAttr16.DeviceFloor = entityAttr13.DeviceFloor;
					entityAttr16.OffsetHeight = entityAttr13.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr16);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.PlaneGraph)
				{
					// Front to plan: the plan frames are ordered by DesignHeight so a floor number
					// can be turned into a frame.
					List<BlockReference> list16 = (from d in allFrames
												   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list17 = (from b in list16
																		select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list17 = list17.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					// num7 is the horizontal offset in the elevation, reused as the plan X offset.
					// num8 is measured from the copy's current position relative to the target
					// frame, so the caller must already have placed the copy at the right plan Y.
					double num7 = blockReference3.Position.X - blockReference4.Position.X;
					double num8 = blockReference5.Position.Y - blockReference6.Position.Y;
					double item2 = 0.0;
					if (newObjId == rootBRId)
					{
						// For the root, CalcFloorIndexInElevation gives the floor index and fills
						// item2 through the ref argument. The index is clamped to the highest plan
						// frame.
						int num9 = MakeDrawingBase.CalcFloorIndexInElevation(trans, blockReference3, blockReference4, allFloorHeights, ref item2);
						if (num9 >= list17.Count)
						{
							num9 = list17.Count - 1;
						}
						BlockReference br = list17[num9].BR;
						AxisAttr axisAttr2 = PropertyTools.GetProperty(br.ObjectId, trans) as AxisAttr;
						EntityAttr entityAttr3 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
						blockReference5.Position = br.Position + new Vector3d(num7, num8, 0.0);
						entityAttr3.Floor = axisAttr2.Floor;
						entityAttr3.FloorNo = axisAttr2.FloorNo;
						entityAttr3.DeviceFloor = axisAttr2.DeviceFloor;
						// An upward copy stores the distance from item2 up to the floor height.
						// With FloorHeight 3000 and item2 800, OffsetHeight becomes 2200;
						// otherwise it is 800.
						if (isUpperCopy)
						{
							entityAttr3.OffsetHeight = axisAttr2.FloorHeight - item2;
						}
						else
						{
							entityAttr3.OffsetHeight = item2;
						}
						PropertyTools.AddUpdateProperty(newObjId, entityAttr3);
						// The source elevation device is also given the same floor and item2, so
						// both ids are returned for the caller to process.
						EntityAttr entityAttr5 = PropertyTools.GetProperty(blockReference3.ObjectId, trans) as EntityAttr;
						entityAttr5.Floor = axisAttr2.Floor;
						entityAttr5.FloorNo = axisAttr2.FloorNo;
						entityAttr5.DeviceFloor = axisAttr2.DeviceFloor;
						entityAttr5.OffsetHeight = item2;
						PropertyTools.AddUpdateProperty(srcBRId, entityAttr5);
						list.Add(newObjId);
						list.Add(srcBRId);
					}
					else
					{
						// Non-root copies take the target frame's floor position plus floorIndex.
						// With the target at index 1 and floorIndex 2, frame index 3 is used.
						int num10 = list17.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == blockReference6.ObjectId);
						num10 += floorIndex;
						if (num10 < 0)
						{
							throw new Exception("计算非根设备楼层异常!" + num10);
						}
						// Past the top floor the copy is neither moved nor updated, and an empty
						// list is returned.
						if (num10 > list17.Count - 1)
						{
							return list;
						}
						BlockReference br2 = list17[num10].BR;
						BaseAttr property6 = PropertyTools.GetProperty(br2.ObjectId, trans);
						EntityAttr entityAttr6 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
						EntityAttr entityAttr7 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
						blockReference5.Position = br2.Position + new Vector3d(num7, num8, 0.0);
						entityAttr6.Floor = property6.Floor;
						entityAttr6.FloorNo = property6.FloorNo;
						entityAttr6.DeviceFloor = property6.DeviceFloor;
						// Non-root copies inherit the root's OffsetHeight rather than a recomputed
						// one.
						entityAttr6.OffsetHeight = entityAttr7.OffsetHeight;
						PropertyTools.AddUpdateProperty(newObjId, entityAttr6);
						list.Add(newObjId);
					}
				}
				else if (targetFrameStyle == emEntityStyle.HoleGraph)
				{
					// Front to hole: floors are counted among the height-sorted elevations,
					// shifted by floorIndex in the same way as the plan case.
					List<BlockReference> list22 = (from d in allElevations
												   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list23 = (from b in list22
																		select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list23 = list23.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					double num = blockReference3.Position.X - blockReference4.Position.X;
					double num2 = blockReference5.Position.Y - blockReference6.Position.Y;
					int num5 = list23.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == blockReference6.ObjectId);
					num5 += floorIndex;
					if (num5 < 0)
					{
						throw new Exception("计算非根设备楼层异常!" + num5);
					}
					// Past the last elevation, the copy is left in place and an empty list is
					// returned.
					if (num5 > list23.Count - 1)
					{
						return list;
					}
					BlockReference blockReference11 = list23[num5].BR;
					BaseAttr property11 = PropertyTools.GetProperty(blockReference11.ObjectId, trans);
					EntityAttr entityAttr17 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
					EntityAttr entityAttr18 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
					blockReference5.Position = blockReference11.Position + new Vector3d(num, num2, 0.0);
					// The hole tag is rebuilt right after the move, before the floor fields are
					// written.
					RemoveAndRebuildHoleTag(trans, blockReference5);
					entityAttr17.Floor = property11.Floor;
					entityAttr17.FloorNo = property11.FloorNo;
					entityAttr17.DeviceFloor = property11.DeviceFloor;
					entityAttr17.OffsetHeight = entityAttr18.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr17);
					list.Add(newObjId);
				}
			}
			else if (srcFrameStyle == emEntityStyle.LeftElevation)
			{
				// Left elevation source mirrors the front branches with the horizontal and plan
				// axes swapped.
				EntityAttr entityAttr19 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
				if (targetFrameStyle == emEntityStyle.LeftElevation)
				{
					blockReference5.BlockTransform = blockReference3.BlockTransform;
					blockReference5.Position = blockReference6.Position + (blockReference3.Position - blockReference4.Position);
					EntityAttr entityAttr = PropertyTools.GetProperty(newObjId, trans) as EntityAttr;
					entityAttr.Floor = entityAttr19.Floor;
					entityAttr.FloorNo = entityAttr19.FloorNo;
					entityAttr.DeviceFloor = entityAttr19.DeviceFloor;
					entityAttr.OffsetHeight = entityAttr19.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.FrontElevation)
				{
					// Left to front: the copy keeps its X and only the vertical offset inside the
					// source frame is carried over, with Z set to 0.
					blockReference5.Position = new Point3d(blockReference5.Position.X, blockReference6.Position.Y + blockReference3.Position.Y - blockReference4.Position.Y, 0.0);
					EntityAttr entityAttr2 = PropertyTools.GetProperty(newObjId, trans) as EntityAttr;
					entityAttr2.Floor = entityAttr19.Floor;
					entityAttr2.FloorNo = entityAttr19.FloorNo;
					entityAttr2.DeviceFloor = entityAttr19.DeviceFloor;
					entityAttr2.OffsetHeight = entityAttr19.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr2);
					list.Add(newObjId);
					return list;
				}
				else if (targetFrameStyle == emEntityStyle.PlaneGraph)
				{
					List<BlockReference> list20 = (from d in allFrames
												   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list21 = (from b in list20
																		select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list21 = list21.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					// The elevation's horizontal offset becomes a negated plan Y. With source
					// frame X 1000 and device X 1300, y is −300, while x comes from the copy's
					// current X relative to the target frame.
					double x = blockReference5.Position.X - blockReference6.Position.X;
					double y = blockReference4.Position.X - blockReference3.Position.X;
					double item3 = 0.0;
					if (newObjId == rootBRId)
					{
						// Floor choice, clamping and OffsetHeight for the root follow the
						// front-to-plan rule, using item3.
						int num7 = MakeDrawingBase.CalcFloorIndexInElevation(trans, blockReference3, blockReference4, allFloorHeights, ref item3);
						if (num7 >= list21.Count)
						{
							num7 = list21.Count - 1;
						}
						BlockReference blockReference10 = list21[num7].BR;
						AxisAttr axisAttr3 = PropertyTools.GetProperty(blockReference10.ObjectId, trans) as AxisAttr;
						EntityAttr entityAttr8 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
						blockReference5.Position = blockReference10.Position + new Vector3d(x, y, 0.0);
						entityAttr8.Floor = axisAttr3.Floor;
						entityAttr8.FloorNo = axisAttr3.FloorNo;
						entityAttr8.DeviceFloor = axisAttr3.DeviceFloor;
						if (isUpperCopy)
						{
							entityAttr8.OffsetHeight = axisAttr3.FloorHeight - item3;
						}
						else
						{
							entityAttr8.OffsetHeight = item3;
						}
						PropertyTools.AddUpdateProperty(newObjId, entityAttr8);
						EntityAttr entityAttr10 = PropertyTools.GetProperty(blockReference3.ObjectId, trans) as EntityAttr;
						entityAttr10.Floor = axisAttr3.Floor;
						entityAttr10.FloorNo = axisAttr3.FloorNo;
						entityAttr10.DeviceFloor = axisAttr3.DeviceFloor;
						entityAttr10.OffsetHeight = item3;
						PropertyTools.AddUpdateProperty(srcBRId, entityAttr10);
						// Both the copy and the source device are returned because both had their
						// properties rewritten.
						list.Add(newObjId);
						list.Add(srcBRId);
					}
					else
					{
						// Non-root copies shift the target frame's index by floorIndex and keep
						// the root's OffsetHeight.
						int num8 = list21.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == blockReference6.ObjectId);
						num8 += floorIndex;
						if (num8 < 0)
						{
							throw new Exception("计算非根设备楼层异常!" + num8);
						}
						// Past the top plan frame nothing is moved and an empty list is returned.
						if (num8 > list21.Count - 1)
						{
							return list;
						}
						BlockReference br2 = list21[num8].BR;
						BaseAttr property6 = PropertyTools.GetProperty(br2.ObjectId, trans);
						EntityAttr entityAttr11 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
						EntityAttr entityAttr12 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
						blockReference5.Position = br2.Position + new Vector3d(x, y, 0.0);
						entityAttr11.Floor = property6.Floor;
						entityAttr11.FloorNo = property6.FloorNo;
						entityAttr11.DeviceFloor = property6.DeviceFloor;
						entityAttr11.OffsetHeight = entityAttr12.OffsetHeight;
						PropertyTools.AddUpdateProperty(newObjId, entityAttr11);
						list.Add(newObjId);
					}
				}
				else if (targetFrameStyle == emEntityStyle.HoleGraph)
				{
					// Left to hole uses the sorted elevations and the same x and y mapping as left
					// to plan.
					List<BlockReference> list24 = (from d in allElevations
												   select trans.GetObject(d, OpenMode.ForRead) as BlockReference).ToList<BlockReference>();
					List<HeightItem<double, ObjectId, BlockReference>> list25 = (from b in list24
																		select new HeightItem<double, ObjectId, BlockReference>(XDataTools.GetXDataDouble(b.ObjectId, "DesignHeight"), b.ObjectId, b)).ToList<HeightItem<double, ObjectId, BlockReference>>();
					list25 = list25.OrderBy((HeightItem<double, ObjectId, BlockReference> v) => v.H).ToList<HeightItem<double, ObjectId, BlockReference>>();
					double x2 = blockReference5.Position.X - blockReference6.Position.X;
					double y2 = blockReference4.Position.X - blockReference3.Position.X;
					int num9 = list25.FindIndex((HeightItem<double, ObjectId, BlockReference> v) => v.BR.ObjectId == blockReference6.ObjectId);
					num9 += floorIndex;
					if (num9 < 0)
					{
						throw new Exception("计算非根设备楼层异常!" + num9);
					}
					// Past the last elevation the copy is left unchanged and the list is empty.
					if (num9 > list25.Count - 1)
					{
						return list;
					}
					BlockReference blockReference12 = list25[num9].BR;
					BaseAttr property12 = PropertyTools.GetProperty(blockReference12.ObjectId, trans);
					EntityAttr entityAttr20 = PropertyTools.GetProperty(blockReference5.ObjectId, trans) as EntityAttr;
					EntityAttr entityAttr21 = PropertyTools.GetProperty(rootBRId, trans) as EntityAttr;
					blockReference5.Position = blockReference12.Position + new Vector3d(x2, y2, 0.0);
					// The tag is rebuilt after the move so it reflects the new position.
					RemoveAndRebuildHoleTag(trans, blockReference5);
					entityAttr20.Floor = property12.Floor;
					entityAttr20.FloorNo = property12.FloorNo;
					entityAttr20.DeviceFloor = property12.DeviceFloor;
					entityAttr20.OffsetHeight = entityAttr21.OffsetHeight;
					PropertyTools.AddUpdateProperty(newObjId, entityAttr20);
					list.Add(newObjId);
				}
			}
			// Reached by elevation-to-plan and elevation-to-hole branches with their filled list,
			// and with an empty list by style pairs that no branch handles.
			return list;
		}
	}
}
