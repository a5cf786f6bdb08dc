/*
 * Drives the PIN-pad helper by feeding typed lines through the console's standard input.
 * Verification returns the card's status word, and modification changes the PIN, which
 * VerifyUserPin then confirms; each typed digit reaches the card as a byte of that digit's value.
 * The argument checks show what the helper refuses with ArgumentException.
 */
using System;
using System.IO;
using Xunit;

namespace RentaRa.WICReader.Tests
{
    /// <summary>Job 19: the holder types the PIN at the CT-API PIN pad; the test types it on the console's input.</summary>
    public class PinPadTests
    {
        /// <summary>
        /// A four-byte key for the modification overload whose result carries Status; a three-byte
        /// key is refused.
        /// </summary>
        private static readonly byte[] LeftKey = { 0x11, 0x22, 0x33, 0x44 };

        private static void Type(string lines)
        {
            // Replaces the process-wide standard input, so each call must hold every line the next
            // pad operation reads, and other code reading the console in the same process sees
            // these lines too.
            Console.SetIn(new StringReader(lines));
        }

        [Fact]
        public void SecurePinVerificationReturnsTheCardsStatusForTheTypedPin()
        {
            WicReader reader = SessionTests.OpenReader();
            WIC_CTApi_TerminalHelper pad = new WIC_CTApi_TerminalHelper();

            Type("1234\n");
            // 0x9000 is the ISO 7816 success status; 30 is the timeout argument, which must not be
            // zero.
            Assert.Equal(0x9000u, pad.SecurePinVerification(reader, 30));
            Type("4321\n");
            // 0x63C2 is the ISO 7816 failed-verification status whose low nibble counts the tries
            // left, matching the 2 that GetRemainingPinTries reports after one wrong PIN out of
            // three.
            Assert.Equal(0x63C2u, pad.SecurePinVerification(reader, 30, "Enter your PIN"));
            Assert.Equal(2, reader.GetRemainingPinTries());
        }

        [Fact]
        public void SecurePinModificationChangesThePin()
        {
            WicReader reader = SessionTests.OpenReader();
            WIC_CTApi_TerminalHelper pad = new WIC_CTApi_TerminalHelper();

            // The new PIN is typed twice; typed 5678 then verifies as the bytes 5, 6, 7, 8.
            Type("5678\n5678\n");
            Assert.Equal(0x9000u, pad.SecurePinModification(reader, 30));
            reader.VerifyUserPin(new byte[] { 5, 6, 7, 8 });

            Type("24680\n24680\n");
            Assert.Equal(0x9000, pad.SecurePinModification(reader, 30, LeftKey).Status);
            reader.VerifyUserPin(new byte[] { 2, 4, 6, 8, 0 });

            Type("13579135\n13579135\n");
            Assert.Equal(0x9000, pad.SecurePinModification(reader, 30, LeftKey, "New PIN", "Repeat PIN").Status);
            reader.VerifyUserPin(new byte[] { 1, 3, 5, 7, 9, 1, 3, 5 });
            // After the three changes only the last PIN verifies; the first new one is refused.
            Assert.Throws<WICVerifySecretCodeException>(() => reader.VerifyUserPin(new byte[] { 5, 6, 7, 8 }));
        }

        [Fact]
        public void PinPadArgumentsAreChecked()
        {
            WicReader closed = new WicReader(new Stubs.SimulatedWicCard(SessionTests.Pan, SessionTests.Csn, SessionTests.Pin));
            WicReader reader = SessionTests.OpenReader();
            WIC_CTApi_TerminalHelper pad = new WIC_CTApi_TerminalHelper();
            // A prompt of 17 characters is refused wherever a prompt is taken.
            string seventeen = new string('x', 17);

            // A closed reader, a zero timeout, a long or null prompt and a three-byte key each
            // throw ArgumentException, in every overload that takes them.
            Assert.Throws<ArgumentException>(() => pad.SecurePinVerification(closed, 30));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(closed, 30));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(closed, 30, LeftKey));
            Assert.Throws<ArgumentException>(() => pad.SecurePinVerification(reader, 0));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 0));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 0, LeftKey));
            Assert.Throws<ArgumentException>(() => pad.SecurePinVerification(reader, 30, seventeen));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 30, LeftKey, seventeen, "Again"));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 30, LeftKey, "New", seventeen));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 30, new byte[3]));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 30, LeftKey, "New PIN", null));
            Assert.Throws<ArgumentException>(() => pad.SecurePinModification(reader, 30, LeftKey, null, "Repeat PIN"));
        }
    }
}
