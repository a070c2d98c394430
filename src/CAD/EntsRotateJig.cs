/*
 * Rotates a set of entities about a fixed base point while the user drags an angle. Sampler turns
 * the entities by the change since the previous sample, so their total rotation matches the
 * current angle. WorldDraw draws them in that already-rotated state.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Exception = System.Exception;
using System;

namespace ZenleVio.CAD
{
    public class EntsRotateJig : DrawJig
    {
        public EntityList EntityList;
        /// <summary>
        /// Angle already applied to the entities; it starts at zero, matching the prompt's default
        /// value.
        /// </summary>
        public double OldAngle = 0;
        public Point3d Position;


        public EntsRotateJig(EntityList EntityList, Point3d Position)
        {
            this.EntityList = EntityList;
            this.Position = Position;
        }


        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptAngleOptions opts = new JigPromptAngleOptions();
            opts.Message = "\r\n请选择角度";
            opts.UseBasePoint = true;
            opts.DefaultValue = 0;
            opts.BasePoint = Position;
            PromptDoubleResult pr = prompts.AcquireAngle(opts);

            if (pr.Status == PromptStatus.Cancel)
                return SamplerStatus.Cancel;
            if (pr.Status != PromptStatus.OK)
                return SamplerStatus.NoChange;

            if (pr.Value == OldAngle)
                return SamplerStatus.NoChange;

            foreach (Entity e in EntityList)
            {
                // Rotating by the difference keeps the total equal to the latest angle: samples of
                // 0.5 then 0.8 apply 0.5 and then 0.3 more, about the Z axis through Position.
                e.TransformBy(Matrix3d.Rotation(pr.Value - OldAngle, Vector3d.ZAxis, Position));
            }
            OldAngle = pr.Value;


            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(WorldDraw draw)
        {
            foreach (Entity en in EntityList)
            {
                draw.Geometry.Draw(en);
            }
            return true;
        }
    }
}
