namespace fensarex.Backup.Objects.Helper
{
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
    using System;
    using System.Collections.Specialized;
    using System.IO;

    /// <summary>
    /// Validator <see cref="DirectoryExistsValidator"/> which checks if a directory exists.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class DirectoryExistsValidator : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryExistsValidator"/> class 
        /// </summary>
        /// <param name="items">The <see cref="NameValueCollection"/> with all configuration values<paramref name="items"/>.</param>
        public DirectoryExistsValidator(NameValueCollection items)
            : base(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryExistsValidator"/> class 
        /// </summary>
        public DirectoryExistsValidator()
            : base(null, null)
        {
        }

        /// <summary>
        /// Gets the default message template of the validator
        /// </summary>
        protected override string DefaultMessageTemplate 
        {
            get 
            { 
                return "The String '{0}' is NULL or empty"; 
            } 
        }

        /// <summary>
        /// <see cref="DoValidate(object, object, string, ValidationResults)"/> to perform a validation of a input value <paramref name="objectToValidate"/>
        /// </summary>
        /// <param name="objectToValidate">The object to validate. Here a string which should be an existing directory</param>
        /// <param name="currentTarget">Result target object</param>
        /// <param name="key">Identifier string for result target object</param>
        /// <param name="validationResults">Ref to result object</param>
        protected override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            var isValid = false;
            // A null or whitespace value skips the check and is reported as invalid.
            if (objectToValidate != null && !string.IsNullOrWhiteSpace(objectToValidate.ToString()))
            {
                // Only the parent folder of the trimmed value is checked, so for a value like
                // "C:\Backup\file.zip" the test is on "C:\Backup".
                isValid = Directory.Exists(Path.GetDirectoryName(objectToValidate.ToString().Trim()));
            }

            if (isValid)
            {
                return;
            }

            // The template names the key and speaks of a null or empty string, even when the value
            // was given but its folder is missing.
            var message = string.Format(this.MessageTemplate, key);
            this.LogValidationResult(validationResults, message, currentTarget, key);
        }
    }
}
