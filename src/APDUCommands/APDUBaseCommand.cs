/*
 * Sends one smart-card command through the reader's card and checks the two-byte status word
 * against the value given at construction. ExecuteOn transmits the command and, when the card
 * answers with SW1 0x61, fetches the waiting data with a GET RESPONSE. It then compares the final
 * Status with the expected value and calls the virtual ThrowException on a mismatch. Subclasses
 * override ThrowException to raise a more specific exception. The last response stays available
 * through APDUResponse.
 */
using System;
using log4net;
using RentaRa.SCReader;

namespace RentaRa.WICReader.APDUCommands
{
	internal class APDUBaseCommand
	{
		private static ILog logger = LogManager.GetLogger(typeof(APDUBaseCommand));

        private UInt16 expectedResult;
        private string name;
		protected APDUCommand apduCommand;
		protected APDUResponse apduResponse;

        public APDUBaseCommand(string name, APDUCommand apduCommand, UInt16 expectedResult)
		{
            this.name = name;
			this.apduCommand = apduCommand;
            this.expectedResult = expectedResult;
		}

        /// <summary>
        /// This constructor leaves name null, so the base error message comes out as " error.".
        /// </summary>
        public APDUBaseCommand(APDUCommand apduCommand, UInt16 expectedResult)
		{
			this.apduCommand = apduCommand;
			this.expectedResult = expectedResult;
		}

        public void ExecuteOn(WicReader wicReader)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("ExecuteOn +");
                logger.Debug(apduCommand.ToString());
            }
            apduResponse = wicReader.Card.Transmit(apduCommand);
            if (logger.IsDebugEnabled)
                logger.Debug(apduResponse.ToString());
            // In ISO 7816, SW1 0x61 means SW2 bytes are waiting. The second response replaces the
            // first, so the status check below sees the GET RESPONSE result.
            if (apduResponse.SW1 == 0x61)
            {
                apduResponse = wicReader.Card.Transmit(this.GetResponseCommand(apduResponse.SW2));
                logger.Debug(String.Format("GetResponse: {0}", apduResponse));
            }
			try
			{
                // Any mismatch, including a success code other than the expected one, goes through
                // ThrowException. The exception is logged and rethrown.
                if (apduResponse.Status != this.expectedResult)
                    this.ThrowException(wicReader);
			}
			catch (Exception ex)
			{
				logger.Error("ExecuteOn", ex);
				throw ex;
			}
            finally
			{
				logger.Debug("ExecuteOn -");
			}
        }

        public APDUResponse APDUResponse
        {
            get { return apduResponse; }
        }

        public string Name
        {
            get { return name; }
        }

		protected virtual void ThrowException(WicReader wicReader)
		{
			throw new WICCardResponseException(String.Format("{0} error.", this.name), apduCommand, apduResponse.Status);
		}

		/// <summary>
		/// GET RESPONSE (CLA 0x00, INS 0xC0, no data), with the expected length taken from the
		/// previous SW2.
		/// </summary>
		private APDUCommand GetResponseCommand(byte len)
		{
			return new APDUCommand(0x00, 0xC0, 0x00, 0x00, null, len);
		}
	}
}
