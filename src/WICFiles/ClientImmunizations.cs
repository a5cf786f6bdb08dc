/*
 * Wraps the multi-record client immunizations file; enumeration builds one handle per record
 * number from 1 to RecordsCount. EraseFields runs between the base Erase's Read and Update; it
 * zeroes each record's ID and clears every one of its immunization slots.
 */
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public class ClientImmunizations : WICMultiRecordFile<ClientImmunizationsRecord>
    {
        public ClientImmunizations(WicReader wicReader)
            : base(wicReader, ControllersFactory.CreateClientImmunizationController())
        {

        }

        public override IEnumerator<ClientImmunizationsRecord> GetEnumerator()
        {
            List<ClientImmunizationsRecord> immuns = new List<ClientImmunizationsRecord>(RecordsCount);

            for(int i = 1 ; i <= RecordsCount ; i++)
            {
                immuns.Add(new ClientImmunizationsRecord(i, this));
            }

            return immuns.GetEnumerator();
        }

        protected override void EraseFields()
        {
            foreach (var item in this)
            {
                item.IDNumber = 0;

                // Each record exposes 40 slots, so erasing writes the code, date and reaction
                // fields 40 times per record.
                foreach (var i in item.Immunizations)
                {
                    i.Code = string.Empty;
                    i.Date = WICReader.ReferenceDate;
                    i.Reaction = string.Empty;
                }
            }
        }
    }
}
