/*
 * Lets the property grid edit an entity's model through a modal picker chosen by the entity's
 * SearchPolicyNo. EditValue picks the matching PropertyHandler selector and, when it returns a
 * non-null value, saves the entity under a document lock and transaction. It then calls
 * UpdateOtherSelected, which reads the shared CAD.CADInstance.LastSelIds selection and copies the
 * chosen product fields to other selected blocks of the same catalog, opening its own lock and
 * transaction inside the caller's.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZenleVio.CAD;
using ZenleVio.Model;

namespace ZenleVio.Property
{
    public class PropertyProductSelector : BasePropertySelector
    {
        /// <summary>
        /// 获取设备型号编辑样式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button whose click calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without an editor service, for example outside a Windows Forms host, the value is
            // returned unchanged at the end.
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service != null)
            {
                // The cast requires the grid to be editing a single EntityAttr; any other instance
                // throws here.
                EntityAttr entityAttr = (EntityAttr)context.Instance;
                string text = entityAttr.SearchPolicyNo;
                // Only three fixed codes lead to a selector; any other code returns the value at
                // once, with no lock, transaction or save.
                if (text == "00269-01")
                {
                    value = PropertyHandler.SelectModel(entityAttr, value);
                }
                else if (text == "00269-02")
                {
                    value = PropertyHandler.SelectMaterialsModel(entityAttr, value);
                }
                else if (text == "00269-03")
                {
                    value = PropertyHandler.SelectConfigModel(entityAttr, value);
                }
                else
                {
                    return value;
                }
                // A null result skips saving and is returned as is.
                if (value != null)
                {
                    // Writing to the drawing from the grid needs the document lock, which is
                    // released only after the transaction has been disposed.
                    DocumentLock documentLock = CAD.BaseTools.ActiveDocument.LockDocument();
                    try
                    {
                        Transaction transaction = CAD.BaseTools.CADDB.TransactionManager.StartTransaction();
                        try
                        {
                            try
                            {
                                PropertyHandler.SaveModel(transaction, entityAttr);
                                // UpdateOtherSelected copies fields from entityAttr, so it must
                                // run after the selector and the save.
                                this.UpdateOtherSelected(entityAttr);
                            }
                            catch (Exception ex)
                            {
                                // Failures go only to the console; the user sees nothing and the
                                // selected value is still returned.
                                Console.WriteLine(ex.Message);
                            }
                            finally
                            {
                                // The commit sits in finally, so it still runs after an exception
                                // from SaveModel or UpdateOtherSelected and keeps whatever was written
                                // before the failure.
                                transaction.Commit();
                            }
                        }
                        finally
                        {
                            transaction?.Dispose();
                        }
                    }
                    finally
                    {
                        documentLock?.Dispose();
                    }
                }
                return value;
            }
            return value;
        }

        private void UpdateOtherSelected(EntityAttr attr)
        {
            // A missing selection, or one with a single item, leaves nothing else to update, so
            // the method returns before locking.
            if (CAD.CADInstance.LastSelIds == null || CAD.CADInstance.LastSelIds.Count <= 1)
            {
                return;
            }
            // When called from EditValue, this lock and transaction nest inside the caller's.
            DocumentLock documentLock = CAD.BaseTools.ActiveDocument.LockDocument();
            try
            {
                Transaction transaction = CAD.BaseTools.CADDB.TransactionManager.StartTransaction();
                try
                {
                    try
                    {
                        // The edited item is usually part of LastSelIds; it is skipped, as the
                        // caller has saved it with its own configuration.
                        foreach (ObjectId id in CAD.CADInstance.LastSelIds)
                        {
                            // Ids with no attribute data give null and are skipped.
                            BaseAttr baseAttr = CAD.PropertyTools.GetProperty(id, transaction);
                            if (baseAttr != null)
                            {
                                // Only blocks are cast to EntityAttr; every other drawing type is
                                // passed over.
                                if (baseAttr.DrawingType != FSCommon.emEntityType.BLOCK)
                                {
                                    continue;
                                }
                                EntityAttr entityAttr = (EntityAttr)baseAttr;
                                // Only blocks sharing the edited entity's CatalogNo are updated.
                                // For example, with three selected blocks, where two share that
                                // catalog and one of them is the edited entity, exactly one block
                                // changes.
                                if (baseAttr.CatalogNo != attr.CatalogNo || id.Handle.Value == attr.Handle)
                                {
                                    continue;
                                }
                                entityAttr.ProductID = attr.ProductID;
                                entityAttr.MaterialNo = attr.MaterialNo;
                                entityAttr.UnitName = attr.UnitName;
                                entityAttr.DeviceModel = attr.DeviceModel;
                                entityAttr.DeviceName = attr.DeviceName;
                                entityAttr.IsNeedConfig = attr.IsNeedConfig;
                                entityAttr.IsMustConfig = attr.IsMustConfig;
                                entityAttr.SubjectsNo = attr.SubjectsNo;
                                entityAttr.SubjectsName = attr.SubjectsName;
                                // Configuration text is cleared rather than copied, while the
                                // other product fields come straight from attr.
                                entityAttr.ConfigData = string.Empty;
                                entityAttr.ConfigInfo = string.Empty;
                                entityAttr.Power = attr.Power;
                                // All copies are saved in one transaction, and an exception stops
                                // the loop partway through.
                                PropertyHandler.SaveModel(transaction, entityAttr);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors here are shown in a message box, unlike EditValue, which writes
                        // them only to the console.
                        CADUtilities.CADMsgBox(ex.Message);
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }
                finally
                {
                    transaction?.Dispose();
                }
            }
            finally
            {
                documentLock?.Dispose();
            }
        }
    }
}
