/*
 * Library exception type; its constructors are internal, so only this assembly creates instances.
 */
namespace RentaRa.WICReader
{
    using System;

    public class WICReaderException : ApplicationException
    {
        internal WICReaderException(string message) : base(message)
        {
        }

        internal WICReaderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
