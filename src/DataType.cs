/*
 * Field encodings; WICReaderUtils converts all of them except Binary, which throws there.
 */
namespace RentaRa.WICReader
{
    internal enum DataType
    {
        BCD,
        Character,
        Date,
        Binary,
        Int16,
        Byte
    }
}
