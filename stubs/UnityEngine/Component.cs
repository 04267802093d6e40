// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// A destroyed component leaves its game object.
        /// </summary>
        internal override void Detach() => gameObject?.RemoveComponent(this);
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield; the stand-in has no scheduler to resume it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            routine.MoveNext();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || routine.stopped)
            {
                return;
            }

            routine.stopped = true;
            (routine.routine as IDisposable)?.Dispose();
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;

        internal bool stopped;

        internal Coroutine(IEnumerator routine) => this.routine = routine;
    }
}
