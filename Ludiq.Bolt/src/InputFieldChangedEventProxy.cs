/*
 * On Start, forwards every text change of an InputField on the same GameObject to EventBus, with
 * the new string.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class InputFieldChangedEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.InputField>()?.onValueChanged?.AddListener((string value) => EventBus.Invoke(UnityEvents.OnInputFieldValueChanged, gameObject, value));
        }
    }
}
