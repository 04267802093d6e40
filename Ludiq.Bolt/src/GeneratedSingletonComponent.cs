/*
 * Base for generated components with a single global instance, which BoltSingletonContainer
 * resolves on each Instance read.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    public abstract class GeneratedSingletonComponent<T> : GeneratedComponent, IGeneratedSingletonComponent where T : class, IGeneratedComponent
    {
        protected GeneratedSingletonComponent(BoltComponent shell) : base(shell)
        {
        }

        public static T Instance => BoltSingletonContainer.GetInstance<T>();
    }
}
