/*
 * Lets ribbon buttons run commands. The ribbon calls Execute with the clicked RibbonButton, and
 * the text in its CommandParameter is sent to the active drawing as if typed.
 */
using System;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;

namespace ZenleVio.CAD
{
    /// <summary>
    /// 功能区按钮的命令处理：把按钮的CommandParameter作为命令文本发送到当前文档
    /// </summary>
    public class AdskCommandHandler : ICommand
    {
#pragma warning disable 67
        public event EventHandler CanExecuteChanged;
#pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 命令文本自带结束空格（见bar.dat），原样发送
        /// </summary>
        public void Execute(object parameter)
        {
            Autodesk.Windows.RibbonButton button = parameter as Autodesk.Windows.RibbonButton;
            if (button != null && button.CommandParameter != null)
            {
                // The arguments activate the document, don't wrap up inactive documents and echo
                // the command.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(button.CommandParameter.ToString(), true, false, true);
            }
        }
    }
}
