namespace fensarex.Backup.Objects
{
    using System;
    using System.Configuration;
    using fensarex.Backup.Objects.Helper;

    /// <summary>
    /// Section <see cref="BackupJobSection"/> of backup jobs
    /// </summary>
    [ConfigurationCollection(typeof(BackupJobElement))]
    public class BackupJobSection : CustomConfigurationElementCollection<BackupJobElement>
    {
    }

    /// <summary>
    /// Element <see cref="BackupJobElement"/> of a backup job and its steps
    /// </summary>
    public class BackupJobElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets whether the job runs
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// Gets or sets the start time, HH:mm
        /// </summary>
        [ConfigurationProperty("startJobAt")]
        public string StartJobAt
        {
            get { return (string)this["startJobAt"]; }
            set { this["startJobAt"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the job writes its own log file and attaches it to the result mail
        /// </summary>
        [ConfigurationProperty("attachLogFile")]
        public bool AttachLogFile
        {
            get { return (bool)this["attachLogFile"]; }
            set { this["attachLogFile"] = value; }
        }

        /// <summary>
        /// Gets or sets whether a failed step is logged and the job goes on
        /// </summary>
        [ConfigurationProperty("continueOnError")]
        public bool ContinueOnError
        {
            get { return (bool)this["continueOnError"]; }
            set { this["continueOnError"] = value; }
        }

        /// <summary>
        /// Gets or sets the addresses of the result mail, comma separated
        /// </summary>
        [ConfigurationProperty("sendResultMailTo")]
        [EMailAddressValidator]
        public string SendResultMailTo
        {
            get { return (string)this["sendResultMailTo"]; }
            set { this["sendResultMailTo"] = value; }
        }

        /// <summary>
        /// Gets or sets the database backups
        /// </summary>
        [ConfigurationProperty("dbBackupJobs")]
        public DBBackupSection DBBackupJobsCollection
        {
            get { return (DBBackupSection)this["dbBackupJobs"]; }
            set { this["dbBackupJobs"] = value; }
        }

        /// <summary>
        /// Gets or sets the processes
        /// </summary>
        [ConfigurationProperty("runProcessJobs")]
        public RunProcessSection RunProcessJobsCollection
        {
            get { return (RunProcessSection)this["runProcessJobs"]; }
            set { this["runProcessJobs"] = value; }
        }

        /// <summary>
        /// Gets or sets the zip jobs
        /// </summary>
        [ConfigurationProperty("zipJobs")]
        public ZipJobSection ZipJobsCollection
        {
            get { return (ZipJobSection)this["zipJobs"]; }
            set { this["zipJobs"] = value; }
        }

        /// <summary>
        /// Gets or sets the FTP jobs
        /// </summary>
        [ConfigurationProperty("ftpJobs")]
        public FTPJobSection FTPJobsCollection
        {
            get { return (FTPJobSection)this["ftpJobs"]; }
            set { this["ftpJobs"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the last run finished all of its steps
        /// </summary>
        public bool Successfull { get; set; }

        /// <summary>
        /// Gets or sets the start of the last run
        /// </summary>
        public TimeSpan TimeStart { get; set; }

        /// <summary>
        /// Gets or sets the end of the last run
        /// </summary>
        public TimeSpan TimeEnd { get; set; }

        /// <summary>
        /// Gets the seconds between <see cref="TimeStart"/> and <see cref="TimeEnd"/>
        /// </summary>
        public double TimeForExecution
        {
            get { return (TimeEnd - TimeStart).TotalSeconds; }
        }

        /// <summary>
        /// Gets or sets the log file of the last run
        /// </summary>
        public string LogFilePath { get; set; }
    }
}
