/*
 * Starts the Windows Forms server program, runs a SeverForm message loop on an STA thread and
 * disposes the form once it closes.
 */
using System;
using System.Windows.Forms;

namespace ServerTcp
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            SeverForm form = new SeverForm();
            // Blocks until the form closes, so Dispose below runs only afterwards.
            Application.Run(form);
            form.Dispose();     //窗体关闭后中止监听线程，程序随之结束
        }
    }
}
