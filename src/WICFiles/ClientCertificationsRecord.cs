/*
 * Gives typed access to the fields of one client certification record. Each property names a field
 * and goes through WICFileRecord.GetFieldValue or SetFieldValue, which route through the owning
 * file to this record's controller. A getter's cast only succeeds when it matches the boxed type
 * WICFile produces for that field. Date fields yield DateTime; BCD fields yield UInt16 up to 2
 * bytes, UInt32 for 3 or 4 bytes and UInt64 from 5 bytes; other types yield the raw string.
 * Setters throw WICInvalidValueException on null or when the converted value needs more bytes than
 * the field holds.
 */
using System;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public class ClientCertificationsRecord : WICFileRecord
    {
        /// <summary>
        /// Only ClientCertifications creates these, one per record number during enumeration.
        /// </summary>
        internal ClientCertificationsRecord(int recordNumber, WICMultiRecordFile<ClientCertificationsRecord> file)
            : base(recordNumber, file)
        {

        }

        /// <summary>
        /// Casting to UInt64 requires PART_ID to be a BCD field of at least 5 bytes, since unboxing
        /// to a different integer type throws InvalidCastException.
        /// </summary>
        public UInt64 IDNumber
        {
            get
            {
                return (UInt64)GetFieldValue("PART_ID");
            }
            set
            {
                SetFieldValue("PART_ID", value);
            }
        }

        /// <summary>
        /// Fields that are neither Date nor BCD come back as the controller's string unchanged.
        /// </summary>
        public string NutritionRisk1
        {
            get
            {
                return (string)GetFieldValue("RISK_1");
            }
            set
            {
                SetFieldValue("RISK_1", value);
            }
        }

        public string NutritionRisk2
        {
            get
            {
                return (string)GetFieldValue("RISK_2");
            }
            set
            {
                SetFieldValue("RISK_2", value);
            }
        }

        public string NutritionRisk3
        {
            get
            {
                return (string)GetFieldValue("RISK_3");
            }
            set
            {
                SetFieldValue("RISK_3", value);
            }
        }

        public string FoodPackage
        {
            get
            {
                return (string)GetFieldValue("FOOD_PKG");
            }
            set
            {
                SetFieldValue("FOOD_PKG", value);
            }
        }

        /// <summary>
        /// Read with DateTime.TryParse under en-US and written back as MM/dd/yyyy; a value that
        /// does not parse, including an empty one, throws WICInvalidValueException.
        /// </summary>
        public DateTime RxExpirationDate
        {
            get
            {
                return (DateTime)GetFieldValue("RX_EXP");
            }
            set
            {
                SetFieldValue("RX_EXP", value);
            }
        }

        public DateTime CertificationDate
        {
            get
            {
                return (DateTime)GetFieldValue("CERT_DT");
            }
            set
            {
                SetFieldValue("CERT_DT", value);
            }
        }

        public DateTime CertificationExpirationDate
        {
            get
            {
                return (DateTime)GetFieldValue("CERT_EXP");
            }
            set
            {
                SetFieldValue("CERT_EXP", value);
            }
        }

        /// <summary>
        /// The setter boxes a UInt16, so PART_HGT must be a BCD field of at most 2 bytes, the width
        /// NumberToString unboxes as UInt16, for the write to succeed.
        /// </summary>
        public UInt16 Height
        {
            get
            {
                return (UInt16)GetFieldValue("PART_HGT");
            }
            set
            {
                SetFieldValue("PART_HGT", value);
            }
        }

        /// <summary>
        /// UInt32 here matches a BCD field of 3 or 4 bytes.
        /// </summary>
        public UInt32 Weight
        {
            get
            {
                return (UInt32)GetFieldValue("PART_WGT");
            }
            set
            {
                SetFieldValue("PART_WGT", value);
            }
        }

        public UInt16 HCT
        {
            get
            {
                return (UInt16)GetFieldValue("PART_HCT");
            }
            set
            {
                SetFieldValue("PART_HCT", value);
            }
        }

        public UInt16 HGB
        {
            get
            {
                return (UInt16)GetFieldValue("PART_HGB");
            }
            set
            {
                SetFieldValue("PART_HGB", value);
            }
        }

        public DateTime MeasureDate
        {
            get
            {
                return (DateTime)GetFieldValue("MEASURE_DT");
            }
            set
            {
                SetFieldValue("MEASURE_DT", value);
            }
        }

        public string Category
        {
            get
            {
                return (string)GetFieldValue("CATEGORY");
            }
            set
            {
                SetFieldValue("CATEGORY", value);
            }
        }

        public string PriorityCode
        {
            get
            {
                return (string)GetFieldValue("PRIORITY");
            }
            set
            {
                SetFieldValue("PRIORITY", value);
            }
        }

    }
}
