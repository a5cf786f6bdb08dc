// Stand-in: a simulated eWIC card (an ICard) for machines with no reader and no card. It is made with its PAN, CSN and
// holder PIN and personalized from the stand-in mother keys (RentaRa.WICKeys) as an issuer would: secret codes WICSC0-7
// from MKWICSC0-7, the PIN's unlock key from MKCARDSC1, an authentication key from MKAUTH and a signature key from
// MKSIGN, each diversified over the CSN. It holds the files of the WIC application and answers the commands that the
// library sends; it sits in a CT-API PIN pad (CTApi_CardTerminal).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRa.SCReader;
using RentaRa.WICKeys;

namespace RentaRa.Stubs
{
    public class SimulatedWicCard : ICard
    {
        private const ushort MF = 0x3F00;
        private const ushort DFSYSTEM = 0x0100;
        private const ushort DFWIC = 0x1300;
        private const int OPEN = -1;
        private const int MAX_TRIES = 3;

        private const ushort OK = 0x9000;
        private const ushort WRONG_LENGTH = 0x6700;
        private const ushort NOT_RECORD_FILE = 0x6981;
        private const ushort ACCESS_NOT_GRANTED = 0x6982;
        private const ushort LOCKED = 0x6983;
        private const ushort NO_CURRENT_EF = 0x6986;
        private const ushort WRONG_DATA = 0x6A80;
        private const ushort NO_SUCH_FILE = 0x6A82;
        private const ushort NO_SUCH_RECORD = 0x6A83;
        private const ushort NO_SUCH_CODE = 0x6A88;
        private const ushort WRONG_OFFSET = 0x6B00;
        private const ushort UNKNOWN_INSTRUCTION = 0x6D00;

        private class CardFile
        {
            public ushort Parent;
            public bool Dedicated;
            public int ReadCode;
            public int UpdateCode;
            public byte[] Body;
            public byte[][] Records;
        }

        private class SecretCode
        {
            public byte[] Value;
            public int Tries = MAX_TRIES;

            public ushort Check(byte[] presented)
            {
                if (Tries == 0)
                {
                    return LOCKED;
                }
                if (presented.SequenceEqual(Value))
                {
                    Tries = MAX_TRIES;
                    return OK;
                }
                Tries--;
                return (ushort)(0x63C0 | Tries);
            }
        }

        private static readonly byte[] atr = { 0x3B, 0x02, 0x14, 0x50 };

        private readonly Dictionary<ushort, CardFile> files = new Dictionary<ushort, CardFile>();
        private readonly byte[] csn;
        private readonly SecretCode pin;
        private readonly SecretCode unlockKey;
        private readonly SecretCode[] wicCodes = new SecretCode[8];
        private readonly byte[] authenticationKey;
        private readonly byte[] signatureKey;
        private readonly HashSet<int> verifiedCodes = new HashSet<int>();
        private readonly CTApi_CardTerminal terminal = new CTApi_CardTerminal();
        private ushort currentDF = MF;
        private CardFile currentEF;
        private bool connected = true;

        /// <summary>pan: 20 decimal digits; csn: 8 bytes; pin: its digits, one a byte; referenceDate: 8 characters.</summary>
        public SimulatedWicCard(string pan, byte[] csn, byte[] pin, string referenceDate = "01/01/00",
            ushort majorVersion = 1, ushort minorVersion = 0)
        {
            this.csn = (byte[])csn.Clone();
            this.pin = new SecretCode { Value = Pack(PinBlock(pin)) };
            unlockKey = new SecretCode { Value = Pack(Diversification.Diversify(1, csn)) };
            for (int code = 0; code < wicCodes.Length; code++)
            {
                wicCodes[code] = new SecretCode { Value = Diversification.Diversify(3 + code, csn).Take(8).ToArray() };
            }
            authenticationKey = Diversification.Diversify(11, csn);
            signatureKey = Diversification.Diversify(12, csn);

            AddFile(MF, MF, true, 0, OPEN, OPEN);
            AddFile(DFSYSTEM, MF, true, 0, OPEN, OPEN);
            AddFile(DFWIC, MF, true, 0, OPEN, OPEN);
            AddFile(0x3F02, MF, false, 0, OPEN, OPEN);
            AddFile(0x0101, DFSYSTEM, false, 8, OPEN, OPEN).Body = this.csn;
            AddFile(0x0102, DFSYSTEM, false, 10, OPEN, OPEN).Body = Convert.FromHexString(pan);
            AddFile(0x1302, DFWIC, false, 0, OPEN, 0).Records = new byte[][]
            {
                new byte[] { (byte)(minorVersion >> 8), (byte)minorVersion },
                new byte[] { (byte)(majorVersion >> 8), (byte)majorVersion },
                Encoding.ASCII.GetBytes(referenceDate.PadRight(8).Substring(0, 8))
            };
            AddFile(0x1303, DFWIC, false, 0x015C, 1, 2);
            AddRecordFile(0x1304, 6, 55, 1, 2);
            AddRecordFile(0x1305, 6, 47, 3, 7);
            AddRecordFile(0x1306, 12, 175, 3, 4);
            AddRecordFile(0x1307, 5, 219, 5, 6);
            AddFile(0x1308, DFWIC, false, 0x0010, 5, 7);
            AddFile(0x1309, DFWIC, false, 0x0008, 5, 6);
            AddFile(0x130A, DFWIC, false, 0, OPEN, OPEN);
        }

        public object CardTerminal
        {
            get { return terminal; }
        }

        public byte[] GetAtr()
        {
            return (byte[])atr.Clone();
        }

        public void Disconnect()
        {
            connected = false;
        }

        public APDUResponse Transmit(APDUCommand command)
        {
            if (!connected)
            {
                throw new InvalidOperationException("The card is disconnected.");
            }
            byte[] data = command.Data ?? new byte[0];
            switch (command.Instruction)
            {
                case 0xA4:
                    return Reply(Select(command.P1, data));
                case 0xB0:
                    // P1 and P2 are read as one 16-bit offset into the current EF. In ISO 7816-4,
                    // a set top bit in P1 instead marks a short EF identifier in P1's low five
                    // bits, and this stub never reads one.
                    return ReadBinary((command.P1 << 8) | command.P2, command.Le);
                case 0xD6:
                    return Reply(UpdateBinary((command.P1 << 8) | command.P2, data));
                case 0xB2:
                    // Only P1, the record number, is used and P2 is ignored, here and in UPDATE
                    // RECORD below, so records always come from the current EF by number. In ISO
                    // 7816-4, P2 carries a short EF identifier and the way the record is
                    // referenced.
                    return ReadRecord(command.P1, command.Le);
                case 0xDC:
                    return Reply(UpdateRecord(command.P1, data));
                case 0x20:
                    return Reply(Verify(command.P2, data));
                case 0x24:
                    return Reply(ChangeCode(command.P1 == 0x01, command.P2, data));
                case 0x88:
                    return InternalAuthenticate(data);
                case 0xC0:
                    return GetData(command.P2);
                default:
                    return Reply(UNKNOWN_INSTRUCTION);
            }
        }

        private CardFile AddFile(ushort id, ushort parent, bool dedicated, int size, int readCode, int updateCode)
        {
            CardFile file = new CardFile
            {
                Parent = parent, Dedicated = dedicated, ReadCode = readCode, UpdateCode = updateCode, Body = new byte[size]
            };
            files.Add(id, file);
            return file;
        }

        private void AddRecordFile(ushort id, int count, int length, int readCode, int updateCode)
        {
            AddFile(id, DFWIC, false, 0, readCode, updateCode).Records =
                Enumerable.Range(0, count).Select(i => new byte[length]).ToArray();
        }

        /// <summary>P1 0 selects the MF, 1 a DF and 2 an EF under the current DF. A new DF closes the codes verified.</summary>
        private ushort Select(byte p1, byte[] data)
        {
            CardFile file;
            ushort id = (ushort)(data.Length == 2 ? (data[0] << 8) | data[1] : 0);
            if (!files.TryGetValue(id, out file) || (id != MF && file.Parent != currentDF) || file.Dedicated == (p1 == 2))
            {
                return NO_SUCH_FILE;
            }
            if (file.Dedicated)
            {
                currentDF = id;
                currentEF = null;
                verifiedCodes.Clear();
            }
            else
            {
                currentEF = file;
            }
            return OK;
        }

        private ushort CheckAccess(int code, bool records)
        {
            if (currentEF == null)
            {
                return NO_CURRENT_EF;
            }
            if ((currentEF.Records != null) != records)
            {
                return NOT_RECORD_FILE;
            }
            return code == OPEN || verifiedCodes.Contains(code) ? OK : ACCESS_NOT_GRANTED;
        }

        private APDUResponse ReadBinary(int offset, int length)
        {
            ushort status = CheckAccess(currentEF == null ? OPEN : currentEF.ReadCode, false);
            if (status == OK && offset + length > currentEF.Body.Length)
            {
                status = WRONG_OFFSET;
            }
            // An Le of 0 gives no bytes here, because Take(0) is empty. In ISO 7816-4, an Le byte
            // of 00 asks for up to 256 bytes.
            return status == OK ? Reply(OK, currentEF.Body.Skip(offset).Take(length).ToArray()) : Reply(status);
        }

        private ushort UpdateBinary(int offset, byte[] data)
        {
            ushort status = CheckAccess(currentEF == null ? OPEN : currentEF.UpdateCode, false);
            if (status == OK && offset + data.Length > currentEF.Body.Length)
            {
                status = WRONG_OFFSET;
            }
            if (status == OK)
            {
                data.CopyTo(currentEF.Body, offset);
            }
            return status;
        }

        private APDUResponse ReadRecord(int number, int length)
        {
            ushort status = CheckAccess(currentEF == null ? OPEN : currentEF.ReadCode, true);
            if (status == OK && (number < 1 || number > currentEF.Records.Length))
            {
                status = NO_SUCH_RECORD;
            }
            if (status != OK)
            {
                return Reply(status);
            }
            byte[] record = currentEF.Records[number - 1];
            return Reply(OK, record.Take(length == 0 ? record.Length : length).ToArray());
        }

        private ushort UpdateRecord(int number, byte[] data)
        {
            ushort status = CheckAccess(currentEF == null ? OPEN : currentEF.UpdateCode, true);
            if (status == OK && (number < 1 || number > currentEF.Records.Length))
            {
                status = NO_SUCH_RECORD;
            }
            if (status == OK && data.Length > currentEF.Records[number - 1].Length)
            {
                status = WRONG_LENGTH;
            }
            if (status == OK)
            {
                data.CopyTo(currentEF.Records[number - 1], 0);
            }
            return status;
        }

        /// <summary>Code 0 under the MF is the holder PIN; the codes 0-7 under DFWIC open the files they guard.</summary>
        private ushort Verify(byte code, byte[] data)
        {
            if (data.Length != 8)
            {
                return WRONG_LENGTH;
            }
            if (currentDF == MF && code == 0)
            {
                return pin.Check(Pack(data));
            }
            if (currentDF != DFWIC || code >= wicCodes.Length)
            {
                return NO_SUCH_CODE;
            }
            ushort status = wicCodes[code].Check(data);
            if (status == OK)
            {
                verifiedCodes.Add(code);
            }
            return status;
        }

        /// <summary>Data: the packed unlock key (unlock) or PIN (change), then the packed new PIN.</summary>
        private ushort ChangeCode(bool unlock, byte code, byte[] data)
        {
            if (code != 0)
            {
                return NO_SUCH_CODE;
            }
            if (data.Length != 8)
            {
                return WRONG_LENGTH;
            }
            ushort status = (unlock ? unlockKey : pin).Check(data.Take(4).ToArray());
            if (status == OK)
            {
                pin.Value = data.Skip(4).ToArray();
                pin.Tries = MAX_TRIES;
            }
            return status;
        }

        /// <summary>Data: key number (shifted left once), file id, 8 random bytes. Key 0 signs; any other authenticates.</summary>
        private APDUResponse InternalAuthenticate(byte[] data)
        {
            if (data.Length != 10)
            {
                return Reply(WRONG_LENGTH);
            }
            byte[] key = (data[0] >> 1) == 0 ? signatureKey : authenticationKey;
            byte[] cryptogram = Diversification.TripleDES_16(key, data.Skip(2).ToArray());
            return Reply(OK, cryptogram.Skip(4).Take(8).ToArray());
        }

        /// <summary>Preissuing data (A4): 13 bytes, the CSN first. Application data (05): 12 bytes, byte 0's low
        /// nibble the PIN's maximum tries, byte 1 a bit per failed try.</summary>
        private APDUResponse GetData(byte tag)
        {
            byte[] result;
            switch (tag)
            {
                case 0xA4:
                    result = new byte[13];
                    csn.CopyTo(result, 0);
                    break;
                case 0x05:
                    result = new byte[12];
                    result[0] = MAX_TRIES;
                    result[1] = (byte)((1 << (MAX_TRIES - pin.Tries)) - 1);
                    break;
                default:
                    return Reply(WRONG_DATA);
            }
            return Reply(OK, result);
        }

        private static byte[] PinBlock(byte[] pin)
        {
            byte[] block = new byte[8];
            Array.Copy(pin, 0, block, block.Length - pin.Length, pin.Length);
            return block;
        }

        /// <summary>The low nibbles of 8 bytes, two a byte.</summary>
        private static byte[] Pack(byte[] block)
        {
            byte[] packed = new byte[4];
            for (int i = 0; i < packed.Length; i++)
            {
                packed[i] = (byte)(((block[2 * i] << 4) & 0xF0) + (block[2 * i + 1] & 0x0F));
            }
            return packed;
        }

        private static APDUResponse Reply(ushort status, byte[] data = null)
        {
            return new APDUResponse(data, status);
        }
    }
}
