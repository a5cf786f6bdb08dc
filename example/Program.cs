// The library's example: a session on a simulated WIC card (stubs/) that reads the card's identity and writes and
// reads back the household's names.
using System;
using RentaRa.Stubs;
using RentaRa.WICReader;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.Example
{
    public static class Program
    {
        public static void Main()
        {
            byte[] csn = { 0x04, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 0x6F, 0x70 };
            SimulatedWicCard card = new SimulatedWicCard("00000012345678901234", csn, new byte[] { 1, 2, 3, 4 }, "03/15/05");

            WicReader reader = new WicReader(card);
            reader.OpenSession();
            // BitConverter.ToString joins the bytes with hyphens and Replace strips them, so bytes
            // 0x04, 0x1A print as "041A" rather than "04-1A".
            Console.WriteLine("PAN: {0}", BitConverter.ToString(reader.PAN).Replace("-", ""));
            Console.WriteLine("CSN: {0}", BitConverter.ToString(reader.CSN).Replace("-", ""));
            Console.WriteLine("LUN: {0}", reader.LUN);
            Console.WriteLine("Reference date: {0:MM/dd/yyyy}", reader.ReferenceDate);
            Console.WriteLine("Version: {0}.{1}", reader.MajorVersion, reader.MinorVersion);

            HouseholdDemographics household = new HouseholdDemographics(reader);
            household.FirstName = "Maria";
            household.LastName = "Gonzalez";
            // Update runs after both names are set, and ClearCache and Read come after it, so the
            // names printed below are the ones read back rather than the values just assigned.
            household.Update();
            household.ClearCache();
            household.Read();
            Console.WriteLine("Household: {0} {1}", household.FirstName, household.LastName);

            // The session opened above is closed only after every read and write on the card.
            reader.CloseSession(true);
        }
    }
}
