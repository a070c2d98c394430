/*
 * Reads and writes values on AutoCAD block references and block definitions in the current
 * drawing. Value lookups open a reference from its ObjectId and read its extension dictionary
 * through DictTools or its XData through XDataTools. The lookup variants differ in which store is
 * tried first, whether the other store is a fallback, and whether a flag, an ecdb code or the
 * attribute tags decide. Other methods import a block definition from a DWG file, insert a
 * reference with attributes, find, erase or rename definitions, and renumber FLOOR attributes of
 * block references inside a window around a height range. Methods that call ObjectId.GetObject
 * without starting a transaction need the caller to have one open.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZenleVio.Model;
using System;
using System.Collections.Generic;
using System.IO;
using FSCommon;
using Autodesk.AutoCAD.GraphicsInterface;

namespace ZenleVio.CAD
{
    public static partial class BlockTools
    {
        /// <summary>   
        /// 移除文件名非法字符（用于作为块名） 
        /// </summary>   
        /// <param name="pathName">文件的全路径名</param> 
        /// <returns>返回输出文本</returns>   
        public static string RemoveSysSymbol(string pathName)
        {
            // Takes the file name without its folder or its dwg extension, then RepairSymbolName
            // replaces characters a symbol name may not hold; the false argument keeps the
            // vertical bar disallowed.
            string outstr;
            outstr = SymbolUtilityServices.GetSymbolNameFromPathName(pathName, "dwg");

            outstr = SymbolUtilityServices.RepairSymbolName(outstr, false);
            return outstr;
        }
        /// <summary>
        /// 判断从CAD的外部数据表中读取属性值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="key"></param>
        /// <param name="checkXData"></param>
        /// <returns></returns>
        public static string GetAttrValue_dictORXdata(ObjectId id, string key, bool checkXData)
        {
            // The explicit cast throws if the id refers to an entity that is not a block
            // reference, so the null check only covers a null result from GetObject.
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference == null)
            {
                return null;
            }

            string value = null;
            // With checkXData, XData is read first and the extension dictionary is tried when
            // XData is null or empty. Without it, the dictionary comes first and XData is tried
            // only on null, so an empty dictionary value is returned as is.
            if (checkXData)
            {
                value = XDataTools.GetXDataValue(id, key);

                if (string.IsNullOrEmpty(value))
                {
                    value = DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                }
            }
            else
            {
                value = DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                if (value == null)
                {
                    value = XDataTools.GetXDataValue(id, key);
                }
            }

            return value;
        }
        /// <summary>
        /// 判断图纸里是否含已导入匹配的块定义
        /// </summary>
        /// <param name="dwgPath"></param>
        /// <param name="blockName"></param>
        public static bool CheckBlockDef(string dwgPath, string blockName)
        {
            if (File.Exists(dwgPath) == false)
            {
                return false;
            }
            Database database = null;
            try
            {
                // A side database with no default objects and no document is read, and any read
                // failure returns false while the finally block still disposes it.
                database = new Database(false, false);
                try
                {
                    database.ReadDwgFile(dwgPath, FileShare.ReadWrite, true, "");
                }
                catch
                {
                    return false;
                }

                // CloseInput(true) loads all objects into memory and releases the file before the
                // side database is copied.
                database.CloseInput(true);
                ObjectId objectId = ObjectId.Null;
                using (Transaction transaction = BaseTools.CADDB.TransactionManager.StartTransaction())
                {
                    // Insert copies the side database's model space into the current drawing as
                    // the definition named blockName. A non-null id means the import worked, and
                    // any exception in the outer try falls to the empty catch and returns false.
                    objectId = BaseTools.CADDB.Insert(blockName, database, false);
                    transaction.Commit();
                }
                return !objectId.IsNull;
            }
            catch
            { }
            finally
            {
                // The side database is disposed on every path, including early returns and
                // exceptions.
                if (database != null)
                {
                    database.Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="filePath"></param>
        public static void SaveAsDwg(Database db, string filePath)
        {
            // Only when the UCS origin is away from the world origin is the insertion base point
            // reset to it. Otherwise the database is saved unchanged, and in both cases it is
            // saved in the newest DWG format.
            Point3d ucsorg = db.Ucsorg;
            if (ucsorg != Point3d.Origin)
            {
                ObjectIdCollection ids = db.GetDbModelSpaceEntities();
                db.Wblock(ids, Point3d.Origin);
                db.Insbase = Point3d.Origin;
            }
            db.SaveAs(filePath, DwgVersion.Newest);
        }
        /// <summary>
        /// 读取字典、XData数据  设置块属性数据赋值
        /// </summary>
        /// <param name="id"></param>
        public static void UpdateBlockAttrValue(ObjectId id)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference == null)
            {
                return;
            }

            AttributeCollection attributeCollection = blockReference.AttributeCollection;
            if (attributeCollection.Count == 0)
            {
                return;
            }
            foreach (var item in attributeCollection)
            {
                ObjectId obj = (ObjectId)item;
                AttributeReference attributeReference = (AttributeReference)obj.GetObject(OpenMode.ForRead);
                if (attributeReference != null)
                {
                    string tag = attributeReference.Tag;
                    // Each attribute's tag is the key, with the extension dictionary read first
                    // and XData read when that value is null or empty. A tag with no stored value
                    // keeps its current text, since only a non-empty result is written.
                    string st = GetAttDictORXdata(id, tag);

                    // The attribute is upgraded to write even when no value is found, and it is
                    // then left unchanged.
                    attributeReference.UpgradeOpen();


                    if (string.IsNullOrEmpty(st) == false)
                    {
                        attributeReference.TextString = st;
                    }
                }
            }
        }

        /// <summary>
        /// 从异常表记录中读取属性值，兼容以块属性或XData属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="keyStr"></param>
        /// <param name="checkXData"></param>
        /// <returns></returns>
        public static string GetBlockAttrValue_dictORXdata(ObjectId id, string keyStr, bool checkXData = false)
        {
            // Here checkXData selects a single store with no fallback, unlike
            // GetAttrValue_dictORXdata.
            if (checkXData)
            {
                return XDataTools.GetXDataValue(id, keyStr);
            }
            else
            {
                // The reference is opened only on the dictionary path, because the XData path
                // reads by id alone.
                BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
                if (blockReference == null)
                {
                    return null;
                }

                return DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, keyStr);
            }
        }

        /// <summary>
        /// 从异常表记录中读取属性值，兼容以块属性或XData属性
        /// </summary>
        /// <param name="ecdb"></param>
        /// <param name="id"></param>
        /// <param name="keyStr"></param>
        /// <returns></returns>
        public static string GetBlockAttrValue_dictORXdata(string ecdb, ObjectId id, string keyStr)
        {
            // Codes "01" and "05" read XData only, and every other code reads the extension
            // dictionary only, with no fallback either way; a null ecdb throws on Equals.
            if (ecdb.Equals("01") || ecdb.Equals("05"))
            {
                return XDataTools.GetXDataValue(id, keyStr);
            }
            else
            {
                BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
                if (blockReference == null)
                {
                    return null;
                }

                return DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, keyStr);
            }
        }
        /// <summary>
        /// 块属性获取方法 异常表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="checkExData"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetBlockAttrValue(ObjectId id, bool checkExData, string key)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            // A null open returns an empty string, while a reference with no attributes returns
            // null without trying the dictionary or XData.
            if (blockReference == null)
                return "";
            AttributeCollection attributeCollection = blockReference.AttributeCollection;
            if (attributeCollection.Count == 0)
            {
                return null;
            }
            foreach (var item in attributeCollection)
            {
                AttributeReference attributeReference = (AttributeReference)((ObjectId)item).GetObject(OpenMode.ForRead);
                if (attributeReference != null)
                {

                    // Attributes win over stored values. Tags are matched ignoring case, so key
                    // "floor" finds tag FLOOR, and the first match's text is returned even if it
                    // is empty.
                    if (attributeReference.Tag.Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        return attributeReference.TextString;
                    }
                }
            }
            // This is reached only when attributes exist but none has the tag, and then the
            // dictionary and XData are tried in that order.
            return GetAttDictORXdata(id, key);

        }

        public static string GetAttrValue_dictORXdata(ObjectId id, string key, string ecdb)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference == null)
            {
                return null;
            }
            else
            {
                // This makes the same choice by ecdb as the overload taking ecdb first, except
                // that the reference is opened, and must be a block reference, even for the XData
                // path.
                if (ecdb.Equals("01") || ecdb.Equals("05"))
                {
                    return XDataTools.GetXDataValue(id, key);
                }
                else
                {
                    return DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                }
            }
        }

        /// <summary>
        /// 从异常表记录中读取属性值，兼容以块属性或扩展字典或XData属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAttDictORXdata(ObjectId id, string key)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference != null)
            {
                // The dictionary comes first, and XData is read when the dictionary value is null
                // or empty, so an empty result can only come from XData. This matches
                // GetAttDictORXdata_YC except that XData is read with false instead of true.
                string value = DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                if (string.IsNullOrEmpty(value))
                {
                    return XDataTools.GetXDataValue(id, key, false);
                }
                return value;
            }
            return null;
        }
        public static string GetAttDictORXdata_YC(ObjectId id, string key)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference != null)
            {
                string value = DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                if (string.IsNullOrEmpty(value))
                {
                    // This is the same lookup as the two-argument GetAttDictORXdata, with true
                    // passed to the XData read.
                    return XDataTools.GetXDataValue(id, key, true);
                }
                return value;
            }
            return null;
        }
        /// <summary>
        /// 从字典记录中读取属性值，兼容以块属性或XData属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="key"></param>
        /// <param name="checkXData"></param>
        /// <returns></returns>
        public static string GetAttDictORXdata(ObjectId id, string key, bool checkXData)
        {
            BlockReference blockReference = (BlockReference)id.GetObject(OpenMode.ForRead);
            if (blockReference != null)
            {
                // Only one store is read: checkXData picks XData, read with false, otherwise the
                // extension dictionary is read, and neither falls back to the other.
                if (checkXData)
                {
                    return XDataTools.GetXDataValue(id, key, false);
                }
                else
                {
                    return DictTools.GetYCXrecordFromDict(blockReference.ExtensionDictionary, key);
                }
            }
            return null;
        }
        /// <summary>
        /// 模型空间插入方法
        /// </summary>
        /// <param name="cBlockName"></param>
        /// <returns></returns>
        public static ObjectId InsertBlockReference(ObjectId spaceId, string cBlockName, string attDefine, Point3d position = default, Scale3d scale = default, double rotateAngle = 0, int colorindex = 256)
        {
            // The attribute text is shown in a message box on every call, before any check on the
            // space or the block name.
            string writeMessage = Internationalize.GetResourceString("文字内容") + attDefine;
            CADUtilities.CADMsgBox(writeMessage);

            ObjectId objectId = ObjectId.Null;

            Database database = BaseTools.CADDB;

            if (spaceId != null)
            {
                using (Transaction tr = database.TransactionManager.StartTransaction())
                {
                    // spaceId must be a block table record such as model space or a layout, opened
                    // for write so it can take the new reference.
                    BlockTableRecord modelSpace = spaceId.GetObject(OpenMode.ForWrite) as BlockTableRecord;


                    // The definition id comes from the working database in its own transaction but
                    // is used here in BaseTools.CADDB, so both must be the same database. A name
                    // that is not defined returns Null, and only a message is shown.
                    ObjectId btrId = GetBlockTableRecordId(cBlockName);
                    if (btrId != ObjectId.Null)
                    {
                        using (BlockReference blockRef = new BlockReference(position, btrId))
                        {
                            // Colour index 0 (ByBlock) takes the colour and line type of the current
                            // layer.
                            LayerTableRecord obj = BaseTools.CADDB.Clayer.GetObject(OpenMode.ForRead) as LayerTableRecord;
                            // 256 (ByLayer) skips this block, so the reference keeps the colour it
                            // was constructed with. Any other value except 0 is set directly; for
                            // example, 1 gives red.
                            if (colorindex != 256)
                            {
                                if (colorindex == 0)
                                {
                                    blockRef.ColorIndex = obj.Color.ColorIndex;
                                    blockRef.LinetypeId = obj.LinetypeObjectId;
                                }
                                else
                                {
                                    blockRef.ColorIndex = colorindex;
                                }
                            }

                            // Scale3d's default is all zeros; a scale left at it inserts the block
                            // 1:1.
                            blockRef.ScaleFactors = scale.X == 0 && scale.Y == 0 && scale.Z == 0 ? new Scale3d(1) : scale;
                            // Rotation is in radians.
                            blockRef.Rotation = rotateAngle;
                            // The definition is opened for write, since Explodable is set on it.
                            BlockTableRecord blockTableRecord = (BlockTableRecord)btrId.GetObject(OpenMode.ForWrite);
                            // Explodable belongs to the definition, so setting it affects every
                            // reference to this block, not just the new one.
                            blockTableRecord.Explodable = true;

                            if (blockTableRecord.HasAttributeDefinitions)
                            {
                                Matrix3d blockTransform = blockRef.BlockTransform;
                                foreach (ObjectId objectId2 in blockTableRecord)
                                {
                                    AttributeDefinition attributeDefinition = objectId2.GetObject(OpenMode.ForRead) as AttributeDefinition;
                                    // Constant definitions are skipped because their text is shown
                                    // from the definition. Every other definition gets a reference
                                    // carrying the same attDefine text.
                                    if (attributeDefinition != null && !attributeDefinition.Constant)
                                    {
                                        using (AttributeReference attributeReference = new AttributeReference())
                                        {
                                            // SetAttributeFromBlock copies the definition's
                                            // properties placed by the block transform. Position
                                            // and rotation are then set explicitly, and
                                            // AdjustAlignment recomputes the alignment point of
                                            // justified text against this database.
                                            attributeReference.SetAttributeFromBlock(attributeDefinition, blockTransform);
                                            attributeReference.Position = attributeDefinition.Position.TransformBy(blockTransform);

                                            attributeReference.TextString = attDefine;
                                            attributeReference.Rotation = attributeDefinition.Rotation;
                                            attributeReference.Visible = true;
                                            attributeReference.AdjustAlignment(database);
                                            // Attributes are appended to the reference before it
                                            // joins the space. The reference is appended and
                                            // registered with the transaction afterwards, and its
                                            // Id is only non-null from then on.
                                            blockRef.AttributeCollection.AppendAttribute(attributeReference);

                                        }
                                    }
                                }
                            }



                            modelSpace.AppendEntity(blockRef);
                            tr.AddNewlyCreatedDBObject(blockRef, true);
                            objectId = blockRef.Id;

                        }

                    }
                    else
                    {
                        CADUtilities.CADMsgBox(Internationalize.GetResourceString("图块文件无结果") + cBlockName);
                    }
                    // The transaction commits whether or not the definition was found, and
                    // ObjectId.Null is returned when it was not found or when spaceId was skipped.
                    tr.Commit();
                }
            }
            return objectId;
        }


        /// <summary>
        /// 获取块表记录Id
        /// </summary>
        /// <param name="cBlockName"></param>
        /// <returns></returns>
        public static ObjectId GetBlockTableRecordId(string cBlockName)
        {
            using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = HostApplicationServices.WorkingDatabase.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                ObjectId objectId = ObjectId.Null;
                // The lookup guards the indexer with BlockTable.Has, so an absent name yields
                // ObjectId.Null instead of an exception.
                if (blockTable.Has(cBlockName))

                    objectId = blockTable[cBlockName];

                transaction.Commit();
                return objectId;
            }
        }

        /// <summary>
        /// 按块名查找并删除
        /// </summary>
        /// <param name="blockName"></param>
        public static void EraseByBlkName(string blockName)
        {
            ObjectId objectId = default;
            using (Transaction transaction = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                SymbolTable blockTable = BaseTools.CADDB.BlockTableId.GetObject(OpenMode.ForRead) as SymbolTable;
                SymbolTableEnumerator enumerator = blockTable.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ObjectId id = enumerator.Current;

                    BlockTableRecord curblk = (BlockTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                    // Anonymous blocks and layout blocks are never matched. The name test is an
                    // ordinal, case-sensitive comparison, and the scan stops at the first match.
                    if (!curblk.IsAnonymous && !curblk.IsLayout && curblk.Name.Equals(blockName))
                    {
                        objectId = id;
                        break;
                    }
                }
                // Erased inside the transaction. When no block matches, Erase is called with the
                // default ObjectId.
                Erase(objectId);
                transaction.Commit();
            }
        }
        /// <summary>
        /// 批量替换块名
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="newblockname"></param>
        public static void ReplaceBlockName(string blockName, string newblockname)
        {
            using (Transaction transaction = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                SymbolTable blockTable = BaseTools.CADDB.BlockTableId.GetObject(OpenMode.ForRead) as SymbolTable;
                SymbolTableEnumerator enumerator = blockTable.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    ObjectId id = enumerator.Current;

                    BlockTableRecord curblk = (BlockTableRecord)transaction.GetObject(id, OpenMode.ForRead);
                    // Every non-anonymous, non-layout record whose name equals blockName exactly
                    // is renamed, and it is opened for write only for the assignment. newblockname
                    // must be a legal symbol name that no other block already uses.
                    if (!curblk.IsAnonymous && !curblk.IsLayout && curblk.Name.Equals(blockName))
                    {
                        curblk.UpgradeOpen();
                        curblk.Name = newblockname;
                        curblk.DowngradeOpen();

                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// 重新给块定义命名
        /// </summary>
        /// <param name="title"></param>
        public static void ChangeBlockNameAsFloor(string title)
        {
            // Nothing happens while TriggerService.isRunning is set, and a null height range shows
            // a message and renames nothing.
            if (!TriggerService.isRunning)
            {
                HeightRange hr = CalcFloorHeight.GetHeightRange();
                if (hr != null)
                {
                    // AddFloorNumbers is called on hr before its FloorNo list is checked in
                    // ReplaceFloorTable.
                    CalcFloorHeight.AddFloorNumbers(hr);
                    // The crossing window pads the range by 100 drawing units on each side; with
                    // MinX 0 and MaxX 5000, it spans x from -100 to 5100.
                    Point3d bottomLeft = new Point3d(hr.MinX - 100, hr.MinY - 100, 0);
                    Point3d topRight = new Point3d(hr.MaxX + 100, hr.MaxY + 100, 0);
                    // The filter keeps only INSERT entities, so every selected id is a block
                    // reference and the cast in ReplaceFloorTable holds.
                    PromptSelectionResult promptSelectionResult = BaseTools.ActiveEditor.SelectCrossingWindow(bottomLeft, topRight,
                          new SelectionFilter(
                             new TypedValue[] {
                                new TypedValue((int)DxfCode.Operator,"<AND"),
                                   new TypedValue((int)DxfCode.Start, "INSERT"),
                                new TypedValue((int)DxfCode.Operator, "AND>")
                            }), true);

                    // Any status other than OK, including a cancel or a window that catches
                    // nothing, shows a message and stops.
                    if (promptSelectionResult.Status != PromptStatus.OK)
                    {
                        FSCommon.MessageBox.Show("请确保已选中图上的区域文字或板厚线！");
                        return;
                    }

                    SelectionSet textSelection = promptSelectionResult.Value;

                    ObjectId[] textIds = textSelection.GetObjectIds();

                    List<ObjectId> ids = new List<ObjectId>();
                    foreach (ObjectId id in textIds)
                    {
                        ids.Add(id);
                    }
                    ReplaceFloorTable(ids, hr, title);
                }
                else
                {
                    FSCommon.MessageBox.Show("请确保图纸标高、砼柱、消火栓筒体等图元存在！");
                    return;
                }
            }
        }

        private static void ReplaceFloorTable(List<ObjectId> textIds, HeightRange hr, string title)
        {
            // outnum totals the replaced attributes over all blocks and is reported once at the
            // end, even when it is 0.
            int outnum = 0;
            foreach (ObjectId item in textIds)
            {
                int innum = 0;
                
                int slabnum = 0;

                BlockReference curblk = (BlockReference)item.GetObject(OpenMode.ForRead);

                AttributeCollection attcol = curblk.AttributeCollection;
                foreach (ObjectId id in attcol)
                {
                    AttributeReference attriref = (AttributeReference)id.GetObject(OpenMode.ForRead);

                    // Only attributes tagged exactly FLOOR count, since the test is
                    // case-sensitive. Every path through such an attribute ends in break, so only
                    // a block's first FLOOR attribute is handled, and slabnum and innum are each 0
                    // or 1 per block.
                    if (attriref.Tag == "FLOOR")
                    {

                        slabnum++;

                        string floorText = attriref.TextString.ToUpper();
                        if (floorText.Contains("T"))
                        {
                            // The text is upper-cased and split on T, and only the piece after the
                            // first T is parsed. "3t12" gives 12, while "12T" leaves an empty
                            // piece that fails to parse and shows a message.
                            string[] spl = floorText.Split('T');
                            int v = default;
                            if (int.TryParse(spl[1], out v))
                            {
                                // A floor number found in hr.FloorNo is rewritten. Title "1" gives
                                // "A" plus the number, so 12 becomes "A12", and any other title
                                // replaces the whole text.
                                if (hr.FloorNo.Contains(v))
                                {



                                    attriref.UpgradeOpen();

                                    if (title == "1")
                                        attriref.TextString = "A" + v;
                                    else
                                        attriref.TextString=title;
                                    // AdjustAlignment repositions justified text after the change,
                                    // and the attribute is then downgraded back to read.
                                    attriref.AdjustAlignment(BaseTools.CADDB);
                                    attriref.DowngradeOpen();
                                    innum++;
                                }
                                else
                                {
                                    // A parsed number missing from hr.FloorNo, text without T, and
                                    // an unparsable number each show the same message naming the
                                    // text, and the attribute stays unchanged.
                                    FSCommon.MessageBox.Show("所选区域中太子模块无匹配（" + attriref.TextString + ")，请检查样板层高表中是否存在该楼层定义或所选区域有误");

                                }
                                break;
                            }
                            else
                            {
                                FSCommon.MessageBox.Show("所选区域中太子模块无匹配（" + attriref.TextString + ")，请检查样板层高表中是否存在该楼层定义或所选区域有误");
                                break;
                            }
                        }
                        else
                        {
                            FSCommon.MessageBox.Show("所选区域中太子模块无匹配（" + attriref.TextString + ")，请检查样板层高表中是否存在该楼层定义或所选区域有误");
                            break;
                        }

                    }

                }

                // Results are reported per block, and a block with no FLOOR attribute has slabnum
                // 0 and shows nothing.
                ShowReplaceResult(innum, slabnum);

                if (innum > 0)
                {
                    outnum += innum;
                }

            }
            CADUtilities.CADMsgBox("替换结果：有" + outnum + "个顶标高实体块文字被成功替换");
        }

        private static void ShowReplaceResult(int innum, int slabnum)
        {

            // With slabnum 1, only a failed replacement is reported. The slabnum > 1 branch
            // reports partial success or none and stays silent when every slab was replaced, but
            // ReplaceFloorTable never passes more than 1.
            if (slabnum == 1)
            {
                if (innum <= 0)
                {
                    CADUtilities.CADMsgBox("本区域本层中没有可更改数字");
                }
            }
            else if (slabnum > 1)
            {
                if (innum > 0)
                {
                    if (innum != slabnum)
                    {
                        CADUtilities.CADMsgBox("本区域本层中共有" + slabnum + "个板块,有" + innum + "个板块实体块被成功替换");
                    }
                }
                else
                {
                    CADUtilities.CADMsgBox("本区域本层中共有" + slabnum + "个板块,不需要替换");
                }
            }
        }

    }
}
