namespace RentaRa.WICReader
{
    using System.Runtime.CompilerServices;

    internal enum FileType
    {
        Master,
        Dedicated,
        Elementary,
        Transparent,
        LinearFixed,
        LinearVariable
    }
}
