namespace fensarex.Backup.Objects.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Implements <see cref="StringConverter"/> to set a read only string
    /// </summary>
    public class ReadOnlyStringConverter : StringConverter
    {
        /// <summary>
        /// Implementation <see cref="CanConvertFrom(ITypeDescriptorContext, Type)"/> of converter
        /// </summary>
        /// <param name="context"><see cref="ITypeDescriptorContext"/> context of conversion</param>
        /// <param name="sourceType">Type of source object</param>
        /// <returns>Flag if conversion is possible</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Refusing string as a source stops property editors from accepting typed text, which
            // makes the value read-only there; other source types still follow the base converter.
            return sourceType != typeof(string) 
                && base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Implementation <see cref="ConvertTo(ITypeDescriptorContext, CultureInfo, object, Type)"/> of converter
        /// </summary>
        /// <param name="context"><see cref="ITypeDescriptorContext"/> context of conversion</param>
        /// <param name="culture"><see cref="CultureInfo"/> culture for conversion</param>
        /// <param name="value">The value to convert</param>
        /// <param name="destinationType">Type to convert to</param>
        /// <returns>The converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A value that is not a string is returned unchanged rather than converted, so
                // callers asking for a string may get another type back.
                return value;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
