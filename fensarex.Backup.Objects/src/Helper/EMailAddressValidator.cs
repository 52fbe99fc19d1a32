namespace fensarex.Backup.Objects.Helper
{
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Validator <see cref="EMailAddressValidator"/> which checks if all given email addresses are valid in the correct syntax.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class EMailAddressValidator : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EMailAddressValidator"/> class 
        /// </summary>
        /// <param name="items">The <see cref="NameValueCollection"/> with all configuration values<paramref name="items"/>.</param>
        public EMailAddressValidator(NameValueCollection items)
            : base(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EMailAddressValidator"/> class 
        /// </summary>
        public EMailAddressValidator()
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
                return "The email address '{0}' is invalid!"; 
            } 
        }

        /// <summary>
        /// <see cref="DoValidate(object, object, string, ValidationResults)"/> to perform a validation of a input value <paramref name="objectToValidate"/> which has to be an emailaddress
        /// </summary>
        /// <param name="objectToValidate">The object to validate. Here a string</param>
        /// <param name="currentTarget">Result target object</param>
        /// <param name="key">Identifier string for result target object</param>
        /// <param name="validationResults">Ref to result object</param>
        protected override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            // Starts invalid so that a null or blank value falls through and is reported as a
            // failure.
            bool isValid = false;
            if (objectToValidate != null && !string.IsNullOrWhiteSpace(objectToValidate.ToString()))
            {
                var addresses = objectToValidate.ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                
                // Each address is trimmed first, so spaces after commas are allowed; one bad
                // address fails the whole list.
                isValid = addresses.All(a => Regex.IsMatch(a.Trim(), @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z-])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$"));
            }

            if (isValid)
            {
                return;
            }

            // The message names the rejected value, not the property.
            var message = string.Format(this.MessageTemplate, objectToValidate);
            this.LogValidationResult(validationResults, message, currentTarget, key);
        }
    }
}
