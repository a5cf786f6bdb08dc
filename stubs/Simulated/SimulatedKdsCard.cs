// Stand-in: a simulated KDS (key diversification) card (an ICard) answering what SCAuthentication sends. It holds one
// key set, the stand-in mother keys (RentaRa.WICKeys), for test and production alike: SELECT of its application,
// VERIFY PIN (user "1234", admin "12345"), DIVERSIFY (the key slot in P2's low nibble, over the first 8 data bytes,
// Le bytes back) and SET TIME SPAN, the last two after the admin PIN.
using System;
using System.Linq;
using System.Text;
using RentaRa.SCReader;
using RentaRa.WICKeys;

namespace RentaRa.Stubs
{
    public class SimulatedKdsCard : ICard
    {
        private static readonly byte[] application = { 0xA0, 0x00, 0x00, 0x02, 0x56, 0x06, 0x00, 0x01 };
        private static readonly byte[] userPin = Encoding.ASCII.GetBytes("1234\0\0\0\0");
        private static readonly byte[] adminPin = Encoding.ASCII.GetBytes("12345\0\0\0");

        private bool selected;
        private bool admin;
        private bool connected = true;

        public object CardTerminal
        {
            get { return null; }
        }

        public byte[] GetAtr()
        {
            return new byte[] { 0x3B, 0x02, 0x14, 0x4B };
        }

        public void Disconnect()
        {
            connected = false;
        }

        public APDUResponse Transmit(APDUCommand command)
        {
            if (!connected)
            {
                throw new InvalidOperationException("The KDS card is disconnected.");
            }
            byte[] data = command.Data ?? new byte[0];
            if (command.Instruction == 0xA4 && command.P1 == 0x04)
            {
                selected = data.SequenceEqual(application);
                admin = false;
                return new APDUResponse(null, (ushort)(selected ? 0x9000 : 0x6A82));
            }
            if (!selected || command.Class != 0x90)
            {
                return new APDUResponse(null, 0x6E00);
            }
            switch (command.Instruction)
            {
                case 0x20:
                    bool verified = data.SequenceEqual(command.P2 == 0x01 ? adminPin : userPin);
                    admin = verified && command.P2 == 0x01;
                    return new APDUResponse(null, (ushort)(verified ? 0x9000 : 0x6300));
                case 0x04:
                    int motherKey = Diversification.IndexOfSlot(command.P2 & 0x0F);
                    if (!admin || motherKey < 0 || data.Length < 8)
                    {
                        return new APDUResponse(null, (ushort)(admin ? 0x6A80 : 0x6982));
                    }
                    return new APDUResponse(Diversification.Diversify(motherKey, data).Take(command.Le).ToArray(), 0x9000);
                case 0x06:
                    return new APDUResponse(null, (ushort)(admin ? 0x9000 : 0x6982));
                default:
                    return new APDUResponse(null, 0x6D00);
            }
        }
    }
}
