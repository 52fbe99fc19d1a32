/*
 * Builds WinForms tree branches from the job collections of a BackupJobElement. Each Load method
 * creates a category node tagged with the whole collection and adds one child per job, tagged with
 * that job's element. FTP and zip jobs get a third level for their file and folder entries. Every
 * node is made by CreateTreeNode, so its Tag always holds the configuration object it shows.
 */
using System.Windows.Forms;
using fensarex.Backup.Objects;
using fensarex.Backup.GUI.Properties;

namespace fensarex.Backup.GUI.Helper
{
    internal static class JobLoadExtension
    {
        public static TreeNode LoadDBBackupJobs(this BackupJobElement backupJob)
        {
            // The category node's Tag is the collection, not an element, so a handler can tell a
            // category node from a job node by the Tag's type.
            TreeNode parent = CreateTreeNode(Resources.NodeDBBackupJobs, "database_save", backupJob.DBBackupJobsCollection);

            foreach (DBBackupElement job in backupJob.DBBackupJobsCollection)
            {
                parent.Nodes.Add(CreateTreeNode(job.Name, "database", job));
            }

            return parent;
        }

        /// <summary>
        /// Written as a string extension so a label can create its own node. ImageKey and
        /// SelectedImageKey get the same key, so the icon stays the same when the node is selected.
        /// The node is returned detached, and the caller must add it.
        /// </summary>
        public static TreeNode CreateTreeNode(this string text, string imageKey, object tag)
        {
            return new TreeNode(text) { ImageKey = imageKey, SelectedImageKey = imageKey, Tag = tag };
        }

        public static TreeNode LoadFTPJobs(this BackupJobElement backupJob)
        {
            TreeNode parent = CreateTreeNode(Resources.NodeFTPJobs, "drive_network", backupJob.FTPJobsCollection);

            foreach (FTPJobElement job in backupJob.FTPJobsCollection)
            {
                // The job node is filled before it is attached. All add entries come first, then
                // all delete entries, whatever the order in the configuration.
                TreeNode jobNode = CreateTreeNode(job.Name, "package", job);
                foreach (FTPAddElement add in job.AddFileCollection)
                {
                    jobNode.Nodes.Add(CreateTreeNode(add.Name, "page_white_get", add));
                }

                foreach (FTPDeleteElement delete in job.DeleteFileCollection)
                {
                    jobNode.Nodes.Add(CreateTreeNode(delete.Name, "page_white_delete", delete));
                }
                // A job with no add or delete entries is still added, as a childless node.
                parent.Nodes.Add(jobNode);
            }
            return parent;
        }

        public static TreeNode LoadRunProcessJobs(this BackupJobElement backupJob)
        {
            // The layout matches LoadDBBackupJobs: a category node tagged with the collection and
            // one flat child per job.
            TreeNode parent = CreateTreeNode(Resources.NodeRunProcessJobs, "cog", backupJob.RunProcessJobsCollection);

            foreach (RunProcessElement job in backupJob.RunProcessJobsCollection)
            {
                parent.Nodes.Add(CreateTreeNode(job.Name, "cog_go", job));
            }

            return parent;
        }

        public static TreeNode LoadZipJobs(this BackupJobElement backupJob)
        {
            TreeNode parent = CreateTreeNode(Resources.NodeZipJobs, "compress", backupJob.ZipJobsCollection);

            foreach (ZipJobElement job in backupJob.ZipJobsCollection)
            {
                // The layout mirrors LoadFTPJobs: file entries first, then folder entries.
                TreeNode jobNode = CreateTreeNode(job.Name, "folder_page_white", job);
                foreach (ZipAddFileElement add in job.AddFileCollection)
                {
                    jobNode.Nodes.Add(CreateTreeNode(add.Name, "page_white_zip", add));
                }

                foreach (ZipAddFolderElement addFolder in job.AddFolderCollection)
                {
                    jobNode.Nodes.Add(CreateTreeNode(addFolder.Name, "folder", addFolder));
                }
                // An empty collection still gives a category node with no children.
                parent.Nodes.Add(jobNode);
            }
            return parent;
        }
    }
}
