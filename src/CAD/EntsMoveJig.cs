/*
 * Drags a set of entities with the cursor during an AutoCAD jig. Sampler moves the entities
 * themselves by the offset since the previous sampled point. WorldDraw then draws them in that
 * already-moved state each frame.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Exception = System.Exception;

using System;

namespace ZenleVio.CAD
{
    public class EntsMoveJig : DrawJig
    {
        public EntityList EntityList;
        /// <summary>
        /// Last cursor point already applied; it starts at the origin, so the first sample moves
        /// the entities by the full cursor coordinates.
        /// </summary>
        public Point3d OldPosition = Point3d.Origin;

        public EntsMoveJig(EntityList EntityList)
        {
            this.EntityList = EntityList;
        }


        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opts = new JigPromptPointOptions();
            opts.Message = "\r\n请选择位置";
            PromptPointResult pr = prompts.AcquirePoint(opts);

            if (pr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            if (pr.Status != PromptStatus.OK)
                return SamplerStatus.NoChange;

            if (pr.Value == OldPosition)
                return SamplerStatus.NoChange;

            // Only the change since the last sample is applied: going from (5,0,0) to (7,1,0)
            // moves everything by (2,1,0), so the total shift always equals the latest point.
            Vector3d vt = (pr.Value - OldPosition);
            foreach (Entity e in EntityList)
            {
                e.TransformBy(Matrix3d.Displacement(vt));
            }
            OldPosition = pr.Value;

            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            foreach (Entity en in EntityList)
            {
                try
                {
                    draw.Geometry.Draw(en);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return true;
        }
    }
}
