/*
 * Verify-secret-code command whose failure raises a WICVerifySecretCodeException. The constructor
 * that takes a name puts that name in the message. The other constructor leaves the name empty, so
 * the message shows "()".
 */
using System;
using RentaRa.SCReader;

namespace RentaRa.WICReader.APDUCommands
{
	internal class APDUVerifySecretCodeCommand : APDUBaseCommand
	{
        public APDUVerifySecretCodeCommand(string name, APDUCommand apduCommand, UInt16 expectedResult)
            : base(name, apduCommand, expectedResult) { }

        public APDUVerifySecretCodeCommand(APDUCommand apduCommand, ushort expectedResult)
			: base(apduCommand, expectedResult) { }

		protected override void ThrowException(WicReader wicReader)
		{
            throw new WICVerifySecretCodeException(String.Format("Verify Secret Code Error ({0})", Name), apduCommand, apduResponse.Status);
		}
	}
}
