/*
 * Exception that carries the graph reference and element a failure belongs to; its message is the
 * ping tag built from them, wrapping the original exception.
 */
using System;

namespace Ludiq.Bolt
{
    public sealed class GraphPingException : Exception
    {
        public GraphReference reference { get; }

        public IGraphElement element { get; }

        public GraphPingException(GraphPointer pointer, IGraphElement element, Exception innerException)
            : base(GraphPingUtility.GetTag(pointer.AsReference(), element), innerException)
        {
            reference = pointer.AsReference();
            this.element = element;
        }
    }
}
