/*
 * Small extension helpers: byte counts rendered as readable sizes in binary units, exception
 * chains flattened into one message, and string checks and token substitution. None of them share
 * state.
 */
using System;

namespace fensarex.Backup.Helper.Extensions
{

    public static class Int64Xtension
    {
        private const long terabyte = 1099511627776;
        private const long gigabyte = 1073741824;
        private const long megabyte = 1048576;   // 1024L * 1024L
        private const long kilobyte = 1024;

        /// <summary>
        /// Picks the largest unit the value strictly exceeds. Exactly 1024 bytes prints as "1024
        /// Bytes", 1536 gives "1.50 KB", and 1048576 gives "1024.00 KB". Zero and negative values
        /// fall through to the Bytes branch.
        /// </summary>
        public static string ToAutoSize(this Int64 bytes)
        {
            if (bytes > terabyte)
                return ToTBSize(bytes);
            else if (bytes > gigabyte)
                return ToGBSize(bytes);
            else if (bytes > megabyte)
                return ToMBSize(bytes);
            else if (bytes > kilobyte)
                return ToKBSize(bytes);
            else return bytes + " Bytes";
        }

        /// <summary>
        /// Rounded to two decimals, using the current culture's decimal separator.
        /// </summary>
        public static string ToGBSize(this long bytes)
        {
            return ((double)bytes / gigabyte).ToString("0.00 GB");
        }

        public static string ToKBSize(this long bytes)
        {
            return ((double)bytes / kilobyte).ToString("0.00 KB");
        }

        public static string ToMBSize(this long bytes)
        {
            return ((double)bytes / megabyte).ToString("0.00 MB");
        }

        public static string ToTBSize(this long bytes)
        {
            return ((double)bytes / terabyte).ToString("0.00 TB");
        }

    }


    public static class ExceptionExtension
    {
        /// <summary>
        /// Recurses down InnerException, outermost first, putting each nested message on a new line
        /// prefixed with "-&gt;". An outer "A" wrapping "B" gives "A\n-&gt;B".
        /// </summary>
        public static string GetAllMessages(this Exception exception)
        {
            string retValue = exception.Message;
            if( exception.InnerException != null )
            {
                retValue = String.Format("{0}\n->{1}", exception.Message, GetAllMessages(exception.InnerException));
            }

            return retValue;
        }
    }

    public static class StringExtension
    {
        /// <summary>
        /// Also true for whitespace-only strings, since it delegates to IsNullOrWhiteSpace.
        /// </summary>
        public static bool IsNullOrEmpty(this string source)
        {
            return string.IsNullOrWhiteSpace(source);
        }

        /// <summary>
        /// The input is trimmed before matching, and the last domain label must be 2 to 9 letters.
        /// </summary>
        public static bool IsValidEmailAddress(this string source)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(source.Trim(),
                @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z-])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$");
        }

        /// <summary>
        /// Tokens are case-sensitive. {Date} becomes yyyyMMdd and {Time} becomes HHmm on a 24-hour
        /// clock, both in local time and each read from the clock separately.
        /// </summary>
        public static string ReplaceTokens(this string source)
        {
            return source.Replace("{ServerName}", Environment.MachineName).Replace("{Date}", DateTime.Now.ToString("yyyyMMdd")).Replace("{Time}", DateTime.Now.ToString("HHmm"));
        }

    }

}
