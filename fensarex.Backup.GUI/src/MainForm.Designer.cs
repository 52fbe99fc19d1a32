namespace fensarex.Backup.GUI
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mailSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.guiLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serviceLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearLogsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.jobTreeView = new System.Windows.Forms.TreeView();
            this.jobDetailProperties = new System.Windows.Forms.PropertyGrid();
            this.errorGrid = new System.Windows.Forms.DataGridView();
            this.elementColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fieldColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.messageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.errorItemsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.servicePanel = new System.Windows.Forms.Panel();
            this.serviceStateLabel = new System.Windows.Forms.Label();
            this.saveHintLabel = new System.Windows.Forms.Label();
            this.serviceButton = new System.Windows.Forms.Button();
            this.menuStrip.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorItemsBindingSource)).BeginInit();
            this.servicePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.settingsMenu,
            this.logMenu,
            this.helpMenu});
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.TabIndex = 0;
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveMenuItem,
            this.exitMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Text = "&File";
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Name = "saveMenuItem";
            this.saveMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.Save;
            this.saveMenuItem.Text = "&Save";
            this.saveMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.Exit;
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // settingsMenu
            // 
            this.settingsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mailSettingsMenuItem});
            this.settingsMenu.Name = "settingsMenu";
            this.settingsMenu.Text = "&Settings";
            // 
            // mailSettingsMenuItem
            // 
            this.mailSettingsMenuItem.Name = "mailSettingsMenuItem";
            this.mailSettingsMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.SMTPSettings;
            this.mailSettingsMenuItem.Text = "&Mail server...";
            this.mailSettingsMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // logMenu
            // 
            this.logMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.guiLogMenuItem,
            this.serviceLogMenuItem,
            this.clearLogsMenuItem});
            this.logMenu.Name = "logMenu";
            this.logMenu.Text = "&Log files";
            // 
            // guiLogMenuItem
            // 
            this.guiLogMenuItem.Name = "guiLogMenuItem";
            this.guiLogMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.OpenGUILogFile;
            this.guiLogMenuItem.Text = "Open &editor log";
            this.guiLogMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // serviceLogMenuItem
            // 
            this.serviceLogMenuItem.Name = "serviceLogMenuItem";
            this.serviceLogMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.OpenServiceLogFile;
            this.serviceLogMenuItem.Text = "Open &service log";
            this.serviceLogMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // clearLogsMenuItem
            // 
            this.clearLogsMenuItem.Name = "clearLogsMenuItem";
            this.clearLogsMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.ClearLogFiles;
            this.clearLogsMenuItem.Text = "&Clear dated log files";
            this.clearLogsMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpMenuItem,
            this.aboutMenuItem});
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Text = "&Help";
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.Name = "helpMenuItem";
            this.helpMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.helpMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.Help;
            this.helpMenuItem.Text = "&Help";
            this.helpMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.About;
            this.aboutMenuItem.Text = "&About...";
            this.aboutMenuItem.Click += new System.EventHandler(this.actionClick);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.jobTreeView);
            this.splitContainer.Panel2.Controls.Add(this.jobDetailProperties);
            this.splitContainer.Size = new System.Drawing.Size(900, 404);
            this.splitContainer.SplitterDistance = 350;
            this.splitContainer.TabIndex = 1;
            // 
            // jobTreeView
            // 
            this.jobTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jobTreeView.HideSelection = false;
            this.jobTreeView.Name = "jobTreeView";
            this.jobTreeView.TabIndex = 0;
            // 
            // jobDetailProperties
            // 
            this.jobDetailProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jobDetailProperties.Name = "jobDetailProperties";
            this.jobDetailProperties.TabIndex = 0;
            // 
            // errorGrid
            // 
            this.errorGrid.AllowUserToAddRows = false;
            this.errorGrid.AllowUserToDeleteRows = false;
            this.errorGrid.AutoGenerateColumns = false;
            this.errorGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.elementColumn,
            this.fieldColumn,
            this.messageColumn});
            this.errorGrid.DataSource = this.errorItemsBindingSource;
            this.errorGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.errorGrid.Height = 140;
            this.errorGrid.Name = "errorGrid";
            this.errorGrid.ReadOnly = true;
            this.errorGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.errorGrid.TabIndex = 2;
            this.errorGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.errorGridCellClick);
            // 
            // elementColumn
            // 
            this.elementColumn.DataPropertyName = "Element";
            this.elementColumn.HeaderText = "Element";
            this.elementColumn.Name = "elementColumn";
            this.elementColumn.Width = 150;
            // 
            // fieldColumn
            // 
            this.fieldColumn.DataPropertyName = "Field";
            this.fieldColumn.HeaderText = "Field";
            this.fieldColumn.Name = "fieldColumn";
            this.fieldColumn.Width = 150;
            // 
            // messageColumn
            // 
            this.messageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.messageColumn.DataPropertyName = "Message";
            this.messageColumn.HeaderText = "Message";
            this.messageColumn.Name = "messageColumn";
            // 
            // errorItemsBindingSource
            // 
            this.errorItemsBindingSource.DataSource = typeof(fensarex.Backup.Objects.ValidationObjects.ValidationErrorItem);
            // 
            // servicePanel
            // 
            this.servicePanel.Controls.Add(this.serviceStateLabel);
            this.servicePanel.Controls.Add(this.saveHintLabel);
            this.servicePanel.Controls.Add(this.serviceButton);
            this.servicePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.servicePanel.Height = 32;
            this.servicePanel.Name = "servicePanel";
            this.servicePanel.TabIndex = 3;
            // 
            // serviceStateLabel
            // 
            this.serviceStateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serviceStateLabel.Name = "serviceStateLabel";
            this.serviceStateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // saveHintLabel
            // 
            this.saveHintLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.saveHintLabel.Name = "saveHintLabel";
            this.saveHintLabel.Text = "Saving...";
            this.saveHintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.saveHintLabel.Visible = false;
            this.saveHintLabel.Width = 120;
            // 
            // serviceButton
            // 
            this.serviceButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.serviceButton.Enabled = false;
            this.serviceButton.Name = "serviceButton";
            this.serviceButton.Tag = fensarex.Backup.GUI.Enumerations.ButtonAction.ToggleService;
            this.serviceButton.TabIndex = 0;
            this.serviceButton.Width = 140;
            this.serviceButton.Click += new System.EventHandler(this.actionClick);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.errorGrid);
            this.Controls.Add(this.servicePanel);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "fensarex Backup";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorItemsBindingSource)).EndInit();
            this.servicePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem saveMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsMenu;
        private System.Windows.Forms.ToolStripMenuItem mailSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logMenu;
        private System.Windows.Forms.ToolStripMenuItem guiLogMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serviceLogMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearLogsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenu;
        private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView jobTreeView;
        private System.Windows.Forms.PropertyGrid jobDetailProperties;
        private System.Windows.Forms.DataGridView errorGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn elementColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fieldColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn messageColumn;
        private System.Windows.Forms.BindingSource errorItemsBindingSource;
        private System.Windows.Forms.Panel servicePanel;
        private System.Windows.Forms.Label serviceStateLabel;
        private System.Windows.Forms.Label saveHintLabel;
        private System.Windows.Forms.Button serviceButton;
    }
}
