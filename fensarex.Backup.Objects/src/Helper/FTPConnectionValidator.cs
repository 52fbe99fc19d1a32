namespace fensarex.Backup.Objects.Helper
{
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
    using fensarex.Backup.Helper;
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Validator <see cref="FTPConnectionValidator"/> which checks if FTP-Connection could be built.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class FTPConnectionValidator : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FTPConnectionValidator"/> class 
        /// </summary>
        /// <param name="items">The <see cref="NameValueCollection"/> with all configuration values<paramref name="items"/>.</param>
        public FTPConnectionValidator(NameValueCollection items)
            : base(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FTPConnectionValidator"/> class 
        /// </summary>
        public FTPConnectionValidator()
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
        /// <param name="objectToValidate">The object to validate. Here FTP-Url string should be an existing directory</param>
        /// <param name="currentTarget">Result target object</param>
        /// <param name="key">Identifier string for result target object</param>
        /// <param name="validationResults">Ref to result object</param>
        protected override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            var isValid = false;
            // Any value that is not an FTPJobElement, including null, is reported as invalid.
            if (objectToValidate is FTPJobElement)
            {
                var toValidate = objectToValidate as FTPJobElement;
                try
                {
                    // Without a host and a root folder no connection is tried and the value is
                    // invalid.
                    if (!string.IsNullOrWhiteSpace(toValidate.FTPHost)
                        && !string.IsNullOrWhiteSpace(toValidate.RootFolder))
                    {
                        var uri = new Uri(Path.Combine(toValidate.FTPHost, toValidate.RootFolder.TrimStart('/', '\\')).Replace("\\","/"));

                        // Only the ftp scheme is tried; other schemes are left invalid.
                        if (uri.Scheme == Uri.UriSchemeFtp)
                        {
                            var request = WebRequest.Create(uri) as FtpWebRequest;
                            if (request == null)
                            {
                                // This returns without logging a result, so the value counts as
                                // valid.
                                return;
                            }
                            
                            // PWD is a light command that only proves login and access to the
                            // folder.
                            request.Method = WebRequestMethods.Ftp.PrintWorkingDirectory; // PWD
                            // Credentials are set only when both user name and password are given;
                            // otherwise the request goes without them.
                            if (!string.IsNullOrWhiteSpace(toValidate.UserName) && !string.IsNullOrWhiteSpace(toValidate.Password))
                            {
                                request.Credentials = new NetworkCredential(toValidate.UserName, toValidate.Password);
                            }

                            using (var response = request.GetResponse() as FtpWebResponse)
                            {
                                // Any response at all counts as success; an FTP error surfaces as
                                // an exception instead.
                                isValid = response != null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged as warnings and end in a validation failure rather than
                    // escaping the validator.
                    Logging.WriteWarning("Error while validating FTP connection: {0}\n{1}", ex.Message, ex.StackTrace);
                    isValid = false;
                }
            }

            if (isValid)
            {
                return;
            }

            // The message holds the key and says the string is null or empty, whatever the actual
            // cause of failure.
            var message = string.Format(this.MessageTemplate, key);
            this.LogValidationResult(validationResults, message, currentTarget, key);
        }
    }
}
