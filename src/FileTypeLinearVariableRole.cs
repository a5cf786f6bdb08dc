/*
 * Lays out files whose records sit one after another, each record as long as the sum of its
 * fields' lengths.
 */
using System;
using RentaRa.Utils;

namespace RentaRa.WICReader
{
    class FileTypeLinearVariableRole : FileTypeRole
    {
        public override byte[] GetBinaryDefaultValues(File file)
        {
            // Bytes not covered by any field stay zero. Each field's empty value is copied at its
            // own Offset, plus the start of its record, plus the lengths of fields already placed
            // in that record; record numbers start at 1.
            byte[] bin = new byte[file.Length];
            int recordOffset = 0;
            for (int recordNumber = 1; recordNumber <= file.Records.Count; recordNumber++)
            {
                int recordLen = 0;
                foreach (Field f in file.GetFieldsOfRecord(recordNumber))
                {
                    Array.Copy(f.EmptyValue, 0, bin, f.Offset + recordOffset + recordLen, f.Length);
                    recordLen += f.Length;
                }
                recordOffset += recordLen;
            }
            return bin;
        }

        public override int GetRecordOffset(File file, byte recordNumber)
        {
            // Sums the field lengths of records 1 to recordNumber - 1, then adds the Offset of
            // every field in the requested record. If record 1 has fields of 4 and 6 bytes and
            // record 2's fields all sit at offset 0, record 2 gives 10.
            int offset = 0;
            for (int i = 1; i < recordNumber; i++)
            {
                foreach (Field f in file.GetFieldsOfRecord(i))
                {
                    offset += f.Length;
                }
            }
            foreach (Field f in file.GetFieldsOfRecord(recordNumber))
            {
                offset += f.Offset;
            }
            return offset;
        }
    }
}
