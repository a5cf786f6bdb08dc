/*
 * Exercises WicReader's session life cycle and card-level operations against SimulatedWicCard:
 * opening and closing, the identity read at open, file selection across dedicated files, the
 * transaction counter, secret codes, PIN tries and reset, internal authentication, signatures and
 * raw card data. The shared fixtures (PAN, CSN, PIN and OpenReader) are internal so the other test
 * classes build their readers the same way. OneWrongKey swaps one mother key for another, which
 * lets a test tie a card operation to the key it depends on by watching which operation fails.
 */
using System;
using RentaRa.Stubs;
using RentaRa.WICReader.Controllers;
using Xunit;

namespace RentaRa.WICReader.Tests
{
    /// <summary>Jobs 1-8: a WicReader over the simulated WIC card.</summary>
    public class SessionTests
    {
        /// <summary>
        /// A 20-digit PAN; the reader returns it as 10 bytes, two digits per byte, as the first
        /// test checks with Convert.FromHexString.
        /// </summary>
        internal const string Pan = "00000012345678901237";
        internal static readonly byte[] Csn = { 0x04, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 0x6F, 0x70 };
        /// <summary>
        /// Four-byte PIN whose bytes are the digit values; the card allows three wrong tries.
        /// </summary>
        internal static readonly byte[] Pin = { 1, 2, 3, 4 };

        /// <summary>
        /// Opens with the parameterless OpenSession; several readers may be opened on one card, as
        /// the counter and reselection tests do.
        /// </summary>
        internal static WicReader OpenReader(SimulatedWicCard card)
        {
            WicReader reader = new WicReader(card);
            reader.OpenSession();
            return reader;
        }

        internal static WicReader OpenReader()
        {
            return OpenReader(new SimulatedWicCard(Pan, Csn, Pin));
        }

        /// <summary>A key source whose keys are the hard-coded ones but for one mother key.</summary>
        internal class OneWrongKey : IAuthentication
        {
            private readonly HardCodedAuthentication keys = new HardCodedAuthentication();
            private readonly MotherKey wrong;

            public OneWrongKey(MotherKey wrong)
            {
                this.wrong = wrong;
            }

            public void Initialize()
            {
                keys.Initialize();
            }

            public void Terminate()
            {
            }

            public byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] data)
            {
                // The wrong key is replaced by MKCARDSC2's diversified value, so any operation
                // keyed by it gets a value the card rejects; passing MKCARDSC2 itself as wrong
                // would change nothing.
                return keys.GetDiversifiedKeyValue(PAN, motherKey == wrong ? MotherKey.MKCARDSC2 : motherKey, data);
            }
        }

        [Fact]
        public void OpenSessionReadsThePanTheCardWasMadeWith()
        {
            WicReader reader = OpenReader();

            Assert.True(reader.IsOpen);
            Assert.Equal(Convert.FromHexString(Pan), reader.PAN);
        }

        [Fact]
        public void SessionOpensOnceClosesAndOpensAgain()
        {
            WicReader reader = new WicReader(new SimulatedWicCard(Pan, Csn, Pin));
            Assert.False(reader.IsOpen);

            reader.OpenSession(new HardCodedAuthentication());
            // A second open on an already open reader throws and leaves the first session open.
            Assert.Throws<WICReaderException>(() => reader.OpenSession());
            Assert.True(reader.IsOpen);

            reader.CloseSession(true);
            Assert.False(reader.IsOpen);
            // After close, the session-bound members throw with this exact message.
            Assert.Equal("No session opened", Assert.Throws<WICReaderException>(() => reader.PAN).Message);

            reader.OpenSession();
            Assert.Equal(Csn, reader.CSN);
        }

        [Fact]
        public void JobsNeedingASessionRaiseNoSessionOpened()
        {
            WicReader reader = new WicReader(new SimulatedWicCard(Pan, Csn, Pin));
            // Each job touches one member that needs a session; the loop checks that all fourteen
            // give the same message.
            Action[] jobs =
            {
                () => { var v = reader.CSN; }, () => { var v = reader.ATR; }, () => { var v = reader.CTC; },
                () => { var v = reader.ReferenceDate; }, () => { var v = reader.MajorVersion; },
                () => reader.IncrementCTC(), () => reader.SelectFile(FILEID.EFCARD),
                () => reader.VerifyUserPin(Pin), () => reader.ResetUserSecretCode(Pin), () => reader.GetRemainingPinTries(),
                () => reader.InternalAuthentication(), () => reader.GetSignature(new byte[8]),
                () => reader.GetPreissuingData(), () => reader.GetApplicationData()
            };

            foreach (Action job in jobs)
            {
                Assert.Equal("No session opened", Assert.Throws<WICReaderException>(job).Message);
            }
        }

        [Fact]
        public void IdentityIsReadFromTheCard()
        {
            // The string argument is the reference date in month/day/year order with a two-digit
            // year; 3 and 12 become the major and minor versions.
            SimulatedWicCard card = new SimulatedWicCard("60000099887766554433", new byte[] { 9, 8, 7, 6, 5, 4, 3, 2 },
                Pin, "07/04/10", 3, 12);
            WicReader reader = OpenReader(card);

            Assert.Equal(new byte[] { 9, 8, 7, 6, 5, 4, 3, 2 }, reader.CSN);
            Assert.Equal(card.GetAtr(), reader.ATR);
            Assert.Equal(new DateTime(2010, 7, 4), reader.ReferenceDate);
            // The date range is the reference date plus or minus 32767 days, the reach of the
            // signed day offset shown by the date conversions in WicFileTests.
            Assert.Equal(new DateTime(2010, 7, 4).AddDays(-32767), reader.MinimunDate);
            Assert.Equal(new DateTime(2010, 7, 4).AddDays(32767), reader.MaximunDate);
            Assert.Equal("3", reader.MajorVersion);
            Assert.Equal("12", reader.MinorVersion);
        }

        [Fact]
        public void AdminVersionSetIsAChangeUntilReadAgain()
        {
            WicReader reader = OpenReader(new SimulatedWicCard(Pan, Csn, Pin, "07/04/10", 3, 12));
            // The controller is not tied to this reader; it only gets card data when Read is given
            // the reader.
            EFWICAdminRecordsController admin = ControllersFactory.CreateEFWICAdminRecordsController();

            admin.MinVer = "1";
            Assert.True(admin.HasChanges());
            // Setting a field marks a change; Read replaces it with the card's value and clears
            // the mark.
            admin.Read(reader);
            Assert.False(admin.HasChanges());
            Assert.Equal("12", admin.MinVer);
        }

        [Fact]
        public void LunChecksThePanDigits()
        {
            Assert.Equal(0, OpenReader().LUN);
            // The two PANs differ only in their last digit, 7 against 4; LUN moves from 0 to 7,
            // which is that drop of 3 taken modulo 10.
            Assert.Equal(7, OpenReader(new SimulatedWicCard("00000012345678901234", Csn, Pin)).LUN);
        }

        [Fact]
        public void TransactionCounterIsWrittenToTheCard()
        {
            SimulatedWicCard card = new SimulatedWicCard(Pan, Csn, Pin);
            WicReader reader = OpenReader(card);
            Assert.Equal(0, reader.CTC);

            reader.IncrementCTC();
            reader.IncrementCTC();
            Assert.Equal(2, reader.CTC);
            // A second reader on the same card sees 2, so the counter lives on the card, not in
            // the reader.
            WicReader another = OpenReader(card);
            Assert.Equal(2, another.CTC);

            another.ResetCTC();
            // The reset done through one reader is seen by a fresh one.
            Assert.Equal(0, OpenReader(card).CTC);
        }

        [Fact]
        public void SelectFileMovesAcrossDedicatedFiles()
        {
            WicReader reader = OpenReader();

            // Selecting an elementary file also selects its parent dedicated file: EFCARD sits
            // under DFSYSTEM and EFWICFP under DFWIC.
            reader.SelectFile(FILEID.EFCARD);
            Assert.Equal(FILEID.DFSYSTEM, reader.SelectedMFDFID);
            Assert.Equal(FILEID.EFCARD, reader.SelectedEFID);

            reader.SelectFile(FILEID.EFWICFP);
            Assert.Equal(FILEID.DFWIC, reader.SelectedMFDFID);
            Assert.Equal(FILEID.EFWICFP, reader.SelectedEFID);

            // Selecting MF leaves no elementary file selected.
            reader.SelectFile(FILEID.MF);
            Assert.Equal(FILEID.MF, reader.SelectedMFDFID);
            Assert.Equal(FILEID.NONE, reader.SelectedEFID);
        }

        [Fact]
        public void ReopenedSessionSelectsItsFilesAgain()
        {
            SimulatedWicCard card = new SimulatedWicCard(Pan, Csn, Pin, "07/04/10");
            WicReader reader = OpenReader(card);
            reader.SelectFile(FILEID.EFWICFP);
            reader.CloseSession(false);
            // Between the sessions the card is left on a file of another DF.
            OpenReader(card).SelectFile(FILEID.EFCARD);

            // The reopen does not carry over its old selection: it starts with no elementary file
            // selected, and ReferenceDate reads correctly although another reader moved the card
            // to EFCARD in between.
            reader.OpenSession();
            Assert.Equal(FILEID.NONE, reader.SelectedEFID);
            Assert.Equal(new DateTime(2010, 7, 4), reader.ReferenceDate);
        }

        [Fact]
        public void SecretCodesOfTheWicFilesAreVerified()
        {
            WicReader reader = OpenReader();
            // Every WIC file guarded by secret codes; each is selected first, then its read and
            // update codes are presented.
            FILEID[] guarded = { FILEID.EFHHDEMOG, FILEID.EFCLIENTDEMOG, FILEID.EFCLIENTCERT, FILEID.EFCLIENTIMMUN,
                FILEID.EFWICFP, FILEID.EFWICFPACCESS, FILEID.EFWICTRANSCTR, FILEID.EFWICADMIN };

            foreach (FILEID file in guarded)
            {
                reader.SelectFile(file);
                reader.PresentSecretCodeForRead(file);
                reader.PresentSecretCodeForUpdate(file);
            }
        }

        [Fact]
        public void CodesFromTheWrongKeysAreRefused()
        {
            WicReader reader = new WicReader(new SimulatedWicCard(Pan, Csn, Pin));
            // With MKWICSC2 wrong, the read code of EFHHDEMOG still passes but the update code
            // fails, which ties that file's update code, not its read code, to MKWICSC2.
            reader.OpenSession(new OneWrongKey(MotherKey.MKWICSC2));
            reader.SelectFile(FILEID.EFHHDEMOG);
            reader.PresentSecretCodeForRead(FILEID.EFHHDEMOG);

            WICVerifySecretCodeException e = Assert.Throws<WICVerifySecretCodeException>(
                () => reader.PresentSecretCodeForUpdate(FILEID.EFHHDEMOG));
            Assert.Equal(VerifySecretCodeResult.INVALID, e.VerifyResult);
        }

        [Fact]
        public void WrongPinsLockThePinAndResetUnlocksIt()
        {
            WicReader reader = OpenReader();
            // A correct PIN leaves all three tries.
            reader.VerifyUserPin(Pin);
            Assert.Equal(3, reader.GetRemainingPinTries());

            // Each wrong PIN lowers the count by one, to 2, 1 and then 0, and reports INVALID.
            for (int left = 2; left >= 0; left--)
            {
                WICVerifySecretCodeException wrong = Assert.Throws<WICVerifySecretCodeException>(
                    () => reader.VerifyUserPin(new byte[] { 4, 3, 2, 1 }));
                Assert.Equal(VerifySecretCodeResult.INVALID, wrong.VerifyResult);
                Assert.Equal(left, reader.GetRemainingPinTries());
            }
            // Once the count is 0, even the correct PIN is refused, now as LOCKED.
            WICVerifySecretCodeException locked = Assert.Throws<WICVerifySecretCodeException>(() => reader.VerifyUserPin(Pin));
            Assert.Equal(VerifySecretCodeResult.LOCKED, locked.VerifyResult);

            // Reset installs a new six-byte PIN and restores three tries; the old PIN then fails.
            reader.ResetUserSecretCode(new byte[] { 9, 0, 9, 0, 9, 0 });
            Assert.Equal(3, reader.GetRemainingPinTries());
            reader.VerifyUserPin(new byte[] { 9, 0, 9, 0, 9, 0 });
            Assert.Throws<WICVerifySecretCodeException>(() => reader.VerifyUserPin(Pin));
        }

        [Fact]
        public void PinsOfNoneOrMoreThanEightBytesAreRefused()
        {
            WicReader reader = OpenReader();

            // Lengths 0 and 9 are refused by both methods; 4 and 6 bytes are accepted in this
            // class, and 8 in PinPadTests.
            Assert.Throws<WICReaderException>(() => reader.VerifyUserPin(new byte[0]));
            Assert.Throws<WICReaderException>(() => reader.VerifyUserPin(new byte[9]));
            Assert.Throws<WICReaderException>(() => reader.ResetUserSecretCode(new byte[0]));
            Assert.Throws<WICReaderException>(() => reader.ResetUserSecretCode(new byte[9]));
        }

        [Fact]
        public void ResetWithTheWrongUnlockKeyIsRefused()
        {
            WicReader reader = new WicReader(new SimulatedWicCard(Pan, Csn, Pin));
            // With MKCARDSC1 wrong, the card refuses the reset and the old PIN still verifies, so
            // a failed reset leaves the PIN unchanged.
            reader.OpenSession(new OneWrongKey(MotherKey.MKCARDSC1));

            Assert.Throws<WICCardResponseException>(() => reader.ResetUserSecretCode(new byte[] { 5, 5, 5, 5 }));
            reader.VerifyUserPin(Pin);
        }

        [Fact]
        public void InternalAuthenticationTellsAGenuineCard()
        {
            Assert.True(OpenReader().InternalAuthentication());

            WicReader reader = new WicReader(new SimulatedWicCard(Pan, Csn, Pin));
            // With MKAUTH wrong, InternalAuthentication returns false instead of throwing.
            reader.OpenSession(new OneWrongKey(MotherKey.MKAUTH));
            Assert.False(reader.InternalAuthentication());
        }

        [Fact]
        public void SignatureIsMadeWithTheCardsSignatureKey()
        {
            WicReader reader = OpenReader();
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };
            HardCodedAuthentication keys = new HardCodedAuthentication();
            keys.Initialize();
            // The test derives the signing key itself from MKSIGN, the PAN and the CSN.
            byte[] key = keys.GetDiversifiedKeyValue(reader.PAN, MotherKey.MKSIGN, Csn);

            byte[] signature = reader.GetSignature(data);

            // The signature is bytes 4 to 11 of the triple-DES result over the 8 data bytes; 7
            // bytes of data are refused.
            Assert.Equal(WICReaderUtils.TripleDES_16(key, data)[4..12], signature);
            Assert.Throws<WICReaderException>(() => reader.GetSignature(new byte[7]));
        }

        [Fact]
        public void CardDataIsRead()
        {
            WicReader reader = OpenReader();

            byte[] preissuing = reader.GetPreissuingData();
            byte[] application = reader.GetApplicationData();

            // Pre-issuing data is 13 bytes beginning with the CSN; application data is 12 bytes
            // with the major version, 3 here, in the low nibble of its first byte.
            Assert.Equal(13, preissuing.Length);
            Assert.Equal(Csn, preissuing[..8]);
            Assert.Equal(12, application.Length);
            Assert.Equal(3, application[0] & 0x0F);
        }
    }
}
