using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZenleVio.Model;
using FSCommon;
using FSConfig;
using ZenleVio;
using ZenleVio.Upload;
using FSMess;
using Newtonsoft.Json;
using AD = Autodesk.AutoCAD.DatabaseServices;
namespace ZenleVio.CAD.DrawingTools
{
    public partial class MakeDrawingBase
    {
    }
}
