using System.Runtime.CompilerServices;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
namespace ZenleVio.CAD
{
    public partial class XDataManager
    {
    }
}
