/*
 * On Start, forwards each scroll position change of a ScrollRect on the same GameObject to
 * EventBus, with the normalized Vector2.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ScrollRectChangedEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.ScrollRect>()?.onValueChanged?.AddListener((Vector2 value) => EventBus.Invoke(UnityEvents.OnScrollRectValueChanged, gameObject, value));
        }
    }
}
