namespace RentaRa.WICReader
{
    using System;
    using System.Runtime.CompilerServices;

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
