/*
 * Describes the position and format of one field in a card file. This covers its internal and
 * display names, data type, byte length and offset, the record number it belongs to (0 when none
 * is given) and a trimZeros option that defaults to true. The four constructors differ only in
 * whether the record number and trimZeros are passed. From the type, the field derives the bytes
 * of its empty value and how many characters a user can edit.
 */
using System;

namespace RentaRa.WICReader
{
	internal class Field
	{
		public readonly string FieldName;
		public readonly string UserFieldName;
		public readonly DataType Type;
		public readonly byte Length;
		public readonly ushort Offset;
		public readonly ushort record;
		public readonly bool trimZeros;

		public Field(string fieldName, string userFieldName, DataType type, byte length, ushort offset)
		{
			this.FieldName = fieldName;
			this.UserFieldName = userFieldName;
			this.Type = type;
			this.Length = length;
			this.Offset = offset;
			this.record = 0;
			this.trimZeros = true;
		}

		public Field(string fieldName, string userFieldName, DataType type, byte length, ushort offset, ushort recordNumber)
		{
			this.FieldName = fieldName;
			this.UserFieldName = userFieldName;
			this.Type = type;
			this.Length = length;
			this.Offset = offset;
			this.record = recordNumber;
			this.trimZeros = true;
		}

		public Field(string fieldName, string userFieldName, DataType type, byte length, ushort offset, bool trimZeros)
		{
			this.FieldName = fieldName;
			this.UserFieldName = userFieldName;
			this.Type = type;
			this.Length = length;
			this.Offset = offset;
			this.record = 0;
			this.trimZeros = trimZeros;
		}

		public Field(string fieldName, string userFieldName, DataType type, byte length, ushort offset, ushort recordNumber, bool trimZeros)
		{
			this.FieldName = fieldName;
			this.UserFieldName = userFieldName;
			this.Type = type;
			this.Length = length;
			this.Offset = offset;
			this.record = recordNumber;
			this.trimZeros = trimZeros;
		}

		public byte[] EmptyValue
		{
			get
			{ 
				byte empty;
				// Character fields are filled with 0x20 (a space) and every other type with zero
				// bytes, Length bytes in all; e.g. a Character field of length 3 gives 20 20 20.
				switch (this.Type)
				{
					case DataType.Character:
						empty = 0x20;
						break;
					default:
						empty = 0x00;
						break;
				}
				byte[] emptyValue = new byte[this.Length];
				for (int index = 0; index < this.Length; index++)
					emptyValue[index] = empty;
				return emptyValue;
			}
		}

		public byte EditableLength
		{
			get
			{
				switch (this.Type)
				{
					// BCD packs two digits per byte, so Length 4 gives 8 editable digits. Date and
					// Int16 use fixed sizes whatever Length is, and any other type gives 0.
					case DataType.BCD: return (byte) (this.Length * 2);
					case DataType.Binary: return this.Length;
					case DataType.Byte: return this.Length;
					case DataType.Character: return this.Length;
					case DataType.Date: return 8;
					case DataType.Int16: return 2;
					default: return 0;
				}
			}
		}
	}
}
