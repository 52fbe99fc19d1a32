/*
 * Reads the "backupConfiguration" section of the running program's configuration and checks it.
 * Validate starts at the job collection and descends through every collection-typed property of
 * each element. It asks the validation library for the results of each element. Each element with
 * failing results becomes one ValidationError. If any were gathered, a single ValidationException
 * carries the whole list, so a caller sees every failure at once rather than only the first.
 */
namespace fensarex.Backup.Objects
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using fensarex.Backup.Objects.ValidationObjects;
    using Microsoft.Practices.EnterpriseLibrary.Validation;

    /// <summary>
    /// Section <see cref="BackupConfiguration"/> "backupConfiguration" holding all backup jobs
    /// </summary>
    public class BackupConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Gets the section of the running program's configuration
        /// </summary>
        public static BackupConfiguration Settings
        {
            get { return (BackupConfiguration)ConfigurationManager.GetSection("backupConfiguration"); }
        }

        /// <summary>
        /// Gets the backup jobs
        /// </summary>
        [ConfigurationProperty("backupJobs")]
        public BackupJobSection BackupJobsCollection
        {
            get { return (BackupJobSection)this["backupJobs"]; }
        }

        /// <summary>
        /// Validates every element against its validator attributes
        /// </summary>
        /// <exception cref="ValidationException">One <see cref="ValidationError"/> per failing element in Data["errors"]</exception>
        public void Validate()
        {
            List<ValidationError> errors = new List<ValidationError>();
            validate(BackupJobsCollection, errors);

            if (errors.Count > 0)
            {
                ValidationException exception = new ValidationException("The configuration is invalid");
                // The list is passed in Data rather than in a typed property, so catchers must
                // read Data["errors"] and cast it to List<ValidationError>.
                exception.Data["errors"] = errors;
                throw exception;
            }
        }

        private static void validate(ConfigurationElementCollection collection, List<ValidationError> errors)
        {
            // The foreach casts each item to CustomConfigurationElement, so an item of any other
            // type throws InvalidCastException.
            foreach (CustomConfigurationElement element in collection)
            {
                ValidationResults results = Validation.Validate(element);
                if (!results.IsValid)
                {
                    // An element failing two fields gives one ValidationError with two items, each
                    // keeping the element's Name and the element itself.
                    errors.Add(new ValidationError
                    {
                        ReferenceItem = element,
                        Items = results.Select(r => new ValidationErrorItem { Message = r.Message, Field = r.Key, Element = element.Name, Item = element }).ToList()
                    });
                }

                // nested collections of the element
                foreach (PropertyInfo property in element.GetType().GetProperties().Where(p => typeof(ConfigurationElementCollection).IsAssignableFrom(p.PropertyType)))
                {
                    // Recurses with the same errors list, so nested steps such as a zip job's
                    // files are checked too, and their errors come right after their parent's.
                    validate((ConfigurationElementCollection)property.GetValue(element, null), errors);
                }
            }
        }
    }
}
