namespace fensarex.Backup.Objects.Helper
{
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    /// <summary>
    /// Attribute <see cref="EMailAddressValidatorAttribute"/> for <see cref="EMailAddressValidator"/>
    /// </summary>
    public class EMailAddressValidatorAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Implementation <see cref="DoCreateValidator(Type)"/> of the <see cref="ValidatorAttribute"/>
        /// Creates instance of <see cref="EMailAddressValidator"/>
        /// </summary>
        /// <param name="targetType">Target type , not used in this method</param>
        /// <returns>Instance of <see cref="EMailAddressValidator"/></returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            // The target type is ignored; the same parameterless validator is built for every
            // property the attribute decorates.
            return new EMailAddressValidator();
        }
    }
}
