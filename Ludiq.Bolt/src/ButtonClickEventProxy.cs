/*
 * On Start, forwards each click of a Button on the same GameObject to EventBus; if there is no
 * Button, nothing subscribes.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class ButtonClickEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.Button>()?.onClick?.AddListener(() => EventBus.Invoke(UnityEvents.OnButtonClick, gameObject));
        }
    }
}
