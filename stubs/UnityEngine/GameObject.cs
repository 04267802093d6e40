// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the components in a list with the transform first, and makes a new object in the
    /// active scene. AddComponent sends Awake and then OnEnable unless Awake destroyed the
    /// component. The lookups walk this list, then the children or the parent chain; destroying
    /// goes children first, then components.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Components in add order; the transform is the first, as in the engine.
        /// </summary>
        private readonly List<Component> components = new List<Component>();

        private readonly Transform ownTransform;

        private Scene ownScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            ownScene = SceneManager.GetActiveScene();
            ownTransform = new Transform();
            Attach(ownTransform);
        }

        public Transform transform => ownTransform;

        /// <summary>
        /// A child lives in the scene of its root.
        /// </summary>
        public Scene scene
        {
            get
            {
                var parent = ownTransform.parent;
                return parent is not null ? parent.gameObject.scene : ownScene;
            }
        }

        internal void MoveToScene(Scene scene) => ownScene = scene;

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal void RemoveComponent(Component component) => components.Remove(component);

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            EngineMessages.Send(component, "Awake");

            if (!component.destroyed)
            {
                EngineMessages.Send(component, "OnEnable");
            }

            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }

            return default;
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            AddComponents(results);
        }

        public T[] GetComponents<T>()
        {
            var results = new List<T>();
            AddComponents(results);
            return results.ToArray();
        }

        private void AddComponents<T>(List<T> results)
        {
            foreach (var component in components)
            {
                if (component is T match)
                {
                    results.Add(match);
                }
            }
        }

        /// <summary>
        /// The stand-in has no active state: includeInactive is accepted and ignored.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var results = new List<T>();
            GetComponentsInChildren(includeInactive, results);
            return results.Count > 0 ? results[0] : default;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            AddComponentsInChildren(results);
        }

        private void AddComponentsInChildren<T>(List<T> results)
        {
            AddComponents(results);

            foreach (var child in ownTransform.children)
            {
                child.gameObject.AddComponentsInChildren(results);
            }
        }

        /// <summary>
        /// As in the children lookups, includeInactive is accepted and ignored.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var current = ownTransform; current is not null; current = current.parent)
            {
                var component = current.gameObject.GetComponent<T>();

                if (component != null)
                {
                    return component;
                }
            }

            return default;
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();

            for (var current = ownTransform; current is not null; current = current.parent)
            {
                current.gameObject.AddComponents(results);
            }
        }

        /// <summary>
        /// Calls the message on each component: with the value if the method takes one parameter, without if it takes none.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no component has is skipped silently here, whereas Unity's SendMessage,
            // with its default RequireReceiver option, logs an error.
            foreach (var component in components.ToArray())
            {
                if (!component.destroyed)
                {
                    EngineMessages.Send(component, methodName, value);
                }
            }
        }

        /// <summary>
        /// Children first, then each of the components.
        /// </summary>
        internal override void SendDestroyMessages()
        {
            foreach (var child in ownTransform.children.ToArray())
            {
                Destroy(child.gameObject);
            }

            foreach (var component in components.ToArray())
            {
                Destroy(component);
            }
        }

        internal override void Detach()
        {
            ownTransform.SetParent(null);

            foreach (var component in components)
            {
                component.destroyed = true;
            }

            components.Clear();
        }
    }
}
