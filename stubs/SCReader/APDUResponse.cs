// Stand-in for RentaRa.SCReader.APDUResponse, from the maker's card-reader layer: a response APDU.
using System;

namespace RentaRa.SCReader
{
    public class APDUResponse
    {
        public APDUResponse(byte[] data, ushort status)
        {
            Data = data ?? new byte[0];
            SW1 = (byte)(status >> 8);
            SW2 = (byte)status;
        }

        public byte[] Data { get; private set; }

        public byte SW1 { get; private set; }

        public byte SW2 { get; private set; }

        public ushort Status
        {
            get { return (ushort)((SW1 << 8) | SW2); }
        }

        public override string ToString()
        {
            return String.Format("Response Data: {0} Status: {1:X4}", Convert.ToHexString(Data), Status);
        }
    }
}
