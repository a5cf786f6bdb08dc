/*
 * Read command whose failure exception names the EF currently selected on the reader, so the file
 * must be selected before ExecuteOn.
 */
using RentaRa.SCReader;

namespace RentaRa.WICReader.APDUCommands
{
	internal class APDUReadCommand : APDUBaseCommand
	{
		public APDUReadCommand(APDUCommand apduCommand, ushort expectedResult) 
			: base(apduCommand, expectedResult) {}

		protected override void ThrowException(WicReader wicReader)
		{
			throw new WICReadException((FILEID)wicReader.SelectedEF.FileId, "Read error", apduCommand, apduResponse.Status);
		}
	}
}
