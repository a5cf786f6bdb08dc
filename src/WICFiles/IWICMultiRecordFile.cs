/*
 * Record-level access to a multi-record card file: read, update or clear a WICFileRecord, get or
 * set its named fields, and reach its WICDataController.
 */
namespace RentaRa.WICReader.WICFiles
{
    using RentaRa.WICReader.Controllers;

    internal interface IWICMultiRecordFile
    {
        void ClearRecord(WICFileRecord record);
        object GetFieldValue(WICFileRecord record, string fieldName);
        string GetStringValue(WICFileRecord record, string fieldName);
        void ReadRecord(WICFileRecord record);
        void SetFieldValue(WICFileRecord record, string fieldName, object fieldValue);
        void UpdateRecord(WICFileRecord record);

        WICDataController Controller { get; }
    }
}
