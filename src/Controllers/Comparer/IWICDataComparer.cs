/*
 * Contract for comparing two objects into a list of Difference entries.
 */
namespace RentaRa.WICReader.Controllers.Comparer
{
    using System.Collections.Generic;

    internal interface IWICDataComparer
    {
        List<Difference> Compare(object obj1, object obj2);
    }
}
