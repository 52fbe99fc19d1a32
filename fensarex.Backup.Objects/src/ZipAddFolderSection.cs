namespace fensarex.Backup.Objects
{
    using System.Configuration;
    using System.ComponentModel;

    /// <summary>
    /// Section <see cref="ZipAddFolderSection"/> of folders for zip job
    /// </summary>
    [ConfigurationCollection(typeof(ZipAddFolderElement), AddItemName = "addFolder", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ZipAddFolderSection : CustomConfigurationElementCollection
    {
        /// <summary>
        /// Hide the collection type, it is always an add-remove-clear map
        /// </summary>
        [Browsable(false)]
        public override ConfigurationElementCollectionType CollectionType
        {
            // The advertised type differs from the BasicMap named in the attribute; the element
            // names used when saving follow this value.
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        /// <summary>
        /// Get or set element at position <paramref name="index"/>
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Found <see cref="ZipAddFolderElement"/> element</returns>
        public ZipAddFolderElement this[int index]
        {
            get { return BaseGet(index) as ZipAddFolderElement; }
            set
            {
                // An existing element at the index is removed first so the new one takes its place
                // instead of shifting the others down.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                // When nothing sits at the index, the value is inserted there.
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Get element with key <paramref name="name"/>
        /// </summary>
        /// <param name="name">Key to search for</param>
        /// <returns>Found <see cref="ZipAddFolderElement"/> element</returns>
        public new ZipAddFolderElement this[string name]
        {
            get { return BaseGet(name) as ZipAddFolderElement; }
        }

        /// <summary>
        /// Adds the specified element to the collection.
        /// </summary>
        /// <param name="folderElement">The <see cref="ZipAddFolderElement"/> to add.</param>
        public void Add(ZipAddFolderElement folderElement)
        {
            BaseAdd(folderElement);
        }

        /// <summary>
        /// Removes all items from the collection. 
        /// </summary>
        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// Indicates the index of the element in the collection if it exists.
        /// </summary>
        /// <param name="folderElement">The <see cref="ZipAddFolderElement"/> to check for.</param>
        /// <returns>The index of the element, or -1 if it does not exist.</returns>
        public int IndexOf(ZipAddFolderElement folderElement)
        {
            return BaseIndexOf(folderElement);
        }
        
        /// <summary>
        /// Removes the specified element from the collection if it exists.
        /// </summary>
        /// <param name="folderElement">The <see cref="ZipAddFolderElement"/> to remove.</param>
        public void Remove(ZipAddFolderElement folderElement)
        {
            // Removal goes by the element's Name, so an element not in the collection by reference
            // is ignored even if another has the same name.
            if (BaseIndexOf(folderElement) >= 0)
            {
                BaseRemove(folderElement.Name);
            }
        }

        /// <summary>
        /// Removes the <see cref="ZipAddFolderElement"/> with the specified key from the collection.
        /// </summary>
        /// <param name="name">The key of the element to remove.</param>
        public new void Remove(string name)
        {
            BaseRemove(name);
        }

        /// <summary>
        /// Removes the <see cref="ZipAddFolderElement"/> at the specified index, from the collection.
        /// </summary>
        /// <param name="index">The index of the <see cref="ZipAddFolderElement"/> to remove.</param>
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        /// <summary>
        /// Adds the specified element to the collection.
        /// </summary>
        /// <param name="element">The element.</param>
        protected override void BaseAdd(ConfigurationElement element)
        {
            // The false argument means a duplicate key is not reported as an error.
            BaseAdd(element, false);
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="ConfigurationElement"/>.
        /// </summary>
        /// <returns>A new <see cref="ConfigurationElement"/>.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ZipAddFolderElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="ConfigurationElement"/> to return the key for.</param>
        /// <returns>A <see cref="object"/> that acts as the key for the specified <see cref="ConfigurationElement"/>.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Elements are keyed by Name, so two folders with the same name cannot both be held.
            return ((ZipAddFolderElement)element).Name;
        }
    }
}
