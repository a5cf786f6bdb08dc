/*
 * Handles files without records, where every field sits at a fixed byte offset in one block.
 */
using System;
using RentaRa.Utils;

namespace RentaRa.WICReader
{
    class FileTypeTransparentRole : FileTypeRole
    {
        public override byte[] GetBinaryDefaultValues(File file)
        {
            byte[] bin = new byte[file.Length];
            foreach (Field f in file.GetFieldsSortedByOffset())
            {
                // Each field lands at its absolute Offset; bytes no field covers stay zero.
                Array.Copy(f.EmptyValue, 0, bin, f.Offset, f.Length);
            }
            return bin;
        }


        public override int GetRecordOffset(File file, byte recordNumber)
        {
            // Always throws, whatever the arguments.
            throw new Exception("FileTypeTransparentRole.GetRecordOffset:  The method or operation is not implemented.");
        }
    }
}
