// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System.Collections.Generic;

namespace Ludiq
{
    /// <summary>
    /// Freed collections, cleared, handed out again by the next New.
    /// </summary>
    internal static class Pool<TCollection> where TCollection : class, new()
    {
        private static readonly Stack<TCollection> free = new Stack<TCollection>();

        public static TCollection New()
        {
            lock (free)
            {
                return free.Count > 0 ? free.Pop() : new TCollection();
            }
        }

        public static void Free(TCollection collection)
        {
            Ensure.That(nameof(collection)).IsNotNull(collection);

            lock (free)
            {
                free.Push(collection);
            }
        }
    }

    public static class ListPool<T>
    {
        public static List<T> New() => Pool<List<T>>.New();
    }

    public static class HashSetPool<T>
    {
        public static HashSet<T> New() => Pool<HashSet<T>>.New();
    }

    public static class StackPool<T>
    {
        public static Stack<T> New() => Pool<Stack<T>>.New();
    }

    public static class XListPool
    {
        /// <summary>
        /// ToListPooled is an ordinary static method in this stub, not an extension as in Ludiq, so
        /// it must be called as XListPool.ToListPooled(source).
        /// </summary>
        public static List<T> ToListPooled<T>(IEnumerable<T> source)
        {
            var list = ListPool<T>.New();
            list.AddRange(source);
            return list;
        }

        public static void Free<T>(this List<T> list)
        {
            list.Clear();
            Pool<List<T>>.Free(list);
        }
    }

    public static class XHashSetPool
    {
        public static HashSet<T> ToHashSetPooled<T>(this IEnumerable<T> source)
        {
            var hashSet = HashSetPool<T>.New();
            hashSet.UnionWith(source);
            return hashSet;
        }

        /// <summary>
        /// Free is an ordinary static method in this stub, unlike Ludiq's extension on HashSet.
        /// </summary>
        public static void Free<T>(HashSet<T> hashSet)
        {
            hashSet.Clear();
            Pool<HashSet<T>>.Free(hashSet);
        }
    }

    public static class XStackPool
    {
        public static void Free<T>(this Stack<T> stack)
        {
            stack.Clear();
            Pool<Stack<T>>.Free(stack);
        }
    }
}
