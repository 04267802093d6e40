/*
 * A persistent singleton that turns application-wide Unity callbacks into global EventBus hooks
 * with no target. Focus and pause each map to two hooks, one per state. Require reads the
 * singleton instance so that whatever its getter does runs before handlers depend on it.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [SingletonAttribute(Name = "Application Event Proxy", Automatic = true, Persistent = true)]
    [AddComponentMenu("")]
    [Extract(false)]
    [DisableAnnotationAttribute]
    public sealed class ApplicationEventProxy : EventProxy, ISingleton
    {
        void OnGUI()
        {
            EventBus.Invoke(UnityEvents.OnGUI);
        }

        void OnApplicationFocus(bool focus)
        {
            // A false value goes to the lost-focus hook, so listeners never have to read the flag
            // themselves.
            if (focus)
            {
                EventBus.Invoke(UnityEvents.OnApplicationFocus);
            }
            else
            {
                EventBus.Invoke(UnityEvents.OnApplicationLostFocus);
            }
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                EventBus.Invoke(UnityEvents.OnApplicationPause);
            }
            else
            {
                EventBus.Invoke(UnityEvents.OnApplicationResume);
            }
        }

        void OnApplicationQuit()
        {
            EventBus.Invoke(UnityEvents.OnApplicationQuit);
        }

        public static void Require()
        {
            // The value is discarded; only the effect of reading the instance matters.
            var _ = Singleton<ApplicationEventProxy>.instance;
        }
    }
}
