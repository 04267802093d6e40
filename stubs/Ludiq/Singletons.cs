// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ludiq
{
    /// <summary>
    /// The one component of type T. Reading <see cref="instance"/> returns the registered one, or, for a type
    /// marked [Singleton(Automatic = true)], makes it on a new game object named after the attribute.
    /// The component calls <see cref="Awake"/> / <see cref="OnDestroy"/> from its own messages.
    /// [Singleton(Persistent)] has no effect: the stand-in loads no scenes.
    /// </summary>
    public static class Singleton<T> where T : MonoBehaviour, ISingleton
    {
        private static readonly object key = new object();

        public static bool instantiated => SingletonRegistry<T>.Has(key);

        public static T instance => SingletonRegistry<T>.Get(key, null);

        public static void Awake(T instance) => SingletonRegistry<T>.Register(key, instance);

        public static void OnDestroy(T instance) => SingletonRegistry<T>.Unregister(instance);
    }

    /// <summary>
    /// The one component of type T per scene: the per-scene counterpart of <see cref="Singleton{T}"/>.
    /// </summary>
    public static class SceneSingleton<T> where T : MonoBehaviour, ISingleton
    {
        public static bool InstantiatedIn(Scene scene) => SingletonRegistry<T>.Has(scene);

        public static T InstanceIn(Scene scene) => SingletonRegistry<T>.Get(scene, scene);

        public static void Awake(T instance)
        {
            Ensure.That(nameof(instance)).IsNotNull(instance);

            SingletonRegistry<T>.Register(instance.gameObject.scene, instance);
        }

        public static void OnDestroy(T instance) => SingletonRegistry<T>.Unregister(instance);
    }

    /// <summary>
    /// The registered components of type T, by key (one global key, or a scene). A destroyed component counts
    /// as absent.
    /// </summary>
    internal static class SingletonRegistry<T> where T : MonoBehaviour
    {
        private static readonly Dictionary<object, T> registered = new Dictionary<object, T>();

        public static bool Has(object key)
        {
            lock (registered)
            {
                return registered.TryGetValue(key, out var instance) && instance != null;
            }
        }

        /// <summary>
        /// The registered component, else a new one when T is marked Automatic, else throws. The new game object
        /// is moved to the scene before the component is added, so that Awake registers it in that scene; a
        /// component whose Awake does not register itself is registered here.
        /// </summary>
        public static T Get(object key, Scene? scene)
        {
            lock (registered)
            {
                if (!Has(key))
                {
                    var attribute = typeof(T).GetCustomAttribute<SingletonAttribute>();

                    if (attribute == null || !attribute.Automatic)
                    {
                        throw new InvalidOperationException($"There is no instance of the singleton '{typeof(T)}', and it is not created automatically.");
                    }

                    var gameObject = new GameObject(attribute.Name ?? typeof(T).Name);

                    if (scene.HasValue)
                    {
                        SceneManager.MoveGameObjectToScene(gameObject, scene.Value);
                    }

                    var component = gameObject.AddComponent<T>();

                    if (!Has(key))
                    {
                        registered[key] = component;
                    }
                }

                return registered[key];
            }
        }

        public static void Register(object key, T instance)
        {
            Ensure.That(nameof(instance)).IsNotNull(instance);

            lock (registered)
            {
                registered[key] = instance;
            }
        }

        public static void Unregister(T instance)
        {
            lock (registered)
            {
                foreach (var key in registered.Where(entry => ReferenceEquals(entry.Value, instance)).Select(entry => entry.Key).ToList())
                {
                    registered.Remove(key);
                }
            }
        }
    }
}
