/*
 * On Start, forwards each value change of a Dropdown on the same GameObject to EventBus, with the
 * new option index.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class DropdownChangedEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.Dropdown>()?.onValueChanged?.AddListener((int value) => EventBus.Invoke(UnityEvents.OnDropdownValueChanged, gameObject, value));
        }
    }
}
