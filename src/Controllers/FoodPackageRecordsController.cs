/*
 * Manages the food package file's records and adds handling for the DRF flag kept in record 5. The
 * flag is read from the in-memory record when it has been edited or when the reader is closed;
 * otherwise it is read fresh from the card. Its stored values "255" and "32" are shown as "FF" and
 * two spaces. To write the flag, record 5 is re-read from the card into a separate Record and only
 * DRF is changed, so the flag can be written on its own. It is also written after any other record
 * update while marked modified. Records other than 5 can be found by a date that falls within
 * their START_DATE to END_DATE range.
 */
using System;

namespace RentaRa.WICReader.Controllers
{
	internal class FoodPackageRecordsController : RecordsController
	{
		public FoodPackageRecordsController(File wicFile, string[] fieldsName):base(wicFile, fieldsName)
		{			
		}		
        /// <summary>
        /// Called by the base constructor once per record, so every record here is a
        /// FoodPackageRecordController whose value changes are forwarded to RecordValueChanged.
        /// </summary>
        protected override RecordController CreateRecordController(Record wicRecord)
        {
            FoodPackageRecordController record = new FoodPackageRecordController(this, wicRecord);
            record.ValueChangedEvent += new RecordController.ValueChangedEventHandler(RecordValueChanged);
            return record;
        }

        public string GetDRFFlag(WicReader wicReader)
        {
            string fieldValue;
            // A local edit wins over the card value, and a closed reader also falls back to the
            // local value.
            if (((FoodPackageRecordController)this.GetRecord(5)).DRFlagModified()
                || !wicReader.IsOpen)
                fieldValue = this.GetRecord(5).GetFieldValue("DRF");
            else 
                fieldValue = GetDRFlagFromCard(wicReader);
            // The mapping is: empty or "32" gives two spaces, "255" gives "FF", and any other
            // value gives an empty string.
            if (fieldValue.Equals(string.Empty))
                return "  ";
            if (fieldValue == "255")
                return "FF";
            if (fieldValue == "32")
                return "  ";
            return "";
        }

        private string GetDRFlagFromCard(WicReader wicReader)
        {
            // The scratch Record reuses record 5's ordered field names, so the card read leaves
            // the in-memory record 5 and its modified marks untouched.
            this.SetFile(wicReader);
            Record wicRecord = new Record(this.File, 5, 
                this.GetRecord(5).wicRecord.OrderedFields().Count, 
                 (string[]) 
                 this.GetRecord(5).wicRecord.OrderedFields().ToArray(typeof(string)));
            wicReader.ReadRecord(wicRecord);
            return wicRecord.getFieldValue("DRF");
        }

        public void SetDRFFlag(string value)
        {
            string valueParsed = value;
            // Reverses GetDRFFlag's mapping; any other string is stored as given.
            if (value.Equals("FF"))
                valueParsed = "255";
            else if (value.Equals("  "))
                valueParsed = "32";
            this.GetRecord(5).SetFieldValue("DRF", valueParsed);
        }

        public void UpdateDRFlag(WicReader wicReader)
        {
            if (! ((FoodPackageRecordController) this.GetRecord(5)).DRFlagModified())
                return;
            this.SetFile(wicReader);
            // Reads the card's current record 5 and replaces only DRF, so the other fields of
            // record 5 on the card keep their card values instead of any local edits.
            Record wicRecord = new Record(this.File, 5, 
                this.GetRecord(5).wicRecord.OrderedFields().Count, 
                (string[]) 
                this.GetRecord(5).wicRecord.OrderedFields().ToArray(typeof(string)));
            wicReader.ReadRecord(wicRecord);
            wicRecord.setFieldValue("DRF", this.GetRecord(5).GetFieldValue("DRF"));
            wicReader.UpdateRecord(wicRecord);
            // Clearing the mark stops UpdateRecord and GetDRFFlag from treating the flag as
            // pending.
            this.GetRecord(5).RemoveAsModified("DRF");
        }

        public override void UpdateRecord(WicReader wicReader, int recordNumber)
        {
            base.UpdateRecord(wicReader, recordNumber);
            // Record 5 carries DRF itself, so only updates of other records need the extra flag
            // write.
            if (recordNumber != 5 
                && ((FoodPackageRecordController) this.GetRecord(5)).DRFlagModified())
                    UpdateDRFlag(wicReader);
        }

        public void CopyRecordsFromController(FoodPackageRecordsController controller)
        {
            // Records are matched by RecordNumber, so this controller needs at least as many
            // records as the source. DRF is not copied.
            foreach (FoodPackageRecordController record in controller.Records)
                record.DuplicateOn((FoodPackageRecordController) this.GetRecord(record.RecordNumber));     
        }

        public FoodPackageRecordController GetRecord(System.DateTime effectiveDate)
        {
            foreach (FoodPackageRecordController record in this.Records)
            {
                // Returns the first match in record order, and the range is inclusive at both
                // ends. Records with an empty ISS_SITEID are skipped before any date is parsed.
                if (record.RecordNumber != 5
                    && ! record.GetFieldValue("ISS_SITEID").Equals(string.Empty)
                    && effectiveDate >= DateTime.Parse(record.GetFieldValue("START_DATE"), WICFiles.WICFile.Culture)
                    && effectiveDate <= DateTime.Parse(record.GetFieldValue("END_DATE"), WICFiles.WICFile.Culture))
                        return record;
            }
            return null;
        }
    }
}
