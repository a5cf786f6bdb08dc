/*
 * Keeps a whole card file as a name-to-string table, seeded with every field of the definition set
 * to empty. For each changed field it also keeps the value it had before its first change. Read
 * replaces all values from the card. Update writes back only the changed fields, then both forget
 * the changes. Parameterless events tell listeners after a value change, read, update or clear;
 * handlers query the controller for details.
 */
using System.Collections;

namespace RentaRa.WICReader.Controllers
{ 
    internal class FileController : WICDataController, IWICDataController
    {
        #region EVENTS
        public delegate void FieldValueChangeEventHandler();
        public delegate void FieldsEmptyingEventHandler();
        public delegate void FieldsReadEventHandler();
        public delegate void FieldsUpdatedEventHandler();

        /// <summary>
        /// Private backing delegates wrapped by public add/remove accessors. Each is null until
        /// someone subscribes, hence the null checks before raising.
        /// </summary>
        private event FieldValueChangeEventHandler fieldValueChange;
        public event FieldValueChangeEventHandler FieldValueChangeEvent
        {
            add { fieldValueChange += value; }
            remove { fieldValueChange -= value; }
        }

        private event FieldsEmptyingEventHandler fieldsEmptying;
        public event FieldsEmptyingEventHandler FieldsEmptyingEvent
        {
            add { fieldsEmptying += value; }
            remove { fieldsEmptying -= value; }
        }

        private event FieldsUpdatedEventHandler fieldsUpdated;
        public event FieldsUpdatedEventHandler FieldsUpdatedEvent
        {
            add { fieldsUpdated += value; }
            remove { fieldsUpdated -= value; }
        }

        private event FieldsReadEventHandler fieldsRead;
        public event FieldsReadEventHandler FieldReadEvent
        {
            add { fieldsRead += value; }
            remove { fieldsRead -= value; }
        }
        #endregion

        /// <summary>
        /// Hashtable enumeration order is not defined, so reads and writes do not follow field
        /// offsets.
        /// </summary>
        private Hashtable fields;
        private Hashtable fieldsModified;
        
        public FileController(File wicFile) : base(wicFile) 
        {
            this.fieldsModified = new Hashtable();
            this.fields = new Hashtable();
            foreach(Field field in wicFile.GetFieldsSortedByOffset())
                this.fields.Add(field.FieldName, string.Empty);
        }

        /// <summary>
        /// A name that is not yet a key is added by the indexer. Its old value is null, so the
        /// field is always marked modified and the event fires. Equal strings change nothing and
        /// raise no event.
        /// </summary>
        public override void SetFieldValue(string fieldName, string fieldValue)
        {
            string currentValue = (string)fields[fieldName];
            fields[fieldName] = fieldValue;
            if (currentValue != fieldValue)
            {
                AddFieldModified(fieldName, currentValue);
                if (fieldValueChange != null)
                    fieldValueChange();
            }
        }

        private void AddFieldModified(string fieldName, string oldValue)
        {
            // Keeps the value from before the first change, so later edits do not overwrite it.
            if (this.fieldsModified.ContainsKey(fieldName))
                return;
            this.fieldsModified.Add(fieldName, oldValue);
        }

		protected override void DoRead(WicReader wicReader)
		{
            // Values are read into a new table and swapped in only at the end. If ReadStringField
            // throws, the previous values and change flags stay as they were.
            Hashtable readfields = new Hashtable();
			foreach (string fieldName in fields.Keys)
			{
				readfields.Add(fieldName, wicReader.ReadStringField(fieldName));
			}
            fields = readfields;
            fieldsModified.Clear();
			if (fieldsRead != null)
				fieldsRead();
		}

		protected override void DoUpdate(WicReader wicReader)
		{
            foreach (string fieldName in this.fields.Keys)
            {
                // Only fields flagged as modified are sent to the card. Unchanged fields keep
                // whatever the card holds.
                if (this.fieldsModified.ContainsKey(fieldName))
                    wicReader.UpdateFieldFromString(fieldName, (string)this.fields[fieldName]);
            }
            AuditChanges(wicReader);
            this.fieldsModified.Clear();
			if (fieldsUpdated != null)
				fieldsUpdated();
		}

        private void AuditChanges(WicReader wicReader)
        {
        }

        public override string GetFieldValue(string fieldName)
        {
            return (string)this.fields[fieldName];
        }

        public override void Clear()
        {
            // A new all-empty table replaces the old one. The cleared fields are not marked
            // modified, so a later Update writes nothing unless fields are set again.
            Hashtable emptyFields = new Hashtable();
            foreach (string fieldName in this.fields.Keys)
                emptyFields.Add(fieldName, string.Empty);
            this.fields = emptyFields;
            this.fieldsModified.Clear();
			if (fieldsEmptying != null)
			    fieldsEmptying();
        }

        public override bool HasChanges()
        {
            return this.fieldsModified.Count > 0;
        }

        public override void Copy(WICDataController dataController)
        {
            // The keys are copied first because SetFieldValue assigns into fields. Changing a
            // Hashtable while enumerating it directly throws InvalidOperationException.
            ArrayList fieldsToCopy = new ArrayList(fields.Keys);
            foreach (string fieldName in fieldsToCopy)
            {
                // Each value that differs is marked modified and raises FieldValueChangeEvent, so
                // a copy is saved by a later Update.
                SetFieldValue(fieldName, dataController.GetFieldValue(fieldName));
            }
        }
        
        public override bool FieldModified(string fieldName)
        {
            return fieldsModified.ContainsKey(fieldName);
        }

        /// <summary>
        /// Explicit interface members forward to the public methods, so both routes report the same
        /// state.
        /// </summary>
        bool IWICDataController.FieldChanged(string fieldName)
        {
            return FieldModified(fieldName);
        }

        string IWICDataController.FieldValue(string fieldName)
        {
            return GetFieldValue(fieldName);
        }
    }
}
