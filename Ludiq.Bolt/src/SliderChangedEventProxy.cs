/*
 * On Start, forwards each value change of a Slider on the same GameObject to EventBus, with the
 * new float.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class SliderChangedEventProxy : EventProxy
    {
        public void Start()
        {
            GetComponent<UnityEngine.UI.Slider>()?.onValueChanged?.AddListener((float value) => EventBus.Invoke(UnityEvents.OnSliderValueChanged, gameObject, value));
        }
    }
}
