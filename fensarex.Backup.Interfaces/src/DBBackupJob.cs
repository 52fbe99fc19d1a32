/*
 * Creates a SQL Server backup through SMO for one job element and hands back the generated file
 * path through an out parameter. RunJob checks the element's settings, makes sure the target
 * directory exists and builds a time-stamped file name. It then parses the connection string with
 * getConnectionString into the private ConnectionString struct and opens a SQL-authenticated
 * ServerConnection. Configuration and directory problems are thrown to the caller, while failures
 * from parsing onward are logged and returned as false; once the Server object exists it is
 * disconnected whatever the outcome.
 */
using System;
using System.IO;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using fensarex.Backup.Helper;
using fensarex.Backup.Helper.Extensions;
using fensarex.Backup.Objects;

namespace fensarex.Backup.Interfaces
{
    internal class DBBackupJob
    {
        /// <summary>
        /// The out value is assigned before the backup starts, so a caller gets the intended path
        /// even when RunJob returns false; when RunJob throws, no value reaches the caller.
        /// </summary>
        public static bool RunJob(DBBackupElement job, out string backupLocationAndFileName)
        {
            if (String.IsNullOrWhiteSpace(job.ConnectionString))
                throw new ArgumentException("ConnectionString is null or empty!");
            if (String.IsNullOrWhiteSpace(job.DatabaseName))
                throw new ArgumentException("DatabaseName is null or empty!");
            if (String.IsNullOrWhiteSpace(job.TargetDirectory))
                throw new ArgumentException("TargetDirectory is null or empby!");
            // The directory is created when missing, and any failure here is rethrown as
            // DirectoryNotFoundException carrying the original message and stack trace rather than
            // turned into a false result.
            try
            {
                if (!Directory.Exists(job.TargetDirectory))
                    Directory.CreateDirectory(job.TargetDirectory);
            }
            catch (Exception e)
            {
                throw new DirectoryNotFoundException(String.Format("Directory {0} not found: {1}\n{2}", job.TargetDirectory, e.Message, e.StackTrace));
            }

            //this is the name of the generated backup file
            backupLocationAndFileName = Path.Combine(job.TargetDirectory, String.Format("{0}_{1}.{2}",
                                                                                         job.DatabaseName,
                                                                                         DateTime.Now.ToString("yyyyMMdd_HHmm"),
                                                                                         job.Method == DBBackupElement.BackupMethod.Log ? "log" : "bak"));

            try
            {
                #region create the db connection

                // Example: "Data Source=srv;Initial Catalog=db;User Id=u;Password=p;" yields
                // instance srv, database db, user u and password p. The database backed up is this
                // Database value, while the file name above uses job.DatabaseName, so the two can
                // differ.
                var connectionString = getConnectionString(job.ConnectionString);

                // LoginSecure false selects SQL Server authentication with the parsed user and
                // password; StatementTimeout from the job bounds each statement, including the
                // backup command.
                var conn = new ServerConnection()
                               {
                                   ServerInstance = connectionString.InstanceName,
                                   LoginSecure = false,
                                   Login = connectionString.UserName,
                                   Password = connectionString.Password,
                                   DatabaseName = connectionString.Database,
                                   StatementTimeout = job.StatementTimeout
                               };

                #endregion

                Logging.WriteError("Creating backup of database {0}", connectionString.Database);
                var server = new Server(conn);
                try
                {
                    //connect
                    server.ConnectionContext.Connect();

                    //backup information
                    var backup = new Microsoft.SqlServer.Management.Smo.Backup()
                                     {
                                         Action = job.Method == DBBackupElement.BackupMethod.Log ? BackupActionType.Log : BackupActionType.Database,
                                         Database = connectionString.Database
                                     };
                    // When backupLocationAndFileName is rooted, as it is for an absolute
                    // TargetDirectory, Path.Combine discards the server backup directory and
                    // database name and the device is the generated file itself; for a relative
                    // TargetDirectory the file lands under the server's backup directory in a
                    // subfolder named after the database.
                    var path = Path.Combine(server.BackupDirectory, connectionString.Database, backupLocationAndFileName);

                    backup.Devices.Add(new BackupDeviceItem(path, DeviceType.File));
                    // The method appears by its enum name, so a log backup of a database named
                    // Sales is described as "Sales Database Log-Backup".
                    backup.MediaDescription = String.Format("{0} Database {1}-Backup", job.DatabaseName, job.Method);

                    //incremental - adds the modfiied pages only, not the full database
                    if (job.Method == DBBackupElement.BackupMethod.Incremental)
                        backup.Incremental = true;

                    // A log backup truncates the inactive part of the transaction log after it is
                    // written.
                    if (job.Method == DBBackupElement.BackupMethod.Log)
                        backup.LogTruncation = BackupTruncateLogType.Truncate;

                    // SqlBackup runs synchronously and blocks until the server has written the
                    // backup or an exception is thrown.
                    backup.SqlBackup(server);

                    return true;
                }
                catch (Exception e)
                {
                    Logging.WriteError("Error while backup Database: {0}\n{1}", e.Message, e.StackTrace);
                    return false;
                }
                finally
                {
                    //disconnect
                    try
                    {
                        // A failing disconnect is only logged, so it cannot replace the result of
                        // the backup.
                        server.ConnectionContext.Disconnect();
                    }
                    catch (Exception e)
                    {
                        Logging.WriteError("Error while disconnect: {0}\n{1}", e.Message, e.StackTrace);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached for failures before the inner try, such as an exception while building
                // the connection; these return false instead of throwing.
                Logging.WriteError("while executing db backup job: {0}\n{1}", e.Message, e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Only the exact key order Data Source, Initial Catalog, User Id, Password matches, and
        /// the string must end with a semicolon. The first three groups are greedy, so a value
        /// containing ";Initial Catalog=" would split in the wrong place; the password ends at the
        /// next semicolon, so settings after it stay out of it. When nothing matches, a struct
        /// with all-null fields is returned.
        /// </summary>
        private static ConnectionString getConnectionString(String value)
        {
            var result = new ConnectionString();
            var regex = new System.Text.RegularExpressions.Regex(@"Data Source=(?<server>.*);Initial Catalog=(?<database>.*);User Id=(?<userName>.*);Password=(?<password>.*?);", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var matches = regex.Matches(value);
            if (matches.Count > 0)
            {
                result.InstanceName = matches[0].Groups["server"].Value;
                result.Database = matches[0].Groups["database"].Value;
                result.UserName = matches[0].Groups["userName"].Value;
                result.Password = matches[0].Groups["password"].Value;
            }
            return result;
        }

        private struct ConnectionString
        {
            public string InstanceName { get; set; }
            public string Database { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
        }
    }
}
