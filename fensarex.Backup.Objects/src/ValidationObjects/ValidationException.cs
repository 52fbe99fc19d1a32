namespace fensarex.Backup.Objects.ValidationObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Thrown by <see cref="BackupConfiguration.Validate"/>; Data["errors"] holds a list of <see cref="ValidationError"/>
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException"/> class
        /// </summary>
        /// <param name="message">The message</param>
        public ValidationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The failed validations <see cref="Items"/> of one element <see cref="ReferenceItem"/>
    /// </summary>
    [Serializable]
    public class ValidationError
    {
        /// <summary>
        /// Gets or sets the element that failed
        /// </summary>
        public object ReferenceItem { get; set; }

        /// <summary>
        /// Gets or sets the failed validations
        /// </summary>
        public List<ValidationErrorItem> Items { get; set; }
    }

    /// <summary>
    /// One failed validation of a field of an element
    /// </summary>
    [Serializable]
    public class ValidationErrorItem
    {
        /// <summary>
        /// Gets or sets the name of the element
        /// </summary>
        public string Element { get; set; }

        /// <summary>
        /// Gets or sets the failing field
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the element that failed
        /// </summary>
        public object Item { get; set; }
    }
}
