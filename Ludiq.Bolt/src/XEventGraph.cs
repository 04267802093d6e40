/*
 * Delivers an event to every matching event-handler element in a graph and, where the recurse
 * callback allows it, in nested graphs. The reference overload wraps a pooled stack and disposes
 * of it afterwards. The stack overload walks the current graph's elements and enters each chosen
 * parent element, recurses into it, then exits again.
 */
using System;

namespace Ludiq.Bolt
{
    public static class XEventGraph
    {
        public static void TriggerEventHandler<TArgs>(this GraphReference reference, Func<EventHook, bool> predicate, TArgs args, Func<IGraphParentElement, bool> recurse, bool force)
        {
            Ensure.That(nameof(reference)).IsNotNull(reference);

            using (var stack = reference.ToStackPooled())
            {
                stack.TriggerEventHandler(predicate, args, recurse, force);
            }
        }

        public static void TriggerEventHandler<TArgs>(this GraphStack stack, Func<EventHook, bool> predicate, TArgs args, Func<IGraphParentElement, bool> recurse, bool force)
        {
            Ensure.That(nameof(stack)).IsNotNull(stack);

            // Built lazily, once per graph level, so a graph with no handler for this argument
            // type skips the conversion.
            GraphReference reference = null;

            foreach (var element in stack.graph.elements)
            {
                if (element is IGraphEventHandler<TArgs> eventListener)
                {
                    if (reference == null)
                    {
                        reference = stack.ToReference();
                    }

                    var hook = eventListener.GetHook(reference);

                    // A null predicate accepts every hook.
                    if (predicate == null || predicate(hook))
                    {
                        // When force is set, the event is delivered even if the handler reports it
                        // isn't listening.
                        if (force || eventListener.IsListening(reference))
                        {
                            eventListener.Invoke(reference, args);
                        }
                    }
                }

                // recurse is called without a null check, so it must be non-null whenever the
                // graph holds parent elements.
                if (element is IGraphParentElement parentElement && recurse(parentElement))
                {
                    // If the parent can't be entered, its subgraph is skipped instead of walked.
                    if (!stack.TryEnterParentElementUnsafe(parentElement))
                    {
                        continue;
                    }

                    stack.TriggerEventHandler(predicate, args, recurse, force);
                    // Exiting restores the stack, so the rest of this loop continues at the
                    // current level.
                    stack.ExitParentElement();
                }
            }
        }
    }
}
