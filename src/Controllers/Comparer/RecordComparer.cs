/*
 * Compares two record controllers field by field and lists each field whose values differ. The
 * field names come only from the first record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.WICReader.Controllers.Comparer
{
    class RecordComparer : IWICDataComparer
    {
        public List<Difference> Compare(object obj1, object obj2)
        {
            // The runtime types must match exactly. The cast below then fails for objects that are
            // not RecordControllers.
            if (!obj1.GetType().Equals(obj2.GetType()))
                throw new Exception("Not compatible types");
            return Compare((RecordController)obj1, (RecordController)obj2);
        }

        private List<Difference> Compare(RecordController record1, RecordController record2)
        {
            List<Difference> diffs = new List<Difference>(record1.Fields.Count());
            foreach (String fieldName in record1.Fields)
            {
                // Values are compared with string Equals, which is case-sensitive, so "abc" and
                // "ABC" count as different.
                if (!record1.GetFieldValue(fieldName).Equals(record2.GetFieldValue(fieldName)))
                    diffs.Add(new Difference(fieldName, record1.GetFieldValue(fieldName), record2.GetFieldValue(fieldName)));
            }
            return diffs;
        }
    }
}
