/*
 * Runs the backup configuration editor. It builds the main form and loads the backup and SMTP
 * sections from the executable's config file into a tree whose node tags are the configuration
 * objects themselves. Form buttons and context-menu items both go through buttonClick, where
 * adding or removing an item changes the configuration collection and the tree together.
 * saveConfiguration then validates, saves and reloads the tree from disk. The selected node's tag
 * feeds the property grid, and a name change on it renames the node; the class also shows and
 * restarts the Windows service, opens logs and help, and deletes dated log files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using fensarex.Backup.GUI.Dialogs;
using fensarex.Backup.GUI.Enumerations;
using fensarex.Backup.GUI.Helper;
using fensarex.Backup.GUI.Properties;
using fensarex.Backup.Helper;
using fensarex.Backup.Objects;
using fensarex.Backup.Objects.ValidationObjects;

namespace fensarex.Backup.GUI {
    /// <summary>
    /// Holds the form, the opened configuration and the service handle, and keeps the tree and the
    /// configuration objects in step.
    /// </summary>
    internal class MainFormController {
        /// <summary>
        /// One menu shared by the whole tree: it is filled for each click by CreateContextMenu and
        /// emptied after each context-menu action.
        /// </summary>
        private readonly ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
        /// <summary>
        /// Null when the service cannot be opened or has no display name; both service methods
        /// check this before using it.
        /// </summary>
        private readonly ServiceController serviceController;
        /// <summary>
        /// Section read from config; edits made through the tree and property grid change this
        /// object and reach disk only through config.Save.
        /// </summary>
        private BackupConfiguration backupConfig;
        /// <summary>
        /// The opened configuration file, replaced on each successful loadConfig.
        /// </summary>
        private Configuration config;
        /// <summary>
        /// Cleared after the first successful save, so the restart-service hint appears once per
        /// run.
        /// </summary>
        private bool showSaveHint = true;
        /// <summary>
        /// SMTP settings from the same file, edited through MailSettingsForm and saved with config.
        /// </summary>
        private SmtpSection smtpConfig;

        /// <summary>
        /// Initializes a new instance of the MainFormController class
        /// </summary>
        public MainFormController() {
            // The validation error grid stays hidden until a save fails validation.
            MainForm = new MainForm { ErrorGridVisible = false };
            MainForm.JobTreeView.AfterSelect += treeViewAfterSelect;
            MainForm.JobTreeView.MouseDown += jobTreeViewMouseDown;
            // Each node click builds that node's menu in the shared strip before the menu opens.
            MainForm.JobTreeView.NodeMouseClick += (s, e) => e.CreateContextMenu(contextMenuStrip);
            MainForm.JobTreeView.LoadImages();
            MainForm.JobTreeView.ContextMenuStrip = contextMenuStrip;
            MainForm.ButtonClick = buttonClick;
            // Each menu item carries its ButtonAction in Tag; the strip is passed as sender, which
            // buttonClick uses to move the selection afterwards.
            contextMenuStrip.ItemClicked += (s, e) => buttonClick(s, (ButtonAction) e.ClickedItem.Tag);
            // MainForm is already set here, so the null check in loadConfig passes and the tree is
            // filled.
            loadConfig();

            try {
                // Reading DisplayName queries the service, so a missing service ends in the catch;
                // an empty display name is treated as no service as well.
                serviceController = new ServiceController("Backup Service");

                if (string.IsNullOrWhiteSpace(serviceController.DisplayName)) {
                    serviceController = null;
                }
            }
            catch (Exception e) {
                Logging.WriteCritical("Service not found: {0}\n{1}", e.Message, e.StackTrace);
                serviceController = null;
            }

            // Runs after the lookup so the label and toggle button match a found or missing
            // service.
            showServiceState();
        }

        /// <summary>
        /// Gets or sets MainForm
        /// </summary>
        public MainForm MainForm {
            get;
            set;
        }

        /// <summary>
        /// A failure on any file, such as a locked log, stops the loop and is reported in a message
        /// box, so the remaining files stay.
        /// </summary>
        private static void clearLogFiles() {
            try {
                // Only dated log files are matched (for example name_20240101_1200.log or
                // name_2024-01-01.1.log), so the current undated logs stay in place. A relative log
                // folder is taken from the executable's folder, where the logs are written.
                Regex r = new Regex("[A-Za-z_\\.]*(\\d{8}_\\d{4}|\\d{4}\\-\\d{2}\\-\\d{2}.\\d{1}).log", RegexOptions.IgnoreCase);
                // Only *.log files directly in the log folder are listed; the regex then keeps the
                // dated ones.
                string[] files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Logging.LogPath), "*.log");

                foreach (string file in files) {
                    FileInfo info = new FileInfo(file);

                    if (r.IsMatch(info.Name)) {
                        info.Delete();
                    }
                }

                Logging.WriteVerbose("cleaned up logfiles");
            }
            catch (Exception e) {
                MessageBoxHandler.ShowErrorMessageBox("Error while deleting logfiles: {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// A missing file is turned into an exception so the same message box reports it; an
        /// existing one is opened by the shell with the program set for its file type.
        /// </summary>
        private static void openLogFile(ButtonAction action) {
            try {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Logging.LogFilePath);

                if (action == ButtonAction.OpenServiceLogFile) {
                    // The service log is taken from the log folder next to the executable; the GUI
                    // log uses Logging.LogFilePath, a relative one from the executable's folder.
                    path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Logging.LogPath, "Backup.Service.log");
                }

                if (!File.Exists(path)) {
                    throw new FileNotFoundException(string.Format("The logfile '{0}' could not be found!", path));
                }

                Process process = new Process { StartInfo = new ProcessStartInfo { FileName = path } };
                process.Start();
            }
            catch (Exception e) {
                MessageBoxHandler.ShowErrorMessageBox("Error while opening log: {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Tries the shell first, then Internet Explorer; a Win32Exception from the first attempt
        /// ends without a fallback or a log entry.
        /// </summary>
        private static void openUrl(string url) {
            try {
                Process.Start(url);
            }
            catch (Exception e) {
                // Compares the full type name, so only exactly that type is excluded; any other
                // exception type tries the fallback.
                if (e.GetType().ToString() != "System.ComponentModel.Win32Exception") {
                    try {
                        Process.Start(new ProcessStartInfo("IExplore.exe", url));
                    }
                    catch (Exception ex) {
                        Logging.WriteCritical("Cannot open URL '{0}': {1}\n{2}", url, ex.Message, ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one action to the tree and configuration. The add cases cast the selected node's
        /// tag to the type the action needs, so they throw if the selection is of another kind;
        /// job-level adds look the job up again by its Name.
        /// </summary>
        private void buttonClick(object sender, ButtonAction action) {
            if (MainForm == null) {
                return;
            }

            switch (action) {
                case ButtonAction.AddJob: {
                    // A new job starts enabled at the current full hour without padding, for
                    // example 14:00 at 14:37 or 9:00 at 9:05.
                    BackupJobElement e = new BackupJobElement {
                        Name = Resources.NewElementName,
                        AttachLogFile = true,
                        ContinueOnError = false,
                        Enabled = true,
                        StartJobAt = string.Format("{0}:00", DateTime.Now.Hour)
                    };
                    // A job is added at the root of the tree, matching its place as a top-level
                    // entry.
                    backupConfig.BackupJobsCollection.Add(e);
                    MainForm.JobTreeView.Nodes.Add(Resources.NewElementName.CreateTreeNode("job_enabled", e));
                    break;
                }

                case ButtonAction.AddDBBackupJob: {
                    DBBackupSection p = new DBBackupSection();
                    // Assigns a new, empty section to the job, in place of whatever DB backup list
                    // the property held, and adds a child node for it under the job.
                    backupConfig.BackupJobsCollection[((BackupJobElement) MainForm.JobTreeView.SelectedNode.Tag).Name].DBBackupJobsCollection = p;
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(Resources.NodeDBBackupJobs.CreateTreeNode("database_save", p));
                    break;
                }

                case ButtonAction.AddRunProcessJob: {
                    RunProcessSection p = new RunProcessSection();
                    // Same pattern as the database section, for process jobs.
                    backupConfig.BackupJobsCollection[((BackupJobElement) MainForm.JobTreeView.SelectedNode.Tag).Name].RunProcessJobsCollection = p;
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(Resources.NodeRunProcessJobs.CreateTreeNode("cog", p));
                    break;
                }

                case ButtonAction.AddZIPJob: {
                    ZipJobSection p = new ZipJobSection();
                    // Same pattern for the ZIP section.
                    backupConfig.BackupJobsCollection[((BackupJobElement) MainForm.JobTreeView.SelectedNode.Tag).Name].ZipJobsCollection = p;
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(Resources.NodeZipJobs.CreateTreeNode("compress", p));
                    break;
                }

                case ButtonAction.AddFTPJob: {
                    FTPJobSection p = new FTPJobSection();
                    // Same pattern for the FTP section.
                    backupConfig.BackupJobsCollection[((BackupJobElement) MainForm.JobTreeView.SelectedNode.Tag).Name].FTPJobsCollection = p;
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(Resources.NodeFTPJobs.CreateTreeNode("drive_network", p));
                    break;
                }

                case ButtonAction.AddDatabaseBackup: {
                    // The default name numbers the item by the node's direct children plus one, so
                    // with two children it is the resource name followed by 3; after a removal
                    // this count can equal a name already present.
                    DBBackupElement e = new DBBackupElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((DBBackupSection) MainForm.JobTreeView.SelectedNode.Tag).Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("database", e));
                    break;
                }

                case ButtonAction.AddProcess: {
                    RunProcessElement e = new RunProcessElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((RunProcessSection) MainForm.JobTreeView.SelectedNode.Tag).Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("cog_go", e));
                    break;
                }

                case ButtonAction.AddZIP: {
                    ZipJobElement e = new ZipJobElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((ZipJobSection) MainForm.JobTreeView.SelectedNode.Tag).Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("folder_page_white", e));
                    break;
                }

                case ButtonAction.AddFTP: {
                    FTPJobElement e = new FTPJobElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((FTPJobSection) MainForm.JobTreeView.SelectedNode.Tag).Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("package", e));
                    break;
                }

                case ButtonAction.AddFTPFileUpload: {
                    // Uploads and delete actions are both children of the FTP job node, so this
                    // count covers both kinds.
                    FTPAddElement e = new FTPAddElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((FTPJobElement) MainForm.JobTreeView.SelectedNode.Tag).AddFileCollection.Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("page_white_get", e));
                    break;
                }

                case ButtonAction.AddFTPDeleteAction: {
                    FTPDeleteElement e = new FTPDeleteElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((FTPJobElement) MainForm.JobTreeView.SelectedNode.Tag).DeleteFileCollection.Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("page_white_delete", e));
                    break;
                }

                case ButtonAction.AddZipFile: {
                    // Files and folders share the ZIP job node, so the number counts both kinds.
                    ZipAddFileElement e = new ZipAddFileElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((ZipJobElement) MainForm.JobTreeView.SelectedNode.Tag).AddFileCollection.Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("page_white_zip", e));
                    break;
                }

                case ButtonAction.AddZipFolder: {
                    ZipAddFolderElement e = new ZipAddFolderElement { Name = string.Format("{0} {1}", Resources.NewElementName, MainForm.JobTreeView.SelectedNode.GetNodeCount(false) + 1) };
                    ((ZipJobElement) MainForm.JobTreeView.SelectedNode.Tag).AddFolderCollection.Add(e);
                    MainForm.JobTreeView.SelectedNode.Nodes.Add(e.Name.CreateTreeNode("folder", e));
                    break;
                }

                case ButtonAction.Remove: {
                    // The tag's type decides which collection the element is removed from; nested
                    // items are removed by trying the matching collection in every job rather than
                    // by following the tree's parent nodes.
                    object configNode = MainForm.JobTreeView.SelectedNode.Tag;

                    if (configNode is BackupJobElement) {
                        backupConfig.BackupJobsCollection.Remove(configNode as BackupJobElement);
                    }

                    // ToList copies the job list before ForEach runs Remove on each job's DB
                    // backup collection.
                    if (configNode is DBBackupElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(i => i.DBBackupJobsCollection.Remove(configNode as DBBackupElement));
                    }

                    if (configNode is RunProcessElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(i => i.RunProcessJobsCollection.Remove(configNode as RunProcessElement));
                    }

                    if (configNode is ZipJobElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(i => i.ZipJobsCollection.Remove(configNode as ZipJobElement));
                    }

                    if (configNode is FTPJobElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(i => i.FTPJobsCollection.Remove(configNode as FTPJobElement));
                    }

                    // Uploads sit two levels down, so each FTP job inside each backup job is
                    // tried.
                    if (configNode is FTPAddElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(
                             delegate (BackupJobElement i) {
                                 (from FTPJobElement si in i.FTPJobsCollection
                                  select si).ToList().ForEach(
                                      si => si.AddFileCollection.Remove(configNode as FTPAddElement));
                             });
                    }

                    if (configNode is FTPDeleteElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(
                             delegate (BackupJobElement i) {
                                 (from FTPJobElement si in i.FTPJobsCollection
                                  select si).ToList().ForEach(
                                      si => si.DeleteFileCollection.Remove(configNode as FTPDeleteElement));
                             });
                    }

                    // Files sit two levels down, so each ZIP job inside each backup job is tried.
                    if (configNode is ZipAddFileElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(
                             delegate (BackupJobElement i) {
                                 (from ZipJobElement si in i.ZipJobsCollection
                                  select si).ToList().ForEach(
                                      si => si.AddFileCollection.Remove(configNode as ZipAddFileElement));
                             });
                    }

                    if (configNode is ZipAddFolderElement) {
                        (from BackupJobElement i in backupConfig.BackupJobsCollection
                         select i).ToList().ForEach(
                             delegate (BackupJobElement i) {
                                 (from ZipJobElement si in i.ZipJobsCollection
                                  select si).ToList().ForEach(
                                      si => si.AddFolderCollection.Remove(configNode as ZipAddFolderElement));
                             });
                    }

                    // The tree node and all its children go after the configuration element is
                    // removed.
                    MainForm.JobTreeView.SelectedNode.Remove();
                    break;
                }

                case ButtonAction.Save: {
                    // The boolean result is not needed here; the mail settings path uses it.
                    saveConfiguration();
                    break;
                }

                case ButtonAction.ToggleService: {
                    toggleService();
                    showServiceState();
                    break;
                }

                case ButtonAction.Exit: {
                    MainForm.Close();
                    break;
                }

                case ButtonAction.About: {
                    // The modal dialog is disposed whatever result it returns.
                    AboutBox form = new AboutBox();

                    if (form.ShowDialog() == DialogResult.OK) {
                        form.Close();
                    }

                    form.Dispose();
                    break;
                }

                case ButtonAction.RowSelected: {
                    // The error grid passes the clicked ValidationErrorItem as sender; its Item is
                    // compared by reference with each node's tag.
                    ValidationErrorItem item = sender as ValidationErrorItem;

                    if (item != null) {
                        IEnumerable<TreeNode> nodes = from c in MainForm.JobTreeView.Nodes.Cast<TreeNode>().Descendants(c => c.Nodes.Cast<TreeNode>())
                                                      select c;
                        // Selects the node holding that same object, or clears the selection when
                        // no node holds it, for example after a reload replaced the objects.
                        MainForm.JobTreeView.SelectedNode = nodes.Where(n => n.Tag == item.Item).FirstOrDefault();
                    }

                    break;
                }

                case ButtonAction.OpenGUILogFile:
                case ButtonAction.OpenServiceLogFile: {
                    openLogFile(action);
                    break;
                }

                case ButtonAction.ClearLogFiles: {
                    clearLogFiles();
                    break;
                }

                case ButtonAction.SMTPSettings: {
                    openMailServerSettings();
                    break;
                }

                case ButtonAction.Help: {
                    openUrl(Resources.HelpUri);
                    break;
                }

                default: {
                    // Any action without a case ends as an exception thrown from the button
                    // handler.
                    throw new NotImplementedException("This action is not supported yet");
                }
            }

            if (sender is ContextMenuStrip) {
                // Only context-menu add actions move the selection: each appends its node last
                // under the selected node, or at the root where none is selected, so the last node
                // there is the item just created. After a removal the node the tree selected stays
                // selected. The menu items are dropped afterwards because the menu is rebuilt on
                // every node click.
                TreeNodeCollection addedTo = MainForm.JobTreeView.SelectedNode != null ? MainForm.JobTreeView.SelectedNode.Nodes : MainForm.JobTreeView.Nodes;
                MainForm.JobTreeView.SelectedNode = addedTo.Count > 0 && action != ButtonAction.Remove ? addedTo[addedTo.Count - 1] : MainForm.JobTreeView.SelectedNode;
                if (MainForm.JobTreeView.SelectedNode != null) {
                    MainForm.JobTreeView.SelectedNode.Expand();
                }

                contextMenuStrip.Items.Clear();
            }
        }

        /// <summary>
        /// Renames the selected node rather than a node found from the sender, so it relies on the
        /// changed element being the one selected.
        /// </summary>
        private void elementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            MainForm.JobTreeView.SelectedNode.Text = ((CustomConfigurationElement) sender).Name;
        }

        /// <summary>
        /// A right click selects the node under the pointer before the menu opens; on empty space
        /// the selection becomes null and the menu is built for the tree itself, since
        /// NodeMouseClick does not fire there.
        /// </summary>
        private void jobTreeViewMouseDown(object sender, MouseEventArgs e) {
            TreeView sendingTreeView = sender as TreeView;

            if (sendingTreeView == null) {
                return;
            }

            if (e.Button == MouseButtons.Right) {
                sendingTreeView.SelectedNode = sendingTreeView.GetNodeAt(e.X, e.Y);

                if (sendingTreeView.SelectedNode == null) {
                    sendingTreeView.CreateContextMenu(contextMenuStrip);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the file on disk, dropping unsaved edits, and selects again
        /// the node that was selected before.
        /// </summary>
        private void loadConfig() {
            if (MainForm == null) {
                return;
            }

            // Layout is suspended while the nodes are replaced; both exits below resume it.
            MainForm.JobTreeView.SuspendLayout();
            // FullPath is built from node texts, so if two nodes share a path the first match is
            // chosen later.
            string currentNodePath = MainForm.JobTreeView.SelectedNode != null ? MainForm.JobTreeView.SelectedNode.FullPath : string.Empty;
            MainForm.JobTreeView.Nodes.Clear();

            try {
                // The configuration is looked up next to the executable, whatever the working
                // directory.
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fensarex.Backup.GUI.exe.config") };
                // When opening fails, config and backupConfig keep their earlier values, so the
                // tree below is rebuilt from the previous objects.
                config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                // The as cast yields null when the section has another type, and the check below
                // then leaves the tree empty.
                backupConfig = config.GetSection("backupConfiguration") as BackupConfiguration;
                // A missing system.net group or mailSettings group gives a null reference that
                // lands in the catch.
                smtpConfig = config.GetSectionGroup("system.net").SectionGroups.Get("mailSettings").Sections.Get("smtp") as SmtpSection;
                // Mono writes the network settings back on a save only when one of them was set.
                smtpConfig.Network.Host = smtpConfig.Network.Host;
            }
            catch (Exception e) {
                MessageBoxHandler.ShowErrorMessageBox(Resources.ErrorLoadingConfiguration);
                Logging.WriteError("while loading configuration: {0}\n{1}", e.Message, e.StackTrace);
            }

            if (backupConfig == null) {
                MainForm.JobTreeView.ResumeLayout();
                return;
            }

            // Each job becomes a root node with an enabled or disabled icon, and each non-empty
            // section adds one child built by the job's matching Load call.
            foreach (BackupJobElement element in backupConfig.BackupJobsCollection) {
                TreeNode parent = element.Name.CreateTreeNode(element.Enabled ? "job_enabled" : "job_disabled", element);

                if (element.DBBackupJobsCollection.Count > 0) {
                    parent.Nodes.Add(element.LoadDBBackupJobs());
                }

                if (element.RunProcessJobsCollection.Count > 0) {
                    parent.Nodes.Add(element.LoadRunProcessJobs());
                }

                if (element.ZipJobsCollection.Count > 0) {
                    parent.Nodes.Add(element.LoadZipJobs());
                }

                if (element.FTPJobsCollection.Count > 0) {
                    parent.Nodes.Add(element.LoadFTPJobs());
                }

                MainForm.JobTreeView.Nodes.Add(parent);
            }

            // Everything is expanded before the old selection is looked up.
            MainForm.JobTreeView.ExpandAll();

            if (!string.IsNullOrWhiteSpace(currentNodePath)) {
                IEnumerable<TreeNode> nodes = from c in MainForm.JobTreeView.Nodes.Cast<TreeNode>().Descendants(c => c.Nodes.Cast<TreeNode>())
                                              select c;
                // Null when the old path no longer exists, which leaves nothing selected.
                MainForm.JobTreeView.SelectedNode = nodes.Where(n => n.FullPath == currentNodePath).FirstOrDefault();

                if (MainForm.JobTreeView.SelectedNode != null) {
                    MainForm.JobTreeView.Select();
                }
            }
            else {
                // With no earlier selection the first job is selected, or none when the tree is
                // empty.
                MainForm.JobTreeView.SelectedNode = MainForm.JobTreeView.Nodes.Cast<TreeNode>().FirstOrDefault();
            }

            MainForm.JobTreeView.ResumeLayout();
            Logging.WriteVerbose("configuration was loaded successfully");
        }

        /// <summary>
        /// The backup configuration is saved first, so a failed validation or save keeps the mail
        /// dialog closed. After OK, sender, host, port, user name and password are written into the
        /// loaded SMTP section, saved and the tree reloaded.
        /// </summary>
        private void openMailServerSettings() {
            if (!saveConfiguration()) {
                return;
            }

            MailSettingsForm form = new MailSettingsForm {
                MailServerSettings = smtpConfig,
                StartPosition = FormStartPosition.CenterParent
            };

            if (form.ShowDialog() == DialogResult.OK) {
                smtpConfig.From = form.MailServerSettings.From;
                smtpConfig.Network.Host = form.MailServerSettings.Network.Host;
                smtpConfig.Network.Port = form.MailServerSettings.Network.Port;
                smtpConfig.Network.UserName = form.MailServerSettings.Network.UserName;
                smtpConfig.Network.Password = form.MailServerSettings.Network.Password;
                // Modified mode writes only the changed settings; the backup section was already
                // saved by the call above.
                config.Save(ConfigurationSaveMode.Modified);
                form.Close();
                loadConfig();
            }

            form.Dispose();
        }

        /// <summary>
        /// Validates, saves and reloads, returning true only when all three finish without
        /// throwing. The form is disabled for the duration and re-enabled in finally on every path.
        /// </summary>
        private bool saveConfiguration() {
            MainForm.SaveHintVisible = true;
            MainForm.Enabled = false;

            try {
                // Validation runs before Save, so an invalid configuration is not written here;
                // its messages fill the error grid instead.
                backupConfig.Validate();
                MainForm.ErrorGridVisible = false;
                config.Save(ConfigurationSaveMode.Modified);
                Logging.WriteInformation("configuration was saved successfully");
                // Reloading replaces every tree node and tag with objects read from the saved
                // file.
                loadConfig();

                if (showSaveHint) {
                    MessageBoxHandler.ShowInfoMessageBox(Resources.SaveHintRestartService);
                    showSaveHint = false;
                }

                return true;
            }
            catch (ValidationException ve) {
                Logging.WriteWarning("configuration is invalid");
                MainForm.ErrorGridVisible = true;
                // Mono's grid moves to the old list position when the new list is set, which fails
                // if the new list is shorter, so the position goes back to the first row before.
                MainForm.ErrorItemsBindingSource.Position = 0;
                MainForm.ErrorItemsBindingSource.DataSource = ve.GetErrorMessages();
                return false;
            }
            catch (Exception e) {
                // The resource text is used as a format string, with the message and stack trace
                // as its arguments.
                Logging.WriteWarning(Resources.ErrorSaveConfiguration, e.Message, e.StackTrace);
                MessageBoxHandler.ShowErrorMessageBox(Resources.ErrorSaveConfiguration, e.Message, e.StackTrace);
                return false;
            }
            finally {
                MainForm.Enabled = true;
                MainForm.SaveHintVisible = false;
            }
        }

        /// <summary>
        /// With no service the button is disabled and the unknown state is shown; otherwise the
        /// button is enabled and reads Restart for a running service and Start for any other
        /// status.
        /// </summary>
        private void showServiceState() {
            if (MainForm == null) {
                return;
            }

            try {
                string serviceState = Resources.ServiceStateUnknown;
                bool enableToggleServiceButton = false;
                string toggleServiceButtonLabel = Resources.ServiceButtonStart;

                if (serviceController != null) {
                    // The status name picks the resource key, for example Running reads
                    // ServiceStateRunning; a key without a resource yields null, which formats as
                    // an empty state.
                    serviceState = Resources.ResourceManager.GetString(string.Format("ServiceState{0}", serviceController.Status));
                    toggleServiceButtonLabel = (serviceController.Status == ServiceControllerStatus.Running) ? Resources.ServiceButtonRestart : Resources.ServiceButtonStart;
                    enableToggleServiceButton = true;
                }

                MainForm.SetServiceState(enableToggleServiceButton, string.Format(Resources.ServiceStateLabelText, serviceState), toggleServiceButtonLabel);
            }
            catch (Exception e) {
                Logging.WriteWarning("Error while getting service state: {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Starts a stopped service, or stops and then starts a running one; for other statuses it
        /// only waits for Running. Each wait lasts up to ten seconds, and a timeout or failure is
        /// logged before the displayed state is refreshed.
        /// </summary>
        private void toggleService() {
            if (serviceController == null) {
                return;
            }

            try {
                ServiceControllerStatus waitForStatus = ServiceControllerStatus.Running;

                if (serviceController.Status == ServiceControllerStatus.Stopped) {
                    Logging.WriteInformation("try to start service");
                    serviceController.Start();
                }

                if (serviceController.Status == ServiceControllerStatus.Running) {
                    Logging.WriteInformation("try to restart service");
                    waitForStatus = ServiceControllerStatus.Stopped;
                    // The button is disabled during the restart while the label shows the pending
                    // state.
                    MainForm.SetServiceState(false, string.Format(Resources.ServiceStateLabelText, Resources.ServiceStateStopPending), Resources.ServiceButtonRestart);
                    serviceController.Stop();
                    // A timeout here throws, so Start is not called and the catch logs it.
                    serviceController.WaitForStatus(waitForStatus, TimeSpan.FromSeconds(10));
                    waitForStatus = ServiceControllerStatus.Running;
                    MainForm.SetServiceState(false, string.Format(Resources.ServiceStateLabelText, Resources.ServiceStateStartPending), Resources.ServiceButtonRestart);
                    serviceController.Start();
                }

                // Final wait for Running after a start or restart; a timeout here is logged by the
                // catch.
                serviceController.WaitForStatus(waitForStatus, TimeSpan.FromSeconds(10));
            }
            catch (Exception e) {
                Logging.WriteError("error while toggling servie: {0}\n{1}", e.Message, e.StackTrace);
            }

            showServiceState();
        }

        /// <summary>
        /// The property grid edits the tag object directly, so changes go into the loaded
        /// configuration at once.
        /// </summary>
        private void treeViewAfterSelect(object sender, TreeViewEventArgs e) {
            if (MainForm == null) {
                return;
            }

            // show selected node on screen
            MainForm.JobDetailProperties.SelectedObject = e.Node.Tag;

            // Tags of other types get no rename handler.
            CustomConfigurationElement element = e.Node.Tag as CustomConfigurationElement;

            // handle custom events
            if (element != null) {
                // refresh node text; taken off first, so an element selected again keeps one handler
                element.PropertyChanged -= elementPropertyChanged;
                element.PropertyChanged += elementPropertyChanged;
            }
        }
    }
}
