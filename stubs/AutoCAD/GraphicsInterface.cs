// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.GraphicsInterface (drawables and the world-draw context).
using System;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Anything that can be drawn.</summary>
    [Serializable]
    public class Drawable : RXObject
    {
    }

    /// <summary>Drawing context handed to a jig or drawable; records what is drawn.</summary>
    public class WorldDraw : RXObject
    {
        private readonly WorldGeometry geometry = new WorldGeometry();

        public WorldGeometry Geometry
        {
            get { return geometry; }
        }
    }

    /// <summary>Geometry sink of a WorldDraw; the stand-in has no screen, so a drawable is accepted and not shown.</summary>
    public class WorldGeometry : RXObject
    {
        public bool Draw(Drawable value)
        {
            return true;
        }
    }
}
