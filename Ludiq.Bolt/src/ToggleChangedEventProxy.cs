/*
 * Forwards this object's UI Toggle value changes to the event bus, passing the new boolean.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ludiq.Bolt
{
    [AddComponentMenu("")]
    public sealed class ToggleChangedEventProxy : EventProxy
    {
        public void Start()
        {
            // With no Toggle on the object, nothing is subscribed.
            GetComponent<Toggle>()?.onValueChanged?.AddListener(value =>
            {
                EventBus.Invoke(UnityEvents.OnToggleValueChanged, gameObject, value);
            });
        }
    }
}
