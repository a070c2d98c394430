/*
 * Previews a rectangle while the user drags its opposite corner. Sampler turns each new cursor
 * point into the four corners of the shared polyline, and WorldDraw draws that polyline on each
 * redraw. The first corner is kept in UCS coordinates, and the cursor point arrives in world
 * coordinates.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

namespace ZenleVio.CAD
{
    public class RecJig:DrawJig
    {
        /// <summary>
        /// Must already hold at least four vertices, because Sampler only overwrites indices 0 to 3
        /// and never adds any.
        /// </summary>
        public Polyline m_PolyLine;
        public Point3d m_Pt1;
        public Point3d m_Pt2;


        public RecJig(Point3d pt1, Polyline polyline)
        {
            m_Pt1 = pt1;
            m_PolyLine = polyline;
        }
        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(m_PolyLine);
            return true;
        }
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            bool isInView = CADUtilities.CursorIsInArea(BaseTools.ActiveDocument);
            if (!isInView)
            {
                return SamplerStatus.NoChange;
            }

            var ucs = BaseTools.ActiveEditor.CurrentUserCoordinateSystem;
            JigPromptPointOptions jppo;
            jppo = new JigPromptPointOptions("\n请指定矩形的另一角点:");

            jppo.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NoZeroResponseAccepted | UserInputControls.NoNegativeResponseAccepted;
            // m_Pt1 is a UCS point, so mapping it to world space anchors the rubber-band line at
            // the first corner.
            jppo.BasePoint = m_Pt1.TransformBy(ucs);
            jppo.UseBasePoint = true;
            jppo.Cursor = CursorType.Crosshair;
            
            var result = prompts.AcquirePoint(jppo);
            
            var curPt = result.Value;
            if (result.Status == PromptStatus.Cancel)
            {
                return SamplerStatus.Cancel;
            }
            if (m_Pt2 == curPt)
            {
                return SamplerStatus.NoChange;
            }
            m_Pt2 = curPt;

            // Corners are laid out in the UCS XY plane at zero elevation, which drops both points'
            // Z values. Resetting Normal and Elevation undoes the previous sample's transform
            // before the rectangle is moved back into world space.
            var lptTmp = m_Pt2.TransformBy(ucs.Inverse());
            m_PolyLine.Normal = Vector3d.ZAxis;
            m_PolyLine.Elevation = 0;
            m_PolyLine.SetPointAt(0, new Point2d(m_Pt1.X, m_Pt1.Y));
            m_PolyLine.SetPointAt(1, new Point2d(lptTmp.X, m_Pt1.Y));
            m_PolyLine.SetPointAt(2, new Point2d(lptTmp.X, lptTmp.Y));
            m_PolyLine.SetPointAt(3, new Point2d(m_Pt1.X, lptTmp.Y));
            m_PolyLine.TransformBy(ucs);
           
            return SamplerStatus.OK;
        }
    }
}
