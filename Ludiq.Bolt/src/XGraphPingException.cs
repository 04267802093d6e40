/*
 * Extension methods that tie an exception to a graph element's location. WrapGraphPing returns a
 * new GraphPingException with the original exception as its inner exception. AttachGraphPing
 * instead stores the tag in the original exception's Data under a fixed key, and
 * TryExtractGraphPing reads that entry back.
 */
using System;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class XGraphPingException
    {
        private const string TagDataKey = "Ludiq.Graphs.PingTag";

        public static GraphPingException WrapGraphPing(this Exception ex, GraphPointer pointer, IGraphElement element)
        {
            Ensure.That(nameof(ex)).IsNotNull(ex);
            Ensure.That(nameof(pointer)).IsNotNull(pointer);
            Ensure.That(nameof(element)).IsNotNull(element);

            return new GraphPingException(pointer, element, ex);
        }

        public static Exception AttachGraphPing(this Exception ex, GraphPointer pointer, IGraphElement element)
        {
            // Any failure here, including a null argument or an element that isn't in the graph,
            // is only logged as a warning, and the exception is returned without the tag.
            try
            {
                Ensure.That(nameof(ex)).IsNotNull(ex);
                Ensure.That(nameof(pointer)).IsNotNull(pointer);
                Ensure.That(nameof(element)).IsNotNull(element);

                ex.Data[TagDataKey] = GraphPingUtility.GetTag(pointer.AsReference(), element);
            }
            catch (Exception pingEx)
            {
                UnityEngine.Debug.LogWarning($"Failed to attach graph ping:\n{pingEx}");
            }

            return ex;
        }

        public static bool TryExtractGraphPing(this Exception ex, out string pingTag)
        {
            Ensure.That(nameof(ex)).IsNotNull(ex);

            // A key that is present but holds null still returns true, with a null tag.
            if (ex.Data.Contains(TagDataKey))
            {
                pingTag = (string)ex.Data[TagDataKey];
                return true;
            }
            else
            {
                pingTag = null;
                return false;
            }
        }
    }
}
