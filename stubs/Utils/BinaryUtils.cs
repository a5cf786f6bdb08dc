// Stand-in for RentaRa.Utils.BinaryUtils, from the maker's utilities: hex conversions.
using System;

namespace RentaRa.Utils
{
    public static class BinaryUtils
    {
        public static string ByteArrayToHexString(byte[] data)
        {
            return Convert.ToHexString(data);
        }

        public static byte[] HexStringToByteArray(string hexString)
        {
            return Convert.FromHexString(hexString);
        }
    }
}
