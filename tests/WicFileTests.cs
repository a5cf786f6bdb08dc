/*
 * Covers the WIC file classes (household and client demographics, certifications, immunizations,
 * food packages and their access file) on a simulated card whose reference date is the static
 * ReferenceDate. Most tests set properties, Update, drop or rebuild the local copy, Read, and
 * compare, so each assertion checks a round trip through the card's byte encoding. Erased files
 * read back as zeros, empty strings and the reference date, because dates are stored as day
 * offsets from it. Other tests fix field limits, culture-independent date and quantity formats,
 * controller record numbering and the byte conversions of single fields.
 */
using System;
using System.Globalization;
using System.Linq;
using RentaRa.Stubs;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;
using Xunit;

namespace RentaRa.WICReader.Tests
{
    /// <summary>Jobs 9-14: the WIC file classes over an open WicReader on the simulated WIC card.</summary>
    public class WicFileTests
    {
        /// <summary>
        /// Must match the reference-date string OpenReader gives the card; a stored day offset of
        /// zero reads back as this value.
        /// </summary>
        private static readonly DateTime ReferenceDate = new DateTime(2005, 3, 15);

        private static WicReader OpenReader()
        {
            // The card gets a fixed reference date in month/day/year order, so the date fields
            // have a known origin.
            return SessionTests.OpenReader(new SimulatedWicCard(SessionTests.Pan, SessionTests.Csn, SessionTests.Pin,
                "03/15/05"));
        }

        [Fact]
        public void HouseholdDemographicsAreWrittenAndReadBack()
        {
            // Fields are set on the local copy and reach the card only at Update.
            HouseholdDemographics household = new HouseholdDemographics(OpenReader());
            household.HouseholdID = 123456789012;
            household.FirstName = "Maria";
            household.MiddleName = "L";
            household.LastName = "Gonzalez Rivera";
            household.Address1 = "12 Main St";
            household.Address2 = "Apt 4";
            household.City = "Springfield";
            household.State = "IL";
            // Nine digits fit ZIP4, which packs at most ten digits as BCD.
            household.ZipCode = 627011234;
            household.MailingAddress = "PO Box 9";
            household.MailingCity = "Chatham";
            household.MailingZipCode = 62629;
            // Dates are kept as day offsets from the reference date, so this one must lie within
            // 32767 days of it.
            household.IncomeDate = new DateTime(2006, 1, 31);
            household.LocalAgencyName = "Sangamon WIC";
            household.LocalAgencyName2 = "North Office";
            household.LocalAgencyAddress1 = "2833 S Grand";
            household.LocalAgencyAddress2 = "Suite 1";
            household.LocalAgencyCity = "Springfield";
            household.LocalAgencyState = "IL";
            household.LocalAgencyZipCode = 62703;
            household.LocalAgencyPhone = 2175354100;
            household.Update();

            // ClearCache empties the local copy, so FirstName is empty until Read fetches it from
            // the card.
            household.ClearCache();
            Assert.Equal(string.Empty, household.FirstName);
            household.Read();

            Assert.Equal(123456789012UL, household.HouseholdID);
            Assert.Equal("Maria", household.FirstName);
            Assert.Equal("L", household.MiddleName);
            Assert.Equal("Gonzalez Rivera", household.LastName);
            Assert.Equal("12 Main St", household.Address1);
            Assert.Equal("Apt 4", household.Address2);
            Assert.Equal("Springfield", household.City);
            Assert.Equal("IL", household.State);
            Assert.Equal(627011234UL, household.ZipCode);
            Assert.Equal("PO Box 9", household.MailingAddress);
            Assert.Equal("Chatham", household.MailingCity);
            Assert.Equal(62629UL, household.MailingZipCode);
            Assert.Equal(new DateTime(2006, 1, 31), household.IncomeDate);
            Assert.Equal("Sangamon WIC", household.LocalAgencyName);
            Assert.Equal("North Office", household.LocalAgencyName2);
            Assert.Equal("2833 S Grand", household.LocalAgencyAddress1);
            Assert.Equal("Suite 1", household.LocalAgencyAddress2);
            Assert.Equal("Springfield", household.LocalAgencyCity);
            Assert.Equal("IL", household.LocalAgencyState);
            Assert.Equal(62703UL, household.LocalAgencyZipCode);
            Assert.Equal(2175354100UL, household.LocalAgencyPhone);

            // Erase clears the card's file; ClearCache and Read then make the checks see the
            // erased contents.
            household.Erase();
            household.ClearCache();
            household.Read();
            Assert.Equal(0UL, household.HouseholdID);
            Assert.Equal(string.Empty, household.LastName);
            Assert.Equal(0UL, household.LocalAgencyPhone);
            // An erased date is offset zero, which reads as the reference date itself.
            Assert.Equal(ReferenceDate, household.IncomeDate);
        }

        [Fact]
        public void DatesKeepTheCardsUsFormatUnderAnotherCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // th-TH formats dates with the Thai Buddhist calendar by default, whose year number
            // differs by 543, so a culture-dependent date format would shift every year.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                WicReader reader = OpenReader();
                Assert.Equal(ReferenceDate, reader.ReferenceDate);
                HouseholdDemographics household = new HouseholdDemographics(reader);
                household.IncomeDate = new DateTime(2006, 1, 31);
                household.Update();
                // The same date reading back shows that the card format keeps month/day/year and
                // Gregorian years under this culture.
                household.Read();
                Assert.Equal(new DateTime(2006, 1, 31), household.IncomeDate);

                FoodPackageRecordsController packages = ControllersFactory.CreateFoodPackageController();
                // The controller is not tied to a reader; its date fields take month/day/year
                // strings whatever the culture.
                RecordController package = packages.GetRecord(2);
                package.SetFieldValue("START_DATE", "04/01/2005");
                package.SetFieldValue("END_DATE", "04/30/2005");
                package.SetFieldValue("ISS_SITEID", "12345");
                // GetRecord with a date returns the same package instance whose start and end
                // dates bracket that day.
                Assert.Same(package, packages.GetRecord(new DateTime(2005, 4, 15)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ValuesThatDoNotFitTheirFieldAreRefused()
        {
            HouseholdDemographics household = new HouseholdDemographics(OpenReader());

            // Two letters fit STATE and three are refused; the exception names both the card field
            // and the user-facing name.
            WICInvalidValueException tooLong = Assert.Throws<WICInvalidValueException>(() => household.State = "ILL");
            Assert.Equal("STATE", tooLong.FieldName);
            Assert.Equal("State", tooLong.UserFieldName);
            // ZIP4 holds ten digits, so eleven fail.
            Assert.Equal("ZIP4", Assert.Throws<WICInvalidValueException>(() => household.ZipCode = 12345678901).FieldName);
            // 40000 days exceeds the 32767-day reach of the date offset.
            Assert.Equal("DT_INC_DET", Assert.Throws<WICInvalidValueException>(
                () => household.IncomeDate = ReferenceDate.AddDays(40000)).FieldName);
        }

        [Fact]
        public void ClientDemographicsRecordsAreWrittenReadAndCleared()
        {
            WicReader reader = OpenReader();
            ClientDemographics clients = new ClientDemographics(reader);
            clients.Read();
            // A fresh card has six client records.
            Assert.Equal(6, clients.Count());
            ClientDemographicsRecord first = clients.First();
            first.IDNumber = 1001;
            first.FirstName = "Ana";
            first.MiddleName = "B";
            first.LastName = "Cruz";
            first.DateOfBirth = new DateTime(1999, 12, 31);
            first.Gender = "F";
            // Both record-level and collection-level Update are used: the first record is written
            // through itself, the third through the collection.
            first.Update();
            ClientDemographicsRecord third = clients.ElementAt(2);
            third.IDNumber = 3003;
            third.FirstName = "Luis";
            third.DateOfBirth = new DateTime(2005, 3, 20);
            clients.Update();

            // Clear empties only the local record; Read brings back its card values.
            first.Clear();
            Assert.Equal(string.Empty, first.FirstName);
            first.Read();
            ClientDemographics again = new ClientDemographics(reader);
            again.Read();

            Assert.Equal("Cruz", first.LastName);
            Assert.Equal(1001UL, again.First().IDNumber);
            Assert.Equal("Ana", again.First().FirstName);
            Assert.Equal("B", again.First().MiddleName);
            Assert.Equal(new DateTime(1999, 12, 31), again.First().DateOfBirth);
            Assert.Equal("F", again.First().Gender);
            Assert.Equal(3003UL, again.ElementAt(2).IDNumber);
            Assert.Equal(new DateTime(2005, 3, 20), again.ElementAt(2).DateOfBirth);
            // The untouched second record still reads as zero.
            Assert.Equal(0UL, again.ElementAt(1).IDNumber);

            again.Erase();
            clients.Read();
            // The erase done through one instance is seen by the other after Read: every record is
            // blank, and its dates are the reference date.
            Assert.All(clients, c => Assert.Equal(0UL, c.IDNumber));
            Assert.All(clients, c => Assert.Equal(string.Empty, c.FirstName));
            Assert.Equal(ReferenceDate, clients.First().DateOfBirth);
        }

        [Fact]
        public void ClientCertificationsAreWrittenAndReadBack()
        {
            WicReader reader = OpenReader();
            ClientCertifications certifications = new ClientCertifications(reader);
            certifications.Read();
            // The fifth record, at index 4, is written on its own.
            ClientCertificationsRecord record = certifications.ElementAt(4);
            record.IDNumber = 5005;
            record.NutritionRisk1 = "101";
            record.NutritionRisk2 = "201";
            // An empty risk code round-trips as empty.
            record.NutritionRisk3 = "";
            record.FoodPackage = "IV";
            record.RxExpirationDate = new DateTime(2004, 6, 30);
            record.CertificationDate = new DateTime(2005, 3, 15);
            record.CertificationExpirationDate = new DateTime(2005, 9, 15);
            // Height, HCT and HGB are ushort and Weight is uint; all four are plain integers
            // stored as given.
            record.Height = 1025;
            record.Weight = 31050;
            record.HCT = 38;
            record.HGB = 1250;
            record.MeasureDate = new DateTime(2005, 3, 1);
            record.Category = "C";
            record.PriorityCode = "3";
            record.Update();

            // A new collection holds no card data until Read is called on the record.
            ClientCertificationsRecord read = new ClientCertifications(reader).ElementAt(4);
            read.Read();

            Assert.Equal(5005UL, read.IDNumber);
            Assert.Equal("101", read.NutritionRisk1);
            Assert.Equal("201", read.NutritionRisk2);
            Assert.Equal(string.Empty, read.NutritionRisk3);
            Assert.Equal("IV", read.FoodPackage);
            Assert.Equal(new DateTime(2004, 6, 30), read.RxExpirationDate);
            Assert.Equal(new DateTime(2005, 3, 15), read.CertificationDate);
            Assert.Equal(new DateTime(2005, 9, 15), read.CertificationExpirationDate);
            Assert.Equal((ushort)1025, read.Height);
            Assert.Equal(31050U, read.Weight);
            Assert.Equal((ushort)38, read.HCT);
            Assert.Equal((ushort)1250, read.HGB);
            Assert.Equal(new DateTime(2005, 3, 1), read.MeasureDate);
            Assert.Equal("C", read.Category);
            Assert.Equal("3", read.PriorityCode);
            // 100 is outside what PART_HCT accepts, while 38 fits.
            Assert.Equal("PART_HCT", Assert.Throws<WICInvalidValueException>(() => read.HCT = 100).FieldName);
        }

        [Fact]
        public void ImmunizationsOfOneClientSpanTwoCardRecords()
        {
            WicReader reader = OpenReader();
            ClientImmunizations immunizations = new ClientImmunizations(reader);
            // Erasing first makes untouched immunization lines blank; the collection still exposes
            // six clients.
            immunizations.Erase();
            Assert.Equal(6, immunizations.Count());
            ClientImmunizationsRecord client = immunizations.ElementAt(1);
            client.IDNumber = 2002;
            Immunization[] lines = client.Immunizations.ToArray();
            // Each client has 40 lines; the test writes indexes 0, 19, 20 and 39, the first and
            // last of each 20-line half, which the test name says sit in two card records.
            Assert.Equal(40, lines.Length);
            foreach (int index in new[] { 0, 19, 20, 39 })
            {
                lines[index].Code = "V" + (index + 1);
                // Dates run from 20 days before the reference date at index 0 to 19 days after it
                // at index 39, so both signs of the day offset are stored.
                lines[index].Date = ReferenceDate.AddDays(index - 20);
                lines[index].Reaction = "N";
            }
            client.Update();

            ClientImmunizationsRecord read = new ClientImmunizations(reader).ElementAt(1);
            read.Read();
            Immunization[] readLines = read.Immunizations.ToArray();

            Assert.Equal(2002UL, read.IDNumber);
            foreach (int index in new[] { 0, 19, 20, 39 })
            {
                Assert.Equal("V" + (index + 1), readLines[index].Code);
                Assert.Equal(ReferenceDate.AddDays(index - 20), readLines[index].Date);
                Assert.Equal("N", readLines[index].Reaction);
            }
            Assert.Equal(string.Empty, readLines[20 + 1].Code);
            ClientImmunizationsRecord other = new ClientImmunizations(reader).ElementAt(2);
            other.Read();
            // The next client's lines stay empty, so client 1's 40 lines did not overlap its
            // records.
            Assert.All(other.Immunizations, i => Assert.Equal(string.Empty, i.Code));
        }

        [Fact]
        public void ImmunizationControllerKeepsUserRecordNumbers()
        {
            // Record numbers here are client numbers; setting record 2 and reading record 2 must
            // agree.
            ImmunizationRecordsController source = ControllersFactory.CreateClientImmunizationController();
            source.SetCurrentRecord(2);
            source.SetFieldValue("PART_ID", "2002");
            // IMMUN_CODE25 lies beyond the client's first 20 lines.
            source.SetFieldValue("IMMUN_CODE25", "V25");
            Assert.Equal("2002", source.GetRecord(2).GetFieldValue("PART_ID"));

            ImmunizationRecordsController copy = ControllersFactory.CreateClientImmunizationController();
            // The copy keeps both the client numbering and the lines past 20.
            copy.Copy(source);
            Assert.Equal("2002", copy.GetRecord(2).GetFieldValue("PART_ID"));
            Assert.Equal("V25", copy.GetRecord(2).GetFieldValue("IMMUN_CODE25"));
        }

        [Fact]
        public void FoodPackagesHoldBenefitsAndTheDataRecoveryFlag()
        {
            WicReader reader = OpenReader();
            FoodPackages packages = new FoodPackages(reader);
            packages.Read();
            FoodPackagesRecord package = packages.ElementAt(1);
            package.FirstRedeemDate = new DateTime(2005, 4, 1);
            package.EndRedeemDate = new DateTime(2005, 4, 30);
            package.IssuingSiteID = 12345;
            package.IssuingDate = new DateTime(2005, 3, 10);
            package.IssuingTime = new TimeSpan(14, 35, 0);
            FoodPackageBenefit[] benefits = package.Benefits.ToArray();
            // Each package holds 40 benefits.
            Assert.Equal(40, benefits.Length);
            benefits[0].CategoryCode = "02";
            benefits[0].SubcategoryCode = "001";
            // Units accept up to 999.99 with two decimals; 1000, negatives and three decimals
            // throw.
            benefits[0].Units = 3.5m;
            benefits[39].CategoryCode = "19";
            benefits[39].SubcategoryCode = "120";
            benefits[39].Units = 999.99m;
            Assert.Throws<WICInvalidValueException>(() => benefits[1].Units = 1000m);
            Assert.Throws<WICInvalidValueException>(() => benefits[1].Units = -1m);
            Assert.Throws<WICInvalidValueException>(() => benefits[1].Units = 1.234m);
            package.Update();

            FoodPackagesRecord read = new FoodPackages(reader).ElementAt(1);
            read.Read();
            FoodPackageBenefit[] readBenefits = read.Benefits.ToArray();

            Assert.Equal(new DateTime(2005, 4, 1), read.FirstRedeemDate);
            Assert.Equal(new DateTime(2005, 4, 30), read.EndRedeemDate);
            Assert.Equal(12345U, read.IssuingSiteID);
            Assert.Equal(new DateTime(2005, 3, 10), read.IssuingDate);
            Assert.Equal(new TimeSpan(14, 35, 0), read.IssuingTime);
            Assert.Equal("02", readBenefits[0].CategoryCode);
            Assert.Equal("001", readBenefits[0].SubcategoryCode);
            Assert.Equal(3.5m, readBenefits[0].Units);
            // Code joins category and subcategory: 19 and 120 give 19120.
            Assert.Equal("19120", readBenefits[39].Code);
            Assert.Equal(999.99m, readBenefits[39].Units);
            // An unset benefit reads as zero units.
            Assert.Equal(0m, readBenefits[1].Units);
        }

        [Fact]
        public void RemovedFoodPackageItemLeavesNoCopyBehind()
        {
            // Controllers made by the factory are not tied to a reader, so this test runs without
            // a card.
            FoodPackageRecordController package =
                (FoodPackageRecordController)ControllersFactory.CreateFoodPackageController().GetRecord(1);
            package.AddItem("0200100350");
            package.AddItem("0300200100");
            package.AddItem("1912099999");

            package.RemoveItem(package.GetItem(1));

            // Items are ten-digit strings; GetItem(1) named the first item added, so numbering
            // starts at 1, and only the other two remain, in order.
            Assert.Equal(new[] { "0300200100", "1912099999" },
                package.FoodPackageItems.Cast<FoodPackageItemFacade>().Select(item => item.ItemValue));
        }

        [Fact]
        public void FoodPackageQuantitiesKeepTheCardsFormUnderACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so a culture-dependent format would misread or
            // miswrite the quantity.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                FoodPackageRecordController package =
                    (FoodPackageRecordController)ControllersFactory.CreateFoodPackageController().GetRecord(1);
                package.AddItem("0200100350");
                // The item string packs two category digits, three subcategory digits and five
                // quantity digits in hundredths: 0200100350 is 02, 001 and 3.50.
                Assert.Equal(3.5f, package.GetItem(1).QtyNumber);
                Assert.Equal(3.5m, package.GetQuantity("02", "001"));

                package.DecreaseQuantity(1.25m, "02", "001");

                // 3.50 minus 1.25 is 2.25, written back as 00225 in the quantity digits.
                Assert.Equal("0200100225", package.GetItem(1).ItemValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DataRecoveryFlagIsSetAndUncheckedOnTheCard()
        {
            WicReader reader = OpenReader();
            // A fresh card has the flag unchecked; each new FoodPackages reads it from the card.
            Assert.False(new FoodPackages(reader).DataRecoveryFlagChecked());

            new FoodPackages(reader).SetDataRecoveryFlag(true);
            Assert.True(new FoodPackages(reader).DataRecoveryFlagChecked());

            FoodPackages local = new FoodPackages(reader);
            // With false, only the local copy is unchecked: its controller reports two spaces for
            // the flag, while a new instance still finds the flag set on the card.
            local.UncheckDataRecoveryFlag(false);
            Assert.False(local.DataRecoveryFlagChecked());
            Assert.Equal("  ", ((FoodPackageRecordsController)local.Controller).GetDRFFlag(reader));
            Assert.True(new FoodPackages(reader).DataRecoveryFlagChecked());

            // With true, the unchecked flag is written to the card.
            new FoodPackages(reader).UncheckDataRecoveryFlag(true);
            Assert.False(new FoodPackages(reader).DataRecoveryFlagChecked());
        }

        [Fact]
        public void FoodPackageAccessDatesAndReasonsAreWrittenAndReadBack()
        {
            WicReader reader = OpenReader();
            FoodPackageAccess access = new FoodPackageAccess(reader);
            access.Read();
            access.AuthorizationDate = new DateTime(2005, 3, 1);
            access.GrocerStatusDate = new DateTime(2004, 12, 24);
            access.GrocerStatusReason = 7;
            access.HotCardDate = new DateTime(2005, 5, 5);
            access.HotCardReason = "3";
            // A four-letter value does not fit HLL_BYTE and is refused.
            Assert.Equal("HLL_BYTE", Assert.Throws<WICInvalidValueException>(() => access.HotCardReason = "lost").FieldName);
            access.Update();

            FoodPackageAccess read = new FoodPackageAccess(reader);
            read.Read();
            Assert.Equal(new DateTime(2005, 3, 1), read.AuthorizationDate);
            Assert.Equal(new DateTime(2004, 12, 24), read.GrocerStatusDate);
            Assert.Equal((ushort)7, read.GrocerStatusReason);
            Assert.Equal(new DateTime(2005, 5, 5), read.HotCardDate);
            Assert.Equal("3", read.HotCardReason);

            read.Erase();
            // The erase through one instance is seen after Read on the other: numbers are zero,
            // strings empty and dates at the reference date.
            access.Read();
            Assert.Equal((ushort)0, access.GrocerStatusReason);
            Assert.Equal(string.Empty, access.HotCardReason);
            Assert.Equal(ReferenceDate, access.HotCardDate);
        }

        [Theory]
        [InlineData("EFCLIENTDEMOG", "PART_ID", "1001", "0000000000001001", "0000000000001001")]
        [InlineData("EFHHDEMOG", "ZIP4", "62703", "0000062703", "62703")]
        [InlineData("EFHHDEMOG", "ZIP4", "0", "0000000000", "")]
        [InlineData("EFHHDEMOG", "DT_INC_DET", "03/14/2005", "8001", "03/14/2005")]
        [InlineData("EFHHDEMOG", "DT_INC_DET", "03/17/2005", "0002", "03/17/2005")]
        [InlineData("EFHHDEMOG", "STATE", "IL", "494C", "IL")]
        [InlineData("EFHHDEMOG", "GUARDMI", "", "20", "")]
        [InlineData("EFWICFPACCESS", "STCH_CODE", "200", "C8", "200")]
        [InlineData("EFWICFPACCESS", "STCH_CODE", "", "00", "")]
        [InlineData("EFWICADMIN", "MIN_VER", "1", "0001", "1")]
        public void FieldValuesConvertToCardBytesAndBack(string file, string field, string value, string hex, string read)
        {
            // Looks up the field's definition by file and field name; both conversions below use
            // it together with the reference date.
            Field definition = WICData.GetField(file, field);

            byte[] bytes = WICReaderUtils.ConvertToByteArray(value, definition, ReferenceDate);

            // ZIP4 packs 62703 as ten BCD digits, 0000062703, and reads zero back as empty;
            // PART_ID keeps all sixteen digits with leading zeros; STATE and GUARDMI are ASCII, an
            // empty one padded with a space, 20; STCH_CODE is one binary byte, 200 being C8 and 00
            // reading as empty; MIN_VER is two bytes.
            Assert.Equal(hex, Convert.ToHexString(bytes));
            // Dates become a two-byte day offset from the reference date, with the high bit
            // marking days before it: the day before is 8001, and two days after is 0002.
            Assert.Equal(read, WICReaderUtils.ConvertToString(bytes, definition, ReferenceDate));
        }
    }
}
