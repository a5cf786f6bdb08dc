/*
 * Presents one numbered immunization entry of a record as three properties (code, date and
 * reaction), each mapped to the record field whose name ends with the entry index; e.g. index 2
 * uses IMMUN_CODE2, IMMUN_DATE2 and IMMUN_REACT2. Every read, write and change check goes straight
 * to the wrapped RecordController, so the facade keeps no values of its own.
 */
using System;

namespace RentaRa.WICReader.Controllers
{
	internal class ImmunizationRecordFacade
	{
		RecordController record;
		int index;

		public ImmunizationRecordFacade(RecordController record, int index)
		{
			this.record = record;
			this.index = index;
		}

		public string ImmunizationCode
		{
			get
			{return this.record.GetFieldValue(this.ImmunizationCodeFieldName); }
			set
			{this.record.SetFieldValue(this.ImmunizationCodeFieldName, value);}
		}

		public string ImmunizationDate
		{
			get
			{return this.record.GetFieldValue(this.ImmunizationDateFieldName);}
			set
			{this.record.SetFieldValue(this.ImmunizationDateFieldName, value);}
		}

		public string ImmunizationReact
		{
			get
			{return this.record.GetFieldValue(this.ImmunizationReactFieldName);}
			set
			{this.record.SetFieldValue(this.ImmunizationReactFieldName, value);}
		}

		private string ImmunizationCodeFieldName
		{
			get {return "IMMUN_CODE" + Convert.ToString(index);}
		}

		private string ImmunizationDateFieldName
		{
			get {return "IMMUN_DATE" + Convert.ToString(index);}
		}

		private string ImmunizationReactFieldName
		{
			get {return "IMMUN_REACT" + Convert.ToString(index);}
		}

		public bool HasChanges
		{
			get 
			{			
				return record.FieldModified(this.ImmunizationCodeFieldName)
					|| record.FieldModified(this.ImmunizationDateFieldName)
					|| record.FieldModified(this.ImmunizationReactFieldName);
			}
		}

		/// <summary>
		/// Only the code decides emptiness, so an entry with a date or reaction but no code still
		/// counts as empty.
		/// </summary>
		public bool IsEmpty
		{
			get 
			{ return this.ImmunizationCode.Equals(string.Empty);}
		}

		/// <summary>
		/// Clears all three fields, not only the code that IsEmpty checks.
		/// </summary>
		public void SetAsEmpty()
		{
			this.record.SetFieldValue(this.ImmunizationCodeFieldName, string.Empty);
			this.record.SetFieldValue(this.ImmunizationDateFieldName, string.Empty);
			this.record.SetFieldValue(this.ImmunizationReactFieldName, string.Empty);
		}

	}
}
