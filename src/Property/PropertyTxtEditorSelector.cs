/*
 * Provides a modal property-grid editor that opens a text form seeded with the property's current
 * value. On OK, the entered text is converted back to the property's own type through the
 * descriptor's converter. Otherwise the incoming value is kept. Any exception, such as a failed
 * conversion, is written to the console, and the original value is returned.
 */
using System;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using ZenleVio.Model;
using System.Drawing.Design;


namespace ZenleVio.Property
{
    public class PropertyTxtEditorSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            //编辑窗口的窗口类型
            //有UITypeEditorEditStyle.None、UITypeEditorEditStyle.DropDown（下拉窗口）
            //UITypeEditorEditStyle.Modal（模态窗口）
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    // Passes the descriptor's read-only flag to the form along with the text.
                    bool ReadOnly = context.PropertyDescriptor.IsReadOnly;
                    // A null value is shown as an empty string rather than causing ToString to
                    // fail.
                    using (FrmTxtEditor FrmEditor = new FrmTxtEditor(value == null ? string.Empty : value.ToString(), ReadOnly))
                    {
                        if (FrmEditor.ShowDialog() == DialogResult.OK)
                        {
                            // The value changes only on OK; cancelling or closing keeps the
                            // original.
                            // 转换为属性的类型（如挑高为数值）
                            value = context.PropertyDescriptor.Converter.ConvertFromString(FrmEditor.returnTxt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when ConvertFromString rejects the text. The assignment
                // above never happened, so the original value survives.
                Console.WriteLine("PropertyGridRichText Error : " + ex.Message);
            }

            return value;

        }

    }


}
