/*
 * Manages a file whose records come in pairs. Each odd record number uses the parent field list
 * and is followed by an even-numbered record with the child field list, linked through
 * childRecordController. Callers use pair numbers 1 to 6, which GetRealRecordNumber maps to the
 * odd record numbers 1 to 11. The current record, lookup, read, update and clear all go through
 * that mapping, and read, update and clear act on both records of a pair. PART_ID is kept on the
 * odd record, and either record of the pair reads it from there.
 */
using System.Collections;

namespace RentaRa.WICReader.Controllers
{
	internal class ImmunizationRecordsController : RecordsController
	{		
		/// <summary>
		/// Builds the records itself because the base constructor it calls creates none; list index
		/// recordNumber holds record recordNumber + 1.
		/// </summary>
		public ImmunizationRecordsController(File wicFile, string[] fieldsName, string[] childFieldsName):base(wicFile)
		{						
			this.records = new ArrayList(wicFile.RecordCount);
			for (int recordNumber = 0; recordNumber < wicFile.RecordCount; recordNumber++)
				if (recordNumber % 2 == 0)
				{
                    this.records.Add(CreateRecordController(new Record(this.File, recordNumber + 1, fieldsName.Length, fieldsName)));
				}
				else
                    this.records.Add(CreateRecordController(new Record(this.File, recordNumber + 1, childFieldsName.Length, childFieldsName)));
			// Each odd record's child is the record after it, at list index RecordNumber.
			// RecordCount must therefore be even, or the last parent's lookup runs past the end.
			foreach (ClientImmunizationRecordController record in this.records)
				if (record.RecordNumber % 2 != 0)
					record.childRecordController = (ClientImmunizationRecordController) this.records[record.RecordNumber];
		}
        
        protected override RecordController CreateRecordController(Record wicRecord)
        {
            ClientImmunizationRecordController record = new ClientImmunizationRecordController(this, wicRecord);
            record.ValueChangedEvent += new RecordController.ValueChangedEventHandler(RecordValueChanged);
            return record;
        }

        public string GetPartId(RecordController record)
		{
			// For an even record, index RecordNumber-2 is the record just before it; e.g. record 4
			// reads PART_ID from record 3.
			if (record.RecordNumber % 2 == 0)
				return ((RecordController) this.records[record.RecordNumber-2]).GetFieldValue("PART_ID");
			return record.GetFieldValue("PART_ID");
		}

		public bool PartIdModified(RecordController record)
		{
			if (record.RecordNumber % 2 == 0)
				return ((RecordController) this.records[record.RecordNumber-2]).FieldModified("PART_ID");
			return record.FieldModified("PART_ID");
		}

		public override ArrayList Records 
		{
			get 
			{ 
				// Lists only the even-numbered records. Base methods such as HasChanges and DoRead
				// still walk the full records field.
				ArrayList recordsWithChildren = new ArrayList();
				foreach (RecordController record in this.records)
					if (record.RecordNumber % 2 == 0)
						recordsWithChildren.Add(record);
				return recordsWithChildren;
			}
		}

		public override int CurrentRecordNumber
		{
			get 
			{
				// currentRecord holds the real record number. Real number 2n-1 maps back to pair
				// n, and any other value, including any even number, gives 0.
				if (this.currentRecord == 0) return 0;
				if (this.currentRecord == 1) return 1;
				if (this.currentRecord == 3) return 2;
				if (this.currentRecord == 5) return 3;
				if (this.currentRecord == 7) return 4;
				if (this.currentRecord == 9) return 5;
				if (this.currentRecord == 11) return 6;

				return 0;
			}
		}

		public override void UpdateRecord(WicReader wicReader, int recordNumber)
		{			
			// A pair's parent is at its real number and its child at the next number.
			base.UpdateRecord(wicReader, GetRealRecordNumber(recordNumber));
			base.UpdateRecord(wicReader, GetRealRecordNumber(recordNumber) + 1);
		}

		public override void ReadRecord(WicReader wicReader, int recordNumber)
		{			
			base.ReadRecord(wicReader, GetRealRecordNumber(recordNumber));
			base.ReadRecord(wicReader, GetRealRecordNumber(recordNumber) + 1);
		}

		public override RecordController GetRecord(int userRecordNumber)
		{
			// Returns the pair's parent record. A pair number outside 1 to 6 maps to 0 and so to
			// index -1, which ArrayList rejects.
			return (RecordController)this.records[GetRealRecordNumber(userRecordNumber)-1];
		}

		public override void ClearRecord(int recordNumber)
		{			
			// Clears the parent at index real-1 and the child at index real, then raises the
			// emptying event once for the pair.
			RecordController record = (RecordController) this.records[GetRealRecordNumber(recordNumber)-1];
			record.Clear();
			record = (RecordController) this.records[GetRealRecordNumber(recordNumber)];
			record.Clear();
            SendRecordsEmptyingEvent();
		}
        
		public override void SetCurrentRecord(int currentRecord)
		{
			// The comparison is in pair numbers; the base stores the real number and raises
			// RecordChangedEvent. Values outside 0 to 6 are ignored.
			if (this.CurrentRecordNumber == currentRecord) return;
			if (currentRecord == 0) {base.SetCurrentRecord(currentRecord); return;}
			if (currentRecord == 1) {base.SetCurrentRecord(1); return;}
			if (currentRecord == 2) {base.SetCurrentRecord(3); return;}
			if (currentRecord == 3) {base.SetCurrentRecord(5); return;}
			if (currentRecord == 4) {base.SetCurrentRecord(7); return;}
			if (currentRecord == 5) {base.SetCurrentRecord(9); return;}
			if (currentRecord == 6) {base.SetCurrentRecord(11); return;}
		}


		private int GetRealRecordNumber(int userRecordNumber)
		{
			// Pair n maps to real record 2n-1 for n from 1 to 6; 0 and any other value give 0.
			if (userRecordNumber == 0) return 0;
			if (userRecordNumber == 1) return 1;
			if (userRecordNumber == 2) return 3;
			if (userRecordNumber == 3) return 5;
			if (userRecordNumber == 4) return 7;
			if (userRecordNumber == 5) return 9;
			if (userRecordNumber == 6) return 11;

			return 0;
		}

	}
}
