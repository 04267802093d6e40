using System;

namespace Ludiq.Bolt
{
	/// <summary>
	/// The exception that is thrown when an error occurs during the API invocation.
	/// </summary>
	public sealed class BoltApiException : Exception
	{
		/// <summary>
		/// Only the standard exception constructors are provided, so the type carries nothing
		/// beyond a message and an inner exception.
		/// </summary>
		public BoltApiException() { }

		public BoltApiException(string message) : base(message) { }

		public BoltApiException(string message, Exception innerException) : base(message, innerException) { }
	}
}
