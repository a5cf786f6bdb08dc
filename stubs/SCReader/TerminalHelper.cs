// Stand-in for RentaRa.SCReader's TerminalHelper and CTApi_TerminalHelper, from the maker's card-reader layer:
// they hand a CT-BCS command to the card's CT-API terminal (the PIN pad) and return what the card answered.
namespace RentaRa.SCReader
{
    public abstract class TerminalHelper
    {
        public abstract uint DirectVerifyPin(ICard card, byte[] command);
    }

    public class CTApi_TerminalHelper : TerminalHelper
    {
        public override uint DirectVerifyPin(ICard card, byte[] command)
        {
            return ((CTApi_CardTerminal)card.CardTerminal).Perform(card, command).Status;
        }

        public uint DirectChangePin(ICard card, byte[] command)
        {
            return ((CTApi_CardTerminal)card.CardTerminal).Perform(card, command).Status;
        }

        public APDUResponse DirectChangePinHash(ICard card, byte[] command)
        {
            return ((CTApi_CardTerminal)card.CardTerminal).Perform(card, command);
        }
    }
}
