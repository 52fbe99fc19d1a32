namespace fensarex.Backup.Objects.Helper
{
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    /// <summary>
    /// Attribute <see cref="DirectoryExistsValidatorAttribute"/> for <see cref="DirectoryExistsValidator"/>
    /// </summary>
    public class DirectoryExistsValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Implementation <see cref="DoCreateValidator(Type)"/> of the <see cref="ValidatorAttribute"/>
        /// Creates instance of <see cref="DirectoryExistsValidator"/>
        /// </summary>
        /// <param name="targetType">Target type , not used in this method</param>
        /// <returns>Instance of <see cref="DirectoryExistsValidator"/></returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            // The target type is ignored; a fresh validator without configuration values is
            // returned for every decorated property.
            return new DirectoryExistsValidator();
        }
    }
}
