/*
 * Keeps the graph pointer a failure concerns and appends it to the message, on a new line.
 */
using System;

namespace Ludiq.Bolt
{
    public sealed class GraphPointerException : Exception
    {
        public GraphPointer pointer { get; }

        public GraphPointerException(string message, GraphPointer pointer) : base(message + "\n" + pointer)
        {
            this.pointer = pointer;
        }
    }
}
