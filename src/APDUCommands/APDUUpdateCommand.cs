/*
 * Update command whose failure exception names the EF currently selected on the reader, which must
 * be selected before ExecuteOn.
 */
using RentaRa.SCReader;

namespace RentaRa.WICReader.APDUCommands
{
	internal class APDUUpdateCommand : APDUBaseCommand
	{
        public APDUUpdateCommand(APDUCommand apduCommand, ushort expectedResult)
			: base(apduCommand, expectedResult) { }

		protected override void ThrowException(WicReader wicReader)
		{
			throw new WICUpdateException((FILEID)wicReader.SelectedEF.FileId, "Update error", apduCommand, apduResponse.Status);
		}
	}
}
