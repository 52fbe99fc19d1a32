namespace fensarex.Backup.Objects
{
    using System.Configuration;
    using fensarex.Backup.Objects.Helper;

    /// <summary>
    /// Section <see cref="FTPJobSection"/> of FTP jobs
    /// </summary>
    [ConfigurationCollection(typeof(FTPJobElement))]
    public class FTPJobSection : CustomConfigurationElementCollection<FTPJobElement>
    {
    }

    /// <summary>
    /// Element <see cref="FTPJobElement"/> of an FTP job
    /// </summary>
    [FTPConnectionValidator]
    public class FTPJobElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the host, as ftp://host:port
        /// </summary>
        [ConfigurationProperty("ftpHost")]
        public string FTPHost
        {
            get { return (string)this["ftpHost"]; }
            set { this["ftpHost"] = value; }
        }

        /// <summary>
        /// Gets or sets the folder on the host
        /// </summary>
        [ConfigurationProperty("rootFolder")]
        public string RootFolder
        {
            get { return (string)this["rootFolder"]; }
            set { this["rootFolder"] = value; }
        }

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        [ConfigurationProperty("userName")]
        public string UserName
        {
            get { return (string)this["userName"]; }
            set { this["userName"] = value; }
        }

        /// <summary>
        /// Gets or sets the password
        /// </summary>
        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        /// <summary>
        /// Gets the files to upload
        /// </summary>
        [ConfigurationProperty("addFiles")]
        public FTPAddSection AddFileCollection
        {
            get { return (FTPAddSection)this["addFiles"]; }
        }

        /// <summary>
        /// Gets the files to delete
        /// </summary>
        [ConfigurationProperty("deleteFiles")]
        public FTPDeleteSection DeleteFileCollection
        {
            get { return (FTPDeleteSection)this["deleteFiles"]; }
        }
    }

    /// <summary>
    /// Section <see cref="FTPAddSection"/> of files to upload
    /// </summary>
    [ConfigurationCollection(typeof(FTPAddElement))]
    public class FTPAddSection : CustomConfigurationElementCollection<FTPAddElement>
    {
    }

    /// <summary>
    /// Element <see cref="FTPAddElement"/> of a file to upload
    /// </summary>
    public class FTPAddElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the local file, tokens are replaced
        /// </summary>
        [ConfigurationProperty("sourceFileName")]
        public string SourceFileName
        {
            get { return (string)this["sourceFileName"]; }
            set { this["sourceFileName"] = value; }
        }

        /// <summary>
        /// Gets or sets the file name on the host, tokens are replaced
        /// </summary>
        [ConfigurationProperty("targetFileName")]
        public string TargetFileName
        {
            get { return (string)this["targetFileName"]; }
            set { this["targetFileName"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the local file is deleted after the upload
        /// </summary>
        [ConfigurationProperty("deleteSourceAfterProcessing")]
        public bool DeleteSourceAfterProcessing
        {
            get { return (bool)this["deleteSourceAfterProcessing"]; }
            set { this["deleteSourceAfterProcessing"] = value; }
        }
    }

    /// <summary>
    /// Section <see cref="FTPDeleteSection"/> of files to delete
    /// </summary>
    [ConfigurationCollection(typeof(FTPDeleteElement))]
    public class FTPDeleteSection : CustomConfigurationElementCollection<FTPDeleteElement>
    {
    }

    /// <summary>
    /// Element <see cref="FTPDeleteElement"/> of files to delete on the host: one by name, or those older than some days
    /// </summary>
    public class FTPDeleteElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the file name on the host, tokens are replaced
        /// </summary>
        [ConfigurationProperty("targetFileName")]
        public string TargetFileName
        {
            get { return (string)this["targetFileName"]; }
            set { this["targetFileName"] = value; }
        }

        /// <summary>
        /// Gets or sets the age in days of the files to delete; negative is not set
        /// </summary>
        [ConfigurationProperty("olderThanXDays", DefaultValue = -1)]
        public int OlderThanXDays
        {
            get { return (int)this["olderThanXDays"]; }
            set { this["olderThanXDays"] = value; }
        }

        /// <summary>
        /// Gets or sets the wildcard pattern (* and ?) of the files to delete by age
        /// </summary>
        [ConfigurationProperty("searchPattern")]
        public string SearchPattern
        {
            get { return (string)this["searchPattern"]; }
            set { this["searchPattern"] = value; }
        }
    }
}
