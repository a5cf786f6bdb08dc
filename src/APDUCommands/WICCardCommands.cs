/*
 * Builds the APDU commands the reader sends to a WIC card. Each command is wrapped in an object
 * that pairs the raw APDUCommand with 0x9000, the status word expected on success. Read, update
 * and select commands get their own wrapper types, so callers can tell them apart. Authenticate,
 * change, unlock and data-fetch commands use the base wrapper with a display name. Nothing is
 * transmitted here; the caller sends the returned object.
 */
using System;
using System.Text;
using RentaRa.SCReader;

namespace RentaRa.WICReader.APDUCommands
{
    /// <summary>
    /// Holds no state; every method returns a fresh command, so one instance can serve all calls.
    /// </summary>
    class WICCardCommands
    {
        internal APDUBaseCommand ReadBinary(ushort offset, byte len)
        {
            // BitConverter uses the host's byte order. On a little-endian machine t[1] is the high
            // byte, so offset 0x0123 gives P1 0x01 and P2 0x23.
            byte[] t = BitConverter.GetBytes(offset);
            return new APDUReadCommand(new APDUCommand(0x00, 0xB0, t[1], t[0], null, len), 0x9000);
        }

        internal APDUBaseCommand ReadRecord(byte recNum, byte len)
        {
            // Only the record number varies; P2 is fixed at 0x04 and len becomes the expected
            // response length.
            return new APDUReadCommand(new APDUCommand(0x00, 0xB2, recNum, 0x04, null, len), 0x9000);
        }

        internal APDUBaseCommand UpdateBinary(ushort offset, byte[] data)
        {
            byte[] t = BitConverter.GetBytes(offset);
            // Same offset split as ReadBinary; the data goes in the command body with an expected
            // length of zero.
            return new APDUUpdateCommand(new APDUCommand(0x00, 0xD6, t[1], t[0], data, 0x00), 0x9000);
        }

        internal APDUBaseCommand UpdateRecord(byte recNum, byte[] data)
        {
            return new APDUUpdateCommand(new APDUCommand(0x00, 0xDC, recNum, 0x04, data, 0x00), 0x9000);
        }

        internal APDUBaseCommand SelectFile(ushort fileId, byte selectionMode)
        {
            byte[] fileID = BitConverter.GetBytes(fileId);
            // The file ID goes high byte first in the body, so 0x3F00 becomes {0x3F, 0x00} on a
            // little-endian machine; selectionMode becomes P1.
            return new APDUSelectFileCommand(new APDUCommand(0x00, 0xA4, selectionMode, 0x0C, new byte[] { fileID[1], fileID[0] }, 0x00), 0x9000);
        }

        internal APDUBaseCommand InternalAuthenticate(byte keyNumber, byte fileId, byte[] random)
        {
            // The key number is shifted left one bit with bit 0 cleared, so key 3 becomes 0x06.
            // random must hold at least 8 bytes, and only the first 8 are sent.
            byte[] data = new byte[] { (byte)((keyNumber << 1) & 0xFE), fileId, random[0], random[1], random[2], random[3], random[4], random[5], random[6], random[7] };
            return new APDUBaseCommand("Internal Authenticate", new APDUCommand(0x00, 0x88, 0x00, 0x80, data, 0x00), 0x9000);
        }

        internal APDUBaseCommand Verify(byte keyNumber, byte[] secretCode)
        {
            // The key number goes both into P2 and into the wrapper's name; secretCode is sent
            // exactly as given.
            return new APDUVerifySecretCodeCommand(string.Format("Code: {0}", keyNumber.ToString()), new APDUCommand(0x00, 0x20, 0x00, keyNumber, secretCode, 0x00), 0x9000);
        }

        internal APDUBaseCommand ChangeCode(byte keyNumber, byte[] actualSecretCode, byte[] newSecretCode, bool isUnlock)
        {
            byte[] data = new byte[8];
            // Each output byte packs two code bytes as nibbles, first one high, so {1, 2, ...}
            // becomes 0x12. Both arrays need at least 8 bytes, and any bits above the low nibble
            // of each input are dropped.
            data[0] = (byte)(((actualSecretCode[0] << 4) & 0xF0) + (actualSecretCode[1] & 0x0F));
            data[1] = (byte)(((actualSecretCode[2] << 4) & 0xF0) + (actualSecretCode[3] & 0x0F));
            data[2] = (byte)(((actualSecretCode[4] << 4) & 0xF0) + (actualSecretCode[5] & 0x0F));
            data[3] = (byte)(((actualSecretCode[6] << 4) & 0xF0) + (actualSecretCode[7] & 0x0F));
            data[4] = (byte)(((newSecretCode[0] << 4) & 0xF0) + (newSecretCode[1] & 0x0F));
            data[5] = (byte)(((newSecretCode[2] << 4) & 0xF0) + (newSecretCode[3] & 0x0F));
            data[6] = (byte)(((newSecretCode[4] << 4) & 0xF0) + (newSecretCode[5] & 0x0F));
            data[7] = (byte)(((newSecretCode[6] << 4) & 0xF0) + (newSecretCode[7] & 0x0F));

            // isUnlock only switches P1 between 0x01 and 0x00; the nibble packing is the same
            // either way.
            return new APDUBaseCommand("Change Code", new APDUCommand(0x80, 0x24, (byte)(isUnlock ? 0x01 : 0x00), keyNumber, data, 0x00), 0x9000);
        }

        internal APDUBaseCommand UnlockCode(byte keyNumber, byte[] unlockSecretCode, byte[] newSecretCode)
        {
            byte[] data = new byte[8];
            // Unlike ChangeCode, nibbles are taken from the end backwards, so the code {1, 2, 3,
            // 4, 5, 6, 7, 8} packs to 0x87, 0x65, 0x43, 0x21.
            data[0] = (byte)(((unlockSecretCode[7] << 4) & 0xF0) + (unlockSecretCode[6] & 0x0F));
            data[1] = (byte)(((unlockSecretCode[5] << 4) & 0xF0) + (unlockSecretCode[4] & 0x0F));
            data[2] = (byte)(((unlockSecretCode[3] << 4) & 0xF0) + (unlockSecretCode[2] & 0x0F));
            data[3] = (byte)(((unlockSecretCode[1] << 4) & 0xF0) + (unlockSecretCode[0] & 0x0F));
            data[4] = (byte)(((newSecretCode[7] << 4) & 0xF0) + (newSecretCode[6] & 0x0F));
            data[5] = (byte)(((newSecretCode[5] << 4) & 0xF0) + (newSecretCode[4] & 0x0F));
            data[6] = (byte)(((newSecretCode[3] << 4) & 0xF0) + (newSecretCode[2] & 0x0F));
            data[7] = (byte)(((newSecretCode[1] << 4) & 0xF0) + (newSecretCode[0] & 0x0F));

            // Uses the same instruction as ChangeCode, with P1 fixed at 0x01.
            return new APDUBaseCommand("Unlock Code", new APDUCommand(0x80, 0x24, 0x01, keyNumber, data, 0x00), 0x9000);
        }

        internal APDUBaseCommand PreissuingData()
        {
            // Expects 0x0D response bytes; ApplicationData uses the same instruction with P2 0x05
            // and expects 0x0C bytes.
            return new APDUBaseCommand("Get Preissuing Data", new APDUCommand(0x80, 0xC0, 0x02, 0xA4, null, 0x0D), 0x9000);
        }

        internal APDUBaseCommand ApplicationData()
        {
            return new APDUBaseCommand("Get Application Data", new APDUCommand(0x80, 0xC0, 0x02, 0x05, null, 0x0C), 0x9000);
        }
    }
}
