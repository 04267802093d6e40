// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// True in the stand-in's player; settable so a host or a test can show edit-mode behaviour.
        /// </summary>
        public static bool isPlaying { get; set; } = true;
    }
}
