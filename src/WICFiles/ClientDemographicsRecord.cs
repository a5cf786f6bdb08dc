/*
 * Maps the fields of one client demographics record to typed properties; every get and set passes
 * through the owning file, which converts between the controller's strings and DateTime, unsigned
 * integers or plain strings according to the field definition.
 */
using System;
using RentaRa.WICReader.Controllers;

namespace RentaRa.WICReader.WICFiles
{
    public class ClientDemographicsRecord : WICFileRecord
    {
        internal ClientDemographicsRecord(int recordNumber, WICMultiRecordFile<ClientDemographicsRecord> file)
            : base (recordNumber, file)
        {
        }

        /// <summary>
        /// Both the UInt64 cast and the UInt64 written by the setter need PART_ID to be a BCD field
        /// of 5 bytes or more, otherwise unboxing throws InvalidCastException.
        /// </summary>
        public UInt64 IDNumber
        {
            get
            {
                return (UInt64) GetFieldValue("PART_ID");
            }
            set
            {
                SetFieldValue("PART_ID", value);
            }
        }

        public string FirstName
        {
            get
            {
                return (string)GetFieldValue("PARTFIRST");
            }
            set
            {
                SetFieldValue("PARTFIRST", value);
            }
        }

        public string MiddleName
        {
            get
            {
                return (string)GetFieldValue("PARTMID");
            }
            set
            {
                SetFieldValue("PARTMID" , value);
            }
        }

        public string LastName
        {
            get
            {
                return (string)GetFieldValue("PARTLAST");
            }
            set
            {
                SetFieldValue("PARTLAST", value);
            }
        }

        /// <summary>
        /// Parsed with the en-US culture on read and formatted as MM/dd/yyyy on write.
        /// </summary>
        public DateTime DateOfBirth
        {
            get
            {
                return (DateTime)GetFieldValue("PARTDOB");
            }
            set
            {
                SetFieldValue("PARTDOB", value);
            }
        }

        public string Gender
        {
            get
            {
                return (string)GetFieldValue("CLIENTGENDER");
            }
            set
            {
                SetFieldValue("CLIENTGENDER", value);
            }
        }

    }
}
