/*
 * Generated class whose shell is a BoltComponent. It exposes that component's transform, game
 * object and scene, and forwards component lookups to it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ludiq.Bolt
{
    public abstract class GeneratedComponent : GeneratedClass<BoltComponent>, IGeneratedComponent
    {
        protected GeneratedComponent(BoltComponent shell) : base(shell)
        {
        }

        public Component component => shell;

        public Transform transform => component.transform;

        public GameObject gameObject => component.gameObject;

        public Scene scene => gameObject.scene;

        public T GetComponent<T>()
        {
            return component.GetComponent<T>();
        }

        public T GetGeneratedComponent<T>() where T : class, IGeneratedComponent
        {
            // Goes through the generated-component extension, which matches on each
            // BoltComponent's generated object rather than the component.
            return component.GetGeneratedComponent<T>();
        }
    }
}
