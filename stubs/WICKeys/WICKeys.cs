// Stand-in for RentaRa.WICKeys: made-up test mother keys (no issuer's keys), 16 bytes each, indexed by the values of
// RentaRa.WICReader.MotherKey (1 MKCARDSC1, 2 MKCARDSC2, 3-10 MKWICSC0-7, 11 MKAUTH, 12 MKSIGN; 0 is not used).
using System;

namespace RentaRa.WICKeys
{
    public static class WICKeys
    {
        private static readonly string[] hexKeys =
        {
            "0399B4D348920C68268E7FE855E2796D",
            "217636C741703E4B680CECC590D1F748",
            "EA029AE85345AB1F3C882794E639CD88",
            "DAA91A863118BBEA2E73AA65721B151E",
            "67567ECD6536950176DC55753DB9BD90",
            "9B6F25987180DA4E40BE535069676164",
            "6266E8B88E33FAF204DB6D4567B1D786",
            "382A4098E732D477232465F3139535A2",
            "478D37A5B93E8DA51F063327ECD9BD74",
            "D70A08CEB284235CFE845A7297DA2165",
            "D755C4EE3DB15ED256290BD511E3DD98",
            "1FA047A4A03E65D1769FED8111A34C5A",
            "D9CD52C06627A3FDF152DA1CAF518AB6"
        };

        public static byte[][] GetKeys()
        {
            return Array.ConvertAll(hexKeys, Convert.FromHexString);
        }
    }
}
