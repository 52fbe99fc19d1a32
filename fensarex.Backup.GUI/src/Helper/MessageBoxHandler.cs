using System.Windows.Forms;

namespace fensarex.Backup.GUI.Helper
{
    /// <summary>
    /// Shows the editor's message boxes.
    /// </summary>
    internal static class MessageBoxHandler
    {
        /// <summary>
        /// Without arguments the text is shown as it is, so braces in it are not placeholders.
        /// </summary>
        public static void ShowErrorMessageBox(string format, params object[] args)
        {
            string text = args.Length > 0 ? string.Format(format, args) : format;
            MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoMessageBox(string text)
        {
            MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
