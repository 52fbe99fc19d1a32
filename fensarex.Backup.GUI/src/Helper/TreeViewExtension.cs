/*
 * Extension methods that rebuild a WinForms ContextMenuStrip to match the configuration object
 * stored in a tree node's Tag, and fill a TreeView's image list from bitmap resources. Every menu
 * item is built by one helper and carries a ButtonAction value in its Tag, so a click handler can
 * tell the actions apart without comparing captions. Both menu builders clear the strip first,
 * which lets one strip be reused across clicks.
 */
using System.Linq;
using System.Windows.Forms;

using fensarex.Backup.GUI.Enumerations;
using fensarex.Backup.GUI.Properties;
using fensarex.Backup.Objects;

namespace fensarex.Backup.GUI.Helper
{
	internal static class TreeViewExtension
	{
		#region ContextMenu
		/// <summary>
		/// Builds the menu for the tree itself rather than a node, so the only entry is the
		/// add-backup-job item.
		/// </summary>
		public static void CreateContextMenu(this TreeView source, ContextMenuStrip contextMenu)
		{
			contextMenu.Items.Clear();

			contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddBackupJob, ButtonAction.AddJob));
		}

		public static void CreateContextMenu(this TreeNodeMouseClickEventArgs source, ContextMenuStrip contextMenu)
		{
			// Only a right click rebuilds the menu; any other button leaves the previous items in
			// place.
			if (source.Button != MouseButtons.Right)
				return;

			contextMenu.Items.Clear();

			bool generateRemoveMenu = false;

			#region Section
			// Section nodes hold configuration collections and get one add entry for each section
			// type they match; this branch never enables Remove.
			if (source.Node.Tag is System.Configuration.ConfigurationElementCollection)
			{
				var dbBackupSection = source.Node.Tag as DBBackupSection;
				if (dbBackupSection != null)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddDatabaseBackup, ButtonAction.AddDatabaseBackup));
				}

				var runProcessSection = source.Node.Tag as RunProcessSection;
				if (runProcessSection != null)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddProcess, ButtonAction.AddProcess));
				}

				var ftpJobSection = source.Node.Tag as FTPJobSection;
				if (ftpJobSection != null)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddFTP, ButtonAction.AddFTP));
				}

				var zipJobSection = source.Node.Tag as ZipJobSection;
				if (zipJobSection != null)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddZIP, ButtonAction.AddZIP));
				}

				generateRemoveMenu = false;
			}
			#endregion

			#region BackupJobElement
			var backupJobElem = source.Node.Tag as BackupJobElement;
			if (backupJobElem != null)
			{
				// Each group entry is offered only while no child node has that group's resource
				// caption, so a job can hold each group at most once.
				if (source.Node.Nodes.Cast<TreeNode>().Where(t => t.Text == Resources.NodeDBBackupJobs).Count() <= 0)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddBackupJob, ButtonAction.AddDBBackupJob));
				}

				if (source.Node.Nodes.Cast<TreeNode>().Where(t => t.Text == Resources.NodeRunProcessJobs).Count() <= 0)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddRunProcessJob, ButtonAction.AddRunProcessJob));
				}

				if (source.Node.Nodes.Cast<TreeNode>().Where(t => t.Text == Resources.NodeZipJobs).Count() <= 0)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddZIPJob, ButtonAction.AddZIPJob));
				}

				if (source.Node.Nodes.Cast<TreeNode>().Where(t => t.Text == Resources.NodeFTPJobs).Count() <= 0)
				{
					contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddFTPJob, ButtonAction.AddFTPJob));
				}

				// GetNodeCount(true) counts all descendants, so only an empty job can be removed;
				// a job holding just an empty DB backup group still gets no Remove.
				if (source.Node.GetNodeCount(true) <= 0)
					generateRemoveMenu = true;
			}

			if (source.Node.Tag is DBBackupElement)
			{
				generateRemoveMenu = true;
			}

			if (source.Node.Tag is RunProcessElement)
			{
				generateRemoveMenu = true;
			}

			// Unlike backup jobs, FTP and zip job elements offer Remove even when they have child
			// entries.
			var ftpJobElem = source.Node.Tag as FTPJobElement;
			if (ftpJobElem != null)
			{
				contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddFileUpload, ButtonAction.AddFTPFileUpload));
				contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddDeleteAction, ButtonAction.AddFTPDeleteAction));

				generateRemoveMenu = true;
			}

			if (source.Node.Tag is FTPAddElement || source.Node.Tag is FTPDeleteElement)
			{
				generateRemoveMenu = true;
			}


			var zipJobElem = source.Node.Tag as ZipJobElement;
			if (zipJobElem != null)
			{
				contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddFile, ButtonAction.AddZipFile));
				contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemAddFolder, ButtonAction.AddZipFolder));

				generateRemoveMenu = true;
			}

			if (source.Node.Tag is ZipAddFileElement || source.Node.Tag is ZipAddFolderElement)
			{
				generateRemoveMenu = true;
			}
			#endregion

			#region Remove
			// Remove is added after all other entries, so it always appears at the bottom of the
			// menu.
			if (generateRemoveMenu)
			{
				contextMenu.Items.Add(createContextMenuItem(Resources.ContextMenuItemRemove, ButtonAction.Remove));
			}
			#endregion
		}
		#endregion

		#region Images
		public static void LoadImages(this TreeView source)
		{
			// A fresh ImageList replaces any existing one, so repeated calls do not keep earlier
			// images.
			source.ImageList = new ImageList();

			// Reads the resource set for the current culture, creating it if needed and falling
			// back to parent cultures, and keeps only entries whose value type is exactly Bitmap.
			var resources = Resources.ResourceManager
				.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentCulture, true, true)
				.Cast<System.Collections.DictionaryEntry>()
				.ToList()
				.Where(r => r.Value.GetType().Equals(typeof(System.Drawing.Bitmap)));

			foreach (var res in resources)
			{
				// Each image is keyed by its resource name, so nodes can refer to it by that name
				// through ImageKey.
				source.ImageList.Images.Add(res.Key.ToString(), res.Value as System.Drawing.Image);
			}
		} 
		#endregion

		/// <summary>
		/// imageKey defaults to null, which leaves the item without an image.
		/// </summary>
		private static ToolStripMenuItem createContextMenuItem(string text, object tag, string imageKey = null)
		{
			return new ToolStripMenuItem(text) { Tag = tag, ImageKey = imageKey };
		}
	}
}
