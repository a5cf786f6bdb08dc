/*
 * Presents a household record as typed properties, each reading or writing one named field through
 * the controller held by the base class. The constructor gives the base class the reader and a
 * factory-built controller, and every accessor goes through that controller. EraseFields resets
 * each property to an empty string, zero or the reader's reference date. Getters cast the stored
 * object straight to the property type, so a value boxed as any other type throws
 * InvalidCastException.
 */
using System;

namespace RentaRa.WICReader.WICFiles
{
	using RentaRa.WICReader.Controllers;

	public sealed class HouseholdDemographics : WICFile
	{
		/// <summary>
		/// The controller comes from the factory, not from a parameter, so callers supply only the
		/// reader.
		/// </summary>
		public HouseholdDemographics(WicReader wicReader)
			: base(wicReader, ControllersFactory.CreateHouseholdDemographicsController())
		{
		}

		/// <summary>
		/// Writes through the public setters, so each blank value takes the same SetFieldValue path
		/// as a caller's assignment; all twenty-one properties are reset.
		/// </summary>
		protected override void EraseFields()
		{
			Address1 = string.Empty;
			Address2 = string.Empty;
			City = string.Empty;
			FirstName = string.Empty;
			HouseholdID = 0;
			// A date has no empty or zero form here, so the reader's ReferenceDate serves as the
			// blank value.
			IncomeDate = WICReader.ReferenceDate;
			LastName = string.Empty;
			LocalAgencyAddress1 = string.Empty;
			LocalAgencyAddress2 = string.Empty;
			LocalAgencyCity = string.Empty;
			LocalAgencyName = string.Empty;
			LocalAgencyName2 = string.Empty;
			LocalAgencyPhone = 0;
			LocalAgencyState = string.Empty;
			LocalAgencyZipCode = 0;
			MailingAddress = string.Empty;
			MailingCity = string.Empty;
			MailingZipCode = 0;
			MiddleName = string.Empty;
			State = string.Empty;
			ZipCode = 0;
		}

		/// <summary>
		/// The setter boxes a ulong, which this getter unboxes with the matching type; a value
		/// stored as int or long would fail the cast.
		/// </summary>
		public ulong HouseholdID
		{
			get { return (ulong)GetFieldValue(Controller, "HOUSEHOLD_ID"); }
			set { SetFieldValue(Controller, "HOUSEHOLD_ID", value); }
		}
		
		public string FirstName
		{
			get { return (string)GetFieldValue(Controller, "GUARDFIRST"); }
			set { SetFieldValue(Controller, "GUARDFIRST", value); }
		}
		
		public string MiddleName
		{
			get { return (string)GetFieldValue(Controller, "GUARDMI"); }
			set { SetFieldValue(Controller, "GUARDMI", value); }
		}
		
		public string LastName
		{
			get { return (string)GetFieldValue(Controller, "GUARDLAST"); }
			set { SetFieldValue(Controller, "GUARDLAST", value); }
		}
		
		public string Address1
		{
			get { return (string)GetFieldValue(Controller, "ADD1"); }
			set { SetFieldValue(Controller, "ADD1", value); }
		}
		
		public string Address2
		{
			get { return (string)GetFieldValue(Controller, "ADD2"); }
			set { SetFieldValue(Controller, "ADD2", value); }
		}
		
		public string City
		{
			get { return (string)GetFieldValue(Controller, "CITY"); }
			set { SetFieldValue(Controller, "CITY", value); }
		}
		
		public string State
		{
			get { return (string)GetFieldValue(Controller, "STATE"); }
			set { SetFieldValue(Controller, "STATE", value); }
		}
		
		/// <summary>
		/// Backed by ZIP4, while the mailing and agency zip codes use MAILING_ZIP and LA_ZIP; all
		/// three are ulong, so leading zeros are not kept.
		/// </summary>
		public ulong ZipCode
		{
			get { return (ulong)GetFieldValue(Controller, "ZIP4"); }
			set { SetFieldValue(Controller, "ZIP4", value); }
		}
		
		public string MailingAddress
		{
			get { return (string)GetFieldValue(Controller, "MAILING_ADD1"); }
			set { SetFieldValue(Controller, "MAILING_ADD1", value); }
		}
		
		public string MailingCity
		{
			get { return (string)GetFieldValue(Controller, "MAILING_CITY"); }
			set { SetFieldValue(Controller, "MAILING_CITY", value); }
		}

		public ulong MailingZipCode
		{
			get { return (ulong)GetFieldValue(Controller, "MAILING_ZIP"); }
			set { SetFieldValue(Controller, "MAILING_ZIP", value); }
		}

		/// <summary>
		/// DateTime is a value type, so if the field holds null, this unboxing cast throws
		/// NullReferenceException rather than returning a default.
		/// </summary>
		public DateTime IncomeDate
		{
			get { return (DateTime)GetFieldValue(Controller, "DT_INC_DET"); }
			set { SetFieldValue(Controller, "DT_INC_DET", value); }
		}

		public string LocalAgencyName
		{
			get { return (string)GetFieldValue(Controller, "LA_NAME"); }
			set { SetFieldValue(Controller, "LA_NAME", value); }
		}

		public string LocalAgencyAddress1
		{
			get { return (string)GetFieldValue(Controller, "LA_ADD1"); }
			set { SetFieldValue(Controller, "LA_ADD1", value); }
		}

		public string LocalAgencyAddress2
		{
			get { return (string)GetFieldValue(Controller, "LA_ADD2"); }
			set { SetFieldValue(Controller, "LA_ADD2", value); }
		}

		public string LocalAgencyCity
		{
			get { return (string)GetFieldValue(Controller, "LA_CITY"); }
			set { SetFieldValue(Controller, "LA_CITY", value); }
		}

		public string LocalAgencyState
		{
			get { return (string)GetFieldValue(Controller, "LA_ST"); }
			set { SetFieldValue(Controller, "LA_ST", value); }
		}

		public ulong LocalAgencyZipCode
		{
			get { return (ulong)GetFieldValue(Controller, "LA_ZIP"); }
			set { SetFieldValue(Controller, "LA_ZIP", value); }
		}

		public ulong LocalAgencyPhone
		{
			get { return (ulong)GetFieldValue(Controller, "LA_PHONE"); }
			set { SetFieldValue(Controller, "LA_PHONE", value); }
		}

		/// <summary>
		/// Maps to field LA_OFF1; the field key, not the property name, decides which stored value
		/// is read and written.
		/// </summary>
		public string LocalAgencyName2
		{
			get { return (string)GetFieldValue(Controller, "LA_OFF1"); }
			set { SetFieldValue(Controller, "LA_OFF1", value); }
		}
	}
}
