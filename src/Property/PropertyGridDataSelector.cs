/*
 * Lets a property grid edit a subject name through a modal lookup dialog instead of free text.
 * GetEditStyle reports Modal, so the grid offers a button whose click calls EditValue. EditValue
 * picks the dialog setup from the name of the property being edited, shows the dialog, and on
 * confirmation writes both the chosen name and its number onto the object behind the grid. Another
 * property name, a cancelled dialog or a missing editor service returns the incoming value as it
 * was.
 */
using ZenleVio.Model;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZenleVio.Property
{
    public class PropertyGridDataSelector : UITypeEditor
    {
        /// <summary>
        /// 设置显示方式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the grid open a dialog from a button rather than a drop-down list.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// 获取返回值
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService memEditorService = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
            // Without the editor service no dialog is built and the original value passes straight
            // through.
            if (memEditorService != null)
            {
                // Only "SubjectsName" configures a lookup, so any other property name leaves
                // frmSelectData null.
                string sName = context.PropertyDescriptor.Name;
                //根据传入值使策略实现具体弹窗方法
                FrmCustomSelectData frmSelectData = null;
                try
                {
                    string SQL = string.Empty;
                    //弹窗的表格显示列
                    List<DataGridViewTextBoxColumn> columns = new List<DataGridViewTextBoxColumn>();

                    //查询条件
                    List<string> listWhereName = null;

                    //ITypeDescriptorContext有一个PropertyDescriptor属性和一个Insance属性
                    //PropertyDescriptor属性的Name属性表示属性的名称
                    //Instance属性表示属性所属于的类的相应对象的引用,也就是类的实例
                    //所以PropertyGrid的选择对象实际上传的对象是他属性的类的实例
                    if (sName == "SubjectsName")
                    {
                        // The {0} format slot is left in the text, which goes to the dialog
                        // unformatted; "WHERE 1 = 1" keeps the clause valid whatever follows it.
                        SQL = "SELECT * FROM COBASE_COST_TEMPLATE_ITEM WHERE 1 = 1 {0} ORDER BY SUBJECTS_NO ASC";
                        
                        DataGridViewTextBoxColumn dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
                        dataGridViewTextBoxColumn.Name = "编码";
                        // DataPropertyName ties each column to a field of the query result, so
                        // these names must match the table's columns.
                        dataGridViewTextBoxColumn.DataPropertyName = "SUBJECTS_NO";
                        dataGridViewTextBoxColumn.Width = 80;
                        columns.Add(dataGridViewTextBoxColumn);

                        dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
                        dataGridViewTextBoxColumn.Name = "科目名称(CN)";
                        dataGridViewTextBoxColumn.DataPropertyName = "FI_ZH_CN";
                        dataGridViewTextBoxColumn.Width = 200;
                        columns.Add(dataGridViewTextBoxColumn);

                        dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
                        dataGridViewTextBoxColumn.Name = "科目名称(EN)";
                        dataGridViewTextBoxColumn.DataPropertyName = "FI_EN_US";
                        dataGridViewTextBoxColumn.Width = 200;
                        columns.Add(dataGridViewTextBoxColumn);

                        // Only the two name fields are given as query fields; the subject number
                        // is not among them.
                        listWhereName = new List<string>();
                        listWhereName.Add("FI_ZH_CN");
                        listWhereName.Add("FI_EN_US");

                        frmSelectData = new FrmCustomSelectData(FSCommon.emDBSearchType.SQL, SQL, columns, listWhereName, null, null, null, null, false);
                    }
                    //获取用户选择后的值并返回
                    if (frmSelectData?.ShowDialog() == DialogResult.OK && frmSelectData.ReturnRow != null)
                    {
                        // Getting here needs OK and a non-null ReturnRow; with a null form the ?.
                        // yields null, which never equals OK. The cast throws if the grid's object
                        // is not an EntityAttr, and finally still disposes the form.
                        EntityAttr entity = (EntityAttr)context.Instance;
                        sName = context.PropertyDescriptor.Name;
                        if (sName == "SubjectsName")
                        {
                            // The number is set on the instance directly, since EditValue can
                            // return only the name.
                            entity.SubjectsName = frmSelectData.ReturnRow["FI_ZH_CN"].ToString();
                            entity.SubjectsNo = frmSelectData.ReturnRow["SUBJECTS_NO"].ToString();  //保存科目编号
                            // The returned value becomes the grid's new value for the edited
                            // property.
                            value = entity.SubjectsName;
                            
                        }
                    }
                }
                finally
                {
                    // Runs after OK, cancel or an exception alike, since a form shown with
                    // ShowDialog is not disposed when it closes.
                    if (frmSelectData != null)
                        frmSelectData.Dispose();
                }
            }

            // Still the incoming value when nothing was picked.
            return value;
        }
    }
}
