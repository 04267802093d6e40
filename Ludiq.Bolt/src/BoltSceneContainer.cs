/*
 * Scene-scoped singleton (automatic, not persistent) that holds one hosted component per Bolt
 * class or generated component type for its scene. Awake and OnDestroy register and unregister the
 * object with SceneSingleton, and GetInstance returns the existing component for a type or adds
 * one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ludiq.Bolt
{
    [Singleton(Name = "Bolt Scene Container", Automatic = true, Persistent = false)]
    [DisableAnnotation]
    [Extract(false)]
    [AddComponentMenu("")]
    public sealed class BoltSceneContainer : MonoBehaviour, ISingleton
    {
        /// <summary>
        /// Resolves the container for a given scene through SceneSingleton; InstantiatedIn checks
        /// for one without resolving it.
        /// </summary>
        internal static BoltSceneContainer Instance(Scene scene)
        {
            return SceneSingleton<BoltSceneContainer>.InstanceIn(scene);
        }

        internal static bool InstantiatedIn(Scene scene)
        {
            return SceneSingleton<BoltSceneContainer>.InstantiatedIn(scene);
        }

        private void Awake()
        {
            SceneSingleton<BoltSceneContainer>.Awake(this);
        }

        private void OnDestroy()
        {
            SceneSingleton<BoltSceneContainer>.OnDestroy(this);
        }

        public BoltComponent GetInstance(BoltClass @class)
        {
            // Get-or-add: a second call for the same class returns the component added by the
            // first, so each container holds at most one added per class.
            var instance = this.GetHybridComponent(@class);

            if (instance == null)
            {
                instance = this.AddHybridComponent(@class);
            }

            return instance.CastTo<BoltComponent>();
        }

        public T GetInstance<T>() where T : class, IGeneratedComponent
        {
            var instance = this.GetGeneratedComponent<T>();

            if (instance == null)
            {
                instance = this.AddGeneratedComponent<T>();
            }

            return instance;
        }

        /// <summary>
        /// Static helpers resolve the scene's container first, then do the same get-or-add on it.
        /// </summary>
        public static BoltComponent GetInstance(Scene scene, BoltClass @class)
        {
            return Instance(scene).GetInstance(@class);
        }

        public static T GetInstance<T>(Scene scene) where T : class, IGeneratedComponent
        {
            return Instance(scene).GetInstance<T>();
        }
    }
}
