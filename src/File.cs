/*
 * Describes a card file: its identity, path, type, access codes, size and record geometry,
 * together with the Field layouts it contains. Fields are indexed by name. Fields that carry a
 * record number are also grouped into per-record lists, so one file can hold several record
 * layouts. Default binary content and record offsets depend on the file type and are delegated to
 * a FileTypeRole subclass chosen by a switch on FileType; types without a handled case throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RentaRa.WICReader
{
	internal class File
	{
		public readonly string FileName;
		public readonly ushort FileId;
		public readonly uint Length;
		public readonly FileType FileType;
		public readonly AccessCode ReadAccessCode;
		public readonly AccessCode WriteAccessCode;
		public readonly AccessCode UpdateAccessCode;
        public readonly ushort RecordLength;
		public readonly ushort RecordCount;
		public readonly Hashtable fields;
		public readonly ushort[] Path;
		public readonly bool MasterFile;
		private Hashtable records;

		public Field GetField(string fieldName)
		{
			if (this.fields.Contains(fieldName))
				return (Field) fields[fieldName];
			return null;
		}

		/// <summary>
		/// Chains to the fuller constructors with recordCount and recordLength set to 0.
		/// </summary>
		public File(string fileName, ushort[] path, ushort fileId, bool masterfile, 
			uint length, FileType fileType, AccessCode readAccessCode, AccessCode writeAccessCode, 
			AccessCode updateAccessCode) : this(fileName, path, fileId, masterfile, 
										length, fileType, readAccessCode, 
										writeAccessCode, updateAccessCode, 0)
		{
		}

		public File(string fileName, ushort[] path, ushort fileId, bool masterfile, 
			uint length, FileType fileType, AccessCode readAccessCode, AccessCode writeAccessCode, 
			AccessCode updateAccessCode, ushort recordCount) : this(fileName, path, fileId, masterfile, 
										length, fileType, readAccessCode, 
										writeAccessCode, updateAccessCode, recordCount, 0)
		{
		}

		public File(string fileName, ushort[] path, ushort fileId, bool masterfile, 
			uint length, FileType fileType, AccessCode readAccessCode, AccessCode writeAccessCode, 
			AccessCode updateAccessCode, ushort recordCount, ushort recordLength)
		{
			FileName = fileName;
			Path = path;
			FileId = fileId;
			MasterFile = masterfile;
			Length = length;
			ReadAccessCode = readAccessCode;
			WriteAccessCode = writeAccessCode;
			UpdateAccessCode = updateAccessCode;
			FileType = fileType;
			RecordCount = recordCount;
			RecordLength = recordLength;
			fields = new Hashtable();
			records = new Hashtable();
		}

		public Hashtable Fields
		{
			get
			{return fields;}
		}

		public Hashtable Records
		{
			get {return this.records;}
		}

		public void AddField(Field field)
		{
			// Hashtable.Add throws on a duplicate FieldName. Fields with record 0 are kept only in
			// the name table.
			fields.Add(field.FieldName, field);
			// The key is the field's ushort record number, so GetFieldsOfRecord must look it up
			// with the same type.
			if (field.record != 0 && !records.ContainsKey(field.record))
				records.Add(field.record, new ArrayList());
			if (field.record != 0) 
				((ArrayList)records[field.record]).Add(field);
		}

		public byte[] GetBinaryDefaultValue()
		{
			switch (FileType)
			{
				case FileType.Dedicated: return new byte[0];
				case FileType.LinearFixed: return new FileTypeLinearFixedRole().GetBinaryDefaultValues(this);
				case FileType.LinearVariable: return new FileTypeLinearVariableRole().GetBinaryDefaultValues(this);
				case FileType.Master: return new byte[0];
				case FileType.Transparent: return new FileTypeTransparentRole().GetBinaryDefaultValues(this);
				default:
					throw new Exception("File.GetBinaryDefaultValue:  Unexpected file type.");
			}
		}

		internal IEnumerable<Field> GetFieldsSortedByOffset()
		{
			List<Field> auxFields = new List<Field>();
			foreach (Field field in fields.Values)
				auxFields.Add(field);
			// Sorts ascending by Offset. List.Sort is not stable, so fields that share an offset
			// come out in no fixed order.
			auxFields.Sort(delegate(Field a, Field b)
				{
					if (a.Offset == b.Offset)
						return 0;
					return a.Offset < b.Offset ? -1: 1;
				});
			return auxFields;
		}

		internal ArrayList GetFieldsOfRecord(int j)
		{
			// The cast matters because a boxed int key would not equal the boxed ushort keys that
			// AddField stores. A record number with no fields gives null.
			return (ArrayList) this.records[(ushort) j];
		}

		internal int GetRecordOffset(byte recordNumber)
		{
			switch (FileType)
			{
				case FileType.LinearFixed: return new FileTypeLinearFixedRole().GetRecordOffset(this, recordNumber);
				case FileType.LinearVariable: return new FileTypeLinearVariableRole().GetRecordOffset(this, recordNumber);
				default:
					throw new Exception("File.GetRecordOffset: Unexpected file type.");
			}
		}
	}

	/// <summary>
	/// Strategy for type-specific layout: the default bytes for the whole file and the start offset
	/// of a record.
	/// </summary>
	abstract class FileTypeRole
	{
		public abstract byte[] GetBinaryDefaultValues(File file);
		public abstract int GetRecordOffset(File file, byte recordNumber);
	}

	class FileTypeLinearFixedRole : FileTypeRole
	{
		public override byte[] GetBinaryDefaultValues(File file)
		{
			// The buffer starts as zeros, so bytes not covered by any field stay 0x00.
			byte[] defaultValues = new byte[file.Length];
			// The record layouts repeat in order 1..N until RecordCount is reached; e.g. 12
			// records with 2 layouts gives 6 cycles laid out 1,2,1,2 and so on. Integer division
			// drops any remainder, whose records stay zero. The layouts must be numbered 1 to N
			// without gaps.
			int count = file.RecordCount/file.Records.Count;
			int recordIndex = 0;
			for (int i = 1; i <= count; i++)
				for (int j = 1; j <= file.Records.Count; j++)
				{
					foreach (Field field in file.GetFieldsOfRecord(j))
						Array.Copy(field.EmptyValue, 0, defaultValues, field.Offset + recordIndex*file.RecordLength, field.Length);
					recordIndex++;
				}

			return defaultValues;
		}

		public override int GetRecordOffset(File file, byte recordNumber)
		{
			// Record numbers are 1-based; e.g. a RecordLength of 30 puts record 3 at byte 60.
			return file.RecordLength * (recordNumber - 1);
		}
	}
}
