/*
 * Derives card keys on a key-derivation smart card through raw APDUs. Every PIN check first
 * selects the card application. Initialize verifies the user PIN, while each derivation and
 * SetTimeSpan verify the admin PIN before sending their own command. The derivation command
 * carries the key set and slot, a key length and crypto type chosen from the MotherKey, and the
 * input data with the current date and hour appended.
 */
using System;
using System.Collections.Generic;
using RentaRa.SCReader;

namespace RentaRa.WICReader
{
    class SCAuthentication : IAuthentication
    {
        private ICard kdsCard;
        /// <summary>
        /// Switches the key set from 0x00 to 0x10 in every derivation.
        /// </summary>
        private bool useProductionKeys;

        public SCAuthentication(ICard kdsCard, bool useProductionKeys)
        {
            this.kdsCard = kdsCard;
            this.useProductionKeys = useProductionKeys;
        }

        public void Initialize()
        {
            byte[] pin = new byte[] { 49, 50, 51, 52, 0x0, 0x0, 0x0, 0x0 };
            VerifyPin(pin, false);
        }

        public void Terminate()
        {
            kdsCard.Disconnect();
        }

        public byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] data)
        {
            byte[] pin = new byte[] { 49, 50, 51, 52, 53, 0x0, 0x0, 0x0 };
            // The admin PIN is verified again on every call, so each derivation costs a select, a
            // verify and the derive command.
            VerifyPin(pin, true);

            byte keySet;
            // P2 combines key set and slot, so a production MKWICSC2 request gives 0x10 | 0x6 =
            // 0x16.
            keySet = useProductionKeys ? (byte)0x10 : (byte)0x0;

            byte keySlot;
            // Slots 0x0 to 0xA follow the listed mother keys in order; any other value uses 0xB.
            if (motherKey == MotherKey.MKSIGN)
            {
                keySlot = 0x0;
            }
            else if (motherKey == MotherKey.MKAUTH)
            {
                keySlot = 0x1;
            }
            else if (motherKey == MotherKey.MKCARDSC1)
            {
                keySlot = 0x2;
            }
            else if (motherKey == MotherKey.MKCARDSC2)
            {
                keySlot = 0x3;
            }
            else if (motherKey == MotherKey.MKWICSC0)
            {
                keySlot = 0x4;
            }
            else if (motherKey == MotherKey.MKWICSC1)
            {
                keySlot = 0x5;
            }
            else if (motherKey == MotherKey.MKWICSC2)
            {
                keySlot = 0x6;
            }
            else if (motherKey == MotherKey.MKWICSC3)
            {
                keySlot = 0x7;
            }
            else if (motherKey == MotherKey.MKWICSC4)
            {
                keySlot = 0x8;
            }
            else if (motherKey == MotherKey.MKWICSC5)
            {
                keySlot = 0x9;
            }
            else if (motherKey == MotherKey.MKWICSC6)
            {
                keySlot = 0xA;
            }
            else
            {
                keySlot = 0xB;
            }

            byte keyLength;
            byte cryptoType;

            // The key length becomes the command's Le; MKAUTH and MKSIGN get 16 bytes with crypto
            // type 1, all others 8 bytes with type 0.
            if (motherKey == MotherKey.MKAUTH || motherKey == MotherKey.MKSIGN)
            {
                keyLength = 16;
                cryptoType = 1;
            }
            else
            {
                keyLength = 8;
                cryptoType = 0;
            }

            // Concat date to KDFvalue
            byte[] inputData = new byte[data.Length + 4];
            // The 4 appended bytes come from ConvertToCardDateTime, so the same data gives
            // different input each hour.
            data.CopyTo(inputData, 0);
            ConvertToCardDateTime(DateTime.Now).CopyTo(inputData, data.Length);


            APDUCommand apduCommand = new APDUCommand(0x90, 0x04, cryptoType, (byte)(keySet | keySlot), inputData, keyLength);
            APDUResponse apduResponse = kdsCard.Transmit(apduCommand);

            // If SW1 is 0x61, means that Gemalto didn't had enougth time to answer. GetResponse is need.
            if (apduResponse.SW1 == 0x61)
            {
                // GET RESPONSE asks for exactly SW2 bytes. Only its status is checked, and its
                // data replaces the first response.
                apduCommand = new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, apduResponse.SW2);
                apduResponse = kdsCard.Transmit(apduCommand);
                if (apduResponse.Status != 0x9000)
                {
                    throw new SCAuthenticationException(String.Format("GetResponse error. Error Code: 0x{0}", apduResponse.Status.ToString("X4")));
                }
            }
            else if (apduResponse.Status != 0x9000)
            {
                throw new SCAuthenticationException(String.Format("GetDiversifiedKeyValue error. Error Code: 0x{0}", apduResponse.Status.ToString("X4")));
            }

            byte[] key = apduResponse.Data;

            if (motherKey == MotherKey.MKAUTH || motherKey == MotherKey.MKSIGN)
            {
                return key;
            }
            else
            {
                // An 8-byte key is copied into both halves of a 16-byte array, so keys other than
                // MKAUTH and MKSIGN also come back as 16 bytes.
                byte[] ret = new byte[16];
                key.CopyTo(ret, 0);
                key.CopyTo(ret, 8);
                return ret;
            }
        }

        public void SetTimeSpan(DateTime startDate, DateTime endDate)
        {
            byte[] pin = new byte[] { 49, 50, 51, 52, 53, 0x0, 0x0, 0x0 };
            VerifyPin(pin, true);

            byte[] dt = new byte[8];
            // Start and end follow each other, 4 bytes each in the card date format, after the
            // admin PIN check.
            ConvertToCardDateTime(startDate).CopyTo(dt, 0);
            ConvertToCardDateTime(endDate).CopyTo(dt, 4);
            APDUCommand apduCommand = new APDUCommand(0x90, 0x06, 0x0, 0x0, dt, 0x0);
            APDUResponse apduResponse = kdsCard.Transmit(apduCommand);
            if (apduResponse.Status != 0x9000)
            {
                throw new SCAuthenticationException(String.Format("SetTimeSpan error. Error Code: 0x{0}", apduResponse.Status.ToString("X4")));
            }
        }

        private byte[] ConvertToCardDateTime(DateTime dt)
        {
            // Four bytes: year minus 2000, month, day and hour. Minutes are dropped, and a year
            // before 2000 wraps round to a large byte value.
            byte[] dateTime = new byte[] { (byte)(dt.Year - 2000), (byte)dt.Month, (byte)dt.Day, (byte)dt.Hour };
            return dateTime;
        }

        private void SelectApp()
        {
            byte[] aid = new byte[] { 0xA0, 0x00, 0x00, 0x02, 0x56, 0x06, 0x00, 0x01 };
            APDUCommand apduCommand = new APDUCommand(0x00, 0xA4, 0x04, 0x00, aid, (byte)aid.Length);
            APDUResponse apduResponse = kdsCard.Transmit(apduCommand);
            // 0x6108 is accepted alongside 0x9000, and no GET RESPONSE is sent for it.
            if (apduResponse.Status != 0x9000 && apduResponse.Status != 0x6108)
            {
                throw new SCAuthenticationException(String.Format("Select Application error. Error Code: 0x{0}", apduResponse.Status.ToString("X4")));
            }
        }

        private void VerifyPin(byte[] pin, bool isAdminPin)
        {
            this.SelectApp();
            // isAdminPin switches P2 between 0x01 and 0x00; any status other than 0x9000 throws.
            APDUCommand apduCommand = new APDUCommand(0x90, 0x20, 0x00, (byte)(isAdminPin ? 0x01 : 0x00), pin, 0x00);
            APDUResponse apduResponse = kdsCard.Transmit(apduCommand);
            if (apduResponse.Status != 0x9000)
            {
                throw new SCAuthenticationException(String.Format("VerifyPin error. Error Code: 0x{0}", apduResponse.Status.ToString("X4")));
            }
        }
    }
}
