/*
 * Gives typed access to the single-record food package access file. Unlike the multi-record files,
 * its properties pass the file's own controller to WICFile's field helpers, which parse and format
 * dates through the shared en-US culture. EraseFields runs between the base Erase's Read and
 * Update. It resets the three dates to the reader's reference date and clears both reasons.
 */
using System;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public class FoodPackageAccess : WICFile
    {
        public FoodPackageAccess(WicReader wicReader)
            : base(wicReader, ControllersFactory.CreateFoodPackageAccessController())
        {

        }

        protected override void EraseFields()
        {
            AuthorizationDate = WICReader.ReferenceDate;
            GrocerStatusDate = WICReader.ReferenceDate;
            GrocerStatusReason = 0;
            HotCardDate = WICReader.ReferenceDate;
            HotCardReason = string.Empty;
        }

       
        public DateTime AuthorizationDate
        {
            get
            {
                return (DateTime)GetFieldValue(Controller, "AUTH_DATE");
            }
            set
            {
                SetFieldValue(Controller, "AUTH_DATE", value);
            }
        }

        public DateTime GrocerStatusDate
        {
            get
            {
                return (DateTime)GetFieldValue(Controller, "STCH_DATE");
            }
            set
            {
                SetFieldValue(Controller, "STCH_DATE", value);
            }
        }

        /// <summary>
        /// STCH_CODE is stored as text, so this property converts it itself: an empty value reads
        /// as 0 and writing 0 stores an empty string, which keeps 0 and empty equivalent in both
        /// directions.
        /// </summary>
        public UInt16 GrocerStatusReason
        {
            get
            {
                string val = (string)GetFieldValue(Controller, "STCH_CODE");

                if (string.IsNullOrEmpty(val))
                    return 0;

                // Non-numeric text throws FormatException and numbers above 65535 throw
                // OverflowException, neither wrapped in WICInvalidValueException.
                return UInt16.Parse(val);
            }
            set
            {
                string strValue = "";

                if (value != 0)
                {
                    strValue = value.ToString();
                }

                SetFieldValue(Controller, "STCH_CODE", strValue);
            }
        }

        public DateTime HotCardDate
        {
            get
            {
                return (DateTime)GetFieldValue(Controller, "HLL_DATE");
            }
            set
            {
                SetFieldValue(Controller, "HLL_DATE", value);
            }
        }

        public string HotCardReason
        {
            get
            {
                return (string)GetFieldValue(Controller, "HLL_BYTE");
            }
            set
            {
                SetFieldValue(Controller, "HLL_BYTE", value);
            }
        }

    }
}
