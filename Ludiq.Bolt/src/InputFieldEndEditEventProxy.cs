/*
 * On Start, forwards the end of editing on an InputField on the same GameObject to EventBus, with
 * its final text.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class InputFieldEndEditEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.InputField>()?.onEndEdit?.AddListener((string value) => EventBus.Invoke(UnityEvents.OnInputFieldEndEdit, gameObject, value));
        }
    }
}
