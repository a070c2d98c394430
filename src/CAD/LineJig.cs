/*
 * Rubber-bands a line whose start point stays fixed while its end point follows the cursor. The
 * constructor creates the line and seeds baseposition with the given end point. Sampler moves
 * EndPoint and tracks it in baseposition, while Update only reports success. GetEntity returns the
 * line.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using FSCommon;

namespace ZenleVio.CAD
{
    public partial class LineJig :EntityJig
    {
        /// <summary>
        /// 终点当前位置
        /// </summary>
        private Point3d baseposition;

        /// <summary>
        /// 以起点、终点生成拖动的直线
        /// </summary>
        public LineJig(Point3d start, Point3d end) : base(new Line(start, end))
        {
            // Seeding with end means a first sample at that same point reports NoChange.
            baseposition = end;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override protected bool  Update()//更新
        {
          return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override protected SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts;
            jigOpts = new JigPromptPointOptions("\n请选择位置:");
            jigOpts.UserInputControls = UserInputControls.Accept3dCoordinates;

            PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
            // Unlike the block jig, no origin or area filter is applied, so any acquired point can
            // move the end.
            Point3d cursorInfoPosition = ppr.Value;
            bool isCancelled = ppr.Status == PromptStatus.Cancel;
            if (isCancelled)
            {
                return SamplerStatus.Cancel;
            }

            // With end at (10,0,0), a sample at (10,0,0) gives NoChange, while (12,3,0) becomes
            // the new EndPoint and returns OK.
            bool hasChanged = baseposition != cursorInfoPosition;
            if (hasChanged)
            {
                baseposition = cursorInfoPosition;
                ((Line)this.Entity).EndPoint = baseposition;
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
