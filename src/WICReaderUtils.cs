/*
 * Converts field bytes to and from strings according to the field's DataType, and supplies BCD
 * packing, hex parsing, a PAN check value and two-key DES. ConvertToString and ConvertToByteArray
 * mirror each other. BCD is right-aligned, zero-padded digits; Character is space-padded ASCII;
 * Date is a signed day offset from the caller's reference date; Int16 is two bytes, high byte
 * first. Dates go through one shared en-US culture.
 */
namespace RentaRa.WICReader
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;

    internal class WICReaderUtils
    {
        /// <summary>
        /// A fixed en-US culture makes date parsing and MM/dd/yyyy output independent of the
        /// machine's regional settings.
        /// </summary>
        private static CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// The Date and Int16 branches modify the caller's array in place; Date and Int16 need at
        /// least two bytes and Byte needs one.
        /// </summary>
        public static string ConvertToString(byte[] data, Field field, DateTime referenceDate)
        {
            if (field.Type == DataType.BCD)
            {
                StringBuilder builder = new StringBuilder();
                foreach (byte value in data)
                {
                    // Each byte gives two characters, high nibble first: 0x12 0x34 gives "1234"; a
                    // nibble above 9 gives a non-digit.
                    builder.Append((char) (((value & 240) >> 4) + 0x30));
                    builder.Append((char) ((value & 15) + 0x30));
                }
                try
                {
                    // An all-zero value is shown as empty; a non-digit makes the parse throw,
                    // which also gives empty.
                    if (Convert.ToInt64(builder.ToString()) == 0L)
                    {
                        return string.Empty;
                    }
                    // The value is nonzero here, so at least one digit survives the strip: 0x00
                    // 0x12 0x34 gives "1234".
                    if (field.trimZeros)
                    {
                        short zeroCount = 0;
                        foreach (char ch in builder.ToString().ToCharArray())
                        {
                            if (!ch.Equals('0'))
                            {
                                break;
                            }
                            zeroCount++;
                        }
                        return builder.Remove(0, zeroCount).ToString();
                    }
                    return builder.ToString().Trim();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            if (field.Type == DataType.Character)
            {
                return Encoding.ASCII.GetString(data).Trim();
            }
            if (field.Type == DataType.Date)
            {
                int days = 0;
                int sign = 1;
                // Dates are two big-endian bytes: bit 7 of the first byte is the sign, and the
                // other 15 bits count days from referenceDate.
                byte firstByte = data[0];
                // Shifting left then right clears bit 7, so a changed byte means a negative
                // offset. 0x80 0x05 gives five days before referenceDate, and the cleared byte is
                // written back into data.
                firstByte = (byte) (firstByte << 1);
                firstByte = (byte) (firstByte >> 1);
                if (data[0] != firstByte)
                {
                    sign = -1;
                }
                data[0] = firstByte;
                days |= data[0] & 0xff;
                days = days << 8;
                days |= data[1] & 0xff;
                return referenceDate.AddDays(days * sign).ToString("MM/dd/yyyy", culture);
            }
            if (field.Type == DataType.Byte)
            {
                ushort byteValue = data[0];
                if (byteValue == 0)
                {
                    return string.Empty;
                }
                return Convert.ToString(byteValue);
            }
            if (field.Type != DataType.Int16)
            {
                throw new WICReaderException("Data Type Not implemented yet");
            }
            // For a two-byte array this reads the bytes big-endian and unsigned: 0x01 0x02 becomes
            // "258". The array is left reversed.
            Array.Reverse(data);
            return Convert.ToString((ushort) ((data[1] << 8) | data[0]));
        }

        /// <summary>
        /// Null acts as empty; padding widens short values to field.Length but never truncates
        /// longer ones, e.g. "1234" in a three-byte BCD field packs as 0x00 0x12 0x34.
        /// </summary>
        public static byte[] ConvertToByteArray(string data, Field field, DateTime referenceDate)
        {
            if (data == null)
            {
                data = string.Empty;
            }
            if (field.Type == DataType.BCD)
            {
                data = data.Trim();
                data = data.PadLeft(field.Length * 2, '0');
                return StringToBCD(data);
            }
            if (field.Type == DataType.Character)
            {
                data = data.PadLeft(field.Length);
                return new ASCIIEncoding().GetBytes(data);
            }
            if (field.Type == DataType.Date)
            {
                // Two zero bytes read back through ConvertToString as referenceDate itself, not as
                // empty.
                if (data.Equals(string.Empty))
                {
                    return new byte[] { 0, 0 };
                }
                return DateStringToByteArray(referenceDate, data);
            }
            if (field.Type == DataType.Byte)
            {
                // On a little-endian machine only the low byte of the parsed value is kept: "300"
                // (0x012C) becomes 0x2C.
                if (data.Length == 0)
                {
                    return new byte[1];
                }
                return new byte[] { BitConverter.GetBytes(Convert.ToInt16(data))[0] };
            }
            if (field.Type != DataType.Int16)
            {
                throw new WICReaderException("Data Type Not implemented yet");
            }
            // The parse is signed, so "-1" becomes 0xFF 0xFF, which ConvertToString reads back as
            // "65535"; values outside -32768..32767 throw.
            byte[] int16Bytes = BitConverter.GetBytes(Convert.ToInt16(data));
            return new byte[] { int16Bytes[1], int16Bytes[0] };
        }

        public static byte[] DateStringToByteArray(DateTime referenceDate, string data)
        {
            TimeSpan span = DateTime.Parse(data, culture) - referenceDate;
            if (Math.Abs(span.Days) > 32676)
            {
                throw new WICReaderException(string.Format("Invalid Date value. Valid range between: {0} and {1}", referenceDate.AddDays(32676.0).ToString("MM/dd/yyyy", culture), referenceDate.AddDays(-32676.0).ToString("MM/dd/yyyy", culture)));
            }
            // Takes the low two bytes of the magnitude, high byte first: 300 days gives 0x01 0x2C.
            byte[] bytes = BitConverter.GetBytes(Math.Abs(span.Days));
            byte[] result = new byte[2];
            result[0] = bytes[1];
            result[1] = bytes[0];
            // The range check keeps the magnitude below 0x8000, so bit 7 is clear and the XOR sets
            // it: -5 days gives 0x80 0x05.
            if (span.Days < 0)
            {
                result[0] = (byte) (result[0] ^ 0x80);
            }
            return result;
        }

        /// <summary>
        /// Returns -1 for a null PAN or one shorter than 20 characters. Otherwise it skips the
        /// first character and weights the next 19 digits 1, 2, 1, 2 starting from the right.
        /// Products above 9 have their two digits added (16 becomes 7), and the result is the sum
        /// modulo 10. A non-digit throws.
        /// </summary>
        public static int CalculateLUN(string PAN)
        {
            int weight = 2;
            int sum = 0;
            if ((PAN == null) || (PAN.Length < 20))
            {
                return -1;
            }
            string digits = PAN.Substring(1, 19);
            if (digits.Length != 19)
            {
                return -1;
            }
            for (int i = 18; i >= 0; i--)
            {
                int digit = Convert.ToInt32(digits.Substring(i, 1));
                // Weight starts at 2 so the rightmost digit gets 1; a last digit 7 with 8 before
                // it adds 7 + 7.
                weight = (weight % 2) + 1;
                int product = digit * weight;
                if (product > 9)
                {
                    product = (product % 10) + 1;
                }
                sum += product;
            }
            return (sum % 10);
        }

        /// <summary>
        /// Takes two hex characters per byte; an unparsable pair becomes 0, so "1Azz" gives 0x1A
        /// 0x00.
        /// </summary>
        public static byte[] HexStringToByteArray(string hexString)
        {
            int length = hexString.Length;
            byte[] buffer = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                try
                {
                    buffer[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
                }
                catch
                {
                    buffer[i / 2] = 0;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Packs digits two per byte, first digit in the high nibble, into ceil(n/2) bytes; empty
        /// input gives an empty array.
        /// </summary>
        public static byte[] StringToBCD(string data)
        {
            int length = (data.Length / 2) + (data.Length % 2);
            int index = 0;
            byte[] buffer = new byte[length];
            char[] chars = data.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                char ch = chars[i];
                if ((index % 2) == 1)
                {
                    buffer[index / 2] = BitConverter.GetBytes(buffer[index / 2] << 4)[0];
                }
                else
                {
                    buffer[index / 2] = 0;
                }
                // '0' and any non-digit XOR nothing into the byte, so they pack as 0.
                switch (ch)
                {
                    case '1':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 1);
                        break;

                    case '2':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 2);
                        break;

                    case '3':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 3);
                        break;

                    case '4':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 4);
                        break;

                    case '5':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 5);
                        break;

                    case '6':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 6);
                        break;

                    case '7':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 7);
                        break;

                    case '8':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 8);
                        break;

                    case '9':
                        buffer[index / 2] = (byte) (buffer[index / 2] ^ 9);
                        break;
                }
                index++;
            }
            // An odd count leaves one digit in the last low nibble, so every byte shifts right one
            // nibble: "123" packs as 0x12 0x03, then becomes 0x01 0x23.
            if ((index % 2) == 1)
            {
                for (int position = length - 1; position >= 0; position--)
                {
                    if (position > 0)
                    {
                        buffer[position] = (byte) (buffer[position] ^ BitConverter.GetBytes(buffer[position - 1] << 4)[0]);
                        buffer[position - 1] = BitConverter.GetBytes(buffer[position - 1] >> 4)[0];
                    }
                }
            }
            return buffer;
        }

        /// <summary>
        /// Runs two-key triple DES in ECB mode on the first eight data bytes, once with the key
        /// halves in order and once swapped, and joins the two results. The key needs 16 bytes and
        /// data eight.
        /// </summary>
        public static byte[] TripleDES_16(byte[] key, byte[] data)
        {
            byte[] rightKey = new byte[] { key[8], key[9], key[10], key[11], key[12], key[13], key[14], key[15] };
            byte[] leftKey = new byte[] { key[0], key[1], key[2], key[3], key[4], key[5], key[6], key[7] };
            byte[] rightResult = new byte[16];
            byte[] leftResult = new byte[16];
            using DESCryptoServiceProvider rightDes = new DESCryptoServiceProvider {
                Mode = CipherMode.ECB,
                Key = rightKey
            };
            using DESCryptoServiceProvider leftDes = new DESCryptoServiceProvider {
                Mode = CipherMode.ECB,
                Key = leftKey
            };
            // Encrypt with the right key, decrypt with the left, encrypt with the right; only the
            // first eight bytes are returned.
            using (ICryptoTransform transform = rightDes.CreateEncryptor())
                transform.TransformBlock(data, 0, 8, rightResult, 0);
            using (ICryptoTransform transform = leftDes.CreateDecryptor())
                transform.TransformBlock(rightResult, 0, 16, rightResult, 0);
            using (ICryptoTransform transform = rightDes.CreateEncryptor())
                transform.TransformBlock(rightResult, 0, 16, rightResult, 0);
            // Same chain with the halves swapped: left, right, left; its result goes first in the
            // output.
            using (ICryptoTransform transform = leftDes.CreateEncryptor())
                transform.TransformBlock(data, 0, 8, leftResult, 0);
            using (ICryptoTransform transform = rightDes.CreateDecryptor())
                transform.TransformBlock(leftResult, 0, 16, leftResult, 0);
            using (ICryptoTransform transform = leftDes.CreateEncryptor())
                transform.TransformBlock(leftResult, 0, 16, leftResult, 0);
            return new byte[] { leftResult[0], leftResult[1], leftResult[2], leftResult[3], leftResult[4], leftResult[5], leftResult[6], leftResult[7], rightResult[0], rightResult[1], rightResult[2], rightResult[3], rightResult[4], rightResult[5], rightResult[6], rightResult[7] };
        }
    }
}
