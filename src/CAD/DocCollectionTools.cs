/*
 * Tracks AutoCAD documents for the add-in and runs per-document setup and teardown from document
 * collection events. Begin attaches the handlers and End detaches them, and quitting AutoCAD calls
 * End through Application_QuitWillStart. Documents enter listDoc through DocumentInit, which is
 * reached from the create-started event and from most lock-mode changes. The listDoc check makes
 * repeat calls harmless, so documentTools.Begin runs once per document until that document is
 * removed. DocumentCollection_DocumentToBeDestroyed reverses this by raising
 * BaseTools.IsDBEventEnd, ending database handling for the closing drawing, removing the record
 * through DocumentUnInit and lowering the flag, while DocumentCreated prepares layers, line types
 * and BaseTools.DBTools for new drawings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
namespace  ZenleVio.CAD
{
    /// <summary>
    /// 文档管理器
    /// 文档相关事件只能放在这里执行
    /// </summary>
    public class DocCollectionTools
    {
        /// <summary>
        /// One shared DocumentTools serves every document, and each Begin or End call is handed the
        /// Document it applies to.
        /// </summary>
        DocumentTools documentTools;
        List<Document> listDoc; // 记录已经被初始化并且Database对应存在的Document列表
        public DocCollectionTools()
        {
            documentTools = new DocumentTools();
            listDoc = new List<Document>();
        }

        /// <summary>
        /// 文档是否已记录
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsExistDocument(Document doc)
        {
            // Linear scan through List.Contains, so each check costs one pass over the recorded
            // documents.
            return listDoc.Contains(doc);
        }

        /// <summary>
        /// 记录打开的文档，已记录时返回false
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OpenDocument(Document doc)
        {
            try
            {
                // Checking before adding keeps each Document in the list at most once, so a repeat
                // init for the same document returns false and skips documentTools.Begin.
                bool isExist = IsExistDocument(doc);
                if (isExist)
                {
                    return false;
                }
                listDoc.Add(doc);
                return true;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                return true;
            }
        }

        /// <summary>
        /// 移除关闭的文档，未记录时返回false
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CloseDocument(Document doc)
        {
            // Mirrors OpenDocument: a document never recorded, or already removed, returns false,
            // so DocumentUnInit does not call documentTools.End a second time for it.
            bool isNotExist = !IsExistDocument(doc);
            if (isNotExist)
            {
                return false;
            }
            listDoc.Remove(doc);
            return true;
        }

        /// <summary>
        /// 开始
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Begin()
        {
            // 退出Cad 
            Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart +=
                new EventHandler(Application_QuitWillStart);

            // 文档管理 Database就包含文档流程，所以放在这里。
            BaseTools.DocCollection.DocumentLockModeChanged +=
                new DocumentLockModeChangedEventHandler(DocCollection_DocumentLockModeChanged);

            BaseTools.DocCollection.DocumentCreated +=
                new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);

            BaseTools.DocCollection.DocumentDestroyed +=
                new DocumentDestroyedEventHandler(DocumentManager_DocumentDestroyed);

            // 取消创建文档事件
            BaseTools.DocCollection.DocumentCreationCanceled +=
                new DocumentCollectionEventHandler(DocumentManager_DocumentCreationCanceled);

            // 激活文档
            BaseTools.DocCollection.DocumentActivated +=
               new DocumentCollectionEventHandler(DocumentManager_DocumentActivated);

            // 创建文档事件
            BaseTools.DocCollection.DocumentCreateStarted += 
                new DocumentCollectionEventHandler(DocumentManager_DocumentCreateStarted);

            // Teardown hangs on DocumentToBeDestroyed because its args still carry the Document
            // and its Database, while DocumentDestroyed only carries a file name.
            BaseTools.DocCollection.DocumentToBeDestroyed +=
               new DocumentCollectionEventHandler(DocumentCollection_DocumentToBeDestroyed);

            // DocumentLockModeChanged gets two handlers: DocCollection_DocumentLockModeChanged,
            // attached first, and this one.
            BaseTools.DocCollection.DocumentLockModeChanged +=
                new DocumentLockModeChangedEventHandler(acDocMgr_DocumentLockModeChanged);
        }

        /// <summary>
        /// 结束
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void End()
        {
            // Every handler attached in Begin is detached. Calling End twice closes the template
            // database twice, because it runs on quit and can also be called directly.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart -=
                new EventHandler(Application_QuitWillStart);
            BaseTools.DocCollection.DocumentLockModeChanged -= DocCollection_DocumentLockModeChanged;
            BaseTools.DocCollection.DocumentCreated -= DocumentManager_DocumentCreated;
            BaseTools.DocCollection.DocumentDestroyed -= DocumentManager_DocumentDestroyed;
            BaseTools.DocCollection.DocumentCreationCanceled -= DocumentManager_DocumentCreationCanceled;
            BaseTools.DocCollection.DocumentActivated -= DocumentManager_DocumentActivated;
            BaseTools.DocCollection.DocumentCreateStarted -= DocumentManager_DocumentCreateStarted;
            BaseTools.DocCollection.DocumentToBeDestroyed -= DocumentCollection_DocumentToBeDestroyed;
            BaseTools.DocCollection.DocumentLockModeChanged -= acDocMgr_DocumentLockModeChanged;
            FSCommon.AppInstance.CloseDatabase();
        }

        /// <summary>
        /// 锁定文档状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void acDocMgr_DocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            // Returns before any transaction is started when there is no command name or no CAD
            // database.
            if (string.IsNullOrEmpty(e.GlobalCommandName) || BaseTools.CADDB == null)
            {
                return;
            }
            using (Transaction transAction = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                try
                {
                    string commandName = e.GlobalCommandName.ToUpper();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // Commit sits in finally so the transaction is committed even when the body
                    // throws, before the using block disposes it.
                    transAction.Commit();
                }
            }
        }

        /// <summary>
        /// 当前选择集中的对象均不属于块时返回true
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSelectionNotInBlock()
        {
            List<ObjectId> selectedObjIds =
                BlockTools.GetSelectionObjectIds(BaseTools.CADDB, BaseTools.ActiveEditor, false);
            if (selectedObjIds != null && selectedObjIds.Count > 0)
            {
                // Keeps only the ids for which BlockTools.IsOwnerBlock returns false.
                List<ObjectId> blockObjIds =
                    selectedObjIds.Where(objId => BlockTools.IsOwnerBlock(objId) == false).ToList();
                // The result is true only when every selected id passes the filter: with 3
                // selected and 2 passing, 2 != 3 gives false, and with 3 of 3 passing control
                // reaches return true.
                if (blockObjIds == null || blockObjIds.Count == 0 || blockObjIds.Count != selectedObjIds.Count)
                {
                    return false;
                }
            }
            else
            {
                // A null or empty selection gives false rather than counting as true with nothing
                // to check.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 文档初始化
        /// </summary>
        /// <param name="doc"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DocumentInit(Document doc)
        {
            Debug.WriteLine("DocumentInit:" + doc.Name);
            // OpenDocument returns false when the document is already recorded, so
            // documentTools.Begin runs only on the first init of each document.
            bool isAdd = OpenDocument(doc);
            if (isAdd == false)
            {
                return;
            }
            documentTools.Begin(doc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocumentUnInit(Document doc)
        {
            Debug.WriteLine("DocumentUnInit:" + doc.Name);
            // documentTools.End runs only if the document was still recorded, which pairs each
            // teardown with an earlier recording.
            var isDel = CloseDocument(doc);
            if (isDel == false)
            {
                return;
            }
            documentTools.End(doc);
        }

        /// <summary>
        /// 文档锁定状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocCollection_DocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            Debug.WriteLine("DocumentLockModeChanged:" + e.GlobalCommandName);
            // Both comparisons are exact and case-sensitive. Every command name other than
            // "CLOSE", including null and "#DOCINIT", leads to DocumentInit, and closing drawings
            // is left to DocumentCollection_DocumentToBeDestroyed. Frequent lock changes stay
            // cheap because DocumentInit stops at the listDoc check.
            if ("#DOCINIT".Equals(e.GlobalCommandName))
            {
                DocumentInit(e.Document);
            }
            else if (!"CLOSE".Equals(e.GlobalCommandName))
            {
                DocumentInit(e.Document);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {

        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        void DocumentManager_DocumentCreateStarted(object sender, DocumentCollectionEventArgs e)
        {
            Debug.WriteLine("DocumentCreateStarted:" + e.Document.Name);
            // Records the document as soon as creation starts, so later lock-mode changes for it
            // find it in listDoc and do nothing.
            DocumentInit(e.Document);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        void DocumentCollection_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // The flag is set before anything is torn down and stays set through palette clearing,
            // DBTools.End and DocumentUnInit.
            BaseTools.IsDBEventEnd = true;

            // The CAD palette content is cleared on every document close, whichever document is
            // closing.
            var child = PaletteTools.GetPalette(FSCommon.emPaletteType.CAD);
            child.PaletteObj.Clear();

            Debug.WriteLine("BeDocumentDestroyed:" + e.Document.Name);
            // Database handling ends before the record is removed, while e.Document.Database is
            // still reachable from the event args.
            BaseTools.DBTools.End(e.Document.Database);
            DocumentUnInit(e.Document);
            // 关闭完成，其余图纸的数据库事件恢复处理
            BaseTools.IsDBEventEnd = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            Debug.WriteLine("DocumentCreated:" + e.Document.Name);
            // Layer setup receives the Document, while CreateLineType takes no argument.
            // BaseTools.DBTools.Begin then attaches to this document's Database, which
            // DocumentCollection_DocumentToBeDestroyed later ends.
            LayerTools.InitialLayer(e.Document);
            LineTypeTools.CreateLineType();
            //只有通过创建和打开的文档才会初始化图层
            BaseTools.DBTools.Begin(e.Document.Database);
        }
        /// <summary>
        /// Only writes a trace, and listDoc is left as it is here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocumentManager_DocumentCreationCanceled(object sender, DocumentCollectionEventArgs e)
        {
            Debug.WriteLine("DocumentCreateCancel:" + e.Document.Name);
        }
        /// <summary>
        /// Runs once the document is gone, so only the file name from the args is logged, and the
        /// cleanup has already happened in DocumentCollection_DocumentToBeDestroyed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DocumentManager_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            Debug.WriteLine("DocumentDestroyed:" + e.FileName);
        }

        /// <summary>
        /// 退出AutoCAD之前事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Application_QuitWillStart(object sender, EventArgs e)
        {
            // IsExit is set before End, so it is already true while handlers are detached and the
            // database is closed. After End, drawings closed during shutdown no longer reach this
            // class's teardown handler.
            FSCommon.AppInstance.IsExit = true;
            End();
        }
    }
}
