/*
 * Wraps an AutoCAD document so command text can be sent to it for execution, and saves drawings
 * that have unsaved changes. The save uses the DBMOD and DWGTITLED system variables: a titled
 * drawing is written over its own name, and an untitled one goes to a path picked in a save
 * dialog. It also assigns a text style to attribute, single-line or multiline text objects.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZenleVio.CAD;

public class CompatibilityTools
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static object GetAcadDocument(Autodesk.AutoCAD.ApplicationServices.Document doc)
    {
        return new AcadDocument(doc);
    }

    /// <summary>
    /// 文档的自动化对象：SendCommand把命令文本交给文档执行
    /// </summary>
    public class AcadDocument
    {
        private readonly Autodesk.AutoCAD.ApplicationServices.Document doc;

        public AcadDocument(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            this.doc = doc;
        }

        public void SendCommand(string command)
        {
            // The flags activate the document, leave an inactive document unwrapped, and echo the
            // command.
            doc.SendStringToExecute(command, true, false, true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsNeedSave(Autodesk.AutoCAD.ApplicationServices.Document doc)
    {

        // DBMOD is read through Application rather than from doc; any nonzero value counts as
        // unsaved changes.
        object num = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DBMOD");
        if (Convert.ToInt16(num) != 0)
        {
            return true;
        }

        return false;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SaveDocument(Autodesk.AutoCAD.ApplicationServices.Document doc)
    {
        // A false result means either nothing changed or the dialog was cancelled.
        if (!IsNeedSave(doc))
        {
            return false;
        }

        // A nonzero DWGTITLED means the drawing already has a file name, so it is saved over
        // doc.Name.
        object value = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGTITLED");
        if (Convert.ToInt16(value) != 0)
        {
            doc.Database.SaveAs(doc.Name, true, DwgVersion.AC1027, doc.Database.SecurityParameters);
            return true;
        }

        global::System.Windows.Forms.SaveFileDialog fileDialog = new global::System.Windows.Forms.SaveFileDialog();
        fileDialog.Filter = "DWG文件|*.dwg";
        // Cancelling writes nothing and returns false.
        if (fileDialog.ShowDialog() != global::System.Windows.Forms.DialogResult.OK)
        {
            return false;
        }

        // A drawing saved through the dialog uses the same DWG format as one saved in place.
        doc.Database.SaveAs(fileDialog.FileName, DwgVersion.AC1027);
        return true;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetTextStyle(object obj, ObjectId objid)
    {
        // Objects of any other type are left unchanged without error.
        if (obj is AttributeReference)
        {
            ((AttributeReference)obj).TextStyleId = objid;
            return;
        }

        if (obj is DBText)
        {
            ((DBText)obj).TextStyleId = objid;
            return;
        }

        if (obj is MText)
        {
            ((MText)obj).TextStyleId = objid;
        }
        return;
    }
}
