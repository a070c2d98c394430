/*
 * Labels embedded-part block references in model space with multileaders that summarize the nested
 * load blocks inside each part, and finds the axis grid or frame board that a picked curve or a
 * drawing style belongs to. RebuildHoleTag makes sure a text style and a multileader style exist,
 * erases labels left by an earlier run, and asks GetEmbeddedVectorByLeader for one group per
 * distinct type, model, load and vibration, each with a leader anchor. It then builds one MLeader
 * per group and groups the labels with their part. GetEmbeddedVectorByLeader reads the "埋件荷载"
 * XData of nested blocks and turns the code prefix into a type name through GetEmbeddedTypeByCode.
 * FindFrameBySelectDevice picks a frame by bounding-box overlap through IsIntersect, and every
 * method here works inside a transaction the caller has already started.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZenleVio.Model;
using FSCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using ZenleVio.CAD;
using ZenleVio.CAD.Core;

namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
        /// <summary>
        /// 标记预埋件
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="style"></param>
        private static void RebuildHoleTag(Transaction trans, List<BlockReference> embeddeds, emHoleTagStyle style = emHoleTagStyle.Embedded)
        {
            // Style objects below are opened through db.TransactionManager rather than trans, so
            // they rely on a transaction already being active on this database.
            Document doc = BaseTools.ActiveDocument;
            Editor edt = doc.Editor;
            Database db = doc.Database;

            double maxOrigin = 500;
            double angle = Math.PI / 3;

            // The vector is 500 units long at 60°, about (250, 433, 0); each leader runs from its
            // anchor to anchor plus this vector, so every label sits up and to the right of its
            // part.
            Vector3d baseVector = new Vector3d(maxOrigin * Math.Cos(angle), maxOrigin * Math.Sin(angle), 0);


            //标注线样式
            var tagStyleStr = "Embedded_LEADER_FONT";   //必须英文大写

            // The text style is created only once per drawing and is looked up by name on later
            // calls; isocp.shx is paired with the gbcbig.shx big font so the Chinese text renders,
            // at size 130.
            TextStyleTable tstbl = (TextStyleTable)db.TextStyleTableId.GetObject(OpenMode.ForRead);
            if (!tstbl.Has(tagStyleStr))
            {
                TextStyleTableRecord tstbr = new TextStyleTableRecord();
                tstbr.Name = tagStyleStr;
                tstbr.FileName = "isocp.shx";
                tstbr.BigFontFileName = "gbcbig.shx";
                tstbr.TextSize = 130;

                // The table was opened ForRead, and Add needs write access.
                if (!tstbl.IsWriteEnabled) tstbl.UpgradeOpen();
                tstbl.Add(tstbr);
                db.TransactionManager.AddNewlyCreatedDBObject(tstbr, true);
            }

            //Mleader
            string leaderStyleStr = "Embedded_LEADER";
            ObjectId tagstyleId = ObjectId.Null;

            DBDictionary leaderStyleDict = (DBDictionary)db.MLeaderStyleDictionaryId.GetObject(OpenMode.ForRead);
            if (leaderStyleDict.Contains(leaderStyleStr) == false)
            {
                MLeaderStyle standardStyle = leaderStyleDict.GetAt("Standard").GetObject(OpenMode.ForRead) as MLeaderStyle;

                MLeaderStyle leaderStyle = new MLeaderStyle(standardStyle);
                if (!leaderStyle.IsWriteEnabled) leaderStyle.UpgradeOpen();

                // Arrow 150, landing gap 10 and text height 130, matching the text style;
                // bottom-of-bottom attachment on both sides puts the text above the landing line.
                leaderStyle.ArrowSize = 150;
                leaderStyle.EnableDogleg = true;
                leaderStyle.LandingGap = 10;
                leaderStyle.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfBottom, LeaderDirectionType.LeftLeader);
                leaderStyle.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfBottom, LeaderDirectionType.RightLeader);
                leaderStyle.TextHeight = 130;
                //引线样式
                leaderStyle.TextStyleId = tstbl[tagStyleStr];

                // If posting fails, the message only goes to the console and tagstyleId stays
                // Null; the check before assigning the style then leaves new mleaders on their
                // default style.
                try
                {
                    tagstyleId = leaderStyle.PostMLeaderStyleToDb(db, leaderStyleStr);
                    db.TransactionManager.AddNewlyCreatedDBObject(leaderStyle, true);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                // An existing style of this name is reused unchanged, so edits to the settings
                // above do not reach drawings that already hold it.
                tagstyleId = leaderStyleDict.GetAt(leaderStyleStr);
            }

            BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
            // Model space is opened for write because every label is appended to it.
            BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

            //开始标注
            List<ObjectId> listGroupIds = null;
            List<ObjectId> ids = null;
            foreach (var item in embeddeds)
            {
                //如果存在编号，删除原有的编号以及MLeader（其实是删除引用Handle里的）
                //删除预埋件
                listGroupIds = FindDeviceByRefHandle(trans, item.ObjectId, emEntityStyle.DevText, emEntityType.Word, false);
                if (listGroupIds != null && listGroupIds.Count > 0)
                {
                    GroupTools.DeleteGroup(trans, listGroupIds);
                    foreach (var subItem in listGroupIds) { BlockTools.Erase(subItem); }
                }
                //查询荷载情况
                var listTypeLeaderVector = GetEmbeddedVectorByLeader(trans, item);

                // The list starts with the part itself, so the group made at the end holds the
                // part together with its labels.
                ids = new List<ObjectId>();
                ids.Add(item.ObjectId);

                EntityTag tag = null;
                var textStr = string.Empty;
                foreach (var subItem in listTypeLeaderVector)
                {
                    MText objMtext = new MText();
                    CompatibilityTools.SetTextStyle(objMtext, tstbl[tagStyleStr]);

                    // The group's vector is already in world orientation, so adding it to the
                    // insertion point gives the world point of the chosen nested block.
                    var vectorLeader = item.Position + subItem.Vector;

                    // Hole and the default style write Chinese text, while PierCapEng and
                    // PierCapDimension write English; "\P" is the MText paragraph break. With
                    // Hole, Count 4, Load "5" and no vibration, the text is "4-", the load-point
                    // resource, a break, then "5T/块".
                    switch (style)
                    {
                        case emHoleTagStyle.Hole:
                            if (string.IsNullOrEmpty(subItem.EmbeddedTypeModel.Vibration))
                            {
                                textStr = subItem.Count + "-"
                                            + Internationalize.GetResourceString("DATA_LOADPOINT", emLanguage.Chinese)
                                            + "\\P" + subItem.EmbeddedTypeModel.Load + "T/块";
                            }
                            else
                            {
                                textStr = subItem.Count + "-"
                                            + Internationalize.GetResourceString("DATA_LOADPOINT", emLanguage.Chinese)
                                            + "\\P" + subItem.EmbeddedTypeModel.Load + "T/块," + Internationalize.GetResourceString("DATA_VIBRATION", emLanguage.Chinese) + subItem.EmbeddedTypeModel.Vibration;
                            }
                            break;
                        case emHoleTagStyle.PierCapEng:
                            if (string.IsNullOrEmpty(subItem.EmbeddedTypeModel.Vibration))
                            {
                                textStr = subItem.Count + "-" + Internationalize.GetResourceString("DATA_LOADPOINT", emLanguage.English)
                                            + @",Each load" + subItem.EmbeddedTypeModel.Load + @"T\PWithout vibration";
                            }
                            else
                            {
                                textStr = subItem.Count + "-" + Internationalize.GetResourceString("DATA_LOADPOINT", emLanguage.English)
                                            + @",Each load" + subItem.EmbeddedTypeModel.Load + @"T\P" + Internationalize.GetResourceString("DATA_VIBRATION", emLanguage.English) + ":" + subItem.EmbeddedTypeModel.Vibration;
                            }
                            break;
                        case emHoleTagStyle.PierCapDimension:
                            if (string.IsNullOrEmpty(subItem.EmbeddedTypeModel.Vibration))
                            {
                                // Hyphens are removed from the model here, so a model "A-1" with
                                // Count 3 shows as "A1-3PCS" before the break.
                                textStr = Internationalize.GetResourceString("DATA_D_EMBEDDED", emLanguage.English)
                                    + ":" + subItem.EmbeddedTypeModel.EmbeddedModel.Replace("-", "") + "-" + subItem.Count + @"PCS\PEach load:" + subItem.EmbeddedTypeModel.Load + "T";
                            }
                            else
                            {
                                textStr = Internationalize.GetResourceString("DATA_D_EMBEDDED", emLanguage.English)
                                    + ":" + subItem.EmbeddedTypeModel.EmbeddedModel.Replace("-", "") + "-" + subItem.Count + @"PCS\PEach load:" + subItem.EmbeddedTypeModel.Load + "T,"
                                    + Internationalize.GetResourceString("DATA_VIBRATION", emLanguage.English) + ":" + subItem.EmbeddedTypeModel.Vibration;
                            }
                            break;
                        default:
                            // The part's own "IsInvertedEmbed" XData is compared
                            // case-insensitively with "TRUE"; any other value keeps the label
                            // 正预埋件. This branch appends the vibration text even when vibration is
                            // empty.
                            var isInvertedEmbed = "正预埋件";
                            if (true.ToString().ToUpper().Equals(XDataTools.GetXDataValue(item, "IsInvertedEmbed").ToUpper()))
                                isInvertedEmbed = "倒预埋件";

                            textStr = subItem.Count + @"-" + isInvertedEmbed
                                + subItem.EmbeddedTypeModel.EmbeddedModel + @"\P" + subItem.EmbeddedTypeModel.Load + "T/块,"
                                + Internationalize.GetResourceString("DATA_VIBRATION", emLanguage.Chinese) + subItem.EmbeddedTypeModel.Vibration;

                            break;
                    }

                    objMtext.Contents = textStr;
                    objMtext.TextHeight = 130;

                    //以给定点为中心进行对齐
                    objMtext.Attachment = AttachmentPoint.MiddleCenter;
                    objMtext.LineSpacingStyle = LineSpacingStyle.Exactly;

                    //MLeader
                    Point3d pointLeaderStart = vectorLeader;
                    Point3d pointLeaderEnd = vectorLeader + baseVector;
                    // Construct a new mleader
                    MLeader mleader = new MLeader();
                    // Skipped when the style could not be created or found, leaving the mleader on
                    // its default style.
                    if (!tagstyleId.IsNull)
                        mleader.MLeaderStyle = tagstyleId;

                    // Add Leader
                    int leaderindex = mleader.AddLeader();
                    // Add Leader Line with start & end points.
                    int leaderlineindex = mleader.AddLeaderLine(leaderindex);
                    // The first vertex sits on the embedded block and the last at the offset end
                    // where the text lands.
                    mleader.AddFirstVertex(leaderlineindex, pointLeaderStart);
                    mleader.AddLastVertex(leaderlineindex, pointLeaderEnd);

                    // Set the MText of the leader
                    mleader.ContentType = ContentType.MTextContent;
                    mleader.MText = objMtext;
                    btr.AppendEntity(mleader);
                    trans.AddNewlyCreatedDBObject(mleader, true);

                    // Tagging the mleader as DevText/Word with its own handle is what lets
                    // FindDeviceByRefHandle find and erase it on the next run.
                    tag = new EntityTag();
                    tag.DrawingType = emEntityType.Word;
                    tag.DrawingStyle = emEntityStyle.DevText;
                    tag.Handle = mleader.ObjectId.Handle.Value;
                    PropertyTools.AddUpdateProperty(mleader.ObjectId, tag);
                    // Reference handles are added in both directions, linking the mleader to the
                    // part and the part to the mleader.
                    RefHandleTools.AddRefHandle(mleader.ObjectId, item.ObjectId);
                    RefHandleTools.AddRefHandle(item.ObjectId, mleader.ObjectId);
                    // Labels go on the "DIM" layer regardless of the part's layer.
                    BlockTools.SetLayer(mleader.ObjectId, "DIM");
                    ids.Add(mleader.ObjectId);
                }
                // The group is made only when at least one label was added; its name is "H_" plus
                // the GuidTo16String result, so each call yields a new name.
                if (ids.Count > 1)
                    GroupTools.AddGroup(trans, "H_" + Utilities.GuidTo16String(), ids);
            }
        }

        /// <summary>
        /// 获取预埋件坐标与荷载
        /// </summary>
        /// <param name="embeddeds"></param>
        /// <returns></returns>
        private static List<MleaderVectorEmbeddedInfo> GetEmbeddedVectorByLeader(Transaction trans, BlockReference embedded)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor edt = doc.Editor;
            var db = doc.Database;

            Vector3d deltVector = new Vector3d(-1, 1, 0);
            var listLeaderVector = new List<MleaderVectorEmbeddedInfo>();

            //获取同荷载的预埋件数量
            var dicEmbeddedModel = new Dictionary<EmbeddedTypeModel, List<Vector3d>>();

            var embeddedBtr = (BlockTableRecord)trans.GetObject(embedded.BlockTableRecord, OpenMode.ForRead);
            Point3d embeddedOrigin = embeddedBtr.Origin;

            // Only visible nested BlockReferences whose "埋件荷载" XData has at least six values are
            // used; other entities in the definition are skipped.
            foreach (ObjectId item in embeddedBtr)
            {
                var bf = trans.GetObject(item, OpenMode.ForRead) as BlockReference;
                if (bf == null) continue;
                if (!bf.Visible) continue;

                TypedValueList typedValueList = (TypedValueList)bf.GetXDataForApplication("埋件荷载");
                if (typedValueList == null || typedValueList.Count < 6) continue;

                // Value 2 holds a code whose first three characters are the type code; the fourth
                // character is skipped and the rest, with "_" turned into "-", is the model. For
                // "ZYM_A_1" this gives type 正预埋件 and model "A-1". A code shorter than four
                // characters makes Substring throw.
                var valueCode = (string)typedValueList[2].Value;

                var embeddedType = GetEmbeddedTypeByCode(valueCode.Substring(0, 3));
                var embeddedModel = valueCode.Substring(4).Replace("_", "-");
                var load = (string)typedValueList[3].Value;
                var vibration = (string)typedValueList[4].Value;

                var key = new EmbeddedTypeModel { EmbeddedType = embeddedType, EmbeddedModel = embeddedModel, Load = load, Vibration = vibration };
                if (!dicEmbeddedModel.ContainsKey(key))
                    dicEmbeddedModel.Add(key, new List<Vector3d>());

                // The offset from the definition origin is transformed by the outer reference's
                // BlockTransform; for a vector only the rotation and scale apply, so the result is
                // a world-oriented offset from the insertion point.
                dicEmbeddedModel[key].Add((bf.Position - embeddedOrigin).TransformBy(embedded.BlockTransform));
            }

            foreach (var item in dicEmbeddedModel)
            {
                MleaderVectorEmbeddedInfo obj = new MleaderVectorEmbeddedInfo();
                // Count is the number of nested blocks that share this key.
                obj.Count = item.Value.Count;
                obj.EmbeddedTypeModel = item.Key;
                obj.Vector = item.Value.First();

                // The anchor is the position with the largest X, ties broken by the larger Y. For
                // (100,0), (100,50) and (-20,300) the result is (100,50), the rightmost and then
                // topmost block of the group.
                for (var loop = 1; loop < item.Value.Count; loop++)
                {
                    if (item.Value[loop].X > obj.Vector.X)
                    {
                        obj.Vector = item.Value[loop];
                    }
                    else if (item.Value[loop].X == obj.Vector.X)
                    {
                        if (item.Value[loop].Y > obj.Vector.Y)
                        {
                            obj.Vector = item.Value[loop];
                        }
                    }
                }

                listLeaderVector.Add(obj);
            }

            return listLeaderVector;
        }

        /// <summary>
        /// 获取预埋件具体类型
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected static string GetEmbeddedTypeByCode(string code)
        {
            string returnStr = string.Empty;

            // ZYM, DYM and CYM map to fixed names; any other code still yields a label that
            // carries the raw code in brackets, so unknown parts stay visible in the text.
            switch (code)
            {
                case "ZYM":
                    returnStr = "正预埋件";
                    break;
                case "DYM":
                    returnStr = "倒预埋件";
                    break;
                case "CYM":
                    returnStr = "侧预埋件";
                    break;
                default:
                    returnStr = "未知预埋件(" + code + ")";
                    break;
            }

            return returnStr;
        }

        /// <summary>
        /// 根据选择的图元，找到所属的轴网
        /// </summary>
        /// <param name="handleType"></param>
        /// <param name="referenceLine"></param>
        /// <returns></returns>
        public static BlockReference FindFrameBySelectDevice(Transaction trans, emEntityType handleType, Curve curve, List<ObjectId> frames = null)
        {
            BlockReference retFrame = null;

            // When no candidate list is given, axis grids are searched for Axis and frame boards
            // for every other type; null is returned if none exist.
            if (frames == null)
            {
                frames = handleType == emEntityType.Axis ? AxisTools.FindAllAxis() : FrameBoardTools.FindAllFrameBoard();
                if (frames == null || frames.Count == 0) return retFrame;
            }

            BlockReference subFrame = null;
            var point1 = curve.StartPoint;
            // Only the curve's bounding box is compared, not its actual shape.
            Point3d sourceMinPoint = curve.GeometricExtents.MinPoint;
            Point3d sourceMaxPoint = curve.GeometricExtents.MaxPoint;

            Point3d subMinPoint = Point3d.Origin;
            Point3d subMaxPoint = Point3d.Origin;

            foreach (var itemId in frames)
            {
                subFrame = (BlockReference)trans.GetObject(itemId, OpenMode.ForRead, false);
                if (subFrame == null) { continue; }

                subMinPoint = subFrame.GeometricExtents.MinPoint;
                subMaxPoint = subFrame.GeometricExtents.MaxPoint;

                // The first frame whose extents overlap the curve's box wins, so list order
                // decides between overlapping frames.
                if (IsIntersect(subMinPoint, subMaxPoint, sourceMinPoint, sourceMaxPoint))
                {
                    retFrame = subFrame;
                    break;
                }
            }
            return retFrame;
        }


        //判断两矩形是否相交
        public static bool IsIntersect(Point3d minPoint1, Point3d maxPoint1, Point3d minPoint2, Point3d maxPoint2)
        {
            // Only X and Y are compared; Z is ignored.
            return IsIntersect(minPoint1.X, minPoint1.Y, maxPoint1.X, maxPoint1.Y, minPoint2.X, minPoint2.Y, maxPoint2.X, maxPoint2.Y);
        }

        public static bool IsIntersect(double minPoint1X, double minPoint1Y, double maxPoint1X, double maxPoint1Y, double minPoint2X, double minPoint2Y, double maxPoint2X, double maxPoint2Y)
        {
            Double x1, y1, x2, y2;
            //求出矩形1的中心点x1,y1
            x1 = (minPoint1X + maxPoint1X) / 2;
            y1 = (minPoint1Y + maxPoint1Y) / 2;

            //求出矩形2的中心点x2,y2
            x2 = (minPoint2X + maxPoint2X) / 2;
            y2 = (minPoint2Y + maxPoint2Y) / 2;

            //判断(x1-x2)的绝对值是否小于两个矩形一半的框之和并且(y1-y2)的绝对值是否小于两个矩形一半的高之和
            if ((Math.Abs(x1 - x2) < ((maxPoint1X - minPoint1X) + (maxPoint2X - minPoint2X)) / 2.0) && (Math.Abs(y1 - y2) < ((maxPoint1Y - minPoint1Y) + (maxPoint2Y - minPoint2Y)) / 2.0))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 根据类型与需要获取的类型返回
        /// </summary>
        /// <param name="handleType">选择的图元类型</param>
        /// <param name="style">需要查询图像的类型</param>
        /// <returns></returns>
        public static ObjectId FindFirstFrame(Transaction trans, emEntityType handleType, emEntityStyle findStyle)
        {
            List<ObjectId> ids = null;
            // A default ObjectId, which is Null, is returned when no frame exists or none matches.
            ObjectId retId = new ObjectId();

            string drawingStyle;
            bool isAxis = handleType == emEntityType.Axis;

            if (isAxis) ids = AxisTools.FindAllAxis();
            else ids = FrameBoardTools.FindAllFrameBoard();

            if (ids == null || ids.Count == 0) return retId;

            drawingStyle = string.Empty;
            foreach (var item in ids)
            {
                // The frame's "DrawingStyle" XData is compared with the enum member's name; the
                // first match in list order is returned.
                drawingStyle = XDataTools.GetXDataValue(item, "DrawingStyle", false);
                if (findStyle.ToString() == drawingStyle)
                {
                    retId = item;
                    break;
                }
            }

            return retId;
        }
    }
}
