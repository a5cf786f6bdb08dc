// Part of the stand-ins (no maker's code): diversifies a stand-in mother key over 8 bytes of data the way the project
// computes it (see HardCodedAuthentication), for the simulated cards, the key server and the SAM.
using System;
using System.Linq;
using System.Security.Cryptography;

namespace RentaRa.WICKeys
{
    internal static class Diversification
    {
        /// <summary>Mother key names, at their index in WICKeys.GetKeys().</summary>
        private static readonly string[] names =
        {
            null, "MKCARDSC1", "MKCARDSC2", "MKWICSC0", "MKWICSC1", "MKWICSC2", "MKWICSC3", "MKWICSC4", "MKWICSC5",
            "MKWICSC6", "MKWICSC7", "MKAUTH", "MKSIGN"
        };

        /// <summary>Mother key index of each KDS key slot or SAM key group: MKSIGN, MKAUTH, MKCARDSC1-2, MKWICSC0-7.</summary>
        private static readonly int[] bySlot = { 12, 11, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        public static int IndexOf(string motherKeyName)
        {
            return Array.IndexOf(names, motherKeyName);
        }

        public static int IndexOfSlot(int slot)
        {
            return slot < bySlot.Length ? bySlot[slot] : -1;
        }

        public static byte[] Diversify(int motherKey, byte[] data)
        {
            return TripleDES_16(WICKeys.GetKeys()[motherKey], data);
        }

        /// <summary>The 16-byte two-key triple DES of 8 bytes of data under both orders of the key's halves.</summary>
        public static byte[] TripleDES_16(byte[] key, byte[] data)
        {
            byte[] swapped = new byte[16];
            Array.Copy(key, 8, swapped, 0, 8);
            Array.Copy(key, 0, swapped, 8, 8);
            byte[] result = new byte[16];
            Encrypt(key, data).CopyTo(result, 0);
            Encrypt(swapped, data).CopyTo(result, 8);
            return result;
        }

        private static byte[] Encrypt(byte[] key, byte[] data)
        {
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = key.Concat(key.Take(8)).ToArray();
                return des.EncryptEcb(new ReadOnlySpan<byte>(data, 0, 8), PaddingMode.None);
            }
        }
    }
}
