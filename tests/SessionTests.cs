using RentaRa.Stubs;
using Xunit;

namespace RentaRa.WICReader.Tests
{
    public class SessionTests
    {
        private static readonly byte[] Csn = { 0x04, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 0x6F, 0x70 };

        [Fact]
        public void OpenSessionReadsThePanTheCardWasMadeWith()
        {
            WicReader reader = new WicReader(new SimulatedWicCard("00000012345678901234", Csn, new byte[] { 1, 2, 3, 4 }));

            reader.OpenSession();

            Assert.True(reader.IsOpen);
            Assert.Equal(new byte[] { 0x00, 0x00, 0x00, 0x12, 0x34, 0x56, 0x78, 0x90, 0x12, 0x34 }, reader.PAN);
        }
    }
}
