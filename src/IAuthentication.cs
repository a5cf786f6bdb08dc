namespace RentaRa.WICReader
{
    public interface IAuthentication
    {
        void Initialize();
        void Terminate();

        byte[] GetDiversifiedKeyValue(byte[] PAN, RentaRa.WICReader.MotherKey motherKey, byte[] data);
    }
}
