/*
 * Starts the application on MainForm and gives one place to show message boxes, all under the
 * "Media Cataloger" caption; the two-argument form shows an OK button only.
 */
using System;
using System.Windows.Forms;

namespace Talvenex.MediaCataloger
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        public static void ShowMessageBox(string text, MessageBoxIcon icon)
        {
            ShowMessageBox(text, icon, MessageBoxButtons.OK);
        }

        public static DialogResult ShowMessageBox(string text, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, "Media Cataloger", buttons, icon);
        }
    }
}
