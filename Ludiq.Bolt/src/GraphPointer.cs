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

        /// <summary>
        /// The graph of each level, taken when the level is entered, so that a pointer keeps the
        /// graphs it was made for.
        /// </summary>
        private readonly List<IGraph> graphs = new List<IGraph>();

        public IGraphRoot root { get; private set; }

        /// <summary>
        /// The root's child graph, or the child graph of the last parent element entered.
        /// </summary>
        public IGraph graph => graphs[graphs.Count - 1];

        protected void Begin(IGraphRoot root, IEnumerable<IGraphParentElement> parentElements)
        {
            this.root = root;
            graphs.Add(root.childGraph);

            foreach (var parentElement in parentElements)
            {
                Enter(parentElement);
            }
        }

        protected void Enter(IGraphParentElement parentElement)
        {
            parentElements.Add(parentElement);
            graphs.Add(parentElement.childGraph);
        }

        protected void Exit()
        {
            parentElements.RemoveAt(parentElements.Count - 1);
            graphs.RemoveAt(graphs.Count - 1);
        }

        protected void End()
        {
            root = null;
            parentElements.Clear();
            graphs.Clear();
        }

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
            Begin(root, parentElements);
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
            stack.Begin(root, parentElements);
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

            Enter(parentElement);
            return true;
        }

        public void ExitParentElement()
        {
            if (parentElements.Count == 0)
            {
                throw new InvalidOperationException("The graph stack is already at its root.");
            }

            Exit();
        }

        public GraphReference ToReference()
        {
            return new GraphReference(root, parentElements);
        }

        public override GraphReference AsReference()
        {
            return ToReference();
        }

        /// <summary>
        /// A second call finds the stack already back in the pool and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (root == null)
            {
                return;
            }

            End();
            pool.Push(this);
        }
    }
}
