/*
 * A record handle holds only its 1-based number and the owning file. Reading, updating, clearing
 * and field access all call back into the file with this handle, and the file looks up the
 * matching record controller by number.
 */
using System;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public abstract class WICFileRecord
    {
        private int recordNumber;
        private IWICMultiRecordFile file;

        internal WICFileRecord(int recordNumber, IWICMultiRecordFile file)
        {
            this.recordNumber = recordNumber;

            this.file = file;
        }

        public int RecordNumber
        {
            get { return recordNumber; }
        }

        public void Read()
        {
            file.ReadRecord(this);
        }

        public void Update()
        {
            file.UpdateRecord(this);
        }

        public void Clear()
        {
            // Delegates to ClearRecord, which passes only the record number and no reader to the
            // controller.
            file.ClearRecord(this);
        }

        internal IWICMultiRecordFile File
        {
            get { return file; }
        }

        internal void SetFieldValue(string fieldName, Object fieldValue)
        {
            file.SetFieldValue(this, fieldName, fieldValue);
        }

        internal Object GetFieldValue(string fieldName)
        {
            return file.GetFieldValue(this, fieldName);
        }

        internal String GetStringValue(string fieldName)
        {
            return file.GetStringValue(this, fieldName);
        }

    }
}
