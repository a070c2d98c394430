/*
 * Declares callback signatures for configuration, upload lifecycle, tool commands, selection and
 * upload data; they carry no state or logic.
 */
using ZenleVio.Model;
using FSConfig;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZenleVio
{
    public delegate void ConfigComplete(FSConfig.Config.ProductConfig pc);
    public delegate bool BeforeUpload();
    public delegate void UploadComplete(string result);
    public delegate void UploadFail(string errMsg);
    public delegate void ToolCommandExec(string cmd, MouseEventArgs e);

    /// <summary>
    /// The caller pulls the current AutoCAD ObjectIds from the handler instead of passing them in.
    /// </summary>
    public delegate List<Autodesk.AutoCAD.DatabaseServices.ObjectId> EntitySelectionChange();



    /// <summary>
    /// The handler builds and returns the EntityAttr list.
    /// </summary>
    public delegate List<EntityAttr> RefreshUploadData();
}
