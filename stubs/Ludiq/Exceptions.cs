// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;

namespace Ludiq
{
    public class InvalidConversionException : Exception
    {
        public InvalidConversionException() : base("Invalid conversion.") { }

        public InvalidConversionException(string message) : base(message) { }

        public InvalidConversionException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class InvalidImplementationException : Exception
    {
        public InvalidImplementationException(string message) : base(message) { }
    }

    public class UnexpectedEnumValueException<TEnum> : Exception
    {
        public UnexpectedEnumValueException(TEnum value) : base($"Value '{value}' of '{typeof(TEnum).Name}' was unexpected.")
        {
            this.value = value;
        }

        public TEnum value { get; }
    }
}
