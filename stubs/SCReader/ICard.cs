// Stand-in for RentaRa.SCReader.ICard, from the maker's card-reader layer: a card in a reader.
namespace RentaRa.SCReader
{
    public interface ICard
    {
        APDUResponse Transmit(APDUCommand command);

        byte[] GetAtr();

        void Disconnect();

        /// <summary>The terminal the card sits in (a CTApi_CardTerminal for a CT-API PIN pad).</summary>
        object CardTerminal { get; }
    }
}
