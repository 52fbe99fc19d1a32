namespace fensarex.Backup.Objects
{
    using System.Configuration;

    /// <summary>
    /// Section <see cref="DBBackupSection"/> of database backups
    /// </summary>
    [ConfigurationCollection(typeof(DBBackupElement))]
    public class DBBackupSection : CustomConfigurationElementCollection<DBBackupElement>
    {
    }

    /// <summary>
    /// Element <see cref="DBBackupElement"/> of a database backup
    /// </summary>
    public class DBBackupElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the connection string (Data Source=...;Initial Catalog=...;User Id=...;Password=...;)
        /// </summary>
        [ConfigurationProperty("connectionString")]
        public string ConnectionString
        {
            get { return (string)this["connectionString"]; }
            set { this["connectionString"] = value; }
        }

        /// <summary>
        /// Gets or sets the database name, used in the backup file name
        /// </summary>
        [ConfigurationProperty("databaseName")]
        public string DatabaseName
        {
            get { return (string)this["databaseName"]; }
            set { this["databaseName"] = value; }
        }

        /// <summary>
        /// Gets or sets the folder of the backup file
        /// </summary>
        [ConfigurationProperty("targetDirectory")]
        public string TargetDirectory
        {
            get { return (string)this["targetDirectory"]; }
            set { this["targetDirectory"] = value; }
        }

        /// <summary>
        /// Gets or sets the backup method
        /// </summary>
        [ConfigurationProperty("method")]
        public BackupMethod Method
        {
            get { return (BackupMethod)this["method"]; }
            set { this["method"] = value; }
        }

        /// <summary>
        /// Gets or sets the statement timeout in seconds
        /// </summary>
        [ConfigurationProperty("statementTimeout")]
        public int StatementTimeout
        {
            get { return (int)this["statementTimeout"]; }
            set { this["statementTimeout"] = value; }
        }

        /// <summary>
        /// Backup methods
        /// </summary>
        public enum BackupMethod
        {
            Full,
            Incremental,
            Log
        }
    }
}
