/*
 * Derives card keys locally from a built-in table of mother keys. It applies two-key triple DES in
 * ECB mode to the first 8 bytes of the diversification data. Initialize must run first to load the
 * table; Terminate does nothing.
 */
using RentaRa.WICKeys;
using System.Security.Cryptography;

namespace RentaRa.WICReader
{
    public class HardCodedAuthentication : IAuthentication
    {
        /// <summary>
        /// Indexed by the integer value of MotherKey; null until Initialize runs.
        /// </summary>
        private byte[][] motherKeys;
        public void Initialize()
        {
            motherKeys = WICKeys.WICKeys.GetKeys();
        }

        public void Terminate()
        {
        }

        public byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] MCDID)
        {
            // PAN is not used; the result depends only on the chosen mother key and the first 8
            // bytes of MCDID.
            return TripleDES_16(motherKeys[(int)motherKey], MCDID);
        }

        #region TripleDES implementation

        private static byte[] TripleDES_16(byte[] key, byte[] data)
        {
            // The 16-byte key is split in halves, with the second half as k1 and the first half as
            // k2.
            byte[] k1 = new byte[] { key[8], key[9], key[10], key[11], key[12], key[13], key[14], key[15] };
            byte[] k2 = new byte[] { key[0], key[1], key[2], key[3], key[4], key[5], key[6], key[7] };

            // tmp1 receives the chain encrypt k1, decrypt k2, encrypt k1, and tmp2 the mirrored
            // chain encrypt k2, decrypt k1, encrypt k2. Only the first 8 bytes of each buffer are
            // used afterwards.
            byte[] tmp1 = new byte[16];
            byte[] tmp2 = new byte[16];


            using System.Security.Cryptography.DESCryptoServiceProvider des1 = new System.Security.Cryptography.DESCryptoServiceProvider();
            // ECB applies no chaining or IV, so each 8-byte block is processed on its own.
            des1.Mode = System.Security.Cryptography.CipherMode.ECB;
            des1.Key = k1;

            using System.Security.Cryptography.DESCryptoServiceProvider des2 = new System.Security.Cryptography.DESCryptoServiceProvider();
            des2.Mode = System.Security.Cryptography.CipherMode.ECB;
            des2.Key = k2;


            // Message
            using (ICryptoTransform transform = des1.CreateEncryptor())
                transform.TransformBlock(data, 0, 8, tmp1, 0);
            using (ICryptoTransform transform = des2.CreateDecryptor())
                transform.TransformBlock(tmp1, 0, 16, tmp1, 0);
            using (ICryptoTransform transform = des1.CreateEncryptor())
                transform.TransformBlock(tmp1, 0, 16, tmp1, 0);


            // Mac
            using (ICryptoTransform transform = des2.CreateEncryptor())
                transform.TransformBlock(data, 0, 8, tmp2, 0);
            using (ICryptoTransform transform = des1.CreateDecryptor())
                transform.TransformBlock(tmp2, 0, 16, tmp2, 0);
            using (ICryptoTransform transform = des2.CreateEncryptor())
                transform.TransformBlock(tmp2, 0, 16, tmp2, 0);

            // The second chain's 8 bytes come first, then the first chain's, giving a 16-byte key.
            return new byte[] { tmp2[0], tmp2[1], tmp2[2], tmp2[3], tmp2[4], tmp2[5], tmp2[6], tmp2[7], 
                                    tmp1[0], tmp1[1], tmp1[2], tmp1[3], tmp1[4], tmp1[5], tmp1[6], tmp1[7] };
        }


        #endregion
    }
}
