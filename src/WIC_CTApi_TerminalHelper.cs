/*
 * Builds CT-API command byte arrays for PIN verification and PIN change and passes them to
 * CTApi_TerminalHelper's DirectVerifyPin, DirectChangePinHash or DirectChangePin. Each full method
 * checks that the WicReader session is open and the timeout is nonzero. It then selects the master
 * file and writes a fixed byte layout, with optional ASCII prompts, ending in the timeout byte.
 * The change methods also pack four bytes from a key diversified under MKCARDSC1 from the card's
 * PAN and CSN. The short overloads pass null prompts.
 */
namespace RentaRa.WICReader
{
    using RentaRa.SCReader;
    using System;
    using System.Text;

    public class WIC_CTApi_TerminalHelper : CTApi_TerminalHelper
    {
        /// <summary>
        /// The message is optional and at most 16 characters. The command is 22 fixed bytes plus
        /// the message, so a 9-character message gives 31 bytes with the timeout last.
        /// </summary>
        public uint SecurePinVerification(WicReader wicReader, byte timeout, string message)
        {
            if (wicReader == null)
            {
                throw new ArgumentException("The wicReader cannot be null");
            }
            if (!wicReader.IsOpen)
            {
                throw new ArgumentException("The wicReader session is not open.");
            }
            if (timeout == 0)
            {
                throw new ArgumentException("Timeout must by greater than zero.");
            }
            if (!string.IsNullOrEmpty(message) && (message.Length > 16))
            {
                throw new ArgumentException("Message should be up to 16 char length.");
            }
            // The master file is selected before the command is built, so it is the card's current
            // file during the PIN operation.
            wicReader.SelectFile(FILEID.MF);
            TerminalHelper helper = new CTApi_TerminalHelper();
            byte messageLength = 0;
            if (!string.IsNullOrEmpty(message))
            {
                messageLength = (byte) message.Length;
            }
            byte[] command = new byte[0x16 + messageLength];
            byte offset = 0;
            command[offset++] = 0x52;
            command[offset++] = 15;
            command[offset++] = 0x41;
            command[offset++] = 10;
            command[offset++] = 0;
            command[offset++] = 0x20;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 8;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0;
            command[offset++] = 0x50;
            // The message length byte follows 0x50 and the ASCII message follows it; with no
            // message the length is 0 and nothing is copied.
            command[offset++] = messageLength;
            if (messageLength > 0)
            {
                Array.Copy(Encoding.ASCII.GetBytes(message), 0, command, offset, messageLength);
                offset += messageLength;
            }
            // The trailer is 0x80, 1 and then the timeout.
            command[offset++] = 0x80;
            command[offset++] = 1;
            command[offset++] = timeout;
            return helper.DirectVerifyPin(wicReader.Card, command);
        }

        /// <summary>
        /// Same as the full method without a message, giving a 22-byte command.
        /// </summary>
        public uint SecurePinVerification(WicReader wicReader, byte timeout)
        {
            return this.SecurePinVerification(wicReader, timeout, null);
        }

        /// <summary>
        /// Builds a 29-byte fixed part, preceded by a prompt section when both prompts are given,
        /// and returns the response from DirectChangePinHash.
        /// </summary>
        public APDUResponse SecurePinModification(WicReader wicReader, byte timeout, byte[] leftKey, string message, string repeatmessage)
        {
            if (wicReader == null)
            {
                throw new ArgumentException("The wicReader cannot be null");
            }
            if (!wicReader.IsOpen)
            {
                throw new ArgumentException("The wicReader session is not open.");
            }
            if (timeout == 0)
            {
                throw new ArgumentException("Timeout must by greater than zero.");
            }
            if ((leftKey == null) || (leftKey.Length != 4))
            {
                throw new ArgumentException("leftKey must be four byte length.");
            }
            // Only a card on a CTApi_CardTerminal is accepted; other terminal types throw before
            // the card is touched.
            if (!(wicReader.Card.CardTerminal is CTApi_CardTerminal))
            {
                throw new ArgumentException("Card Terminal protocol not supported for this operation. CTApi_CardTerminal instance expected.");
            }
            if (!string.IsNullOrEmpty(message) && (message.Length > 16))
            {
                throw new ArgumentException("Message should be up to 16 char length.");
            }
            if (!string.IsNullOrEmpty(repeatmessage) && (repeatmessage.Length > 16))
            {
                throw new ArgumentException("Message should be up to 16 char length.");
            }
            byte messageLength = 0;
            if (!string.IsNullOrEmpty(message))
            {
                messageLength = (byte) message.Length;
            }
            byte repeatLength = 0;
            if (!string.IsNullOrEmpty(repeatmessage))
            {
                repeatLength = (byte) repeatmessage.Length;
            }
            // The prompt section is both messages plus 13 bytes: nine leading bytes and two
            // 0x50/length pairs. At most 16 + 16 + 13 = 45, so the byte cannot overflow.
            byte messagesLength = (byte) (messageLength + repeatLength);
            if (messagesLength > 0)
            {
                messagesLength += 13;
            }
            if (messagesLength > 0)
            {
                // Prompts must come together: a message with a null repeat message throws, and so
                // does the reverse.
                if (string.IsNullOrEmpty(message) || string.IsNullOrEmpty(repeatmessage))
                {
                    if (string.IsNullOrEmpty(message))
                    {
                        throw new ArgumentException("Message cannot be empty if repeat message has been set.");
                    }
                    if (string.IsNullOrEmpty(repeatmessage))
                    {
                        throw new ArgumentException("Repeat Message cannot be empty if message has been set.");
                    }
                }
            }
            wicReader.SelectFile(FILEID.MF);
            byte[] pinKey;
            try
            {
                // Any failure while diversifying or packing, including a diversified key shorter
                // than eight bytes, is rethrown as a general Exception with the original as inner
                // exception.
                byte[] diversifiedKey = wicReader.Authenticator.GetDiversifiedKeyValue(wicReader.PAN, MotherKey.MKCARDSC1, wicReader.CSN);
                // Packs the low nibbles of the first eight diversified bytes two per byte: 0x3A,
                // 0x57 gives 0xA7.
                pinKey = new byte[] { (byte) (((diversifiedKey[0] << 4) & 240) + (diversifiedKey[1] & 15)), (byte) (((diversifiedKey[2] << 4) & 240) + (diversifiedKey[3] & 15)), (byte) (((diversifiedKey[4] << 4) & 240) + (diversifiedKey[5] & 15)), (byte) (((diversifiedKey[6] << 4) & 240) + (diversifiedKey[7] & 15)) };
            }
            catch (Exception exception)
            {
                throw new Exception("Key diversification error", exception);
            }
            int index = 0;
            // Messages of 5 and 7 characters give 25 prompt bytes and a 54-byte command.
            byte[] command = new byte[0x1d + messagesLength];
            if (messagesLength > 0)
            {
                command[index++] = 0x50;
                command[index++] = 1;
                command[index++] = 0x31;
                command[index++] = 0x50;
                command[index++] = 1;
                command[index++] = 0x31;
                command[index++] = 0x50;
                command[index++] = 1;
                command[index++] = 0x31;
                command[index++] = 0x50;
                command[index++] = messageLength;
                Array.Copy(Encoding.ASCII.GetBytes(message), 0, command, index, messageLength);
                index += messageLength;
                command[index++] = 0x50;
                command[index++] = repeatLength;
                Array.Copy(Encoding.ASCII.GetBytes(repeatmessage), 0, command, index, repeatLength);
                index += repeatLength;
            }
            // leftKey's four bytes follow 0x83, 4; pinKey's four bytes follow 0x80 0x24 1 0 8 and
            // are followed by four zeros.
            command[index++] = 0x83;
            command[index++] = 4;
            command[index++] = leftKey[0];
            command[index++] = leftKey[1];
            command[index++] = leftKey[2];
            command[index++] = leftKey[3];
            command[index++] = 0x52;
            command[index++] = 0x10;
            command[index++] = 0x40;
            command[index++] = 12;
            command[index++] = 12;
            command[index++] = 0x80;
            command[index++] = 0x24;
            command[index++] = 1;
            command[index++] = 0;
            command[index++] = 8;
            command[index++] = pinKey[0];
            command[index++] = pinKey[1];
            command[index++] = pinKey[2];
            command[index++] = pinKey[3];
            command[index++] = 0;
            command[index++] = 0;
            command[index++] = 0;
            command[index++] = 0;
            // Ends with 0x50, 0, then 0x80, 1 and the timeout, as in verification.
            command[index++] = 0x50;
            command[index++] = 0;
            command[index++] = 0x80;
            command[index++] = 1;
            command[index++] = timeout;
            CTApi_TerminalHelper helper = new CTApi_TerminalHelper();
            return helper.DirectChangePinHash(wicReader.Card, command);
        }

        /// <summary>
        /// With no prompts the command is just the 29-byte fixed part.
        /// </summary>
        public APDUResponse SecurePinModification(WicReader wicReader, byte timeout, byte[] leftKey)
        {
            return this.SecurePinModification(wicReader, timeout, leftKey, null, null);
        }

        /// <summary>
        /// Variant with no leftKey and no custom prompts. It builds a fixed 38-byte command of five
        /// 0x50, 1, x groups followed by the same pinKey layout and returns DirectChangePin's uint
        /// result.
        /// </summary>
        public uint SecurePinModification(WicReader wicReader, byte timeout)
        {
            if (wicReader == null)
            {
                throw new ArgumentException("The wicReader cannot be null");
            }
            if (!wicReader.IsOpen)
            {
                throw new ArgumentException("The wicReader session is not open.");
            }
            if (timeout == 0)
            {
                throw new ArgumentException("Timeout must by greater than zero.");
            }
            if (!(wicReader.Card.CardTerminal is CTApi_CardTerminal))
            {
                throw new ArgumentException("Card Terminal protocol not supported for this operation. CTApi_CardTerminal instance expected.");
            }
            wicReader.SelectFile(FILEID.MF);
            byte[] pinKey;
            try
            {
                byte[] diversifiedKey = wicReader.Authenticator.GetDiversifiedKeyValue(wicReader.PAN, MotherKey.MKCARDSC1, wicReader.CSN);
                // Same nibble packing and error wrapping as the leftKey overload.
                pinKey = new byte[] { (byte) (((diversifiedKey[0] << 4) & 240) + (diversifiedKey[1] & 15)), (byte) (((diversifiedKey[2] << 4) & 240) + (diversifiedKey[3] & 15)), (byte) (((diversifiedKey[4] << 4) & 240) + (diversifiedKey[5] & 15)), (byte) (((diversifiedKey[6] << 4) & 240) + (diversifiedKey[7] & 15)) };
            }
            catch (Exception exception)
            {
                throw new Exception("Key diversification error", exception);
            }
            int index = 0;
            byte[] command = new byte[0x26];
            command[index++] = 0x50;
            command[index++] = 1;
            command[index++] = 0x31;
            command[index++] = 0x50;
            command[index++] = 1;
            command[index++] = 0x31;
            command[index++] = 0x50;
            command[index++] = 1;
            command[index++] = 0x31;
            command[index++] = 0x50;
            command[index++] = 1;
            command[index++] = 0x32;
            command[index++] = 0x50;
            command[index++] = 1;
            command[index++] = 0x33;
            command[index++] = 0x52;
            command[index++] = 0x10;
            command[index++] = 0x40;
            command[index++] = 12;
            command[index++] = 12;
            command[index++] = 0x80;
            command[index++] = 0x24;
            command[index++] = 1;
            command[index++] = 0;
            command[index++] = 8;
            command[index++] = pinKey[0];
            command[index++] = pinKey[1];
            command[index++] = pinKey[2];
            command[index++] = pinKey[3];
            command[index++] = 0;
            command[index++] = 0;
            command[index++] = 0;
            command[index++] = 0;
            command[index++] = 0x50;
            command[index++] = 0;
            command[index++] = 0x80;
            command[index++] = 1;
            command[index++] = timeout;
            CTApi_TerminalHelper helper = new CTApi_TerminalHelper();
            return helper.DirectChangePin(wicReader.Card, command);
        }
    }
}
