using System.Collections.Generic;
using System.Collections.Specialized;

namespace Ludiq.Bolt
{
    public sealed class GraphElementMergedCollection : ParentMergedCollection<IGraph, System.Guid, IGraphElement>
    {
        public override void Add(IEnumerable<IGraphElement> elements)
        {
            // Sorting happens on a pooled copy, so the caller's sequence is never reordered; the
            // finally block returns the copy to the pool.
            var sortedElements = XListPool.ToListPooled(elements);
            var addedElements = ListPool<IGraphElement>.New();

            try
            {
                // Collection change notifications are paused while the elements
                // are added, and a single notification is raised once all of them
                // have been added.
                PauseCollectionChangeNotifications();

                // We make sure to handle dependencies in the order in which they are declared
                sortedElements.Sort((a, b) => a.dependencyOrder.CompareTo(b.dependencyOrder));

                foreach (var element in sortedElements)
                {
                    try
                    {
                        // Only even try to add if it has not been cancelled for dependency reasons
                        if (!element.HandleDependencies())
                        {
                            continue;
                        }

                        base.Add(element);
                        addedElements.Add(element);
                    }
                    catch (System.Exception ex)
                    {
                        UnityEngine.Debug.LogWarning($"Failed to add element to graph: {element}\n{ex}");
                    }
                }

                // The single Add notification lists the elements of the batch that were added, in
                // sorted order, and is raised only when resuming returns true.
                if (ResumeCollectionChangeNotifications(false))
                {
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedElements));
                }
            }
            finally
            {
                XListPool.Free(sortedElements);
                XListPool.Free(addedElements);
            }
        }

        public override void Clear()
        {
            // Removal runs over a copy rather than over this collection while it changes.
            var sortedElements = XListPool.ToListPooled(this);

            try
            {
                PauseCollectionChangeNotifications();
                // Descending order, the reverse of Add, so elements added last are removed first.
                sortedElements.Sort((a, b) => b.dependencyOrder.CompareTo(a.dependencyOrder));

                foreach (var element in sortedElements)
                {
                    base.Remove(element);
                }

                if (ResumeCollectionChangeNotifications(false))
                {
                    // A Reset is raised instead of listing each removed element.
                    OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            finally
            {
                XListPool.Free(sortedElements);
            }
        }
    }
}
