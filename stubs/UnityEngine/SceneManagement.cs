// Stand-in for the Unity engine (UnityEngine.SceneManagement): a plain replacement so the plug-in can run outside Unity; not the engine.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal Scene(int handle, string name)
        {
            this.handle = handle;
            this.name = name;
        }

        public int handle { get; }

        public string name { get; }

        public bool Equals(Scene other) => handle == other.handle;

        public override bool Equals(object other) => other is Scene scene && Equals(scene);

        public override int GetHashCode() => handle;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;

        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        private static int lastHandle = 1;

        private static readonly Scene activeScene = new Scene(1, "Main");

        public static Scene GetActiveScene() => activeScene;

        public static Scene CreateScene(string sceneName) => new Scene(++lastHandle, sceneName);

        /// <summary>
        /// Its children follow, since a child lives in the scene of its root.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.MoveToScene(scene);
    }
}
