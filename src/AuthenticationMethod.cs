/*
 * Five authentication key choices: KDS and SC production or test, and hardcoded test.
 */
namespace RentaRa.WICReader
{
    internal enum AuthenticationMethod
    {
        KDS_PRODUCTION_KEYS,
        KDS_TEST_KEYS,
        HARDCODED_TEST_KEYS,
        SC_PRODUCTION_KEYS,
        SC_TEST_KEYS
    }
}
