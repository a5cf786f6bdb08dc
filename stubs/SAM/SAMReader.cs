// Stand-in for RentaRa.SAM, the SAM library and its SAM card: the secure-message keys provider is handed in by the
// caller (this project calls none of its members), and SAMReader derives keys from the stand-in mother keys
// (RentaRa.WICKeys) by key group, numbered as SAMAuthentication numbers them, giving kvpn bytes back.
using System;
using System.Linq;
using RentaRa.SCReader;
using RentaRa.WICKeys;

namespace RentaRa.SAM
{
    public interface ISecureMessageKeysProvider
    {
    }

    public class SAMReader : IDisposable
    {
        private bool disposed;

        /// <summary>The date the keys are diversified for, in tests; null for today.</summary>
        public static DateTime? TestOnlyDiversificationDate { get; set; }

        public SAMReader(ISecureMessageKeysProvider smProvider, ICard samCard)
        {
        }

        public SAMReader(ISecureMessageKeysProvider smProvider, ICard samCard, string userPin)
        {
        }

        public byte[] GetDiversifiedKeyValue(byte slot, byte keyVersion, byte mckGroup, byte[] data, byte kvpn,
            byte cryptoType)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("SAMReader");
            }
            int motherKey = Diversification.IndexOfSlot(mckGroup);
            if (motherKey < 0)
            {
                throw new ArgumentException("Unknown key group.", "mckGroup");
            }
            return Diversification.Diversify(motherKey, data).Take(kvpn).ToArray();
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
