/*
 * Base for generated components with one instance per scene; the static Instance looks up T in the
 * given scene through BoltSceneContainer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ludiq.Bolt
{
    public abstract class GeneratedSceneComponent<T> : GeneratedComponent, IGeneratedSceneComponent where T : class, IGeneratedComponent
    {
        protected GeneratedSceneComponent(BoltComponent shell) : base(shell)
        {
        }

        public static T Instance(Scene scene)
        {
            return BoltSceneContainer.GetInstance<T>(scene);
        }
    }
}
