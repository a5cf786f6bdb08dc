/*
 * Base for every file in this reader. It pairs the WicReader with a data controller, forwards Read
 * and Update to that controller with the reader, and defines Erase as Read, then the subclass's
 * EraseFields, then Update. Field access converts between the controller's string values and typed
 * values. The field definition always comes from this file's controller, while the value goes to
 * whichever controller the caller passes: the file's own for single-record files or a per-record
 * one for multi-record files. Writes are turned into text and converted to bytes to check they fit
 * before being stored.
 */
using System;
using System.Globalization;
using RentaRa.WICReader.Controllers;
using RentaRa.WICReader.WICFiles;

namespace RentaRa.WICReader.WICFiles
{
    public abstract class WICFile
    {
        internal WICFile(WicReader wicReader, WICDataController controller)
        {
            this.controller = controller;
            this.wicReader = wicReader;
        }

        private WICDataController controller;

        /// <summary>
        /// Used by every file for date parsing and formatting and by FoodPackageBenefit for decimal
        /// units; it is public, static and writable, so replacing it changes all of them.
        /// </summary>
        public static CultureInfo Culture = CultureInfo.CreateSpecificCulture("en-US");

        private static DateTimeStyles styles = DateTimeStyles.None;

        public static readonly NumberStyles NumberStyles = NumberStyles.Number;

        private WicReader wicReader;

        public WicReader WICReader
        {
            get { return wicReader; }
        }

        internal WICDataController Controller
        {
            get { return controller; }
        }

        public void Read()
        {
            controller.Read(wicReader);
        }

        public void Update()
        {
            controller.Update(wicReader);
        }

        public void Erase()
        {
            // Reading first lets EraseFields enumerate and set the controller's current records;
            // Update then sends the reset values back with the reader.
            Read();

            EraseFields();

            Update();
        }

        public void ClearCache()
        {
            controller.Clear();
        }

        protected abstract void EraseFields();

        public string FileName
        {
            get { return controller.FileName; }
        }

        public UInt16 FileID
        {
            get { return controller.File.FileId; }
        }

        /// <summary>
        /// Dates and BCD numbers are converted from the controller's text; any other type is
        /// returned as that text.
        /// </summary>
        internal Object GetFieldValue(IWICDataController dataController, string fieldName)
        {
            Field field = controller.File.GetField(fieldName);

            switch (field.Type)
            {
                case DataType.Date:
                    return ToDateTime(field, dataController.FieldValue(fieldName));

                case DataType.BCD:
                    return ToNumber(field, dataController.FieldValue(fieldName));

                default:
                    return dataController.FieldValue(fieldName);
            }
        }

        internal String GetStringValue(IWICDataController dataController, string fieldName)
        {
            return dataController.FieldValue(fieldName);
        }

        internal void SetFieldValue(IWICDataController dataController, string fieldName, Object value)
        {
            Field field = controller.File.GetField(fieldName);

            if (value == null)
                throw new WICInvalidValueException(fieldName, field.UserFieldName, "Value can not be null");

            string strValue = ValueToString(field, value);

            // Validation runs before the store, so a value that fails leaves the previous text in
            // place.
            ValidateField(fieldName, strValue);
            
            dataController.SetFieldValue(fieldName, strValue);
        }

        internal byte GetFieldEditableLength(string fieldName)
        {
            var field = controller.File.GetField(fieldName);
            // Unknown fields report an editable length of 0 instead of throwing.
            return field == null ? (byte)0 : field.EditableLength;
        }

        private void ValidateField(string fieldName, string value)
        {
            Field field = controller.File.GetField(fieldName);

            byte[] data;

            try
            {
                // Any conversion error is rethrown as WICInvalidValueException with the field's
                // user-facing name and the original message.
                data = WICReaderUtils.ConvertToByteArray(value, field, wicReader.ReferenceDate);
            }
            catch (Exception e)
            {
                throw new WICInvalidValueException(fieldName, field.UserFieldName, e.Message);
            }

            // For a 4-byte field, a value that converts to 5 bytes is rejected with The length
            // should not exceed 4 bytes.
            if (data .Length  > field.Length)
                throw new WICInvalidValueException(fieldName, field.UserFieldName, string.Format("The length should not exceed {0} bytes", field.Length));

        }

        private DateTime ToDateTime(Field field, string strValue)
        {
            DateTime dtValue;

            // An empty or unparsable string throws rather than returning a default date.
            if (!DateTime.TryParse(
                 strValue,
                 WICFile.Culture,
                 styles,
                 out dtValue))
            {
                throw new WICInvalidValueException(field.FieldName, field.UserFieldName,
                    string.Format("An error occurs converting {0} to DateTime.", strValue));
            }

            return dtValue;
        }

        /// <summary>
        /// Width follows the field's byte length: up to 2 bytes gives UInt16, 3 or 4 gives UInt32
        /// and 5 or more gives UInt64, and an empty string returns 0 of that width. A 3-byte field
        /// holding 123456 therefore returns a boxed UInt32.
        /// </summary>
        private object ToNumber(Field field, string strValue)
        {
            if (field.Length <= 2)
            {
                UInt16 value;

                if (string.IsNullOrEmpty(strValue))
                    return (UInt16)0;

                if (!UInt16.TryParse(
                    strValue,
                    out value))
                {
                    throw new WICInvalidValueException(field.FieldName, field.UserFieldName,
                        string.Format("An error occurs converting {0} to UInt16.", strValue));
                }

                return value;
            }

            if (field.Length < 5)
            {
                UInt32 value;

                if (string.IsNullOrEmpty(strValue))
                    return (UInt32)0;

                if (!UInt32.TryParse(
                    strValue,
                    out value))
                {
                    throw new WICInvalidValueException(field.FieldName, field.UserFieldName,
                        string.Format("An error occurs converting {0} to UInt32.", strValue));

                }

                return value;
            }

            {
                UInt64 value;
                if (string.IsNullOrEmpty(strValue))
                    return (UInt64)0;

                if (!UInt64.TryParse(
                    strValue,
                    out value))
                {
                    throw new WICInvalidValueException(field.FieldName, field.UserFieldName,
                        string.Format("An error occurs converting {0} to UInt64.", strValue));

                }

                return value;
            }


        }

        private string DateTimeToString(DateTime value)
        {
            return value.ToString("MM/dd/yyyy", Culture);
        }

        /// <summary>
        /// Unboxes with the same width rule as ToNumber; the boxed value must have exactly that
        /// type, so an int passed for a 2-byte field throws InvalidCastException.
        /// </summary>
        private string NumberToString(Field field, object nmrValue)
        {
            if (field.Length <= 2)
            {
                return ((UInt16)nmrValue).ToString();
            }

            if (field.Length < 5)
            {
                return ((UInt32)nmrValue).ToString();
            }

            return ((UInt64)nmrValue).ToString();
        }

        private string ValueToString(Field field, object value)
        {
            switch (field.Type)
            {
                case DataType.Date:
                    return DateTimeToString((DateTime)value);

                case DataType.BCD:
                    return NumberToString(field, value);

                default:
                    // Fields that are neither Date nor BCD must receive a string; any other boxed
                    // type throws InvalidCastException.
                    return (string)value;
            }
        }


    }
}
