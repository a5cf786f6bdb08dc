/*
 * Immutable record of one field whose values differ between two compared records. Value1 comes
 * from the first record and Value2 from the second.
 */
using System.Collections.Generic;

namespace RentaRa.WICReader.Controllers.Comparer
{
    internal class Difference
    {
        public string FieldName { get; private set; }
        public string Value1 { get; private set; }
        public string Value2 { get; private set; }

        public Difference(string fieldName, string value1, string value2)
        {
            this.FieldName = fieldName;
            this.Value1 = value1;
            this.Value2 = value2;
        }
    }
}
