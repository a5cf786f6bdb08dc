/*
 * Holds one record's field values as strings keyed by field name. A separate list keeps the order
 * in which names were first added, and a name added without a value starts as an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RentaRa.WICReader 
{
    class Record
    {
        int recordNumber;
        /// <summary>
        /// Maps each field name to its string value; fieldOrder holds the same names in insertion
        /// order.
        /// </summary>
        Hashtable fields;
        ArrayList fieldOrder;

        public Record(File file, int recordNumber, int fieldsCount, string[] fieldsName)
        {
            this.File = file;
            this.recordNumber = recordNumber;
            fields = new Hashtable(fieldsCount);
            fieldOrder = new ArrayList(fieldsCount);
            addFields(fieldsName);
        }

        public File File { get; private set; }

        public void addFields(string[] fieldsName)
        {
            foreach (string fieldName in fieldsName)
            {
                addField(fieldName);
            }
        }

        public void addField(string fieldName)
        {
            // Duplicate names are ignored, so a name keeps its first position and its current
            // value.
            if (fields.ContainsKey(fieldName))
            {
                return;
            }
            fields.Add(fieldName, string.Empty);
            fieldOrder.Add(fieldName);
        }

        public void setFieldValue(string fieldName, string value)
        {
            // Adds the name first if missing, so setting an unknown field also appends it to the
            // order.
            addField(fieldName);
            fields[fieldName] = value;
        }

        public string getFieldValue(string fieldName)
        {
            // Returns null for a name never added, as the Hashtable indexer does for a missing
            // key.
            return (string)fields[fieldName];
        }

        public ArrayList OrderedFields()
        {
            // Returns the internal list itself, so changes made by the caller change this record.
            return fieldOrder;
        }

        public int getRecordNumber()
        {
            return recordNumber;
        }

        public IEnumerable<string> Fields
        {
            get 
            {
                // Builds a new list on each call, in the Hashtable's key order, which need not
                // match insertion order; OrderedFields keeps insertion order.
                List<string> l = new List<string>(fields.Count);
                foreach (string k in fields.Keys)
                {
                    l.Add(k);
                }
                return l; 
            }
        }
    }
}
