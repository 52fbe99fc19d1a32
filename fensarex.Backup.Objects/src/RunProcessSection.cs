namespace fensarex.Backup.Objects
{
    using System.Configuration;

    /// <summary>
    /// Section <see cref="RunProcessSection"/> of processes to run
    /// </summary>
    [ConfigurationCollection(typeof(RunProcessElement))]
    public class RunProcessSection : CustomConfigurationElementCollection<RunProcessElement>
    {
    }

    /// <summary>
    /// Element <see cref="RunProcessElement"/> of a process to run
    /// </summary>
    public class RunProcessElement : CustomConfigurationElement
    {
        /// <summary>
        /// Gets or sets the program to run
        /// </summary>
        [ConfigurationProperty("fileName")]
        public string FileName
        {
            get { return (string)this["fileName"]; }
            set { this["fileName"] = value; }
        }

        /// <summary>
        /// Gets or sets the arguments of the program
        /// </summary>
        [ConfigurationProperty("arguments")]
        public string Arguments
        {
            get { return (string)this["arguments"]; }
            set { this["arguments"] = value; }
        }

        /// <summary>
        /// Gets or sets the seconds to wait after the program has exited
        /// </summary>
        [ConfigurationProperty("waitSecondsToComplete")]
        public int WaitSecondsToComplete
        {
            get { return (int)this["waitSecondsToComplete"]; }
            set { this["waitSecondsToComplete"] = value; }
        }
    }
}
