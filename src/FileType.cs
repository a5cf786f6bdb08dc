/*
 * Kinds of card file: master, dedicated, elementary and record structures.
 */
namespace RentaRa.WICReader
{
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
