// Stand-in for Enterprise Library validation (not served by NuGet): a small working replacement with
// only the members that fensarex.Backup.Objects calls, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// Checks an object against the validator attributes on its type (key: the type's name, value:
    /// the object) and on its public properties (key: the property's name, value: the property's).
    /// </summary>
    public static class Validation
    {
        public static ValidationResults Validate(object target)
        {
            ValidationResults results = new ValidationResults();
            Type type = target.GetType();

            foreach (ValidatorAttribute attribute in type.GetCustomAttributes(typeof(ValidatorAttribute), true))
            {
                attribute.DoCreateValidator(type).DoValidate(target, target, type.Name, results);
            }

            foreach (PropertyInfo property in type.GetProperties())
            {
                foreach (ValidatorAttribute attribute in property.GetCustomAttributes(typeof(ValidatorAttribute), true))
                {
                    attribute.DoCreateValidator(property.PropertyType).DoValidate(property.GetValue(target, null), target, property.Name, results);
                }
            }

            return results;
        }
    }

    public abstract class Validator
    {
        private readonly string messageTemplate;

        protected Validator(string messageTemplate, string tag)
        {
            this.messageTemplate = messageTemplate;
        }

        public string MessageTemplate
        {
            get { return messageTemplate ?? DefaultMessageTemplate; }
        }

        protected abstract string DefaultMessageTemplate { get; }

        protected internal abstract void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults);

        protected void LogValidationResult(ValidationResults validationResults, string message, object target, string key)
        {
            validationResults.Add(new ValidationResult(message, target, key));
        }
    }

    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key)
        {
            Message = message;
            Target = target;
            Key = key;
        }

        public string Message { get; private set; }

        public object Target { get; private set; }

        public string Key { get; private set; }
    }

    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid
        {
            get { return results.Count == 0; }
        }

        internal void Add(ValidationResult result)
        {
            results.Add(result);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>
    /// Base of the attributes that put a validator on a type or a property.
    /// </summary>
    public abstract class ValidatorAttribute : Attribute
    {
        protected internal abstract Validator DoCreateValidator(Type targetType);
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Configuration
{
    /// <summary>
    /// Marks a validator as one that configuration can name.
    /// </summary>
    public class CustomValidatorData
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>
    /// Names the configuration data type of a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
        }
    }
}
