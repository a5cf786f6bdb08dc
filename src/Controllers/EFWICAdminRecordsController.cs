/*
 * Holds the admin file as three single-field records: MIN_VER, MAJ_VER and REF_DATE. Values are
 * reached only through the typed properties; the generic field methods throw. Each property setter
 * records the value a field had before its first change. Read, update and clear all forget those
 * records. Read fetches each field by its record number, and update writes all three records back.
 */
using System;
using System.Collections;

namespace RentaRa.WICReader.Controllers
{
    internal class EFWICAdminRecordsController : WICDataController
    {
        /// <summary>
        /// Maps a field name to its value before the first change since the last read, update or
        /// clear.
        /// </summary>
        private Hashtable fieldsModified;
        private ArrayList records;

        public EFWICAdminRecordsController(File wicFile) : base(wicFile)
        {
            fieldsModified = new Hashtable(3);
            records = new ArrayList(3);
            // Record order matters: the properties reach MIN_VER, MAJ_VER and REF_DATE by index 0,
            // 1 and 2.
            records.Add(new Record(wicFile, 1, 1, new string[] { "MIN_VER" }));
            records.Add(new Record(wicFile, 2, 1, new string[] { "MAJ_VER" }));
            records.Add(new Record(wicFile, 3, 1, new string[] { "REF_DATE" }));
        }

        public override void Clear()
        {
            // Empties the single field of each record without marking it modified.
            foreach (Record r in records)
                r.setFieldValue((string)r.OrderedFields()[0], string.Empty);
            fieldsModified.Clear();
        }

        public override bool HasChanges()
        {
            return fieldsModified.Count > 0;
        }

        public override bool FieldModified(string fieldName)
        {
            return fieldsModified.ContainsKey(fieldName);
        }

        protected override void DoRead(WicReader wicReader)
        {
            // The modified flags are cleared only after all three reads succeed. If a read throws,
            // earlier records already hold new values and the old flags remain.
            foreach (Record r in records)
                r.setFieldValue((string)r.OrderedFields()[0], wicReader.ReadStringField(r.getRecordNumber(), (string)r.OrderedFields()[0]));
            fieldsModified.Clear();
        }

        protected override void DoUpdate(WicReader wicReader)
        {
            // All three records are written whether or not they changed.
            foreach (Record r in records)
                wicReader.UpdateRecord(r);
            fieldsModified.Clear();
        }

        public string MinVer
        {
            get { return ((Record)records[0]).getFieldValue("MIN_VER"); }
            set
            {
                // Only the first change keeps its old value. Setting "1" to "2" and then to "3"
                // stores "1". Setting an equal value still marks the field as modified.
                if (!fieldsModified.ContainsKey("MIN_VER"))
                    fieldsModified.Add("MIN_VER", MinVer);
                ((Record)records[0]).setFieldValue("MIN_VER", value);
            }
        }
        public string MajVer
        {
            get { return ((Record)records[1]).getFieldValue("MAJ_VER"); }
            set
            {
                if (!fieldsModified.ContainsKey("MAJ_VER"))
                    fieldsModified.Add("MAJ_VER", MajVer);
                ((Record)records[1]).setFieldValue("MAJ_VER", value);
            }
        }
        public string RefDate
        {
            get { return ((Record)records[2]).getFieldValue("REF_DATE"); }
            set
            {
                if (!fieldsModified.ContainsKey("REF_DATE"))
                    fieldsModified.Add("REF_DATE", RefDate);
                ((Record)records[2]).setFieldValue("REF_DATE", value);
            }
        }


        public override void Copy(WICDataController dataController)
        {
            // Generic copying and field access are unsupported; the typed properties are the only
            // way in.
            throw new NotSupportedException();
        }

        public override void SetFieldValue(string fieldName, string fieldValue)
        {
            throw new NotSupportedException();
        }

        public override string GetFieldValue(string fieldName)
        {
            throw new NotSupportedException();
        }
    }
}
