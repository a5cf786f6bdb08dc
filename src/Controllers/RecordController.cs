/*
 * Wraps one Record and keeps, for each changed field, the value it had before its first change.
 * SetFieldValue writes to the record chosen by the virtual GetWICRecord and then raises
 * ValueChangedEvent with the controller itself. AddFieldModified is virtual too, which lets
 * subclasses route both steps to another record. Update writes the record to the card only when
 * HasChanges, then forgets the changes. CompareTo lists the fields that differ through
 * RecordComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RentaRa.WICReader.Controllers.Comparer;
using System.Linq;

namespace RentaRa.WICReader.Controllers
{
    internal class RecordController : IWICDataController
    {
        #region EVENT
        public delegate void ValueChangedEventHandler(RecordController recordController);
        private event ValueChangedEventHandler valueChanged;
        public event ValueChangedEventHandler ValueChangedEvent
        {
            add { valueChanged += value; }
            remove { valueChanged -= value; }
        }
        #endregion

        private RecordsController controller;
        /// <summary>
        /// Public so facades can write directly with setFieldValue, which skips change tracking and
        /// events.
        /// </summary>
        public Record wicRecord;
        protected Hashtable fieldsModified;

        public RecordController(RecordsController controller, Record wicRecord)
        {
            this.controller = controller;
            this.wicRecord = wicRecord;
            this.fieldsModified = new Hashtable(wicRecord.OrderedFields().Count);
        }

		public void SetFieldValue(string fieldName, string fieldValue)
		{
			// The record is chosen before the old value is read, so the comparison uses the record
			// that will be written.
			Record record =  GetWICRecord(fieldName);
            string oldFieldValue = record.getFieldValue(fieldName);
			// A null old value never counts as equal, so the first assignment to a null field is
			// always marked modified.
			if (oldFieldValue != null && oldFieldValue.Equals(fieldValue))
				return;
			record.setFieldValue(fieldName, fieldValue);
            AddFieldModified(fieldName, oldFieldValue);
            if (valueChanged != null)
                valueChanged(this);
		}

        protected virtual Record GetWICRecord(string fieldName)
        {
            return wicRecord;
        }

        public virtual string GetFieldValue(string fieldName)
		{
			return wicRecord.getFieldValue(fieldName);
		}

        public int RecordNumber
        {
            get { return wicRecord.getRecordNumber(); }
        }

        public IEnumerable<string> Fields
        {
            get
            {
                return wicRecord.Fields;
            }
        }

        public virtual void AddFieldModified(string fieldName, string oldValue)
        {
            // The first old value wins, so the original value survives repeated edits.
            if (fieldsModified.ContainsKey(fieldName))
                return;
            fieldsModified.Add(fieldName, oldValue);
        }

        public void RemoveAsModified(string fieldName)
        {
            if (fieldsModified.ContainsKey(fieldName))
                fieldsModified.Remove(fieldName);
        }

        public bool FieldModified(string fieldName)
        {
            return fieldsModified.ContainsKey(fieldName);
        }

        public virtual bool HasChanges
        {
            // A subclass may also count changes held elsewhere.
            get { return fieldsModified.Count > 0; }
        }
        
        public void Clear()
        {
            // Clears only this controller's own record and drops the change flags without raising
            // ValueChangedEvent.
            foreach (String field in wicRecord.OrderedFields())
				wicRecord.setFieldValue(field, string.Empty);
            fieldsModified.Clear();
        }

        bool IWICDataController.FieldChanged(string fieldName)
        {
            return FieldModified(fieldName);
        }

        string IWICDataController.FieldValue(string fieldName)
        {
            return GetFieldValue(fieldName);
        }

        internal void Update(WicReader reader)
        {
            if (HasChanges)
            {
                // The whole record is written. The flags are cleared only after UpdateRecord
                // returns, so a failed write leaves them set.
                reader.UpdateRecord(wicRecord);
                AuditChanges(reader);
                fieldsModified.Clear();
            }
        }

        private void AuditChanges(WicReader reader)
        {
        }

        internal void Copy(RecordController recordController)
        {
            // Goes through SetFieldValue, so each value that differs is marked modified and raises
            // ValueChangedEvent.
            foreach (string fieldName in wicRecord.OrderedFields())
            {
                SetFieldValue(fieldName, recordController.GetFieldValue(fieldName));
            }
        }


        public List<Difference> CompareTo(RecordController record)
        {
            // This record's fields drive the comparison, and Value1 holds this side's value.
            return new RecordComparer().Compare(this, record);
        }
    }
}
