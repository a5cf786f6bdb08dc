/*
 * Exceptions raised when a card answers a command with an unexpected status word; each carries
 * that status and the command that produced it. The read, update and select variants also record
 * which file was involved. The verify variant translates its status into a VerifySecretCodeResult.
 * Constructors are internal, so only this assembly raises these exceptions, though callers can
 * catch and inspect them.
 */
using System;
using RentaRa.SCReader;

namespace RentaRa.WICReader
{
    /// <summary>
    /// Base of the four card response exceptions below, so catching it covers all of them.
    /// </summary>
    public class WICCardResponseException : ApplicationException
    {
        /// <summary>
        /// The full two-byte status word; VerifyResult reads its high byte separately.
        /// </summary>
        public ushort APDUStatus { get; private set; }
        public APDUCommand APDUCommand { get; private set; }

        internal WICCardResponseException(String message, APDUCommand apduCommand, ushort apduStatus) : base(message) 
        {
            APDUStatus = apduStatus;
            APDUCommand = apduCommand;
        }
        
        internal WICCardResponseException(String message, Exception innerException, APDUCommand apduCommand, ushort apduStatus)
            : base(message, innerException) 
        {
            APDUStatus = apduStatus;
            APDUCommand = apduCommand;
        }
    }

    public class WICReadException : WICCardResponseException
    {
        /// <summary>
        /// Set once by the constructor and read through File.
        /// </summary>
        FILEID file;

        internal WICReadException(FILEID fileId, String message, APDUCommand apduCommand, ushort apduStatus) : base(message, apduCommand, apduStatus)
        {
            file = fileId;
        }

        internal WICReadException(FILEID fileId, String message, Exception innerException, APDUCommand apduCommand, ushort apduStatus)
            : base(message, innerException, apduCommand, apduStatus)
        {
            file = fileId;
        }

        public FILEID File
        {
            get { return file; }
        }
    }

    /// <summary>
    /// Same shape as WICReadException, used for a failed update of a file.
    /// </summary>
    public class WICUpdateException : WICCardResponseException
    {
        FILEID file;

        internal WICUpdateException(FILEID fileId, String message, APDUCommand apduCommand, ushort apduStatus) : base(message, apduCommand, apduStatus)
        {
            file = fileId;
        }

        internal WICUpdateException(FILEID fileId, String message, Exception innerException, APDUCommand apduCommand, ushort apduStatus)
            : base(message, innerException, apduCommand, apduStatus)
        {
            file = fileId;
        }

        public FILEID File
        {
            get { return file; }
        }
    }

    /// <summary>
    /// Same shape again, used for a failed file selection.
    /// </summary>
    public class WICSelectFileException : WICCardResponseException
    {
        FILEID file;

        internal WICSelectFileException(FILEID fileId, String message, APDUCommand apduCommand, ushort apduStatus)
            : base(message, apduCommand, apduStatus)
        {
            file = fileId;
        }

        internal WICSelectFileException(FILEID fileId, String message, Exception innerException, APDUCommand apduCommand, ushort apduStatus)
            : base(message, innerException, apduCommand, apduStatus)
        {
            file = fileId;
        }

        public FILEID File
        {
            get { return file; }
        }
    }

    public class WICVerifySecretCodeException : WICCardResponseException
    {
        internal WICVerifySecretCodeException(String message, APDUCommand apduCommand, ushort apduStatus)
            : base(message, apduCommand, apduStatus)
        {
        }

        internal WICVerifySecretCodeException(String message, Exception innerException, APDUCommand apduCommand, ushort apduStatus)
            : base(message, innerException, apduCommand, apduStatus)
        {
        }

        public VerifySecretCodeResult VerifyResult 
        {
            get
            {
                // Any status whose high byte is 0x63 counts as invalid, whatever the low byte, so
                // 0x63C2 and 0x6300 both give INVALID.
                if (APDUStatus >> 8 == 0x63)
                {
                    return VerifySecretCodeResult.INVALID;
                }
                // Only the exact word 0x6983 gives LOCKED; every other status falls through to
                // UNKNOWN.
                if (APDUStatus == 0x6983)
                {
                    return VerifySecretCodeResult.LOCKED;
                }

                return VerifySecretCodeResult.UNKNOWN;
            }
        }
    }
}
