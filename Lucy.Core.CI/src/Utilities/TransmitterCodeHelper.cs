using System.Text.RegularExpressions;
using Lucy.Core.Common.Utilities;

namespace Lucy.Core.CI.Utilities
{
    /// <summary>
    /// Transmitter code helper.
    /// </summary>
    public static class TransmitterCodeHelper
    {
        /// <summary>
        /// Gets the transmitter code maximum length.
        /// </summary>
        /// <value>The transmitter code maximum length.</value>
        public static int TransmitterCodeMaxLength => 15;

        /// <summary>
        /// Gets the product code with checksum.
        /// </summary>
        /// <param name="transmitterCode">Transmitter code.</param>
        /// <returns>The product code with checksum.</returns>
        public static string GetTransmitterCodeWithChecksum(string transmitterCode)
        {
            // Null or empty input yields null, not a bare checksum.
            if (string.IsNullOrEmpty(transmitterCode))
            {
                return null;
            }

            // D3 pads the checksum to at least three digits, so a checksum of 7 appends "007".
            return $"{transmitterCode}{CRC8.ComputeChecksum(transmitterCode):D3}";
        }

        /// <summary>
        /// Determines if transmitter code is valid.
        /// </summary>
        /// <param name="transmitterCode">Transmitter code.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool IsTransmitterCodeValid(string transmitterCode)
        {
            // At least 12 characters are required, or the Substring call below would throw.
            if (string.IsNullOrEmpty(transmitterCode) || transmitterCode.Length < TransmitterCodeMaxLength - 3)
            {
                return false;
            }

            // The checksum covers only the first 12 characters (max length 15 minus the 3 checksum
            // digits) and is compared with the last three characters as zero-padded text.
            var number = CRC8.ComputeChecksum(transmitterCode.Substring(0, TransmitterCodeMaxLength - 3)).ToString("D3");
            var code = transmitterCode.Substring(transmitterCode.Length - 3);
            return number == code;
        }

        /// <summary>
        /// Groups the digits.
        /// </summary>
        /// <param name="transmitterCode">The transmitter code.</param>
        /// <param name="characterGroupingInterval">The character grouping interval.</param>
        /// <returns></returns>
        public static string GroupDigits(string transmitterCode, int characterGroupingInterval) =>
            Regex.Replace(transmitterCode, ".{" + characterGroupingInterval + "}", "$0 ");
    }
}
