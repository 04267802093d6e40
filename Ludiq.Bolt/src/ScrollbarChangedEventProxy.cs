/*
 * On Start, forwards each value change of a Scrollbar on the same GameObject to EventBus, with the
 * new float value.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ScrollbarChangedEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.Scrollbar>()?.onValueChanged?.AddListener((float value) => EventBus.Invoke(UnityEvents.OnScrollbarValueChanged, gameObject, value));
        }
    }
}
