namespace fensarex.Backup.Objects
{
    using System.ComponentModel;
    using System.Configuration;

    /// <summary>
    /// Base <see cref="CustomConfigurationElementCollection"/> of all collections: an add-remove-clear
    /// map of <see cref="CustomConfigurationElement"/> keyed by Name
    /// </summary>
    public abstract class CustomConfigurationElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Hide the collection type, it is always an add-remove-clear map
        /// </summary>
        [Browsable(false)]
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        /// <summary>
        /// Reports a change always, so a save writes the collection whole: Mono drops a collection
        /// that reports none, and with it the section that holds it.
        /// </summary>
        /// <returns>Always true</returns>
        protected override bool IsModified()
        {
            return true;
        }

        /// <summary>
        /// Adds the specified element to the collection, a duplicate key is not reported as an error.
        /// </summary>
        /// <param name="element">The element.</param>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd(element, false);
        }

        /// <summary>
        /// Gets the element key for a specified configuration element: its Name.
        /// </summary>
        /// <param name="element">The <see cref="ConfigurationElement"/> to return the key for.</param>
        /// <returns>The Name of the element.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((CustomConfigurationElement)element).Name;
        }
    }

    /// <summary>
    /// Typed <see cref="CustomConfigurationElementCollection"/> of <typeparamref name="T"/> elements
    /// </summary>
    /// <typeparam name="T">Type of the elements</typeparam>
    public abstract class CustomConfigurationElementCollection<T> : CustomConfigurationElementCollection
        where T : CustomConfigurationElement, new()
    {
        /// <summary>
        /// Get element with key <paramref name="name"/>
        /// </summary>
        /// <param name="name">Key to search for</param>
        /// <returns>Found element</returns>
        public new T this[string name]
        {
            get { return BaseGet(name) as T; }
        }

        /// <summary>
        /// Adds the specified element to the collection.
        /// </summary>
        /// <param name="element">The element to add.</param>
        public void Add(T element)
        {
            BaseAdd(element);
        }

        /// <summary>
        /// Removes the specified element from the collection if it exists.
        /// </summary>
        /// <param name="element">The element to remove.</param>
        public void Remove(T element)
        {
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(element.Name);
            }
        }

        /// <summary>
        /// Creates a new element of type <typeparamref name="T"/>.
        /// </summary>
        /// <returns>A new element.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }
    }
}
