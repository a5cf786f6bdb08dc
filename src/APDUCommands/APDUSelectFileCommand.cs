/*
 * Select-file command whose failure exception names the file id taken back out of the command's
 * own data bytes.
 */
using RentaRa.SCReader;
using System;
using System.Linq;

namespace RentaRa.WICReader.APDUCommands
{
	internal class APDUSelectFileCommand : APDUBaseCommand
	{
		public APDUSelectFileCommand(APDUCommand apduCommand, ushort expectedResult) 
			: base(apduCommand, expectedResult) {}

		protected override void ThrowException(WicReader wicReader)
		{
			// The data is reversed and then read as UInt16, so on a little-endian machine the
			// bytes {0x12, 0x34} give id 0x1234, meaning the id is stored big-endian.
			byte[] data = apduCommand.Data;
			data = data.Reverse().ToArray();
			UInt16 efid = BitConverter.ToUInt16(data, 0);
			throw new WICSelectFileException((FILEID)efid, "Select file error.", apduCommand, apduResponse.Status);
		}

	}
}
