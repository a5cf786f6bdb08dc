// Stand-in for RentaRa.SCReader.CTApi_CardTerminal, the CT-API PIN pad: it shows the messages of the CT-BCS command it
// is given, reads the PIN that the holder types at the console (a new PIN twice), puts it into the command's embedded
// VERIFY or CHANGE CODE APDU, sends that to the card and returns the card's response.
using System;
using System.Text;

namespace RentaRa.SCReader
{
    public class CTApi_CardTerminal
    {
        private const byte TAG_MESSAGE = 0x50;
        private const byte TAG_COMMAND = 0x52;
        private const byte INS_VERIFY = 0x20;
        private const ushort NEW_PINS_DIFFER = 0x6402;

        internal APDUResponse Perform(ICard card, byte[] command)
        {
            byte[] apdu = null;
            for (int i = 0; i < command.Length; i += 2 + command[i + 1])
            {
                int length = command[i + 1];
                if (command[i] == TAG_MESSAGE && length > 0)
                {
                    Console.WriteLine(Encoding.ASCII.GetString(command, i + 2, length));
                }
                if (command[i] == TAG_COMMAND)
                {
                    // The embedded APDU closes the object: a 5-byte header and an 8-byte PIN block.
                    apdu = new byte[13];
                    Array.Copy(command, i + 2 + length - apdu.Length, apdu, 0, apdu.Length);
                }
            }
            byte[] data = new byte[8];
            Array.Copy(apdu, 5, data, 0, data.Length);
            if (apdu[1] == INS_VERIFY)
            {
                data = PinBlock(ReadPin("PIN: "));
            }
            else
            {
                string newPin = ReadPin("New PIN: ");
                if (newPin != ReadPin("New PIN again: "))
                {
                    return new APDUResponse(null, NEW_PINS_DIFFER);
                }
                byte[] block = PinBlock(newPin);
                for (int i = 0; i < 4; i++)
                {
                    data[4 + i] = (byte)(((block[2 * i] << 4) & 0xF0) + (block[2 * i + 1] & 0x0F));
                }
            }
            return card.Transmit(new APDUCommand(apdu[0], apdu[1], apdu[2], apdu[3], data, 0x00));
        }

        private static string ReadPin(string prompt)
        {
            Console.Write(prompt);
            return (Console.ReadLine() ?? string.Empty).Trim();
        }

        /// <summary>The PIN's digits, one a byte, right-aligned in 8 bytes.</summary>
        private static byte[] PinBlock(string pin)
        {
            string digits = pin.PadLeft(8, '0');
            byte[] block = new byte[8];
            for (int i = 0; i < block.Length; i++)
            {
                block[i] = (byte)(digits[digits.Length - block.Length + i] - '0');
            }
            return block;
        }
    }
}
