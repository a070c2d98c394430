/*
 * Provides a modal property-grid editor that opens a dictionary selection form and writes the
 * chosen entry back onto the object being edited. The dictionary number comes from the dataDicNo
 * field, or else from the property's description. If neither gives a number, the editor returns
 * null without showing the form. Only the "Floor" and "Texture" properties are written; for any
 * other property the incoming value is returned. Exceptions are written to the console, and the
 * value as it stands at that point is returned.
 */
using System;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using FSCommon;
using ZenleVio.Model;
using System.Drawing.Design;

namespace ZenleVio.Property
{
    public class PropertyDictionarySelector : UITypeEditor
    {
        /// <summary>
        /// When this is non-empty, it takes precedence over the number derived from the property
        /// description.
        /// </summary>
        public string dataDicNo = string.Empty;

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
                    string attrName = context.PropertyDescriptor.Name;

                    string dataNo = dataDicNo;

                    // Fallback: converts the description text with ToNumber and removes any minus
                    // sign, so a result of -12 becomes "12".
                    if (string.IsNullOrEmpty(dataNo)) dataNo = context.PropertyDescriptor.Description.ToNumber().ToString().Replace("-", "");

                    // With no dictionary number there is nothing to show, so the property value is
                    // cleared.
                    if (string.IsNullOrEmpty(dataNo))
                    {
                        value = null;
                        return value;
                    }

                    //这里定义了一个自己的winform 
                    using (FrmSelDictionary FrmEditor = new FrmSelDictionary(dataNo))
                    {
                        //弹出选择窗体                       

                        if (FrmEditor.ShowDialog() == DialogResult.OK)
                        {
                            if (FrmEditor.returnRow != null)
                            {
                                // The edited instance is cast to BaseAttr. Any other type throws,
                                // the exception is logged below, and the value is left unchanged.
                                BaseAttr attr = (BaseAttr)context.Instance;

                                switch (attrName)
                                {
                                    case "Floor":
                                        // The dictionary code goes into FloorNo, and the label
                                        // goes into Floor. The label is read from the column named
                                        // by the current language, and it becomes the value shown
                                        // in the grid.
                                        attr.FloorNo = FrmEditor.returnRow["DATADIC_NO"].ToString();
                                        attr.Floor = FrmEditor.returnRow[FSCommon.Internationalize.Language()].ToString();

                                        value = attr.Floor;

                                        break;
                                    case "Texture":
                                        // The Texture fields exist only on EntityAttr, so this
                                        // branch requires that subtype.
                                        EntityAttr ent_attr = (EntityAttr)attr;
                                        ent_attr.TextureNo = FrmEditor.returnRow["DATADIC_NO"].ToString();

                                        ent_attr.Texture = FrmEditor.returnRow[FSCommon.Internationalize.Language()].ToString();

                                        value = ent_attr.Texture;

                                        break;
                                }
                            }

                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine("PropertyGridRichText Error : " + ex.Message);
            }

            // The original value comes back unchanged when the dialog is cancelled, when no row is
            // returned, or when the property name matches neither case.
            return value;
        }

    }
}
