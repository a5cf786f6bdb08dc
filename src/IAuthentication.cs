/*
 * Key service contract: start, stop, and derive diversified keys from a PAN.
 */
namespace RentaRa.WICReader
{
    public interface IAuthentication
    {
        void Initialize();
        void Terminate();

        byte[] GetDiversifiedKeyValue(byte[] PAN, MotherKey motherKey, byte[] data);
    }
}
