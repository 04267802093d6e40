// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Creates the object through its parameterless constructor, even a private one, then sends it OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineMessages.Send(instance, "OnEnable");
            return instance;
        }
    }
}
