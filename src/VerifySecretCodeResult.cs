namespace RentaRa.WICReader
{
    using System.Runtime.CompilerServices;

    public enum VerifySecretCodeResult
    {
        OK,
        LOCKED,
        INVALID,
        UNKNOWN
    }
}
