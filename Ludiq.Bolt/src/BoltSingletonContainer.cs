/*
 * Global counterpart to the scene container: a persistent, automatic singleton whose static
 * GetInstance returns the component for a Bolt class or generated type, adding it on first
 * request.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [Singleton(Name = "Bolt Singleton Container", Automatic = true, Persistent = true)]
    [DisableAnnotation]
    [Extract(false)]
    [AddComponentMenu("")]
    public class BoltSingletonContainer : MonoBehaviour, ISingleton
    {
        internal static BoltSingletonContainer instance => Singleton<BoltSingletonContainer>.instance;

        internal static bool instantiated => Singleton<BoltSingletonContainer>.instantiated;

        private void Awake()
        {
            Singleton<BoltSingletonContainer>.Awake(this);
        }

        private void OnDestroy()
        {
            Singleton<BoltSingletonContainer>.OnDestroy(this);
        }

        public static BoltComponent GetInstance(BoltClass @class)
        {
            // Looks for an existing component on the singleton and adds one only when none is
            // found, so repeat calls share one instance per class.
            var instance = BoltSingletonContainer.instance.GetHybridComponent(@class);

            if (instance == null)
            {
                instance = BoltSingletonContainer.instance.AddHybridComponent(@class);
            }

            return instance.CastTo<BoltComponent>();
        }

        public static T GetInstance<T>() where T : class, IGeneratedComponent
        {
            var instance = BoltSingletonContainer.instance.GetGeneratedComponent<T>();

            if (instance == null)
            {
                instance = BoltSingletonContainer.instance.AddGeneratedComponent<T>();
            }

            return instance;
        }
    }
}
