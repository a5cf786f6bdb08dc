/*
 * Holds one RecordController per record of a card file, together with a current record number.
 * GetFieldValue and SetFieldValue act on the current record, and a current number of 0 means there
 * is none. Reads and updates go to the card through WicReader, either for all records or for one,
 * and each is followed by a notification event. Subclasses change the record type by overriding
 * CreateRecordController, which the two-argument constructor calls for every record. They can also
 * remap record numbers by overriding the virtual lookup members. A lock flag is toggled with its
 * own pair of events.
 */
using System.Collections;

namespace RentaRa.WICReader.Controllers
{
	internal class RecordsController : WICDataController
	{
		/// <summary>
		/// Index i holds record number i+1.
		/// </summary>
		protected ArrayList records;		
		private bool locked;
		protected int currentRecord;

        public RecordsController(File wicFile):base(wicFile)
        {			
			this.records = new ArrayList(wicFile.RecordCount);
			this.currentRecord = 0;
			locked = false;
        }

		public RecordsController(File wicFile, string[] fieldsName) : base(wicFile)
		{			
			locked = false;
			this.currentRecord = 0;
			this.records = new ArrayList(wicFile.RecordCount);
			// CreateRecordController is virtual and is called here, so a subclass override runs
			// before the subclass constructor body.
			for (int recordNumber = 0; recordNumber < wicFile.RecordCount; recordNumber++)
                this.records.Add(CreateRecordController(new Record(wicFile, recordNumber + 1, fieldsName.Length, fieldsName)));
		}

		public virtual int CurrentRecordNumber
		{
			get {return currentRecord;}
		}

        public bool IsLocked
        {
            get
            {
                return locked;
            }
        }

        /// <summary>
        /// Goes through the virtual CurrentRecordNumber and GetRecord, so subclasses that translate
        /// numbers apply their own mapping here.
        /// </summary>
        public RecordController CurrentRecord
		{
			get
			{
                if (currentRecord > 0)
                    return GetRecord(CurrentRecordNumber);
                return null;
			}
		}

		public override bool HasChanges()
		{
			// Walks the records field rather than the virtual Records property, so every record
			// counts even when a subclass lists fewer.
			foreach(RecordController record in this.records)
				if (record.HasChanges)
					return true;
			return false;
		}

		public override bool FieldModified(string fieldName)
		{
			foreach(RecordController record in this.records)
				if (record.FieldModified(fieldName))
					return true;
			return false;
		}

		public virtual ArrayList Records
		{
			get {return this.records;}
		}

		protected virtual RecordController CreateRecordController(Record wicRecord)
		{
            RecordController record = new RecordController(this, wicRecord);
            record.ValueChangedEvent += new RecordController.ValueChangedEventHandler(RecordValueChanged); 
            return record;
		}

        public void ToggleLock()
        {
            // Raises only the event for the new state; no method of this class refuses work while
            // locked.
            this.locked = (! this.locked);
            if (this.locked)
            {
                if (this.RecordLockedEvent != null)
                    this.RecordLockedEvent();
            }
            else
            {
                if (this.RecordUnlockedEvent != null)
                    this.RecordUnlockedEvent();
            }
        }

        #region DataController members

        public virtual void SetCurrentRecord(int currentRecord)
		{
            // Setting the same number again raises no event.
            if (this.currentRecord == currentRecord) return;
			this.currentRecord = currentRecord;
            if (this.RecordChangedEvent != null)
                this.RecordChangedEvent();
		}

		public override void SetFieldValue(string fieldName, string fieldValue)
		{
			// With no current record, the value is dropped.
			RecordController rc = this.CurrentRecord;
			if (rc != null)
				rc.SetFieldValue(fieldName, fieldValue);
		}

		public override string GetFieldValue(string fieldName)
		{
			RecordController rc = this.CurrentRecord;
			if (rc != null)
				return rc.GetFieldValue(fieldName);
			return string.Empty;
		}

		protected override void DoRead(WicReader wicReader)
		{
			// Each record is cleared and then filled from the card, and one RecordsReadEvent
			// follows the whole pass.
			foreach (RecordController record in this.records)
			{
				record.Clear();
				wicReader.ReadRecord(record.wicRecord);
			}
            SendRecordsReadEvent();
		}

        public virtual void ReadRecord(WicReader wicReader, int recordNumber)
		{
			this.PreRead(wicReader);
			RecordController record = (RecordController) this.records[recordNumber-1];
			record.Clear();
			wicReader.ReadRecord(record.wicRecord);
            SendRecordsReadEvent();
		}

		protected override void DoUpdate(WicReader wicReader)
		{
			foreach (RecordController record in this.records)
				record.Update(wicReader);
            SendRecordsUpdateEvent();
		}

        public virtual void UpdateRecord(WicReader wicReader, int recordNumber)
		{
			// The list index is checked before PreUpdate runs, so an out-of-range number fails
			// before any update preparation.
			RecordController record = (RecordController) this.records[recordNumber-1];
			this.PreUpdate(wicReader);
			record.Update(wicReader);
            SendRecordsUpdateEvent();
		}

        public virtual RecordController GetRecord(int recordNumber)
		{
			return (RecordController)this.records[recordNumber-1];
		}

		public virtual void ClearRecord(int recordNumber)
		{
			RecordController record = (RecordController) this.records[recordNumber-1];
			record.Clear();
            SendRecordsEmptyingEvent();
		}

		public override void Clear()
		{
			foreach (RecordController record in this.records)
				record.Clear();
            SendRecordsEmptyingEvent();
		}

        public override void Copy(WICDataController dataController)
		{
			// Pairs records by index, so the source must be a RecordsController with at least as
			// many records.
			foreach (RecordController record in this.records)
				record.Copy((RecordController)((RecordsController)dataController).records[record.RecordNumber-1]);
		}

        protected void SendRecordsReadEvent()
        {
            if (this.RecordsReadEvent != null)
                this.RecordsReadEvent();
        }

        protected void SendRecordsUpdateEvent()
        {
            if (this.RecordsUpdatedEvent != null)
                this.RecordsUpdatedEvent();
        }

        protected void SendRecordsEmptyingEvent()
        {
            if (this.RecordsEmptyingEvent != null)
                this.RecordsEmptyingEvent();
        }
        #endregion
        #region Events

        public delegate void RecordChangedEventHandler();
        public event RecordChangedEventHandler RecordChangedEvent;

        public delegate void RecordValueChangedEventHandler();
        public event RecordValueChangedEventHandler RecordValueChangedEvent;
        /// <summary>
        /// Attached to every record's ValueChangedEvent. The sending record is dropped, so
        /// listeners only learn that some value changed.
        /// </summary>
        protected void RecordValueChanged(RecordController recordController) {
            if (this.RecordValueChangedEvent != null)
                this.RecordValueChangedEvent();
        }

        public delegate void RecordLockedEventHandler();
        public event RecordLockedEventHandler RecordLockedEvent;
        
        public delegate void RecordUnlockedEventHandler();
        public event RecordUnlockedEventHandler RecordUnlockedEvent;
        
        public delegate void RecordsReadEventHandler();
        public event RecordsReadEventHandler RecordsReadEvent;

        public delegate void RecordUpdatedEventHandler();
        public event RecordUpdatedEventHandler RecordsUpdatedEvent;

        public delegate void RecordsEmptyingEventHandler();
        public event RecordsEmptyingEventHandler RecordsEmptyingEvent;
        

        #endregion
    }
}
