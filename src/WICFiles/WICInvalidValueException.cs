/*
 * Exception that carries two field names along with its message; only code inside this assembly
 * can create one.
 */
using System;

namespace RentaRa.WICReader.WICFiles
{
	public class WICInvalidValueException : Exception
	{
		private string fieldName;
		private string userFieldName;

		/// <summary>
		/// error becomes Message; both names are stored exactly as passed, including null.
		/// </summary>
		internal WICInvalidValueException(string fieldName, string userFieldName, string error)
			: base(error)
		{
            this.fieldName = fieldName;
			this.userFieldName = userFieldName;
		}

		public string FieldName
		{
			get
			{
				return fieldName;
			}
		}

		public string UserFieldName
		{
			get
			{
				return userFieldName;
			}
		}
	}
}
