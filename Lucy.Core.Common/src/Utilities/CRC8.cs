using System.Text;

namespace Lucy.Core.Common.Utilities
{
    /// <summary>
    /// CRC-8 (polynomial 0x07) of the characters of a code, the checksum printed after a transmitter code.
    /// </summary>
    public static class CRC8
    {
        private const byte Polynomial = 0x07;

        /// <summary>
        /// Returns 0 to 255, with a start of 0 and no final XOR. An empty code gives 0, and
        /// non-ASCII characters are hashed as '?', since Encoding.ASCII replaces them.
        /// </summary>
        public static int ComputeChecksum(string input)
        {
            byte crc = 0;
            foreach (var b in Encoding.ASCII.GetBytes(input))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    // Shifts out one bit at a time and applies the polynomial when the top bit was
                    // set.
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ Polynomial) : (byte)(crc << 1);
                }
            }

            return crc;
        }
    }
}
