namespace fensarex.Backup.Objects.Helper
{
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    /// <summary>
    /// Attribute <see cref="FTPConnectionValidatorAttribute"/> for <see cref="FTPConnectionValidator"/>
    /// </summary>
    public class FTPConnectionValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Implementation <see cref="DoCreateValidator(Type)"/> of the <see cref="ValidatorAttribute"/>
        /// Creates instance of <see cref="FTPConnectionValidator"/>
        /// </summary>
        /// <param name="targetType">Target type , not used in this method</param>
        /// <returns>Instance of <see cref="FTPConnectionValidator"/></returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            // The target type is not used; every decorated property gets a new validator without
            // configuration values.
            return new FTPConnectionValidator();
        }
    }
}
