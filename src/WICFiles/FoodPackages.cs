/*
 * Wraps the multi-record food package file and adds control of a data recovery flag kept by the
 * FoodPackageRecordsController. Setting or unchecking the flag writes a marker to the controller
 * and, when updateCard is true, also calls UpdateDRFlag with the reader. Reading the flag passes
 * the reader to GetDRFFlag. EraseFields resets each record's dates, site, time and all 40 benefit
 * items.
 */
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public class FoodPackages : WICMultiRecordFile<FoodPackagesRecord>
    {
        public FoodPackages(WicReader wicReader)
            : base(wicReader, ControllersFactory.CreateFoodPackageController())
        {

        }

        /// <summary>
        /// The cast succeeds only if the factory's controller is a FoodPackageRecordsController;
        /// otherwise InvalidCastException is thrown.
        /// </summary>
        public void SetDataRecoveryFlag(bool updateCard)
        {
            ((FoodPackageRecordsController)Controller).SetDRFFlag("FF");

            if (updateCard)
                ((FoodPackageRecordsController)Controller).UpdateDRFlag(WICReader);
        }

        public void UncheckDataRecoveryFlag(bool updateCard)
        {
            ((FoodPackageRecordsController)Controller).SetDRFFlag("  ");

            if (updateCard)
                ((FoodPackageRecordsController)Controller).UpdateDRFlag(WICReader);
        }

        public bool DataRecoveryFlagChecked()
        {
            // Only the exact two-character marker FF counts as checked; the two-space value and
            // anything else read as unchecked.
            return ((FoodPackageRecordsController)Controller).GetDRFFlag(WICReader) == "FF";
        }

        public override IEnumerator<FoodPackagesRecord> GetEnumerator()
        {
            List<FoodPackagesRecord> packages = new List<FoodPackagesRecord>(RecordsCount);

            for (int i = 1; i <= RecordsCount; i++)
            {
                packages.Add(new FoodPackagesRecord(i, this));
            }

            return packages.GetEnumerator();
        }

        protected override void EraseFields()
        {
            foreach (var item in this)
            {
                item.EndRedeemDate = WICReader.ReferenceDate;
                item.FirstRedeemDate = WICReader.ReferenceDate;
                item.IssuingDate = WICReader.ReferenceDate;
                item.IssuingSiteID = 0;
                item.IssuingTime = new System.TimeSpan(0);
                // Each of these setters rebuilds the whole ITEM value from what RawValue currently
                // returns, so later assignments see the earlier ones.
                foreach (var benefit in item.Benefits)
                {
                    benefit.CategoryCode = string.Empty;
                    benefit.SubcategoryCode = string.Empty;
                    benefit.Units = 0;
                }
            }
        }

    }

}
