/*
 * Implements AutoCAD's IExtensionApplication. Initialize sets up the local database, the document
 * event hooks, per-drawing hooks for drawings already open, the palettes and the menu. Terminate
 * undoes these in roughly reverse order. Two commands, zpb and zpc, place what was last picked in
 * the legend and compose palettes, using ids kept in CADInstance.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using FSCommon;
using FSCommon.DB;
using ZenleVio.CAD;
using ZenleVio.Model;

namespace ZenleVio
{
    /// <summary>
    /// 插件入口：AutoCAD 加载插件时调用 Initialize，退出时调用 Terminate
    /// </summary>
    public class PluginStart : IExtensionApplication
    {
        /// <summary>
        /// 文档事件（创建、锁定、关闭、退出）
        /// </summary>
        private static DocCollectionTools docCollectionTools;

        /// <summary>
        /// 初始化插件：打开本地数据库，挂接文档事件，加载菜单，显示选项板
        /// </summary>
        public void Initialize()
        {
            BaseTools.ReadCADVersion();
            // The local database is created before any document hooks are started;
            // DocCollectionTools.End later closes it.
            AppInstance.localdb = DBHandler.CreateDB();
            docCollectionTools = new DocCollectionTools();
            docCollectionTools.Begin();
            // 插件加载前已打开的图纸（之后打开的在DocumentCreated中挂接）
            foreach (Document doc in BaseTools.DocCollection)
            {
                // Drawings already open at load time get their database hooks here, since no
                // creation event fires for them.
                BaseTools.DBTools.Begin(doc.Database);
            }
            // 显示选项板（图例、对象属性、成套组合）；先于菜单，加载菜单时关闭临时图纸要清空对象属性选项板
            PaletteTools.ShowPalette(emPaletteType.Tool);
            PaletteTools.ShowPalette(emPaletteType.CAD);
            PaletteTools.ShowPalette(emPaletteType.Compose);
            MenuTools.LoadMenu();
        }

        /// <summary>
        /// 卸载插件：关闭选项板，解除文档事件，关闭本地数据库
        /// </summary>
        public void Terminate()
        {
            // 关闭选项板
            PaletteTools.ClosePalette(emPaletteType.Tool);
            PaletteTools.ClosePalette(emPaletteType.CAD);
            PaletteTools.ClosePalette(emPaletteType.Compose);
            foreach (Document doc in BaseTools.DocCollection)
            {
                BaseTools.DBTools.End(doc.Database);
            }
            // 同时关闭本地数据库
            docCollectionTools.End();
        }

        /// <summary>
        /// 插入图例选项板中点选的图纸：拖动放置图块并写入属性
        /// </summary>
        [CommandMethod("zpb")]
        public void InsertPendingDrawing()
        {
            // Builds the properties from the id last picked in the legend palette. If no
            // properties come back, nothing is inserted.
            BaseAttr attr = PropertyTools.NewAttr(CADInstance.LastDrawingID);
            if (attr == null)
            {
                return;
            }
            ObjectId id = BlockTools.PutBlock(attr, Point3d.Origin, new Scale3d(0, 0, 0), 0);
            // A null id means no block was placed, so no properties are written.
            if (id == ObjectId.Null)
            {
                return;
            }
            PropertyTools.AddUpdateProperty(id, attr);
        }

        /// <summary>
        /// 放置成套组合选项板中点选的组合：拖动到放置点
        /// </summary>
        [CommandMethod("zpc")]
        public void PlacePendingCompose()
        {
            using (Transaction trans = BaseTools.CADDB.TransactionManager.StartTransaction())
            {
                // The compose entities are moved within this transaction, which is committed only
                // when MoveJigEnts returns without throwing.
                ComposeTools.MoveJigEnts(trans, CADInstance.LastCompleteID);
                trans.Commit();
            }
        }
    }
}
