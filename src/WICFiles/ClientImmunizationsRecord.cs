/*
 * Presents a client immunizations record as an ID plus 40 numbered immunization slots. Each
 * Immunization is a view that holds no data of its own: it builds its three field names from its
 * index once and reads or writes them through the owning record. The record creates the slot list
 * on first access to Immunizations and hands out a read-only wrapper over it.
 */
using System;
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public class Immunization
    {
        private ClientImmunizationsRecord record;
        private UInt16 index;

        private string ImmunizationCodeFieldName;
        private string ImmunizationDateFieldName;
        private string ImmunizationReactFieldName;

        internal Immunization(UInt16 index, ClientImmunizationsRecord record)
        {
            this.index = index;

            this.record = record;

            // Index 3, for example, gives IMMUN_CODE3, IMMUN_DATE3 and IMMUN_REACT3; the index is
            // formatted without padding.
            ImmunizationCodeFieldName = string.Format("IMMUN_CODE{0}", index);
            ImmunizationDateFieldName = string.Format("IMMUN_DATE{0}", index);
            ImmunizationReactFieldName = string.Format("IMMUN_REACT{0}", index);
        }

        public UInt16 Index
        {
            get { return index; }
        }

        public string Code
        {
            get
            {
                return (string)record.GetFieldValue(ImmunizationCodeFieldName);
            }
            set
            {
                record.SetFieldValue(ImmunizationCodeFieldName, value);
            }
        }

        public DateTime Date
        {
            get
            {
                return (DateTime)record.GetFieldValue(ImmunizationDateFieldName);
            }
            set
            {
                record.SetFieldValue(ImmunizationDateFieldName, value);
            }
        }

        public string Reaction
        {
            get
            {
                return (string)record.GetFieldValue(ImmunizationReactFieldName);
            }
            set
            {
                record.SetFieldValue(ImmunizationReactFieldName, value);
            }
        }
    }

    public class ClientImmunizationsRecord : WICFileRecord
    {
        /// <summary>
        /// Null until Immunizations is first read; afterwards the same 40 views are reused for this
        /// handle.
        /// </summary>
        private List<Immunization> lines;

        internal ClientImmunizationsRecord(int recordNumber, WICMultiRecordFile<ClientImmunizationsRecord> file)
            : base(recordNumber, file)
        {

        }

        public UInt64 IDNumber
        {
            get { return (UInt64)GetFieldValue("PART_ID"); }
            set { SetFieldValue("PART_ID", value); }
        }

        public IEnumerable<Immunization> Immunizations
        {
            get
            {
                if (lines == null)
                {
                    LoadLines();
                }
                // AsReadOnly stops callers from adding or removing slots, while each slot's
                // properties still write to the record's fields.
                return lines.AsReadOnly();
            }
        }

        private void LoadLines()
        {
            // Slots are numbered 1 to 40, matching the 1-based suffixes in the field names.
            lines = new List<Immunization>(40);

            for (UInt16 i = 1; i <= 40; i++)
            {
                lines.Add(new Immunization(i, this));
            }
        }

    }


}
