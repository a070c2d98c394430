/*
 * Reads and writes the text values of attribute references on AutoCAD block references. The
 * collection methods gather tag-to-text pairs into a sorted dictionary, either from every
 * reference of a named block found by an editor selection or from one reference opened in its own
 * transaction. The single-value lookup matches a tag case-insensitively and returns an empty
 * string when nothing matches. The three BlockReference overloads all route to that lookup through
 * the reference's ObjectId. The update method writes matching tags inside a transaction it does
 * not commit, so its changes persist only when the caller's transaction commits.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace ZenleVio.CAD
{
	/// <summary>
	/// 图纸布局块的方法
	/// </summary>
	public static partial class BlockTools
    {
        private static Point3d basePoint = default(Point3d);

        /// <summary>
        /// 获取数据库中对应图块名的所有属性和值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public static SortedDictionary<string, string> GetAttributesInBlock(
                this Database db, string blockName)
        {
            SortedDictionary<string, string> attNames =
                new SortedDictionary<string, string>();
            // The filter keeps only block insertions whose block name equals blockName, so
            // references of other blocks are never read.
            TypedValue[] filList = new TypedValue[2] {
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                    new TypedValue((int)DxfCode.BlockName,blockName)};
            SelectionFilter filter = new SelectionFilter(filList);
            // The selection runs through the editor of the document that owns db, so db must be a
            // database opened as a document.
            Editor editor = Application.DocumentManager.GetDocument(db).Editor;
            //获取数据库内指定图块块参照
            PromptSelectionResult acSSPrompt = editor.SelectAll(filter);
            // When no reference matches, the result is null rather than an empty dictionary, so
            // callers must check for null.
            if (acSSPrompt.Status != PromptStatus.OK)
                return null;
            SelectionSet acSSet = acSSPrompt.Value;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId acBlkRefObjId in acSSet.GetObjectIds())
                {
                    BlockReference acBlkRef = trans.GetObject(acBlkRefObjId, OpenMode.ForRead) as BlockReference;
                    foreach (ObjectId attId in acBlkRef.AttributeCollection)
                    {
                        AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                        // A repeated tag (from two references of this block, or one reference
                        // holding the same tag twice) keeps the value read last.
                        attNames[attRef.Tag] = attRef.TextString;
                    }
                }
                trans.Commit();
            }
            return attNames;
        }
        /// <summary>
        /// 从实体的ID中获取图块中所有的属性
        /// </summary>
        /// <param name="blockReferenceId"></param>
        /// <returns></returns>
        public static SortedDictionary<string, string> GetAttributesInBlockReference(this ObjectId blockReferenceId)
        {
			SortedDictionary<string, string> attNames = new SortedDictionary<string, string>();

			Database db = blockReferenceId.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockReference acBlkRef = trans.GetObject(blockReferenceId, OpenMode.ForRead) as BlockReference;
				foreach (ObjectId attId in acBlkRef.AttributeCollection)
				{
					AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
					// A repeated tag keeps the value read last here as well; keys are ordered by
					// ordinal string comparison, so tags differing only in case stay separate.
					attNames[attRef.Tag] = attRef.TextString;
				}
				trans.Commit();
			}

			return attNames;
		} //GetAttributesInBlockReference


		/// <summary>
		/// 从图元的ID中获取符合名称的属性的值
		/// </summary>
		/// <param name="blockReferenceId"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static string GetAttributeInBlockReference(this ObjectId blockReferenceId, string attributeName)
		{
			string attValue = null;

			Database db = blockReferenceId.Database;
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockReference acBlkRef = trans.GetObject(blockReferenceId, OpenMode.ForRead) as BlockReference;
				// The loop stops at the first matching tag, so with a repeated tag the earliest
				// attribute wins, unlike the collection methods above.
				foreach (ObjectId attId in acBlkRef.AttributeCollection)
				{
					AttributeReference attRef = trans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
					// Both sides are upper-cased, so asking for "title" finds a tag stored as
					// "TITLE".
					if (attRef.Tag.ToUpper() == attributeName.ToUpper())
					{
						attValue = attRef.TextString;
						break;
					}
				}
				trans.Commit();
			}

			// A missing tag and an attribute with empty text both give an empty string, so callers
			// cannot tell them apart.
			if (attValue == null)
				attValue = string.Empty;

			return attValue;
		} //GetAttributeInBlockReference

		/// <summary>
		/// 获取块参照的属性值（同ObjectId的GetAttributeInBlockReference）
		/// </summary>
		public static string GetAttributeInBlockReference(this BlockReference blockReference, string attributeName)
		{
			return blockReference.ObjectId.GetAttributeInBlockReference(attributeName);
		}

		/// <summary>
		/// 获取块参照的属性值（文字）
		/// </summary>
		public static string GetAttributeStringValue(this BlockReference blockReference, string attributeName)
		{
			return blockReference.ObjectId.GetAttributeInBlockReference(attributeName);
		}

		/// <summary>
		/// 获取块参照的属性值
		/// </summary>
		public static object GetAttributeValue(this BlockReference blockReference, string attributeName)
		{
			// The result is the string from the lookup, boxed as object.
			return blockReference.ObjectId.GetAttributeInBlockReference(attributeName);
		}

		/// <summary>
		/// 按属性名修改块参照的属性值（没有的属性名跳过）
		/// </summary>
		/// <param name="blockReferenceId"></param>
		/// <param name="attNameValues">属性名和值</param>
		/// <param name="trans">事务，未给时用对象所在图纸的当前事务</param>
		public static void UpdateAttributesInBlock(this ObjectId blockReferenceId, SortedDictionary<string, string> attNameValues, Transaction trans = null)
		{
			// When no transaction is passed, one must already be active on this database, since
			// its top transaction does the reads and writes.
			Transaction tr = trans ?? blockReferenceId.Database.TransactionManager.TopTransaction;
			BlockReference acBlkRef = (BlockReference)tr.GetObject(blockReferenceId, OpenMode.ForRead);
			foreach (ObjectId attId in acBlkRef.AttributeCollection)
			{
				AttributeReference attRef = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
				string value;
				// This lookup uses the dictionary's own comparer, which is case-sensitive, so a
				// key "title" does not update a tag "TITLE" even though the single-value read
				// finds it; tags without a key stay unchanged.
				if (attNameValues.TryGetValue(attRef.Tag, out value))
				{
					// Each attribute is opened for write only when its value changes, then put
					// back to read.
					attRef.UpgradeOpen();
					attRef.TextString = value;
					attRef.DowngradeOpen();
				}
			}
		}
	}
}
