// Stand-in for SQL Server Management Objects (SMO) and a SQL Server, which cannot run here: only the
// members that DBBackupJob calls. It acts as a server whose instance name is a folder and whose
// databases are the files <database>.mdf in that folder, with their transaction logs in
// <database>_log.ldf; a database backup copies the first file's bytes, a log backup the second's.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public string ServerInstance { get; set; }

        public bool LoginSecure { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string DatabaseName { get; set; }

        public int StatementTimeout { get; set; }

        internal bool IsOpen { get; private set; }

        /// <summary>
        /// Fails when the instance folder does not exist.
        /// </summary>
        public void Connect()
        {
            if (!Directory.Exists(ServerInstance))
            {
                throw new InvalidOperationException(string.Format("Failed to connect to server {0}.", ServerInstance));
            }

            IsOpen = true;
        }

        public void Disconnect()
        {
            IsOpen = false;
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    public enum BackupActionType
    {
        Database,
        Log
    }

    public enum BackupTruncateLogType
    {
        Truncate
    }

    public enum DeviceType
    {
        File
    }

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; private set; }

        /// <summary>
        /// The folder Backup under the instance folder.
        /// </summary>
        public string BackupDirectory
        {
            get { return Path.Combine(ConnectionContext.ServerInstance, "Backup"); }
        }
    }

    public class BackupDeviceItem
    {
        public BackupDeviceItem(string name, DeviceType deviceType)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Backup
    {
        public Backup()
        {
            Devices = new List<BackupDeviceItem>();
        }

        public BackupActionType Action { get; set; }

        public string Database { get; set; }

        public List<BackupDeviceItem> Devices { get; private set; }

        public string MediaDescription { get; set; }

        public bool Incremental { get; set; }

        public BackupTruncateLogType LogTruncation { get; set; }

        /// <summary>
        /// Writes the bytes of the database file, or for a log backup of its log file, to each
        /// device's file.
        /// </summary>
        public void SqlBackup(Server srv)
        {
            if (!srv.ConnectionContext.IsOpen)
            {
                throw new InvalidOperationException("The connection is not open.");
            }

            string databaseFile = Path.Combine(srv.ConnectionContext.ServerInstance, Database + (Action == BackupActionType.Log ? "_log.ldf" : ".mdf"));
            if (!File.Exists(databaseFile))
            {
                throw new InvalidOperationException(string.Format("Backup failed for Server '{0}': database '{1}' does not exist.", srv.ConnectionContext.ServerInstance, Database));
            }

            foreach (BackupDeviceItem device in Devices)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(device.Name));
                File.Copy(databaseFile, device.Name, true);
            }
        }
    }
}
