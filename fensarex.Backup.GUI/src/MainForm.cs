using System;
using System.Windows.Forms;
using fensarex.Backup.GUI.Enumerations;

namespace fensarex.Backup.GUI
{
    /// <summary>
    /// The editor's window: the job tree, the property grid, the error grid and the service state.
    /// Every menu item and button raises <see cref="ButtonClick"/> with the action in its Tag.
    /// </summary>
    internal partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the handler of the menu items, the service button and the error rows
        /// </summary>
        public Action<object, ButtonAction> ButtonClick { get; set; }

        public TreeView JobTreeView
        {
            get { return jobTreeView; }
        }

        public PropertyGrid JobDetailProperties
        {
            get { return jobDetailProperties; }
        }

        public BindingSource ErrorItemsBindingSource
        {
            get { return errorItemsBindingSource; }
        }

        public bool ErrorGridVisible
        {
            get { return errorGrid.Visible; }
            set { errorGrid.Visible = value; }
        }

        public bool SaveHintVisible
        {
            get { return saveHintLabel.Visible; }
            set
            {
                saveHintLabel.Visible = value;
                saveHintLabel.Refresh();
            }
        }

        public void SetServiceState(bool enabled, string labelText, string buttonText)
        {
            serviceStateLabel.Text = labelText;
            serviceButton.Text = buttonText;
            serviceButton.Enabled = enabled;
        }

        private void actionClick(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            object action = item != null ? item.Tag : ((Control)sender).Tag;
            if (ButtonClick != null)
            {
                ButtonClick(sender, (ButtonAction)action);
            }
        }

        private void errorGridCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && ButtonClick != null)
            {
                ButtonClick(errorGrid.Rows[e.RowIndex].DataBoundItem, ButtonAction.RowSelected);
            }
        }
    }
}
