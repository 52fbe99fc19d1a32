/*
 * Fills the about dialog's labels with the application's product name and the version of the
 * assembly that defines this form.
 */
using System.Windows.Forms;

namespace fensarex.Backup.GUI.Dialogs
{
    /// <summary>
    /// Shows the product's name and version.
    /// </summary>
    internal partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            productLabel.Text = Application.ProductName;
            versionLabel.Text = string.Format("Version {0}", GetType().Assembly.GetName().Version);
        }
    }
}
