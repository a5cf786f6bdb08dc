/*
 * Drives a smart card through command exchanges that select files, read and write their fields and
 * records, verify and reset secret codes, and run card challenges. A session must be opened with
 * an authentication provider before almost any card operation, and CloseSession wipes every cached
 * value. Selection is tracked in two fields, the current master or dedicated file and the current
 * elementary file. Field and record reads and writes act on whichever elementary file SelectFile
 * left current. Before each one, AccessForRead or AccessForUpdate presents a secret code derived
 * by the provider from a mother key, PAN and CSN, and sends it once per MF/DF selection. PAN, CSN,
 * CTC, the reference date and the version strings are read lazily, after which the previous
 * selection is selected again.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using RentaRa.WICReader.APDUCommands;
using RentaRa.Utils;
using RentaRa.SCReader;

namespace RentaRa.WICReader
{
    /// <summary>
    /// One instance wraps one ICard, and session state, selection and caches live in its fields, so
    /// every call on the instance shares them.
    /// </summary>
    public class WicReader
    {
        /// <summary>
        /// Currently selected master or dedicated file. Only SelectMFDF sets it, and that call also
        /// clears selectedEF. It stays null until the first such selection and after CloseSession.
        /// </summary>
        private File selectedMFDF;

        /// <summary>
        /// Currently selected elementary file. ReadField, UpdateField, ReadRecord and the other
        /// data methods require it to be non-null and act on it.
        /// </summary>
        private File selectedEF;

        /// <summary>
        /// Set only by a successful OpenSession and cleared by CloseSession. The guards at the top
        /// of most members test it.
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// Cached PAN bytes, filled on first use by the PAN getter and wiped by CloseSession. Every
        /// key derivation also passes them to the provider.
        /// </summary>
        private byte[] pan;

        /// <summary>
        /// Cached CSN bytes, read once from EFCARD and reused as the diversification data for every
        /// derived key.
        /// </summary>
        private byte[] csn;

        /// <summary>
        /// Cached ATR, taken from the card object rather than from a file.
        /// </summary>
        private byte[] atr;

        /// <summary>
        /// Cached CTC bytes held in host byte order. They are reversed from the card's order on
        /// little-endian hosts so that BitConverter.ToInt32 can read them directly.
        /// </summary>
        private byte[] ctc;

        /// <summary>
        /// Card the reader works with, exposed internally through the Card property.
        /// </summary>
        private ICard card;

        /// <summary>
        /// Builds the command objects that ExecuteCommand runs; one provider is created per reader.
        /// </summary>
        private WICCardCommands wicCommandsProvider;

        /// <summary>
        /// Current authentication provider. It outlives CloseSession(false) and is terminated when
        /// the next OpenSession replaces it.
        /// </summary>
        private IAuthentication auth;

        /// <summary>
        /// Length in bytes of secret codes, padded PIN buffers, the InternalAuthentication
        /// challenge and the GetSignature input. Derived keys are cut to this length before being
        /// sent.
        /// </summary>
        private const int SECRET_CODE_LEN = 8;

        private log4net.ILog logger = log4net.LogManager.GetLogger(typeof(WicReader));

        /// <summary>
        /// DateTime.MinValue marks the reference date as not yet read. The getter uses a second
        /// marker while it parses.
        /// </summary>
        private DateTime referenceDate = DateTime.MinValue;

        /// <summary>
        /// Filled together with majorVersion by ReadEFWICAdmin; null means not yet read.
        /// </summary>
        private String minorVersion = null;

        private String majorVersion = null;

        /// <summary>
        /// Names of files whose read code has been presented since the last MF/DF selection, so
        /// AccessForRead skips them. SelectMFDF and CloseSession clear it.
        /// </summary>
        private ArrayList readAccess = new ArrayList();

        /// <summary>
        /// Names of files whose update code has been presented since the last MF/DF selection,
        /// cleared at the same points as readAccess.
        /// </summary>
        private ArrayList updateAccess = new ArrayList();

        /// <summary>
        /// Only stores the card and creates the command provider. No card I/O happens here, and the
        /// session stays closed until OpenSession.
        /// </summary>
        public WicReader(ICard card)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("Constructor +");
            }
            this.card = card;
            wicCommandsProvider = new WICCardCommands();
            if(logger.IsDebugEnabled){
            	logger.Debug("Constructor -");
            }
        }

        /// <summary>
        /// Opens a session with a HardCodedAuthentication provider and fails the same way as the
        /// provider-taking overload.
        /// </summary>
        public void OpenSession()
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession +");
            }
            OpenSession(new HardCodedAuthentication());
            if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession -");
            }
        }
      
        
        /// <summary>
        /// Opens a session whose keys come from an SCAuthentication provider built on a second
        /// card. useProductionKeys is passed straight to that provider.
        /// </summary>
        public void OpenSession(ICard kdsCard, bool useProductionKeys)
        {
        	if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession +");
        		logger.Debug(string.Format("OpenSession kdsCard - ProdKeys: {0}", useProductionKeys));
        	}
            OpenSession(new SCAuthentication(kdsCard, useProductionKeys));
            if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession -");
            }
        }
        
        /// <summary>
        /// Refuses to open twice. A provider left from an earlier session is terminated before the
        /// new one is initialized, and isOpen is set only after Initialize returns.
        /// </summary>
        public void OpenSession(IAuthentication authenticationMethod)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession +");
            	logger.Debug(string.Format("OpenSession AuthMethod: {0}", authenticationMethod));
            }
            if (!isOpen)
            {
                try
                {
                    logger.Debug("Initializing authentication provider");
					// auth survives CloseSession(false), so a provider kept from that call is
					// terminated here.
					if(auth != null){
						auth.Terminate();
					}
                    auth = authenticationMethod;
                    auth.Initialize();
                }catch(Exception e){
					logger.Error("IAuthentication error. ", e);
					// Dropping the reference keeps the failed provider from being used or
					// terminated later, and the session stays closed.
					auth = null;
					throw new WICReaderException("Error initializing authentication provider.", e);
				}
                isOpen = true;
            }
            else
            {
                logger.Error("The wic session is already open.");
                throw new WICReaderException("The wic session is already open.");
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("OpenSession -");
            }
        }
     
        /// <summary>
        /// Changes nothing when no session is open. Otherwise it wipes every cached value, the
        /// selection and both access caches, so the next session re-reads everything from the card.
        /// The provider is terminated only when asked, and its reference is kept either way.
        /// </summary>
        public void CloseSession(bool terminateAuthenticator)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("CloseSession +");
            }
            if (isOpen)
            {
            	logger.Debug("Cleaning cache");
                isOpen = false;
                pan = null;
                atr = null;
                csn = null;
                ctc = null;
                referenceDate = DateTime.MinValue;
                minorVersion = null;
                majorVersion = null;
                selectedMFDF = null;
                selectedEF = null;
                readAccess.Clear();
                updateAccess.Clear();
                if(auth != null) {
	                if (terminateAuthenticator)
	                {
	                	logger.Debug("Finalizing authentication provider");
	                    auth.Terminate();
	                }
                }

            }
            if(logger.IsDebugEnabled){
            	logger.Debug("CloseSession -");
            }
        }

        /// <summary>Returns true if the card session is open.</summary>
        /// <returns>true if the card session is open, false otherwise.</returns>
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }
        /// <summary>
        /// Looks the numeric id up in WICData and hands the file to SelectFile(File), which skips
        /// the card when the file is already selected.
        /// </summary>
        public void SelectFile(FILEID fileID)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("SelectFile +");
            	logger.Debug(string.Format("FILEID: {0}", fileID));
            }
            File file = WICData.GetFile((ushort)fileID);
            SelectFile(file);
            if(logger.IsDebugEnabled){
            	logger.Debug("SelectFile -");
            }
        }

        /// <summary>
        /// Sends the pre-issuing data command and returns the response data as is. The selection is
        /// not changed.
        /// </summary>
        public byte[] GetPreissuingData()
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("GetPreissuingData +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            byte[] preissuingData = ExecuteCommand(wicCommandsProvider.PreissuingData());
            if(logger.IsDebugEnabled){
            	logger.Debug("PreissuingData: " + BinaryUtils.ByteArrayToHexString(preissuingData));
            	logger.Debug("GetPreissuingData -");
            }
            return preissuingData;
        }

        /// <summary>
        /// Returns the response data of the application data command for whatever file is selected.
        /// GetRemainingPinTries selects EFCARDSC first and decodes this data.
        /// </summary>
        public byte[] GetApplicationData()
        {
        	if(logger.IsDebugEnabled){
	            logger.Debug("GetApplicationData +");
	        }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            byte[] appData = ExecuteCommand(wicCommandsProvider.ApplicationData());
            if(logger.IsDebugEnabled){
            	logger.Debug(string.Format("ApplicationData: {0}", BinaryUtils.ByteArrayToHexString(appData)));
            	logger.Debug("GetApplicationData -");
            }
            return appData;
        }

        
        /// <summary>
        /// Challenges the card with 8 random bytes and checks its answer against a MAC computed
        /// locally with the MKAUTH key derived from the CSN. A mismatch returns false rather than
        /// throwing.
        /// </summary>
        public bool InternalAuthentication()
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("InternalAuthentication +");
            }
            
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            byte[] inputDataBlock = new byte[SECRET_CODE_LEN];
            // A cryptographic generator gives a fresh, unpredictable challenge on every call, so
            // an earlier card answer does not match a new one.
            using (RandomNumberGenerator r = RandomNumberGenerator.Create())
            {
                r.GetBytes(inputDataBlock);
            }
            // MF and then DFWIC are selected before the command is sent. SelectFile skips either
            // step if that file is already selected.
            SelectFile(FILEID.MF);
            SelectFile(FILEID.DFWIC);            
            // The access code named WICSC2 and the value 10 are passed to the command as given.
            byte[] result = ExecuteCommand(wicCommandsProvider.InternalAuthenticate(new AccessCode("WICSC2").Code, 10, inputDataBlock));
            // If CSN is not cached yet, reading it briefly selects EFCARD and then restores the
            // previous selection.
            byte[] mkauth = GetDiversifiedKeyValue(MotherKey.MKAUTH, CSN);
            byte[] cmac = WICReaderUtils.TripleDES_16(mkauth, inputDataBlock);
			bool retStatus = true;
            // Bytes 4 to 7 of the local MAC must equal bytes 0 to 3 of the card's answer. For
            // example, a MAC ending 1A 2B 3C 4D matches an answer starting 1A 2B 3C 4D. The loop
            // checks all four bytes without stopping early.
            for (int i = 0; i < 4; i++)
            {
                if (cmac[4 + i] != result[i])
                {
                    retStatus = false;
                }
            }
	        if(logger.IsDebugEnabled){
	            logger.Debug(string.Format("InternalAuthentication Result: {0}", retStatus));
	            logger.Debug("InternalAuthentication -");
	        }
            return retStatus;
        }

        /// <summary>
        /// Writes counter+1 big-endian to EFWICTRANSCTR, then reads it back so the cache holds what
        /// the card now stores. For example, 5 becomes 6: GetBytes gives 06 00 00 00 on a
        /// little-endian host, which is reversed to 00 00 00 06 before the write.
        /// </summary>
        public void IncrementCTC()
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("IncrementCTC +");
            }
            int currentCTC = CTC;
            currentCTC++;
            // Selected explicitly because the CTC getter re-selects whatever was selected before
            // it ran.
            SelectFile(FILEID.EFWICTRANSCTR);
            byte[] newCtc = BitConverter.GetBytes(currentCTC);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(newCtc);
            }
            UpdateField("CTC", newCtc);
            // The read-back is reversed exactly as in the CTC getter so the cached bytes stay in
            // host order.
            ctc = ReadField("CTC");
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ctc);
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("IncrementCTC -");
            }
        }
        
        /// <summary>
        /// Writes zero to the counter and refreshes the cache from the card, like IncrementCTC. It
        /// has no session check of its own, but the selection step throws when no session is open.
        /// </summary>
        public void ResetCTC()
        {
            int currentCTC = 0x00000000;
            SelectFile(FILEID.EFWICTRANSCTR);
            byte[] newCtc = BitConverter.GetBytes(currentCTC);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(newCtc);
            }
            UpdateField("CTC", newCtc);
            ctc = ReadField("CTC");
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ctc);
            }
        }

        /// <summary>
        /// Presents the read code of the given file without selecting it. The call does nothing if
        /// that file name is already in the read cache or its code is OPEN or NONE.
        /// </summary>
        public void PresentSecretCodeForRead(FILEID file)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("PresentSecretCodeForRead +");
            	logger.Debug(string.Format("FILEID: {0}", file));
            }
            AccessForRead(WICData.GetFile((ushort)file));
            if(logger.IsDebugEnabled){
            	logger.Debug("PresentSecretCodeForRead -");
            }
        }

        /// <summary>
        /// Presents the update code of the given file without selecting it, under the same caching
        /// rules as PresentSecretCodeForRead.
        /// </summary>
        public void PresentSecretCodeForUpdate(FILEID file)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("PresentSecretCodeForUpdate +");
            	logger.Debug(string.Format("FILEID: {0}", file));
            }
            AccessForUpdate(WICData.GetFile((ushort)file));
            if(logger.IsDebugEnabled){
            	logger.Debug("PresentSecretCodeForUpdate -");
            }
        }

        /// <summary>
        /// Pads the PIN on the left with zero bytes to 8 bytes and sends Verify with key number 0
        /// after selecting MF.
        /// </summary>
        public void VerifyUserPin(byte[] secretCode)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("VerifyUserPin +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            
            if (secretCode == null)
            {
                throw new System.NullReferenceException("VerifyUserPin error. The secret code is null.");
            }
            // An empty code or one longer than 8 bytes is rejected here; null was rejected just
            // above.
            if (secretCode.Length > SECRET_CODE_LEN || secretCode.Length == 0)
            {
                throw new WICReaderException("Invalid pin length");
            }
            byte[] sCode = new byte[SECRET_CODE_LEN];
            // Right-aligns the code. A 4-byte PIN 01 02 03 04 is copied from index 8-4=4 and gives
            // 00 00 00 00 01 02 03 04.
            Array.Copy(secretCode, 0, sCode, SECRET_CODE_LEN - secretCode.Length, secretCode.Length);
            
            SelectFile(FILEID.MF);
            
            // Errors are logged and passed on, and the finally block logs the exit on both paths.
            try
            {
                ExecuteCommand(wicCommandsProvider.Verify(0, sCode));
            }
            catch (Exception e)
            {
            	logger.Error(e);
                throw e;
            }
            finally
            {
            	logger.Debug("VerifyUserPin -");
            }
        }
                
        /// <summary>
        /// Replaces the user code with key number 0, the same number VerifyUserPin checks. The
        /// unlock code is derived from MKCARDSC1 and the CSN, and the new code is left-padded to 8
        /// bytes as in VerifyUserPin.
        /// </summary>
        public void  ResetUserSecretCode(byte[] newSecretCode)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("ResetUserSecretCode +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (newSecretCode == null)
            {
                throw new System.NullReferenceException("VerifyUserPin error. The secret code is null.");
            }
            if (newSecretCode.Length > SECRET_CODE_LEN || newSecretCode.Length == 0)
            {
                throw new WICReaderException("Invalid pin length");
            }
            byte[] sCode = new byte[SECRET_CODE_LEN];
            Array.Copy(newSecretCode, 0, sCode, SECRET_CODE_LEN - newSecretCode.Length, newSecretCode.Length);
            
            SelectFile(FILEID.MF);
            // Derived after selecting MF. Any PAN or CSN read this triggers selects MF again when
            // it finishes.
            byte[] unlockKey = GetDiversifiedKeyValue(MotherKey.MKCARDSC1, CSN);
            UnlockCode(0, unlockKey, sCode);
            if(logger.IsDebugEnabled){
            	logger.Debug("ResetUserSecretCode -");
            }
        }
                
        /// <summary>
        /// Decodes the retry state from EFCARDSC's application data. The low nibble of byte 0 is
        /// the retry limit, and each set bit of byte 1 counts as a used try.
        /// </summary>
        public int GetRemainingPinTries()
       	{
            if(logger.IsDebugEnabled){
            	logger.Debug("GetRemainingPinTries +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }            
            try
            {                
            	SelectFile(FILEID.MF);
            	SelectFile(FILEID.EFCARDSC);
            	byte[] appData = GetApplicationData();
                byte counter = 0;
                // A BitArray over one byte yields its eight bits, so this counts the set bits; for
                // 0x05 the count is 2.
                foreach(bool bit in new BitArray(new byte[]{appData[1]}))
                {
                    counter += (byte)(bit ? 1 : 0);
                }
                // With 0x53 in byte 0 the limit is 3, so with 0x05 in byte 1 the result is 3-2=1.
                // The result goes negative when more bits are set than the limit allows.
                byte maxRetries = (byte)(appData[0] & 0x0F);
                return (maxRetries - counter);
            }
            catch (Exception e)
            {
            	logger.Error(e);
                throw e;
            }
            finally
            {
            	logger.Debug("GetRemainingPinTries -");
            }
        }

        /// <summary>
        /// Asks the card to sign exactly 8 input bytes under DFWIC with the access code named SIGN
        /// and the value 10. The raw response is returned without checking.
        /// </summary>
        public byte[] GetSignature(byte[] inputDataBlock)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("GetSignature +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (inputDataBlock == null || inputDataBlock.Length != SECRET_CODE_LEN)
            {
                throw new WICReaderException("Invalid Input data block value.");
            }
            // Unlike InternalAuthentication, MF is not selected first; SelectFile walks DFWIC's
            // path when needed.
            SelectFile(FILEID.DFWIC);
            byte[] result = ExecuteCommand(wicCommandsProvider.InternalAuthenticate(new AccessCode("SIGN").Code, 10, inputDataBlock));
            if(logger.IsDebugEnabled){
            	logger.Debug(string.Format("Signature: {0}", BinaryUtils.ByteArrayToHexString(result)));
            	logger.Debug("GetSignature -");
            }
            return result;
        }

        /// <summary>
        /// FILEID.NONE when no MF/DF is selected; otherwise the file's numeric id cast to the enum.
        /// </summary>
        public FILEID SelectedMFDFID
        {
            get
            {
                File file = SelectedMFDF;
                if (file != null)
                {
                    return( FILEID ) file.FileId;
                }
                return FILEID.NONE;
            }
        }

        /// <summary>
        /// FILEID.NONE when no EF is selected, which is always the case right after an MF/DF
        /// selection.
        /// </summary>
        public FILEID SelectedEFID
        {
            get
            {
                File file = SelectedEF;
                if (file != null)
                {
                    return ( FILEID ) file.FileId;
                }
                return FILEID.NONE;
            }
        }

        /// <summary>
        /// Reads PAN from EFISSUER on first use in a session. It then re-selects the previous EF,
        /// or the previous MF/DF if there was none, so callers keep their selection.
        /// </summary>
        public byte[] PAN
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	if (pan == null)
                {
                	if(logger.IsDebugEnabled){
                		logger.Debug("Reading PAN");
                	}
                    // The EF is remembered first; with neither selected, nothing is restored
                    // afterwards.
                    File file = SelectedEF;
                    if(file == null)
                    {
                        file = SelectedMFDF;
                    }
                    // Selecting EFISSUER clears both access caches whenever it has to select a
                    // different MF/DF on the way.
                    SelectFile(FILEID.EFISSUER);
                    pan = ReadField("PAN");
                    if (file != null)
                    {
                        SelectFile(file);
                    }
                    if(logger.IsDebugEnabled){
                    	logger.Debug(string.Format("PAN: {0}", BinaryUtils.ByteArrayToHexString(pan)));
                    }
                }
                return pan;
            }
        }

        /// <summary>
        /// Reads CSN from EFCARD on first use in a session and restores the earlier selection the
        /// same way as the PAN getter.
        /// </summary>
        public byte[] CSN
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	if (csn == null)
                {
                	if(logger.IsDebugEnabled){
                		logger.Debug("Reading CSN");
                	}
                    File file = SelectedEF;
                    if(file == null)
                    {
                        file = SelectedMFDF;
                    }
                    SelectFile(FILEID.EFCARD);
                    csn = ReadField("CSN");
                    if (file != null)
                    {
                        SelectFile(file);
                    }
                    if(logger.IsDebugEnabled){
                    	logger.Debug(string.Format("CSN: {0}", BinaryUtils.ByteArrayToHexString(csn)));
                    }
                }
                return csn;
            }
        }

        /// <summary>
        /// Comes from the card object rather than a file, so the selection is untouched.
        /// </summary>
        public byte[] ATR
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	if (atr == null)
                {
                	if(logger.IsDebugEnabled){
                		logger.Debug("Reading ATR");
                	}
                    atr = card.GetAtr();
                    if(logger.IsDebugEnabled){
                    	logger.Debug(string.Format("ATR: {0}", BinaryUtils.ByteArrayToHexString(atr)));
                    }
                }
                return atr;
            }
        }

        /// <summary>
        /// Not cached. PAN is turned into a hex string without separators and handed to
        /// CalculateLUN; for example, bytes 12 AB give 12-AB from BitConverter and then 12AB.
        /// </summary>
        public int LUN
        {
            get
            {
                return WICReaderUtils.CalculateLUN(BitConverter.ToString(PAN).Replace("-", ""));
            }
        }

        /// <summary>
        /// Returns the counter as a 32-bit integer. The card stores it big-endian, so on a
        /// little-endian host bytes 00 00 01 02 are reversed to 02 01 00 00 and ToInt32 gives 258.
        /// </summary>
        public int CTC
        {
            get
            {
           		if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
            	if (ctc == null)
                {
                	if(logger.IsDebugEnabled){
                		logger.Debug("Reading CTC");
                	}
                    File file = SelectedEF;
                    if(file == null)
                    {
                        file = SelectedMFDF;
                    }
                    SelectFile(FILEID.EFWICTRANSCTR);
                    ctc = ReadField("CTC");
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(ctc);
                    }
                    if (file != null)
                    {
                        SelectFile(file);
                    }
                    if(logger.IsDebugEnabled){
                    	logger.Debug(string.Format("CTC: {0}", BinaryUtils.ByteArrayToHexString(ctc)));
                    }
                }
                // ToInt32 reads the first four bytes of the cached array.
                return BitConverter.ToInt32(ctc, 0);
            }
        }

        /// <summary>
        /// Reads record 3 of EFWICADMIN on first use in a session and parses it as a date. A value
        /// that does not parse yields a fixed default date rather than an error.
        /// </summary>
        public DateTime ReferenceDate
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	// A value parsed or defaulted below is kept until CloseSession.
               	if (referenceDate == DateTime.MinValue)
                {
                	if(logger.IsDebugEnabled){
                		logger.Debug("Reading reference date");
                	}
                    File file = SelectedEF;
                    if(file == null)
                    {
                        file = SelectedMFDF;
                    }
                    SelectFile(FILEID.EFWICADMIN);
                    try
                    {
                        // This marker keeps the getter from re-entering this block.
                        // ReadStringField converts the raw field using ReferenceDate, which now
                        // returns the marker instead of reading again.
                        referenceDate = DateTime.MinValue.AddDays(1);
                        // Parsed with the culture from WICFiles.WICFile.Culture. On failure,
                        // TryParse leaves MinValue and the next line puts in the default.
                        if (!DateTime.TryParse(ReadStringField(3, "REF_DATE"), WICFiles.WICFile.Culture, System.Globalization.DateTimeStyles.None, out referenceDate))
                        {
                            referenceDate = new DateTime(2000, 1, 1);
                        }
                    }
                    catch (Exception e)
                    {
                        // Reset to the not-loaded marker so that a later call tries again.
                        referenceDate = DateTime.MinValue;
                        throw (e);
                    }
                    if (file != null)
                    {
                        SelectFile(file);
                    }
                    
                    if(logger.IsDebugEnabled){logger.Debug(string.Format("ReferenceDate: {0}", referenceDate));}
                    
                }
                return referenceDate;
            }
        }


        /// <summary>
        /// Upper end of the usable range: ReferenceDate plus 32767 days, reading the reference date
        /// first if needed.
        /// </summary>
        public DateTime MaximunDate
        {
            get
            {
                return ReferenceDate.AddDays(32767);
            }
        }
        
        /// <summary>
        /// Lower end of the range: ReferenceDate minus 32767 days.
        /// </summary>
        public DateTime MinimunDate
        {
            get
            {
                return ReferenceDate.AddDays(-32767);
            }
        }     

        /// <summary>
        /// Read together with the major version by ReadEFWICAdmin on first use.
        /// </summary>
        public string MinorVersion
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	if (minorVersion == null)
                {
                    ReadEFWICAdmin();
                }
                return minorVersion;
            }
        }

        public string MajorVersion
        {
            get
            {
            	if (!isOpen)
               	{
               		throw new WICReaderException("No session opened");
               	}
               	if (majorVersion == null)
                {
                    ReadEFWICAdmin();
                }
                return majorVersion;
            }
        }

        //METHODS
        internal byte[] ReadField(string fieldName)
        {
            // Reads one field of the selected transparent EF. The read code is presented first if
            // needed, then the field's offset and length from WICData become a single binary read.
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadField +");
            	logger.Debug(string.Format("FieldName: " + fieldName));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForRead(SelectedEF);

            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            byte[] result;
            // Only transparent files are read by offset here; record files go through the overload
            // that takes a record number.
            switch (SelectedEF.FileType)
            {
                case FileType.Transparent:
                    result = ExecuteCommand(wicCommandsProvider.ReadBinary(field.Offset, field.Length));
                    break;
                default:
                    throw new WICReaderException("Incorrect file type");
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadField -");
            }
            return result;
        }

        
        /// <summary>
        /// Reads one field from a record of the selected EF. The record is fetched and the field's
        /// bytes are copied out at its offset within the record.
        /// </summary>
        internal byte[] ReadField(int recordNumber, string fieldName)
        {
            if(logger.IsDebugEnabled){
	            logger.Debug("ReadField +");
	            logger.Debug(string.Format("RecordNumber: {0} FieldName: {1}", recordNumber, fieldName));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForRead(SelectedEF);
            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            byte[] result;
            // Transparent files are rejected here; the switch below only decides how many bytes to
            // ask for.
            if (SelectedEF.FileType == FileType.Transparent)
            {
                throw new WICReaderException("Incorrect file type");
            }
            // The file is looked up again by name to reach its record layout.
            File file = WICData.GetFile(SelectedEF.FileName);
            if (file == null)
            {
                throw new WICReaderException("File not found");
            }
            byte[] tmpRes;
            switch (file.FileType)
            {
                // Variable-length records are read with the sum of the lengths of this record's
                // fields. For example, fields of 2 and 6 bytes in record 3 give a read of 8 bytes.
                case FileType.LinearVariable:
                    ushort len = 0;
                    foreach (Field f in WICData.GetFields(file.FileName).Values)
                    {
                        if (f.record == recordNumber)
                        {
                            len = (ushort)(len + f.Length);
                        }
                    }
                    tmpRes = ExecuteCommand(wicCommandsProvider.ReadRecord((byte)recordNumber, (byte)len));
                    break;
                default:
                    // Other record files use their fixed record length.
                    tmpRes = ExecuteCommand(wicCommandsProvider.ReadRecord((byte)recordNumber, (byte)file.RecordLength));
                    break;
            }
            result = new byte[field.Length];
            // Field offsets count from the start of the record.
            Array.Copy(tmpRes, field.Offset, result, 0, field.Length);
			if(logger.IsDebugEnabled){
            	logger.Debug("ReadField -");
            }
            return result;
        }

       
        /// <summary>
        /// Reads the field bytes and formats them with WICReaderUtils.ConvertToString. Because that
        /// call also receives ReferenceDate, the reference date may be read from the card first.
        /// </summary>
        internal string ReadStringField(string fieldName)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadStringField +");
            }
            byte[] data = ReadField(fieldName);
            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            string result = WICReaderUtils.ConvertToString(data, field, ReferenceDate);
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadStringField -");
            }
            return result;
        }

        
        /// <summary>
        /// Like the one-argument form but for records. The field is looked up before the read, so
        /// an unknown name fails without card I/O.
        /// </summary>
        internal string ReadStringField(int recordNumber, string fieldName)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadStringField +");
            }
            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            byte[] data = ReadField(recordNumber, fieldName);
            string result = WICReaderUtils.ConvertToString(data, field, ReferenceDate);
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadStringField -");
            }
            return result;
        }

        /// <summary>
        /// Raw read of len bytes at offset from the selected transparent file, after presenting the
        /// read code; record files throw.
        /// </summary>
        internal byte[] ReadBinary(UInt16 offset, byte len)
        {
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForRead(SelectedEF);
            byte[] result;
            if (SelectedEF.FileType == FileType.Transparent)
            {
                result = ExecuteCommand(wicCommandsProvider.ReadBinary(offset, len));
            }
            else
            {
                throw new WICReaderException("Not implemented");
            }
            return result;
        }

 
        /// <summary>
        /// Converts the text into the field's byte form, passing ReferenceDate to the conversion,
        /// and writes the result through UpdateField.
        /// </summary>
        internal void UpdateFieldFromString(string fieldName, string data)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("UpdateFieldFromString +");
                logger.Debug(string.Format("FieldName: {0} Data: {1}", fieldName, data));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            UpdateField(fieldName, WICReaderUtils.ConvertToByteArray(data, field, ReferenceDate));
		    if(logger.IsDebugEnabled){
            	logger.Debug("UpdateFieldFromString -");
            }
        }

    
        /// <summary>
        /// Writes data at the field's offset in the selected transparent file. The length of data,
        /// not the field's length, decides how many bytes go to the card.
        /// </summary>
        internal void UpdateField(string fieldName, byte[] data)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("UpdateField +");
                logger.Debug(string.Format("FieldName: {0} Data: {1}", fieldName, BinaryUtils.ByteArrayToHexString(data)));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            Field field = WICData.GetField(SelectedEF.FileName, fieldName);
            if (field == null)
            {
                throw new WICReaderException("Field not found");
            }
            if (SelectedEF.FileType == FileType.Transparent)
            {
                UpdateBinary(field.Offset, data);
            }
            else
            {
                throw new WICReaderException("Incorrect file type");
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("UpdateField -");
            }
        }

    
        /// <summary>
        /// Presents the update code if needed, then writes data at offset. Only transparent files
        /// are supported.
        /// </summary>
        internal void UpdateBinary(UInt16 offset, byte[] data)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("UpdateBinary +");
                logger.Debug(string.Format("Offset: {0} Data: {1}", offset, BinaryUtils.ByteArrayToHexString(data)));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForUpdate(SelectedEF);
            if (SelectedEF.FileType == FileType.Transparent)
            {
                ExecuteCommand(wicCommandsProvider.UpdateBinary(offset, data));
            }
            else
            {
                throw new WICReaderException("Not implemented");
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("UpdateBinary -");
            }
        }

        
        /// <summary>
        /// Reads the given record of a linear fixed or variable EF, asking for len bytes, after
        /// presenting the read code if needed.
        /// </summary>
        internal byte[] ReadRecord(byte recordNumber, byte len)
        {
            if(logger.IsDebugEnabled){
                logger.Debug("ReadRecord +");
            	logger.Debug(string.Format("RecordNumber {0} Len: {1}", recordNumber, len));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForRead(SelectedEF);
            byte[] result;
            if (SelectedEF.FileType == FileType.LinearFixed || SelectedEF.FileType == FileType.LinearVariable)
            {
                result = ExecuteCommand(wicCommandsProvider.ReadRecord(recordNumber, len));
            }
            else
            {
                throw new WICReaderException("Not implemented");
            }
			if(logger.IsDebugEnabled){
            	logger.Debug("ReadRecord -");
            }
            return result;
        }

        
        /// <summary>
        /// Fills a Record object. The whole record is read at the file's record length, then each
        /// listed field is sliced out and stored as a string.
        /// </summary>
        internal void ReadRecord(Record record)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("ReadRecord +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            byte[] data = ReadRecord((byte)record.getRecordNumber(), (byte)SelectedEF.RecordLength);
            Field field;
            foreach (string fieldName in record.OrderedFields())
            {
                field = WICData.GetField(SelectedEF.FileName, fieldName);
                if (field == null)
                {
                    throw new WICReaderException("Field not found");
                }
                byte[] temp = new byte[field.Length];
                int j = 0;
                // Copies field.Length bytes starting at field.Offset; offset 4 with length 3
                // copies data[4], data[5] and data[6].
                for (int i = field.Offset; i < field.Offset + field.Length; i++)
                {
                    temp[j] = data[i];
                    j++;
                }
                // The conversion receives ReferenceDate, which may read EFWICADMIN and then
                // re-select this file.
                record.setFieldValue(fieldName, WICReaderUtils.ConvertToString(temp, field, ReferenceDate));
            }
			if(logger.IsDebugEnabled){
            	logger.Debug("ReadRecord -");
            }
        }



        /// <summary>
        /// Builds a full record image from a Record and writes it. The buffer starts zero-filled at
        /// the file's record length, so any byte not covered by a listed field is written as zero.
        /// </summary>
        internal void UpdateRecord(Record record)
        {
            if(logger.IsDebugEnabled){
            	logger.Debug("UpdateRecord +");
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            byte[] data = new byte[SelectedEF.RecordLength];
            Field field;
            foreach (string fieldName in record.OrderedFields())
            {
                field = WICData.GetField(SelectedEF.FileName, fieldName);
                if (field == null)
                {
                    throw new WICReaderException("Field not found");
                }
                // Each value is converted with its field definition and ReferenceDate, and the
                // loop then copies field.Length bytes of it into place.
                byte[] temp = WICReaderUtils.ConvertToByteArray(record.getFieldValue(fieldName), field, ReferenceDate);
                int j = 0;
                for (UInt16 i = field.Offset; i < field.Offset + field.Length; i++)
                {
                    data[i] = temp[j];
                    j++;
                }
            }
            // The whole record goes to the card in one command.
            UpdateRecord((byte)record.getRecordNumber(), data);
			if(logger.IsDebugEnabled){
            	logger.Debug("UpdateRecord -");
            }
        }



        
        /// <summary>
        /// Writes data as the given record after presenting the update code. Only linear fixed or
        /// variable files are accepted.
        /// </summary>
        internal void UpdateRecord(byte recordNumber, byte[] data)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("UpdateRecord +");
                logger.Debug(string.Format("RecordNumber: {0} Data: {1}", recordNumber, BinaryUtils.ByteArrayToHexString(data)));
            }
            if (!isOpen)
            {
                throw new WICReaderException("No session opened");
            }
            if (SelectedEF == null)
            {
                throw new WICReaderException("No elementary file selected");
            }
            AccessForUpdate(SelectedEF);
            if (SelectedEF.FileType == FileType.LinearFixed || SelectedEF.FileType == FileType.LinearVariable)
            {
                ExecuteCommand(wicCommandsProvider.UpdateRecord(recordNumber, data));
            }
            else
            {
                throw new WICReaderException("Not implemented");
            }
			if(logger.IsDebugEnabled){
            	logger.Debug("UpdateRecord -");
            }
        }

        /// <summary>
        /// Reads the minor version from record 1 and the major version from record 2 of EFWICADMIN,
        /// then restores the earlier selection the same way the PAN getter does.
        /// </summary>
        private void ReadEFWICAdmin()
        {
			if(logger.IsDebugEnabled){
            	logger.Debug("ReadEFWICAdmin +");
            }
            File file = SelectedEF;
            if(file == null)
            {
                file = SelectedMFDF;
            }
            SelectFile(FILEID.EFWICADMIN);
            minorVersion = ReadStringField(1, "MIN_VER");
            majorVersion = ReadStringField(2, "MAJ_VER");
            if (file != null)
            {
                SelectFile(file);
            }
            logger.Debug("ReadEFWICAdmin -");
        }

        /// <summary>
        /// Selects a master, dedicated or elementary file, passing 0, 0x01 or 0x02 as SelectFile's
        /// second argument by type. Afterwards it clears both access caches and the EF, so codes
        /// are presented again under the new selection.
        /// </summary>
        private void SelectMFDF(UInt16 fileId)
        {
            if (!IsOpen)
            {
                throw new WICReaderException("No session opened");
            }
            File file = WICData.GetFile(fileId);
            if (file == null)
            {
                throw new WICReaderException("File not found");
            }
            switch (file.FileType)
            {
                case FileType.Master:
                    ExecuteCommand(wicCommandsProvider.SelectFile(fileId, 0));
                    break;
                case FileType.Dedicated:
                    ExecuteCommand(wicCommandsProvider.SelectFile(fileId, 0x01));
                    break;
                case FileType.Elementary:
                    ExecuteCommand(wicCommandsProvider.SelectFile(fileId, 0x02));
                    break;
                default:
                    throw new WICReaderException("Incorrect file type");
            }
            readAccess.Clear();
            updateAccess.Clear();
            selectedMFDF = file;
            selectedEF = null;
        }

 
        /// <summary>
        /// Selects an EF without touching the access caches, so codes already presented for files
        /// under the same MF/DF stay cached. MF and DF types are rejected.
        /// </summary>
        private void SelectEF(UInt16 fileId)
        {
            if (!IsOpen)
            {
                throw new WICReaderException("No session opened");
            }
            File file = WICData.GetFile(fileId);
            if (file == null)
            {
                throw new WICReaderException("File not found");
            }
            if (file.FileType == FileType.Master || file.FileType == FileType.Dedicated)
            {
                throw new WICReaderException("Incorrect file type");
            }
            ExecuteCommand(wicCommandsProvider.SelectFile(fileId, 0x02));
            selectedEF = file;
        }

        /// <summary>
        /// Brings the card to the given file, returning at once if it is already the selected EF or
        /// MF/DF. The file's Path is walked entry by entry before the file itself, unless the last
        /// path entry is already the selected MF/DF. Each step goes through SelectMFDF or SelectEF
        /// according to the MasterFile flag.
        /// </summary>
        internal void SelectFile(File file)
        {
            if (SelectedEF != null)
            {
                if (SelectedEF.FileId.Equals(file.FileId))
                {
                    return;
                }
            }
            if (SelectedMFDF != null)
            {
                if (SelectedMFDF.FileId.Equals(file.FileId))
                {
                    return;
                }
            }
            UInt16[] path = file.Path;
            // For example, with a target whose path is A, B and B selected, only the target is
            // selected; with A selected instead, A, B and then the target are selected.
            if (path.Length > 0 && SelectedMFDF != null)
            {
                if (!path[path.Length-1].Equals(SelectedMFDF.FileId))
                {
                    foreach( UInt16 fileId in file.Path){
                        if (WICData.GetFile(fileId).MasterFile)
                        {
                            SelectMFDF(fileId);
                        }
                        else
                        {
                            SelectEF(fileId);
                        }
                    }
                }
            }
            else
            {
                // With nothing selected yet or an empty path, the whole path is walked; an empty
                // path adds no steps.
                foreach( UInt16 fileId in file.Path){
                    if (WICData.GetFile(fileId).MasterFile)
                    {
                        SelectMFDF(fileId);
                    }
                    else
                    {
                        SelectEF(fileId);
                    }
                }
            }

            // The target is selected last. A MasterFile target replaces the MF/DF and clears the
            // EF.
            if (file.MasterFile)
            {
                SelectMFDF(file.FileId);
            }
            else
            {
                SelectEF(file.FileId);
            }
            return;
        }

        internal File SelectedMFDF
        {
            get
            {
                return selectedMFDF;
            }
        }

        internal File SelectedEF
        {
            get
            {
                return selectedEF;
            }
        }
        
        /// <summary>
        /// Presents the file's read code once per MF/DF selection. Nothing is sent when the name is
        /// cached or the code is OPEN or NONE. Otherwise Verify is sent under the code's number
        /// with the first 8 bytes of the key derived from the code's mother key, PAN and CSN.
        /// </summary>
        internal void AccessForRead(File file)
        {
        	if (readAccess.Contains(file.FileName))
            {
                return;
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("AccessForRead +");
            	logger.Debug(string.Format("File: {0}", file.FileId.ToString("X2")));
            }
            // OPEN and NONE codes are never added to the cache, so this check repeats on every
            // call.
            if (file.ReadAccessCode.ToString() == "OPEN" ||
                file.ReadAccessCode.ToString() == "NONE")
            {
                return;
            }
            logger.Debug("GetDiversifiedKeyValue");
            byte[] diversifiedKey = GetDiversifiedKeyValue(file.ReadAccessCode.MK, CSN);
            byte[] keyValue = new byte[SECRET_CODE_LEN];
            Array.Copy(diversifiedKey, keyValue, SECRET_CODE_LEN);
            ExecuteCommand(wicCommandsProvider.Verify(file.ReadAccessCode.Code, keyValue));
            // The name is cached only after the Verify command has been run.
            readAccess.Add(file.FileName);
            if(logger.IsDebugEnabled){
            	logger.Debug("AccessForRead -");
            }
        }
        
        /// <summary>
        /// Presents the file's update code under the same rules as AccessForRead, using the update
        /// code's mother key and number.
        /// </summary>
        internal void AccessForUpdate(File file)
        {
            if (updateAccess.Contains(file.FileName))
            {
                return;
            }
            if(logger.IsDebugEnabled){
            	logger.Debug("AccessForUpdate +");
            	logger.Debug(string.Format("File: {0}", file.FileId.ToString("X2")));
            }
            if (file.UpdateAccessCode.ToString() == "OPEN" ||
                file.UpdateAccessCode.ToString() == "NONE")
            {
                return;
            }
            logger.Debug("GetDiversifiedKeyValue");
            byte[] diversifiedKey = GetDiversifiedKeyValue(file.UpdateAccessCode.MK, CSN);
            byte[] keyValue = new byte[SECRET_CODE_LEN];
            Array.Copy(diversifiedKey, keyValue, SECRET_CODE_LEN);
            ExecuteCommand(wicCommandsProvider.Verify(file.UpdateAccessCode.Code, keyValue));
            updateAccess.Add(file.FileName);
            if(logger.IsDebugEnabled){
            	logger.Debug("AccessForUpdate -");
            }
        }

        /// <summary>
        /// Sends the change-code command with the flag false, passing the current code and the new
        /// one.
        /// </summary>
        internal void ChangeCode(byte keyNumber, byte[] actualSecretCode, byte[] newSecretCode)
        {
            ExecuteCommand(wicCommandsProvider.ChangeCode(keyNumber, actualSecretCode, newSecretCode, false));
        }
        
        /// <summary>
        /// Sends the same command as ChangeCode with the flag true. ResetUserSecretCode passes a
        /// derived key as unlockSecretCode.
        /// </summary>
        internal void UnlockCode(byte keyNumber, byte[] unlockSecretCode, byte[] newSecretCode)
        {
            ExecuteCommand(wicCommandsProvider.ChangeCode(keyNumber, unlockSecretCode, newSecretCode, true));
        }
   
        /// <summary>
        /// Derives eight codes: entry i comes from MKWICSCi and the CSN, cut to the first 8 bytes
        /// of the derived key.
        /// </summary>
        internal byte[][] GetWICSecretCodes()
        {
            byte[][] secretCodes = new byte[8][];
            secretCodes[0] = new byte[SECRET_CODE_LEN];
            byte[] secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC0, CSN);
            Array.Copy(secretCode, secretCodes[0], SECRET_CODE_LEN);
            secretCodes[1] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC1, CSN);
            Array.Copy(secretCode, secretCodes[1], SECRET_CODE_LEN);
            secretCodes[2] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC2, CSN);
            Array.Copy(secretCode, secretCodes[2], SECRET_CODE_LEN);
            secretCodes[3] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC3, CSN);
            Array.Copy(secretCode, secretCodes[3], SECRET_CODE_LEN);
            secretCodes[4] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC4, CSN);
            Array.Copy(secretCode, secretCodes[4], SECRET_CODE_LEN);
            secretCodes[5] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC5, CSN);
            Array.Copy(secretCode, secretCodes[5], SECRET_CODE_LEN);
            secretCodes[6] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC6, CSN);
            Array.Copy(secretCode, secretCodes[6], SECRET_CODE_LEN);
            secretCodes[7] = new byte[SECRET_CODE_LEN];
            secretCode = GetDiversifiedKeyValue(MotherKey.MKWICSC7, CSN);
            Array.Copy(secretCode, secretCodes[7], SECRET_CODE_LEN);
            return secretCodes;
        }

    
        /// <summary>
        /// Runs the command against this reader and returns the data part of the response the
        /// command holds afterwards.
        /// </summary>
        private byte[] ExecuteCommand(APDUBaseCommand command)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("ExecuteCommand +");
            }
            command.ExecuteOn(this);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("ExecuteCommand -");
            }
            return command.APDUResponse.Data;
        }

        /// <summary>
        /// Delegates to the provider together with the PAN, so it needs an open session with an
        /// initialized provider. Reading PAN here may itself touch the card.
        /// </summary>
        private byte[] GetDiversifiedKeyValue(MotherKey motherKey, byte[] data)
        {
            return auth.GetDiversifiedKeyValue(PAN, motherKey, data);
        }
        
        internal ICard Card
        {
            get
            {
                return card;
            }
        }
        
        internal IAuthentication Authenticator
        {
        	get{
        		return auth;
        	}
        }
    }
}
