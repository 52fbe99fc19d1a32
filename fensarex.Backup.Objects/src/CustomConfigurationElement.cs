namespace fensarex.Backup.Objects
{
    using System.ComponentModel;
    using System.Configuration;

    /// <summary>
    /// Base <see cref="CustomConfigurationElement"/> of all configuration elements, keyed by name
    /// </summary>
    public abstract class CustomConfigurationElement : ConfigurationElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when <see cref="Name"/> changes, so a view showing the name can follow it
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the name, the key of the element in its collection
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set
            {
                this["name"] = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
    }
}
