/*
 * Wraps the multi-record client demographics file, with its controller taken from
 * ControllersFactory. Enumeration yields a new handle for each record number from 1 to
 * RecordsCount. EraseFields runs during the base Erase between Read and Update; it blanks each
 * record's ID, names and gender and sets the birth date to the reader's reference date.
 */
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public class ClientDemographics : WICMultiRecordFile<ClientDemographicsRecord>
    {
        public ClientDemographics(WicReader wicReader)
            : base(wicReader, ControllersFactory.CreateClientDemographicsController())
        {

        }

        public override IEnumerator<ClientDemographicsRecord> GetEnumerator()
        {
            List<ClientDemographicsRecord> demographics = new List<ClientDemographicsRecord>(RecordsCount);

            for(int i = 1 ; i <= RecordsCount ; i++)
            {
                demographics.Add(new ClientDemographicsRecord(i, this));
            }

            return demographics.GetEnumerator();
        }

        protected override void EraseFields()
        {
            foreach (var item in this)
            {
                item.IDNumber = 0;
                item.DateOfBirth = WICReader.ReferenceDate;
                item.FirstName = string.Empty;
                item.LastName = string.Empty;
                item.MiddleName = string.Empty;
                item.Gender = string.Empty;
            }
        }
    }
}
