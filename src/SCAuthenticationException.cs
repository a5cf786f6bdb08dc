/*
 * Thrown by the authentication classes when setup, slot lookup or a card status check fails.
 */
using System;

namespace RentaRa.WICReader
{
	public class SCAuthenticationException : Exception
	{
		internal SCAuthenticationException(string message) : base(message) { }

		internal SCAuthenticationException(string message, Exception innerException) : base(message, innerException) { }
	}
}
