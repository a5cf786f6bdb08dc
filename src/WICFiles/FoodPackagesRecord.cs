/*
 * Models a food package record with its dates, issuing site and time, and 40 benefit items. Each
 * FoodPackageBenefit is a view onto one ITEM_n field, read raw as a digit string and left-padded
 * with zeros to ten digits. Those digits hold two of category, three of subcategory and five of
 * quantity with two implied decimals. Each setter rebuilds the full digit string with one part
 * replaced and stores it as a UInt64 through the record.
 */
using System;
using System.Collections.Generic;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public class FoodPackageBenefit
    {
        private FoodPackagesRecord record;
        private UInt16 index;
        private string FieldName;

        internal FoodPackageBenefit(UInt16 index, FoodPackagesRecord record)
        {
            this.index = index;

            this.record = record;

            FieldName = string.Format("ITEM_{0}", index);
        }

        public UInt16 Index
        {
            get { return index; }
        }

        public string RawValue
        {
            // GetStringValue returns the controller's text without numeric conversion, so the
            // digits can be sliced; shorter text is padded to ten before slicing.
            get { return record.GetStringValue(FieldName); }
        }

        public string Code
        {
            get
            {
                // For raw 1920012550 the code is 19200, split into category 19 and subcategory
                // 200.
                string raw = RawValue.PadLeft(10, '0');

                return raw.Substring(0, 5);
            }
        }

        public string CategoryCode
        {
            get
            {
                return Code.Substring(0, 2);
            }
            set
            {
                // The value goes in front of the last eight padded digits, so positions stay
                // aligned only for a two-character value; non-digits make Convert.ToUInt64 throw
                // FormatException.
                record.SetFieldValue(FieldName, Convert.ToUInt64(
                    string.Format("{0}{1}",
                    value,
                    RawValue.PadLeft(10, '0').Substring(2))));
            }
        }

        public string SubcategoryCode
        {
            get
            {
                return Code.Substring(2, 3);
            }
            set
            {
                record.SetFieldValue(FieldName, Convert.ToUInt64(
                    string.Format("{0}{1}{2}",
                    CategoryCode,
                    value,
                    RawValue.PadLeft(10, '0').Substring(5))));
            }
        }

        private string QuantityValue
        {
            get
            {
                string raw = RawValue.PadLeft(10, '0');

                return raw.Substring(5, 5);
            }
            set
            {
                // Appends the five quantity digits to the current five-digit code, e.g. code 19200
                // and 01250 give 1920001250.
                record.SetFieldValue(FieldName, Convert.ToUInt64(
                    string.Format("{0}{1}", Code, value),
                    WICFile.Culture));
            }
        }

        public decimal Units
        {
            get
            {
                // Inserting the separator after three digits turns 12550 into 125.50.
                return decimal.Parse(QuantityValue.Insert(3, WICFile.Culture.NumberFormat.NumberDecimalSeparator),
                    WICFile.Culture);
            }
            set
            {
                // Accepts 0 to 999.99 with at most two decimals; 12.345 fails the rounding check
                // and 1000 the range check.
                if (decimal.Round(value, 2) != value ||
                    value < 0 ||
                    value > new decimal(999.99))
                {
                    throw new WICInvalidValueException(FieldName,
                        record.File.Controller.File.GetField(FieldName).UserFieldName,
                        "Invalid quantity value (###.##).");
                }

                // 12.5 formats as 012.50 and loses its point to give the five digits 01250.
                this.QuantityValue = value.ToString("000.00", WICFile.Culture).Replace(".", "");
            }
        }

    }

    public class FoodPackagesRecord : WICFileRecord
    {
        private List<FoodPackageBenefit> lines;

        internal FoodPackagesRecord(int recordNumber, WICMultiRecordFile<FoodPackagesRecord> file)
            : base(recordNumber, file)
        {

        }

        public DateTime FirstRedeemDate
        {
            get { return (DateTime)GetFieldValue("START_DATE"); }
            set { SetFieldValue("START_DATE", value); }
        }

        public DateTime EndRedeemDate
        {
            get { return (DateTime)GetFieldValue("END_DATE"); }
            set { SetFieldValue("END_DATE", value); }
        }

        public UInt32 IssuingSiteID
        {
            get { return (UInt32)GetFieldValue("ISS_SITEID"); }
            set { SetFieldValue("ISS_SITEID", value); }
        }

        public DateTime IssuingDate
        {
            get { return (DateTime)GetFieldValue("ISS_DATE"); }
            set { SetFieldValue("ISS_DATE", value); }
        }

        public TimeSpan IssuingTime
        {
            get
            {
                UInt16 workTime = (UInt16)GetFieldValue("ISS_TIME");
                // ISS_TIME holds hours times 100 plus minutes, so 1435 reads as 14 hours 35
                // minutes.
                TimeSpan issuingTime = new TimeSpan(workTime / 100, workTime - (workTime / 100) * 100, 0);

                return issuingTime;
            }
            set
            {
                // Seconds and days are dropped; 14:35 writes 1435, and the UInt16 cast requires
                // ISS_TIME to be a BCD field of at most 2 bytes.
                UInt16 workTime = (UInt16)(value.Hours * 100 + value.Minutes);

                SetFieldValue("ISS_TIME", workTime);
            }
        }

        public IEnumerable<FoodPackageBenefit> Benefits
        {
            get
            {
                if (lines == null)
                {
                    LoadLines();
                }
                return lines.AsReadOnly();
            }
        }

        private void LoadLines()
        {
            lines = new List<FoodPackageBenefit>(40);

            for (UInt16 i = 1; i <= 40; i++)
            {
                lines.Add(new FoodPackageBenefit(i, this));
            }
        }


    }



}
