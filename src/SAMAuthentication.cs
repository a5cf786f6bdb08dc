/*
 * Derives card keys through a SAM card reached via SAMReader. The PAN's six-character prefix picks
 * a configured SAMKeySlot, which supplies the slot number and key version. The MotherKey picks a
 * group number, a key length and a crypto type, and SAMReader performs the derivation. Initialize
 * must run before any derivation and creates the reader once; Terminate disposes it and clears the
 * flag. A user PIN, if given at construction, is passed on when the reader is created.
 */
using System;
using System.Collections.Generic;
using RentaRa.SAM;
using RentaRa.SCReader;
using log4net;
using System.Linq;

namespace RentaRa.WICReader
{
    public class SAMAuthentication : IAuthentication
    {
        private ILog logger = LogManager.GetLogger(typeof(SAMAuthentication));

        private ISecureMessageKeysProvider smProvider;
        private ICard samCard;
        private TerminalHelper terminalHelper;
        private string userPin;
        SAMReader samReader;

        bool initialized = false;

        /// <summary>
        /// Static, so every instance shares it; each derivation copies it onto SAMReader's own
        /// static property just before the call.
        /// </summary>
        public static DateTime? TestOnlyDiversificationDate { get; set; }

        /// <summary>
        /// GetSlot matches PAN prefixes against these entries. It is empty when the constructor
        /// received null, which makes every derivation fail at lookup.
        /// </summary>
        ICollection<SAMKeySlot> samSlots;

        /// <summary>
        /// Maps one WIC authority prefix to the SAM slot and key version used for its keys.
        /// </summary>
        public class SAMKeySlot
        {
            public String WicAuthority { get; private set; }
            public byte SlotNumber { get; private set; }
            public byte KeyVersion { get; private set; }
            public SAMKeySlot(String wicAuthority, byte slotNumber, byte keyVersion)
            {
                // An empty authority is rejected as well as a null one.
                if (string.IsNullOrEmpty(wicAuthority))
                {
                    throw new ArgumentException("SAMKeySlot contructor error. wicAuthority cannot be null.", "wicAuthority");
                }

                WicAuthority = wicAuthority;
                SlotNumber = slotNumber;
                KeyVersion = keyVersion;
            }
        }

        public SAMAuthentication(ICollection<SAMKeySlot> samSlots,
                                    ISecureMessageKeysProvider smProvider,
                                    ICard samCard)
        {
            // A null collection becomes an empty list rather than an error, but smProvider and
            // samCard must not be null.
            if (samSlots == null)
            {
                this.samSlots = new List<SAMKeySlot>();
            }
            else
            {
                this.samSlots = samSlots;
            }

            if (smProvider == null)
            {
                throw new ArgumentException("smProvider cannot be null");
            }
            this.smProvider = smProvider;

            if (samCard == null)
            {
                throw new ArgumentException("samCard cannot be null");
            }
            this.samCard = samCard;
        }

        public SAMAuthentication(ICollection<SAMKeySlot> samSlots,
                                    ISecureMessageKeysProvider smProvider,
                                    ICard samCard,
                                    String userPin)
        {
            if (samSlots == null)
            {
                this.samSlots = new List<SAMKeySlot>();
            }
            else
            {
                this.samSlots = samSlots;
            }

            if (smProvider == null)
            {
                throw new ArgumentException("smProvider cannot be null");
            }
            this.smProvider = smProvider;

            if (samCard == null)
            {
                throw new ArgumentException("samCard cannot be null");
            }
            this.samCard = samCard;

            // The PIN must be 1 to 8 characters; this overload never accepts null or empty.
            if (string.IsNullOrEmpty(userPin) || userPin.Length > 8)
            {
                 throw new ArgumentException("invalid user pin");
            }

            this.userPin = userPin;
        }

        public void Initialize()
        {

            logger.Debug("Initialize");
            // Repeat calls return early, so the existing reader is reused rather than recreated.
            if (initialized)
            {
                logger.Debug("SAMAuthentication already initialized");
                return;
            }

            logger.Debug("creating sam reader");
            // Only the four-argument constructor sets a PIN; the three-argument one leaves it
            // null, and the reader is then created without it.
            if (!string.IsNullOrEmpty(userPin))
            {
                samReader = new SAMReader(smProvider, samCard, userPin); 
            }
            else
            {
                samReader = new SAMReader(smProvider, samCard);
            }

            logger.Debug("Initialized!");
            initialized = true;

        }

        public void Terminate()
        {
            // Clears the flag before disposing, so GetDiversifiedKeyValue throws until Initialize
            // creates a new reader.
            initialized = false;
            samReader.Dispose();
        }

        public byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] data)
        {

            logger.Debug("GetDiversifiedKeyValue +");
            // Throws rather than creating the reader on demand.
            if (!initialized)
            {
                logger.Error("SAMAuthentication method not initialized.");
                throw new SCAuthenticationException("SAMAuthentication method not initialized.");
            }

            SAMKeySlot samKeySlot = GetSlot(PAN);
            byte mckGroup = 0;
            // Groups 0 to 10 follow the listed mother keys in order; any other value falls through
            // to 11.
            if (motherKey == MotherKey.MKSIGN)
            {
                mckGroup = 0;
            }
            else if (motherKey == MotherKey.MKAUTH)
            {
                mckGroup = 1;
            }
            else if (motherKey == MotherKey.MKCARDSC1)
            {
                mckGroup = 2;
            }
            else if (motherKey == MotherKey.MKCARDSC2)
            {
                mckGroup = 3;
            }
            else if (motherKey == MotherKey.MKWICSC0)
            {
                mckGroup = 4;
            }
            else if (motherKey == MotherKey.MKWICSC1)
            {
                mckGroup = 5;
            }
            else if (motherKey == MotherKey.MKWICSC2)
            {
                mckGroup = 6;
            }
            else if (motherKey == MotherKey.MKWICSC3)
            {
                mckGroup = 7;
            }
            else if (motherKey == MotherKey.MKWICSC4)
            {
                mckGroup = 8;
            }
            else if (motherKey == MotherKey.MKWICSC5)
            {
                mckGroup = 9;
            }
            else if (motherKey == MotherKey.MKWICSC6)
            {
                mckGroup = 10;
            }
            else
            {
                mckGroup = 11;
            }
            
            byte kvpn = 0;
            byte cryptoType = 0;

            // Only MKAUTH and MKSIGN ask for 16 bytes with crypto type 1; all others ask for 8
            // bytes with type 0.
            if (motherKey == MotherKey.MKAUTH || motherKey == MotherKey.MKSIGN)
            {
                kvpn = 16;
                cryptoType = 1;
            }
            else
            {
                kvpn = 8;
                cryptoType = 0;
            }

            logger.Debug("invoking samReader.GetDiversifiedKeyValue");
            // Copied on every call, so a null here also clears any date set earlier on SAMReader.
            SAMReader.TestOnlyDiversificationDate = TestOnlyDiversificationDate;
            return samReader.GetDiversifiedKeyValue(samKeySlot.SlotNumber, samKeySlot.KeyVersion,
                                                        mckGroup, data, kvpn, cryptoType);

        }

        private SAMKeySlot GetSlot(byte[] PAN)
        {
            // BitConverter.ToString gives uppercase hex pairs joined by dashes; dashes and leading
            // '0' characters are removed. The first six remaining characters must equal a slot's
            // WicAuthority exactly, so PAN {0x01, 0x23, 0x45, 0x67, 0x89} gives "123456789" and
            // looks up "123456".
            String pan = BitConverter.ToString(PAN).Replace("-", "").TrimStart(new char[] { '0' });
            // A PAN with fewer than six digits left after trimming fails here, before any lookup.
            if (pan.Length < 6)
            {
                throw new SCAuthenticationException(String.Format("WIC Authority is not defined. PAN ({0})", pan));
            }
            pan = pan.Substring(0, 6);
            SAMKeySlot slot = samSlots.FirstOrDefault<SAMKeySlot>(s => pan.Equals(s.WicAuthority));
            if (slot == null)
            {
                throw new SCAuthenticationException(String.Format("WIC Authority is not defined. PAN ({0})", pan));
            }
            return slot;
        }
    }
}
