// Stand-in for the Unity engine (UnityEngine.UI): a plain replacement so the plug-in can run outside Unity; not the engine.
// The controls are components with their events only; the host raises the events with Invoke.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
    }

    public class Scrollbar : MonoBehaviour
    {
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
    }

    public class Dropdown : MonoBehaviour
    {
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
    }

    public class InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }

    public class ScrollRect : MonoBehaviour
    {
        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();
    }
}
