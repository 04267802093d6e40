using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ludiq.Bolt
{
	/// <summary>
	/// A global message bus for all event communication within Bolt.
	/// Listeners are stored in arrays for performance purposes, at the expense
	/// of thread safety. All API calls are expected to be made from the main thread.
	/// </summary>
	public static class EventBus
	{
		/// <summary>
		/// Keyed by hook, which is the ID plus the target; Remove drops an entry once its last
		/// handler is gone.
		/// </summary>
		private static readonly Dictionary<EventHook, FastHandlerList> events = new Dictionary<EventHook, FastHandlerList>(new EventHookComparer());

        private class FastHandlerList
        {
            /// <summary>
            /// Starts with one slot and doubles when full: 1, 2, 4, 8.
            /// </summary>
            private const int baseCapacity = 1;

            public Delegate[] array = new Delegate[baseCapacity];
            public int count;

            /// <summary>
            /// There is no duplicate check, so adding a delegate twice stores it twice and Invoke
            /// calls it twice.
            /// </summary>
            public void Add(Delegate handler)
			{
                if (count == array.Length)
                {
                    Array.Resize(ref array, array.Length * 2);
                }

                array[count++] = handler;
            }

            /// <summary>
            /// Takes off the first stored copy of the handler, if the used slots hold one.
            /// </summary>
            public void Remove(Delegate handler)
			{
                for (int i = 0; i < count; i++)
				{
                    if (ReferenceEquals(array[i], handler))
					{
                        for (int j = i; j < count - 1; j++)
                        {
                            array[j] = array[j + 1];
                        }

                        array[--count] = default;

                        return;
                    }
				}
			}
		}

        /// <summary>
        /// One scratch snapshot for each TArgs, shared by every Invoke with that argument type and
        /// reused so dispatch doesn't allocate. A nested Invoke takes the slots after the outer
        /// one's and gives them back when it is done.
        /// </summary>
        private static class FastHandlerListCombiner<TArgs>
		{
            private const int baseCapacity = 10;

			public static Action<TArgs>[] array = new Action<TArgs>[baseCapacity];
			public static int count;

            public static void Reset(int start)
			{
                // Clears the slots from start so finished dispatches don't keep delegates and their
                // targets alive.
                for (int i = start; i < count; i++)
                {
                    array[i] = default;
                }

                count = start;
            }

            public static void Add(Action<TArgs> handler)
			{
                if (count == array.Length)
                {
                    Array.Resize(ref array, array.Length * 2);
                }

                array[count++] = handler;
            }
        }

        public static void Add<TArgs>(EventHook hook, Action<TArgs> handler)
		{
			if (!events.TryGetValue(hook, out var invocationList))
			{
				invocationList = new FastHandlerList();
				events.Add(hook, invocationList);
			}

			invocationList.Add(handler);
		}

		public static void Remove(EventHook hook, Delegate handler)
		{
			if (events.TryGetValue(hook, out var invocationList))
			{
				invocationList.Remove(handler);

				if (invocationList.count == 0)
				{
					events.Remove(hook);
				}
			}
		}

		public static void Invoke<TArgs>(EventHook hook, TArgs args)
		{
            var start = FastHandlerListCombiner<TArgs>.count;

            if (events.TryGetValue(hook, out var invocationList))
            {
				for (var i = 0; i < invocationList.count; i++)
                {
                    // Handlers registered on this hook with a different argument type fail this
                    // test and are skipped.
                    if (invocationList.array[i] is Action<TArgs> handler)
                    {
                        FastHandlerListCombiner<TArgs>.Add(handler);
                    }
                }
            }

            // Runs the snapshot, so a handler added during dispatch waits for the next Invoke.
            var end = FastHandlerListCombiner<TArgs>.count;

            for (var i = start; i < end; i++)
			{
				var currentHandler = FastHandlerListCombiner<TArgs>.array[i];

				// Ensure the handler hasn't been unsubscribed since it was first captured above
				var stillSubscribed = false;

				for (var j = 0; j < invocationList.count; j++)
                {
					var eventHandler = invocationList.array[j];

					if (ReferenceEquals(currentHandler, eventHandler))
                    {
						stillSubscribed = true;
						break;
                    }
                }

				if (stillSubscribed)
				{
					try
					{
						currentHandler(args);
					}
					catch (Exception ex)
					{
						// A throwing handler is logged, with the target as context when it is a
						// Unity object, and the rest still run.
						Debug.LogException(ex, hook.target as UnityEngine.Object);
					}
				}
			}

            FastHandlerListCombiner<TArgs>.Reset(start);
		}

		public static void Invoke(EventHook hook)
		{
			// Reaches only handlers registered as Action<EmptyEventArgs>.
			Invoke(hook, default(EmptyEventArgs));
		}

		public static void Invoke<TArgs>(EventHookID id, GameObject target, TArgs args)
		{
			Invoke(new EventHook(id, target), args);
		}

		public static void Invoke(EventHookID id, GameObject target)
		{
			Invoke(new EventHook(id, target));
		}
	}
}
