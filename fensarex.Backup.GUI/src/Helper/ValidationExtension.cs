/*
 * Converts the ValidationError list stored in a ValidationException's Data["errors"] into one flat
 * list of ValidationErrorItem. Each item gets a localized message and the name of the element it
 * refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using fensarex.Backup.Objects.ValidationObjects;
using fensarex.Backup.Objects;
using System.Resources;
using fensarex.Backup.GUI.Properties;

namespace fensarex.Backup.GUI.Helper
{
    static class ValidationExtension
    {
        public static List<ValidationErrorItem> GetErrorMessages(this ValidationException source)
        {
            List<ValidationErrorItem> result = new List<ValidationErrorItem>();

            // If the key is missing, or its value is not a List<ValidationError>, the result is an
            // empty list, never null.
            if (source.Data.Contains("errors"))
            {
                List<ValidationError> validationErrors = source.Data["errors"] as List<ValidationError>;

                if (validationErrors != null)
                {
                    foreach (ValidationError error in validationErrors)
                    {
                        // This stays empty when the error's ReferenceItem is not a
                        // CustomConfigurationElement.
                        string jobName = string.Empty;
                        CustomConfigurationElement element = error.ReferenceItem as CustomConfigurationElement;
                        if (element != null)
                        {
                            jobName = element.Name;
                        }

                        foreach (ValidationErrorItem errorItem in error.Items)
                        {
                            // The resource key is "Error" plus the field, so Field "Path" looks up
                            // "ErrorPath". A missing resource gives null, which formats to an
                            // empty string and is caught below.
                            errorItem.Message = string.Format("{0}", Resources.ResourceManager.GetString(string.Format("Error{0}", errorItem.Field)));

                            if (string.IsNullOrWhiteSpace(errorItem.Message))
                            {
                                // This fallback reads Element before the next line overwrites it,
                                // so the two lines must stay in this order.
                                errorItem.Message = string.Format("No errormessage for {0}/{1} found", errorItem.Field, errorItem.Element);
                            }
                            errorItem.Element = jobName;
                        }
                        // The items were changed in place, and those same objects are added to the
                        // result.
                        result.AddRange(error.Items);
                    }
                }
            }
            return result;
        }
    }
}
