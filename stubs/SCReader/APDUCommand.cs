// Stand-in for RentaRa.SCReader.APDUCommand, from the maker's card-reader layer: a command APDU.
using System;

namespace RentaRa.SCReader
{
    public class APDUCommand
    {
        public APDUCommand(byte cla, byte ins, byte p1, byte p2, byte[] data, byte le)
        {
            Class = cla;
            Instruction = ins;
            P1 = p1;
            P2 = p2;
            Data = data;
            Le = le;
        }

        public byte Class { get; private set; }

        public byte Instruction { get; private set; }

        public byte P1 { get; private set; }

        public byte P2 { get; private set; }

        public byte[] Data { get; private set; }

        public byte Le { get; private set; }

        public override string ToString()
        {
            return String.Format("APDU {0:X2}{1:X2}{2:X2}{3:X2} Data: {4} Le: {5:X2}", Class, Instruction, P1, P2,
                Data == null ? "" : Convert.ToHexString(Data), Le);
        }
    }
}
