/*
 * Contract for reading, writing and change-checking named string field values.
 */
namespace RentaRa.WICReader.Controllers
{
    internal interface IWICDataController
    {
        bool FieldChanged(string fieldName);
        string FieldValue(string fieldName);
        void SetFieldValue(string fieldName, string fieldValue);
    }
}
