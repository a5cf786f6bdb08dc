/*
 * Outcomes of a secret code check: success, locked, invalid or unknown.
 */
namespace RentaRa.WICReader
{
    public enum VerifySecretCodeResult
    {
        OK,
        LOCKED,
        INVALID,
        UNKNOWN
    }
}
