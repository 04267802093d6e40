using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ludiq.Bolt
{
    /// <summary>
    /// A path from a graph root through parent elements down to the current graph.
    /// </summary>
    public abstract class GraphPointer
    {
        protected readonly List<IGraphParentElement> parentElements = new List<IGraphParentElement>();

        public IGraphRoot root { get; protected set; }

        /// <summary>
        /// The root's child graph, or the child graph of the last parent element entered.
        /// </summary>
        public IGraph graph => parentElements.Count == 0 ? root.childGraph : parentElements[parentElements.Count - 1].childGraph;

        public UnityEngine.Object instance => root.instanceObject;

        public UnityEngine.Object definition => root.definitionObject;

        public IGraphRootSerializer rootSerializer => root.rootSerializer;

        public IEnumerable<Guid> parentElementGuids => parentElements.Select(parentElement => parentElement.guid);

        public abstract GraphReference AsReference();

        public override string ToString()
        {
            var path = new StringBuilder(root.ToSafeString());

            foreach (var parentElement in parentElements)
            {
                path.Append(" > ");
                path.Append(parentElement.ToSafeString());
            }

            return path.ToString();
        }
    }

    public sealed class GraphReference : GraphPointer
    {
        internal GraphReference(IGraphRoot root, IEnumerable<IGraphParentElement> parentElements)
        {
            this.root = root;
            this.parentElements.AddRange(parentElements);
        }

        public static GraphReference New(IGraphRoot root, bool ensureValid)
        {
            Ensure.That(nameof(root)).IsNotNull(root);

            var reference = new GraphReference(root, Empty<IGraphParentElement>.array);

            if (ensureValid && reference.graph == null)
            {
                throw new GraphPointerException("The graph root has no graph.", reference);
            }

            return reference;
        }

        /// <summary>
        /// A reference one level deeper, into the child graph of an element of the current graph.
        /// </summary>
        public GraphReference ChildReference(IGraphParentElement parentElement)
        {
            Ensure.That(nameof(parentElement)).IsNotNull(parentElement);

            if (!graph.elements.Contains(parentElement))
            {
                throw new GraphPointerException($"The graph does not contain the parent element {parentElement}.", this);
            }

            return new GraphReference(root, parentElements.Append(parentElement));
        }

        public GraphStack ToStackPooled()
        {
            return GraphStack.New(root, parentElements);
        }

        public override GraphReference AsReference()
        {
            return this;
        }
    }

    /// <summary>
    /// The mutable form of a graph path, taken from a pool and returned to it on Dispose.
    /// </summary>
    public sealed class GraphStack : GraphPointer, IDisposable
    {
        private static readonly Stack<GraphStack> pool = new Stack<GraphStack>();

        private GraphStack() { }

        internal static GraphStack New(IGraphRoot root, IEnumerable<IGraphParentElement> parentElements)
        {
            var stack = pool.Count > 0 ? pool.Pop() : new GraphStack();
            stack.root = root;
            stack.parentElements.AddRange(parentElements);
            return stack;
        }

        /// <summary>
        /// Does not check that the element belongs to the current graph; returns false when the
        /// element has no child graph.
        /// </summary>
        public bool TryEnterParentElementUnsafe(IGraphParentElement parentElement)
        {
            if (parentElement.childGraph == null)
            {
                return false;
            }

            parentElements.Add(parentElement);
            return true;
        }

        public void ExitParentElement()
        {
            if (parentElements.Count == 0)
            {
                throw new InvalidOperationException("The graph stack is already at its root.");
            }

            parentElements.RemoveAt(parentElements.Count - 1);
        }

        public GraphReference ToReference()
        {
            return new GraphReference(root, parentElements);
        }

        public override GraphReference AsReference()
        {
            return ToReference();
        }

        public void Dispose()
        {
            root = null;
            parentElements.Clear();
            pool.Push(this);
        }
    }
}
