/*
 * Adds record-level access to WICFile for files holding many records. The controller given to the
 * constructor is a RecordsController and is the one Controller returns, so the casts here succeed.
 * Record handles call the explicit IWICMultiRecordFile members. These fetch the per-record
 * controller by record number and reuse WICFile's conversion and validation with it; subclasses
 * supply the enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public abstract class WICMultiRecordFile<T> : WICFile, IWICMultiRecordFile, IEnumerable<T>
    {

        internal WICMultiRecordFile(WicReader wicReader, RecordsController controller)
            : base(wicReader, controller)
        { }

        public UInt16 RecordsCount
        {
            get
            {
                // Counts the records the controller currently holds; the cast truncates counts
                // above 65535.
                return (UInt16)((RecordsController)Controller).Records.Count;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract IEnumerator<T> GetEnumerator();

        /// <summary>
        /// Explicit implementations keep record-level operations off the public surface; they are
        /// reached through the interface, as WICFileRecord does.
        /// </summary>
        void IWICMultiRecordFile.ReadRecord(WICFileRecord record)
        {
            ((RecordsController)Controller).ReadRecord(WICReader, record.RecordNumber);
        }

        void IWICMultiRecordFile.UpdateRecord(WICFileRecord record)
        {
            ((RecordsController)Controller).UpdateRecord(WICReader, record.RecordNumber);
        }

        void IWICMultiRecordFile.ClearRecord(WICFileRecord record)
        {
            ((RecordsController)Controller).ClearRecord(record.RecordNumber);
        }

        void IWICMultiRecordFile.SetFieldValue(WICFileRecord record, string fieldName, Object fieldValue)
        {
            // The field definition still comes from the file-level controller inside
            // WICFile.SetFieldValue; only the value goes to this record's controller.
            RecordController recController = ((RecordsController)Controller).GetRecord(record.RecordNumber);

            SetFieldValue(recController, fieldName, fieldValue);
        }

        Object IWICMultiRecordFile.GetFieldValue(WICFileRecord record, string fieldName)
        {
            RecordController recController = ((RecordsController)Controller).GetRecord(record.RecordNumber);

            return GetFieldValue(recController, fieldName);
        }

        String IWICMultiRecordFile.GetStringValue(WICFileRecord record, string fieldName)
        {
            RecordController recController = ((RecordsController)Controller).GetRecord(record.RecordNumber);

            return GetStringValue(recController, fieldName);
        }

        WICDataController IWICMultiRecordFile.Controller
        {
            get { return Controller; }
        }

    }
}
