/*
 * Exception for invalid connections; the parameterless constructor uses an empty message.
 */
using System;

namespace Ludiq.Bolt
{
    public class InvalidConnectionException : Exception
    {
        public InvalidConnectionException() : base("") { }
        public InvalidConnectionException(string message) : base(message) { }
    }
}
