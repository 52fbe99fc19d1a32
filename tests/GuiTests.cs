/*
 * Drives the backup configuration editor through its main form. Each test writes the GUI
 * configuration beside the test binaries, builds a MainFormController and shows its form. It then
 * acts through context menu items, ButtonClick actions and property changes on the element objects
 * held in node tags, and checks the tree, the error grid and the saved files. Modal dialogs that
 * block a call are answered by a timer while that call runs. The text of every built
 * fensarex.Backup.*.config file is read once per run and written back after each test, so a save
 * in one test does not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using fensarex.Backup.GUI;
using fensarex.Backup.GUI.Enumerations;
using fensarex.Backup.GUI.Helper;
using fensarex.Backup.Objects;
using fensarex.Backup.Objects.ValidationObjects;
using Xunit;

namespace fensarex.Backup.Tests
{
    public class GuiTests : IDisposable
    {
        private static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly Dictionary<string, string> built;

        static GuiTests()
        {
            // The static constructor runs before any test has written a file, so this holds the
            // text as built. Keys are full paths from GetFiles, so ToDictionary meets no
            // duplicates.
            built = Directory.GetFiles(bin, "fensarex.Backup.*.config").ToDictionary(f => f, File.ReadAllText);
        }

        /// <summary>
        /// The editor reads and saves its configuration beside the executable: the built files come back after each test.
        /// </summary>
        public void Dispose()
        {
            // Only files present when the snapshot was taken are rewritten; a config file that a
            // test creates under another name is left in place.
            foreach (KeyValuePair<string, string> file in built)
            {
                File.WriteAllText(file.Key, file.Value);
            }
        }

        private static MainFormController start(string xml)
        {
            // The file is written before the controller is built and its form shown, so the tree
            // in each test is filled from this text.
            File.WriteAllText(Path.Combine(bin, "fensarex.Backup.GUI.exe.config"), xml);
            MainFormController controller = new MainFormController();
            // Show returns at once, unlike ShowDialog, so the test keeps running on this thread
            // and has to close the form itself at the end.
            controller.MainForm.Show();
            return controller;
        }

        /// <summary>
        /// Runs the action and answers every modal dialog it opens (default: close it).
        /// </summary>
        private static List<Form> withDialogs(Action action, Action<Form> answer = null)
        {
            // Each dialog is recorded once, so one that is still closing on the next tick is not
            // answered twice; the list is returned so callers can count or name the dialogs.
            List<Form> seen = new List<Form>();
            // A Windows Forms timer ticks through the message loop of this thread. A modal
            // dialog's own loop keeps pumping those messages, so ticks fire while action() is
            // blocked inside it.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the matches first, because closing a dialog changes
                // Application.OpenForms while the loop runs.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !seen.Contains(f)).ToList())
                {
                    seen.Add(dialog);
                    (answer ?? (f => f.Close()))(dialog);
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // The timer is stopped in finally, so it cannot answer dialogs of a later test
                // even when action throws.
                timer.Stop();
            }

            return seen;
        }

        /// <summary>
        /// Right click on the node (null: empty tree space), then a click on the menu item of the action.
        /// </summary>
        private static void contextMenu(MainFormController controller, TreeNode node, ButtonAction action)
        {
            TreeView tree = controller.MainForm.JobTreeView;
            // The node is selected first, as a real right click on it would do.
            tree.SelectedNode = node;
            if (node == null)
            {
                tree.CreateContextMenu(tree.ContextMenuStrip);
            }
            else
            {
                new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0).CreateContextMenu(tree.ContextMenuStrip);
            }

            // Every menu item has to carry a ButtonAction tag, since a null tag fails the unboxing
            // cast. Single fails the test when the menu built for this node offers the action zero
            // times or more than once.
            ToolStripItem item = tree.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => (ButtonAction)i.Tag == action);
            // OnItemClicked is protected, so it is reached by reflection. It raises ItemClicked as
            // a real click would, without the menu ever being shown.
            typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tree.ContextMenuStrip, new object[] { new ToolStripItemClickedEventArgs(item) });
        }

        private static IEnumerable<TreeNode> all(TreeView tree)
        {
            // The assertions below expect a parent before its children, depth first: Nightly,
            // Database backups, Shop, Processes, and so on.
            return tree.Nodes.Cast<TreeNode>().Descendants(n => n.Nodes.Cast<TreeNode>());
        }

        [Fact]
        public void StartLoadsTheConfigurationIntoTheTree()
        {
            string folder = ObjectsTests.TempFolder();
            MainFormController controller = start(string.Format(ObjectsTests.OneJobOfEveryKind, folder, 21));
            TreeView tree = controller.MainForm.JobTreeView;

            // Group nodes such as "Zip jobs" sit between the job and its elements, and the nodes
            // of files and actions follow their zip or FTP element.
            Assert.Equal(new[] { "Nightly", "Database backups", "Shop", "Processes", "Dump", "Zip jobs", "Zip", "File", "Folder", "FTP jobs", "Ftp", "Up", "Old" }, all(tree).Select(n => n.Text));
            Assert.Equal(new[] { "job_enabled", "database_save", "database", "cog", "cog_go", "compress", "folder_page_white", "page_white_zip", "folder", "drive_network", "package", "page_white_get", "page_white_delete" }, all(tree).Select(n => n.ImageKey));
            // Each node's image key has to be present in the tree's image list, not just set on
            // the node.
            Assert.All(all(tree).Select(n => n.ImageKey), key => Assert.True(tree.ImageList.Images.ContainsKey(key)));
            Assert.All(all(tree).Where(n => n.Nodes.Count > 0), n => Assert.True(n.IsExpanded));
            // After loading, the first job is selected and its element is what the property grid
            // shows.
            Assert.Same(tree.Nodes[0], tree.SelectedNode);
            Assert.Same(tree.Nodes[0].Tag, controller.MainForm.JobDetailProperties.SelectedObject);
            controller.MainForm.Close();
        }

        [Fact]
        public void AddEverythingSaveReloadAndRemove()
        {
            string folder = ObjectsTests.TempFolder();
            using (LoopbackServer ftp = LoopbackServer.Ftp(folder))
            {
                // The built GUI file is used as it stands, and it holds no job, as the next
                // assertion requires.
                MainFormController controller = start(File.ReadAllText(Path.Combine(bin, "fensarex.Backup.GUI.exe.config")));
                MainForm form = controller.MainForm;
                TreeView tree = form.JobTreeView;
                Assert.Empty(tree.Nodes);

                // A null node stands for a click on empty tree space, where AddJob adds a new root
                // job.
                contextMenu(controller, null, ButtonAction.AddJob);
                TreeNode job = tree.Nodes.Cast<TreeNode>().Single();
                tree.SelectedNode = job;
                BackupJobElement jobElement = (BackupJobElement)job.Tag;
                jobElement.Name = "Nightly";
                // Changing Name on the element renames its node without any other call.
                Assert.Equal("Nightly", job.Text);
                jobElement.SendResultMailTo = "admin@example.com";

                // The first action of each pair adds a group node under the job. The second is
                // clicked on job.LastNode, which is that new group, and adds one element to it.
                foreach (var step in new[] { new[] { ButtonAction.AddDBBackupJob, ButtonAction.AddDatabaseBackup }, new[] { ButtonAction.AddRunProcessJob, ButtonAction.AddProcess }, new[] { ButtonAction.AddZIPJob, ButtonAction.AddZIP }, new[] { ButtonAction.AddFTPJob, ButtonAction.AddFTP } })
                {
                    contextMenu(controller, job, step[0]);
                    contextMenu(controller, job.LastNode, step[1]);
                }

                // The job's groups are in the order they were added: index 2 is Zip jobs and index
                // 3 is FTP jobs.
                TreeNode zip = job.Nodes[2].Nodes[0], ftpJob = job.Nodes[3].Nodes[0];
                contextMenu(controller, zip, ButtonAction.AddZipFile);
                contextMenu(controller, zip, ButtonAction.AddZipFolder);
                contextMenu(controller, ftpJob, ButtonAction.AddFTPFileUpload);
                contextMenu(controller, ftpJob, ButtonAction.AddFTPDeleteAction);
                ((ZipJobElement)zip.Tag).TargetFolderAndFileName = Path.Combine(folder, "x.zip");
                ((FTPJobElement)ftpJob.Tag).FTPHost = "ftp://127.0.0.1:" + ftp.Port;
                ((FTPJobElement)ftpJob.Tag).RootFolder = ".";
                ((FTPJobElement)ftpJob.Tag).UserName = "backup";
                ((FTPJobElement)ftpJob.Tag).Password = "secret";
                // New elements are named "New n", counted within their own collection, so the
                // second zip entry and the second FTP action are each "New 2".
                string[] expected = { "Nightly", "Database backups", "New 1", "Processes", "New 1", "Zip jobs", "New 1", "New 1", "New 2", "FTP jobs", "New 1", "New 1", "New 2" };
                Assert.Equal(expected, all(tree).Select(n => n.Text));

                // A valid save opens exactly one modal dialog, which the default answer closes.
                // The tree is then rebuilt, so its tags are new objects even though the texts
                // match.
                Assert.Single(withDialogs(() => form.ButtonClick(form, ButtonAction.Save)));
                Assert.Equal(expected, all(tree).Select(n => n.Text));
                Assert.NotSame(jobElement, tree.Nodes[0].Tag);
                BackupJobElement saved = ((BackupConfiguration)ObjectsTests.Open(Path.Combine(bin, "fensarex.Backup.GUI.exe.config")).GetSection("backupConfiguration")).BackupJobsCollection["Nightly"];
                Assert.Equal("admin@example.com", saved.SendResultMailTo);
                // Both kinds of FTP action and both kinds of zip entry are saved, one of each.
                Assert.Equal(2, saved.FTPJobsCollection["New 1"].AddFileCollection.Count + saved.FTPJobsCollection["New 1"].DeleteFileCollection.Count);
                Assert.Equal(2, saved.ZipJobsCollection["New 1"].AddFileCollection.Count + saved.ZipJobsCollection["New 1"].AddFolderCollection.Count);

                // This removes the only process; the test expects the Processes group to go with
                // it and the selection to land on Zip jobs.
                contextMenu(controller, tree.Nodes[0].Nodes[1].Nodes[0], ButtonAction.Remove);
                Assert.Equal(@"Nightly\Zip jobs", tree.SelectedNode.FullPath);
                Assert.Empty(withDialogs(() => form.ButtonClick(form, ButtonAction.Save)));
                // Jobs are saved to fensarex.Backup.Jobs.config, where only an empty
                // runProcessJobs element may remain.
                Assert.DoesNotContain("runProcessJobs", File.ReadAllText(Path.Combine(bin, "fensarex.Backup.Jobs.config")).Replace("<runProcessJobs />", ""));
                form.Close();
            }
        }

        [Fact]
        public void InvalidSaveFillsTheErrorGridAndARowSelectsItsNode()
        {
            string folder = ObjectsTests.TempFolder();
            // A mail address is made invalid. The FTP element points at a port from
            // LoopbackServer.FreePort on which this test starts no server, so its connection check
            // cannot succeed.
            MainFormController controller = start(string.Format(ObjectsTests.OneJobOfEveryKind, folder, LoopbackServer.FreePort()).Replace("admin@example.com", "broken"));
            MainForm form = controller.MainForm;
            string before = File.ReadAllText(Path.Combine(bin, "fensarex.Backup.GUI.exe.config"));

            // An invalid save opens no dialog, fills the error grid instead, and leaves the file
            // unchanged.
            Assert.Empty(withDialogs(() => form.ButtonClick(form, ButtonAction.Save)));
            Assert.True(form.ErrorGridVisible);
            List<ValidationErrorItem> rows = form.ErrorItemsBindingSource.Cast<ValidationErrorItem>().ToList();
            Assert.Equal(new[] { "Nightly/SendResultMailTo/An address of the result mail is invalid.", "Ftp/FTPJobElement/The FTP server cannot be reached with this host, folder and login." },
                rows.Select(r => r.Element + "/" + r.Field + "/" + r.Message));
            Assert.Equal(before, File.ReadAllText(Path.Combine(bin, "fensarex.Backup.GUI.exe.config")));

            DataGridView grid = (DataGridView)form.Controls.Find("errorGrid", true).Single();
            // The grid's current cell is moved to row 1 before RowSelected is raised with that
            // row's item, as a real click on the row would.
            grid.CurrentCell = grid.Rows[1].Cells[0];
            form.ButtonClick(rows[1], ButtonAction.RowSelected);
            Assert.Equal(@"Nightly\FTP jobs\Ftp", form.JobTreeView.SelectedNode.FullPath);

            ((BackupJobElement)form.JobTreeView.Nodes[0].Tag).SendResultMailTo = "admin@example.com";
            // With the mail fixed, the next save reports only the FTP error.
            Assert.Empty(withDialogs(() => form.ButtonClick(form, ButtonAction.Save)));
            Assert.Equal("Ftp", form.ErrorItemsBindingSource.Cast<ValidationErrorItem>().Single().Element);
            form.Close();
        }

        [Fact]
        public void MailSettingsReachTheSavedFile()
        {
            MainFormController controller = start(File.ReadAllText(Path.Combine(bin, "fensarex.Backup.GUI.exe.config")));
            MainForm form = controller.MainForm;

            // Only the mail settings dialog is filled in and confirmed; any other dialog is
            // closed.
            List<Form> dialogs = withDialogs(() => form.ButtonClick(form, ButtonAction.SMTPSettings), dialog =>
            {
                if (dialog.Name != "MailSettingsForm")
                {
                    dialog.Close();
                    return;
                }

                dialog.Controls["fromTextBox"].Text = "backup@example.com";
                ((NumericUpDown)dialog.Controls["portUpDown"]).Value = 2525;
                ((Button)dialog.Controls["okButton"]).PerformClick();
            });

            Assert.Equal("MailSettingsForm", dialogs.Last().Name);
            var smtp = (System.Net.Configuration.SmtpSection)ObjectsTests.Open(Path.Combine(bin, "fensarex.Backup.GUI.exe.config")).GetSection("system.net/mailSettings/smtp");
            Assert.Equal("backup@example.com", smtp.From);
            // The host is not touched by the test, so it keeps its value of localhost.
            Assert.Equal("localhost", smtp.Network.Host);
            Assert.Equal(2525, smtp.Network.Port);
            form.Close();
        }

        [Fact]
        public void UnhandledErrorIsLoggedAndShown()
        {
            // handleException is private and static, so it is called through reflection.
            var handler = typeof(MainFormController).Assembly.GetType("fensarex.Backup.GUI.Program")
                .GetMethod("handleException", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            Assert.Single(withDialogs(() => handler.Invoke(null, new object[] { new InvalidOperationException("boom {0}") })));
            // The "{0}" in the message comes through literally, so the message is not used as a
            // format string. The entry is written at Critical level to the configured test log.
            Assert.Contains("[Critical] CRITICAL: boom {0}", HelperTests.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "tests.log")));
        }
    }
}
