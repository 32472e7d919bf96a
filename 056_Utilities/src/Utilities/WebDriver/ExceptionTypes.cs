/*
 * Defines the numeric codes the process reports on error and converts between a code, its name and
 * a fixed "Error: 0x" hex message. GetErrorFromString accepts either the hex form or the name and
 * falls back to None for anything it does not recognise. FormatErrorMessage produces exactly the
 * hex form that GetErrorFromString parses. The file also declares the operating modes and the
 * kinds of error events.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Utilities.WebDriver
{
    /// <summary>
    ///     List of Error codes to be returned by the process.
    /// </summary>
    public enum ErrorCode
    {
        None                        = 0,
        /// <summary>
        /// WrongParams is the only negative code. FormatErrorMessage prints it as "Error:
        /// 0xffffffff", and parsing that back through UInt32 and the unchecked cast restores -1.
        /// </summary>
        WrongParams                 = -1,
        /// <summary>
        /// Complete has the same value as None (0), so a code of 0 is both, and converting it to a
        /// name may give either.
        /// </summary>
        Complete                    = 0,
        Initialization              = 1,
        ArgsNotFormated             = 2,
        WrongCredentials            = 0x1fff,
        WrongUserName               = 0x1001,
        WrongPassword               = 0x1002,
        NoUserSupplied              = 0x1003,
        NoPWSupplied                = 0x1004,
        VerificationPinRequired     = 0x1005,
        VerificationPinError        = 0x1006,
        QuotasReached               = 0x1007,
        NoPermission                = 0x1008,
        PortInUse                   = 0x2001,
        NoPortSupplied              = 0x2002,
        NetworkConnectionFailed     = 0x2fff,
        TimeoutOnPage               = 0x3001,
        TimeoutOnElement            = 0x3002,
        TimeoutOnVisibility         = 0x3003,
        UnableToDetermineStatus     = 0x3fff,
        NoFileSupplied              = 0x4001,
        InvalidFileSupplied         = 0x4002,
        FileNotFound                = 0x4fff,
        AuthorizationCancelation    = 0x5000,
        AuthorizationScriptingError = 0x5100,
        UploadingCancelation        = 0x5f00,
        UploadingScriptingError     = 0x5fff,
        NoURLSupplied               = 0x6000,
        ExportFileError             = 0x7000,
        ExportFileNotFound          = 0x7100,
        NeedFirefoxInstall          = 0x8000,
        AuthenticationFailed        = 0x1ffffff0,
        UploadingFailed             = 0x1ffffffa,
        UploadFileTooLarge          = 0x1ffffffb,
        UnhandledException          = 0x7fffffff
    }

      /// <summary>
    ///     Determine the List of Error Codes and their string representation
    ///     to be returned by the process.
    /// </summary>
    public static class ErrorCodes
    {
        /// <summary>
        ///     This function retrieves the numeric ErrorCode from an error message.  This function handles
        ///     "Error: 0x00000002" formatted error codes as well as plain text named codes.
        /// </summary>
        /// <param name="errorMsg">The erorr message that contains the ErrorCode.</param>
        /// <returns>
        ///     The ErrorCode extracted from the message.  Could be None (0) if errorMsg could not be recognized.
        /// </returns>
        /// <example>
        ///     For instance: <c>ErrorCode error = GetErrorFromString("Error: 0x00000002");</c> = <see cref = "ErrorCode.ArgsNotFormated" />;
        /// </example>
        /// <example>
        ///     GetErrorFromString("WrongParams") = <see cref = "ErrorCode.WrongParams" />;
        /// </example>
        public static ErrorCode GetErrorFromString(string errorMsg)
        {
            // FIRST check that this string is a valid error code
            ErrorCode retVal = ErrorCode.None;
            try
            {
                // StartsWith here is culture-sensitive. A null errorMsg throws at this point and
                // ends in the catch, which returns None.
                if (errorMsg.StartsWith("Error: 0x"))
                {
                    // Any hex number that parses is cast without checking that the enum defines
                    // it. For example, "Error: 0x00000002" gives ArgsNotFormated, but "Error:
                    // 0x00000063" gives an undefined code 99. Non-hex or too-long text throws and
                    // yields None.
                    retVal = (ErrorCode)UInt32.Parse(errorMsg.Replace("Error: 0x", ""), NumberStyles.HexNumber);
                }
                else if (Enum.GetNames(typeof(ErrorCode)).Contains(errorMsg))
                {
                    // get the index of this error code in the array
                    int index = Enum.GetNames(typeof(ErrorCode)).ToList().IndexOf(errorMsg);
                    // Enum.GetNames and Enum.GetValues both list members in ascending unsigned
                    // value order, so the same index pairs a name with its value. The name match
                    // is case-sensitive.
                    retVal = (ErrorCode)Enum.GetValues(typeof(ErrorCode)).GetValue(index);
                }
            }
            catch
            {
                retVal = ErrorCode.None;
            }
            return retVal;
        }

        /// <summary>
        ///     This converts an error code into the canonical 'Error: 0x00000080' message string
        /// </summary>
        /// <param name="error">The ErrorCode to stringify.</param>
        /// <returns>
        ///     A string that represents the error code.
        /// </returns>
        public static string FormatErrorMessage(ErrorCode error)
        {
            // The x8 format pads to eight lowercase hex digits, and the uint cast keeps negative
            // codes in two's complement. For example, PortInUse gives "Error: 0x00002001" and
            // WrongParams gives "Error: 0xffffffff".
            return String.Format("Error: 0x{0:x8}", (uint)error);
        }

        /// <summary>
        ///     This retrieves the named string representation described for each ErrorCode listed in the ErrorCode Enum
        /// </summary>
        /// <param name="code">The ErrorCode to describe.</param>
        /// <returns>
        ///     A string that represents the specific error code.
        /// </returns>
        public static string GetErrorString(ErrorCode code)
        {
            // This returns null for a value with no name, such as an undefined code parsed from
            // hex.
            return Enum.GetName(typeof(ErrorCode), code);
        }
    }

    /// <summary>
    ///     This lists the Publishing Modes that the process can operate in as enumerated values.
    /// </summary>
    public enum PublishingMode
    {
        Inquiry       = -2,
        Query         = -1,
        Authenticate  = 1,
        Upload        = 2,
        DeleteToken   = 3,
        None          = 0
    }

      /// <summary>
    ///     List of Exception types
    /// </summary>
    public enum ErrorEventType
    {
        Navigation,
        NoElement,
        Timeout,
        Unknown
    }
}
