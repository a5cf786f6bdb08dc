/*
 * Checks that a WicReader session can take its keys from each kind of key source: the
 * parameterless open, a simulated KDS card, a remote key server on a local port, and a SAM with
 * key slots. Every successful case ends in AssertKeysWork, which writes and reads a guarded
 * household file and runs internal authentication, so a wrong key shows up as a refused secret
 * code or a false authentication. The failure cases check that an unusable source makes
 * OpenSession throw WICReaderException, except for a SAM without the right slot, whose failure
 * appears at the first key use.
 */
using System;
using eWIC.Remote;
using RentaRa.SAM;
using RentaRa.Stubs;
using RentaRa.WICReader.WICFiles;
using Xunit;

namespace RentaRa.WICReader.Tests
{
    /// <summary>Jobs 15-18: a session opened with each key source reads a guarded file and authenticates the card.</summary>
    public class KeySourceTests
    {
        /// <summary>
        /// Declares no members; it is only passed where the SAMAuthentication constructor needs a
        /// provider.
        /// </summary>
        private class Provider : ISecureMessageKeysProvider
        {
        }

        /// <summary>
        /// Each call builds a fresh, closed reader on a new simulated card with the shared test
        /// PAN, CSN and PIN, so tests never see each other's writes.
        /// </summary>
        private static WicReader NewReader()
        {
            return new WicReader(new SimulatedWicCard(SessionTests.Pan, SessionTests.Csn, SessionTests.Pin));
        }

        /// <summary>Writes and reads back the household's name through the session's keys, and authenticates the card.</summary>
        private static void AssertKeysWork(WicReader reader)
        {
            HouseholdDemographics household = new HouseholdDemographics(reader);
            household.LastName = "Okafor";
            household.Update();
            // Dropping the cache between Update and Read makes the name come back from the card,
            // so the equality proves that the session's keys produced accepted update and read
            // codes.
            household.ClearCache();
            household.Read();
            Assert.Equal("Okafor", household.LastName);
            // Internal authentication depends on a separate mother key (SessionTests shows it
            // turning false when MKAUTH is wrong), so this covers keys beyond the file codes.
            Assert.True(reader.InternalAuthentication());
        }

        [Fact]
        public void HardCodedKeysOpenTheSession()
        {
            AssertKeysWork(SessionTests.OpenReader());
        }

        [Fact]
        public void KdsCardKeysOpenTheSessionAndCloseDisconnectsIt()
        {
            SimulatedKdsCard kds = new SimulatedKdsCard();
            WicReader reader = NewReader();
            // The close with false leaves the KDS card usable, which the second open on the same
            // card below relies on.
            reader.OpenSession(kds, false);
            AssertKeysWork(reader);
            reader.CloseSession(false);

            WicReader other = NewReader();
            other.OpenSession(kds, true);
            AssertKeysWork(other);
            other.CloseSession(true);

            // After the close with true, the same KDS card no longer opens a session.
            Assert.Throws<WICReaderException>(() => NewReader().OpenSession(kds, false));
        }

        [Fact]
        public void ACardThatIsNoKdsFailsTheOpen()
        {
            WicReader reader = NewReader();

            // A plain WIC card given as the KDS makes the open throw, and IsOpen stays false, so a
            // failed open leaves no half-open session.
            Assert.Throws<WICReaderException>(
                () => reader.OpenSession(new SimulatedWicCard(SessionTests.Pan, SessionTests.Csn, SessionTests.Pin), false));
            Assert.False(reader.IsOpen);
        }

        [Fact]
        public void RemoteKeyServerKeysOpenTheSession()
        {
            // The server accepts only the user and password it is built with; the using block
            // disposes it at the end.
            using (KeyServer server = new KeyServer("clerk", "s3cret"))
            {
                server.Start();
                WicReader reader = NewReader();
                reader.OpenSession(new RemoteAuthentication("localhost", server.Port, "clerk", "s3cret"));
                AssertKeysWork(reader);
                reader.CloseSession(true);

                RemoteAuthentication refused = new RemoteAuthentication("localhost", server.Port, "clerk", "wrong");
                Assert.Throws<WICReaderException>(() => NewReader().OpenSession(refused));
                // Called directly, the refused source fails with a plain Exception whose message
                // starts with Authentication Error, while through OpenSession the same refusal
                // surfaced as WICReaderException.
                Exception retried = Assert.Throws<Exception>(
                    () => refused.GetDiversifiedKeyValue(new byte[10], MotherKey.MKAUTH, new byte[8]));
                Assert.StartsWith("Authentication Error", retried.Message);
            }
        }

        [Fact]
        public void AnAbsentKeyServerFailsTheOpen()
        {
            KeyServer server = new KeyServer("clerk", "s3cret");
            server.Start();
            // Starting and then disposing the server leaves its port with nothing listening, so
            // the remote source cannot connect.
            server.Dispose();

            Assert.Throws<WICReaderException>(
                () => NewReader().OpenSession(new RemoteAuthentication("localhost", server.Port, "clerk", "s3cret")));
        }

        [Fact]
        public void SamKeysOfTheCardsWicAuthorityOpenTheSession()
        {
            SAMAuthentication.SAMKeySlot[] slots =
            {
                new SAMAuthentication.SAMKeySlot("654321", 1, 1), new SAMAuthentication.SAMKeySlot("123456", 2, 1)
            };
            // This static value is shared by all tests and is not reset here; the last assert
            // checks that it has reached SAMReader.
            SAMAuthentication.TestOnlyDiversificationDate = new DateTime(2005, 3, 15);
            WicReader reader = NewReader();
            reader.OpenSession(new SAMAuthentication(slots, new Provider(), new SimulatedKdsCard(), "1234"));

            AssertKeysWork(reader);
            Assert.Equal(new DateTime(2005, 3, 15), SAMReader.TestOnlyDiversificationDate);
        }

        [Fact]
        public void SamWithoutASlotForTheCardsAuthorityRefusesKeys()
        {
            SAMAuthentication.SAMKeySlot[] slots = { new SAMAuthentication.SAMKeySlot("012345", 1, 1) };
            WicReader reader = NewReader();
            // The open succeeds without a matching slot; the refusal appears only when a key is
            // first needed.
            reader.OpenSession(new SAMAuthentication(slots, new Provider(), new SimulatedKdsCard()));

            Assert.Throws<SCAuthenticationException>(() => reader.InternalAuthentication());
            // A nine-character fourth argument is rejected by the constructor itself, while the
            // four-character one in the previous test is accepted.
            Assert.Throws<ArgumentException>(
                () => new SAMAuthentication(slots, new Provider(), new SimulatedKdsCard(), "123456789"));
        }
    }
}
