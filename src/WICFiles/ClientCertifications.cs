/*
 * Wraps a multi-record file of client certification records whose controller comes from
 * ControllersFactory. Enumeration builds a fresh list of record handles numbered 1 through
 * RecordsCount on each call, and each handle reads and writes its fields through this file.
 * EraseFields is called by the base Erase between Read and Update. It resets every certification
 * field of each record to an empty string, zero or the reader's reference date.
 */
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public class ClientCertifications : WICMultiRecordFile<ClientCertificationsRecord>
    {
        public ClientCertifications(WicReader wicReader)
            : base(wicReader, ControllersFactory.CreateClientCertificationController())
        {

        }

        public override IEnumerator<ClientCertificationsRecord> GetEnumerator()
        {
            List<ClientCertificationsRecord> certifications = new List<ClientCertificationsRecord>(RecordsCount);

            // Record numbers start at 1; when RecordsCount is 0 the loop does not run and the
            // enumerator is empty.
            for(int i = 1 ; i <= RecordsCount ; i++)
            {
                certifications.Add(new ClientCertificationsRecord(i, this));
            }

            return certifications.GetEnumerator();
        }

        protected override void EraseFields()
        {
            foreach (var item in this)
            {
                item.Category = string.Empty;
                item.CertificationDate = WICReader.ReferenceDate;
                item.CertificationExpirationDate = WICReader.ReferenceDate;
                item.FoodPackage = string.Empty;
                item.HCT = 0;
                item.Height = 0;
                item.HGB = 0;
                item.IDNumber = 0;
                item.MeasureDate = WICReader.ReferenceDate;
                item.NutritionRisk1 = string.Empty;
                item.NutritionRisk2 = string.Empty;
                item.NutritionRisk3 = string.Empty;
                item.PriorityCode = string.Empty;
                item.RxExpirationDate = WICReader.ReferenceDate;
                item.Weight = 0;
            }
        }

    }
}
