namespace fensarex.Backup.Objects
{
    using System.Configuration;
    using fensarex.Backup.Objects.Helper;

    /// <summary>
    /// Section <see cref="ZipJobSection"/> of zip jobs
    /// </summary>
    [ConfigurationCollection(typeof(ZipJobElement))]
    public class ZipJobSection : CustomConfigurationElementCollection<ZipJobElement>
    {
    }

    /// <summary>
    /// Element <see cref="ZipJobElement"/> of a zip job
    /// </summary>
    public class ZipJobElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the zip file to write, tokens {ServerName}, {Date} and {Time} are replaced
        /// </summary>
        [ConfigurationProperty("targetFolderAndFileName")]
        [DirectoryExistsValidator]
        public string TargetFolderAndFileName
        {
            get { return (string)this["targetFolderAndFileName"]; }
            set { this["targetFolderAndFileName"] = value; }
        }

        /// <summary>
        /// Gets the files to add
        /// </summary>
        [ConfigurationProperty("files")]
        public ZipAddFileSection AddFileCollection
        {
            get { return (ZipAddFileSection)this["files"]; }
        }

        /// <summary>
        /// Gets the folders to add
        /// </summary>
        [ConfigurationProperty("folders")]
        public ZipAddFolderSection AddFolderCollection
        {
            get { return (ZipAddFolderSection)this["folders"]; }
        }
    }

    /// <summary>
    /// Section <see cref="ZipAddFileSection"/> of files for zip job
    /// </summary>
    [ConfigurationCollection(typeof(ZipAddFileElement))]
    public class ZipAddFileSection : CustomConfigurationElementCollection<ZipAddFileElement>
    {
    }

    /// <summary>
    /// Base <see cref="ZipAddElement"/> of a file or a folder to add to a zip
    /// </summary>
    public abstract class ZipAddElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the file or folder; in a file, tokens {ServerName}, {Date} and {Time} are replaced
        /// </summary>
        [ConfigurationProperty("source")]
        public string Source
        {
            get { return (string)this["source"]; }
            set { this["source"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the file, or the files of the folder, are deleted after the zip was written
        /// </summary>
        [ConfigurationProperty("delete")]
        public bool Delete
        {
            get { return (bool)this["delete"]; }
            set { this["delete"] = value; }
        }
    }

    /// <summary>
    /// Element <see cref="ZipAddFileElement"/> of a file to add to a zip
    /// </summary>
    public class ZipAddFileElement : ZipAddElement
    {
    }

    /// <summary>
    /// Element <see cref="ZipAddFolderElement"/> of a folder to add to a zip
    /// </summary>
    public class ZipAddFolderElement : ZipAddElement
    {
    }
}
