/*
 * Drags a reference to a block from the current drawing's block table so that it follows the
 * cursor. The constructor looks up the block's definition id by name and builds a reference at the
 * origin. The jig framework then calls Sampler repeatedly, which reads a point and moves the
 * reference there, keeping that point in basePosition. Update only reports success, and GetEntity
 * hands the moved reference to the caller.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using FSCommon;

namespace ZenleVio.CAD
{
    public partial class BlockJig : EntityJig
    {
        /// <summary>
        /// 拖动到的插入点
        /// </summary>
        public Point3d basePosition;

        /// <summary>
        /// 拖动当前图纸中名为blockName的块
        /// </summary>
        public BlockJig(string blockName) : base(new BlockReference(Point3d.Origin, GetBlockRecordId(blockName)))
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ObjectId GetBlockRecordId(string blockname)
        {
            // Stays ObjectId.Null when the block table has no entry under blockname; the Has check
            // keeps the lookup from reaching the indexer for a missing name.
            ObjectId btrId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            BlockTable blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;//获取块表
            if (blockTable.Has(blockname))
            {
                btrId = blockTable[blockname];
            }
            return btrId;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override protected bool Update()//更新
        {
            // Sampler has already set Position, so there is nothing more to apply here.
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override protected SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opt;
            opt = new JigPromptPointOptions("\n请选择位置:");
            opt.UserInputControls = UserInputControls.Accept3dCoordinates;

            PromptPointResult ppr = prompts.AcquirePoint(opt);
            // Cancel is tested before the origin and area checks, so a cancel that reports the
            // origin or comes outside the area still ends the drag.
            if (ppr.Status == PromptStatus.Cancel)
            {
                return SamplerStatus.Cancel;
            }
            Point3d cursorInfoPosition = ppr.Value;
            // A point exactly at the origin is ignored rather than moving the block, e.g. (0,0,0)
            // yields NoChange.
            if (cursorInfoPosition == Point3d.Origin)
            {
                return SamplerStatus.NoChange;
            }
            // A sample is also ignored when the area check on the active document returns false.
            bool notInArea = !CADUtilities.CursorIsInArea(BaseTools.ActiveDocument);
            if (notInArea)
            {
                return SamplerStatus.NoChange;
            }
            // Moves only on a real change: with basePosition at (10,5,0), a sample at (10,5,0)
            // gives NoChange and nothing is redrawn.
            bool hasToUpdate = (basePosition != cursorInfoPosition);
            if (hasToUpdate)
            {
                try
                {
                    basePosition = cursorInfoPosition;
                    ((BlockReference)this.Entity).Position = basePosition;
                }
                catch (Exception ex)
                {
                    // A failure while moving the block prints its message and ends the drag as
                    // cancelled.
                    Console.WriteLine(ex.Message);
                    return SamplerStatus.Cancel;
                }
                return SamplerStatus.OK;
            }
            return SamplerStatus.NoChange;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Entity GetEntity()
        {
            return this.Entity;
        }
    }
}
