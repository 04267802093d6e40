/*
 * Holds one static hook ID per engine message. Each ID is built from this class's type and its
 * field's own name through nameof, so the name inside an ID always matches the field that holds
 * it. The fields are static readonly and created once, in declaration order, when the type is
 * initialised. By the class comment, a new EventHookID built elsewhere with the same type and name
 * would be a separate instance and would not match the one held here. Sharing these fields is what
 * lets a raised hook and its listeners meet.
 */
namespace Ludiq.Bolt
{
    /// <summary>
    /// The hooks raised for engine messages. Each is made once, since hooks match on the
    /// EventHookID instance.
    /// </summary>
    public static class UnityEvents
    {
        /// <summary>
        /// Every ID passes typeof(UnityEvents) as its first argument, so all these hooks share one
        /// owning type and differ only by name. Renaming a field renames its hook string too, while
        /// the field remains the one shared instance.
        /// </summary>
        public static readonly EventHookID AnimationEvent = new EventHookID(typeof(UnityEvents), nameof(AnimationEvent));
        public static readonly EventHookID FixedUpdate = new EventHookID(typeof(UnityEvents), nameof(FixedUpdate));
        public static readonly EventHookID LateUpdate = new EventHookID(typeof(UnityEvents), nameof(LateUpdate));
        public static readonly EventHookID OnAnimatorIK = new EventHookID(typeof(UnityEvents), nameof(OnAnimatorIK));
        public static readonly EventHookID OnAnimatorMove = new EventHookID(typeof(UnityEvents), nameof(OnAnimatorMove));
        /// <summary>
        /// OnApplicationFocus and OnApplicationLostFocus are two separate IDs rather than one hook
        /// with a flag, so a listener on one is not matched by the other.
        /// </summary>
        public static readonly EventHookID OnApplicationFocus = new EventHookID(typeof(UnityEvents), nameof(OnApplicationFocus));
        public static readonly EventHookID OnApplicationLostFocus = new EventHookID(typeof(UnityEvents), nameof(OnApplicationLostFocus));
        /// <summary>
        /// Pause and resume are likewise split into OnApplicationPause and OnApplicationResume,
        /// which are distinct instances with distinct names.
        /// </summary>
        public static readonly EventHookID OnApplicationPause = new EventHookID(typeof(UnityEvents), nameof(OnApplicationPause));
        public static readonly EventHookID OnApplicationQuit = new EventHookID(typeof(UnityEvents), nameof(OnApplicationQuit));
        public static readonly EventHookID OnApplicationResume = new EventHookID(typeof(UnityEvents), nameof(OnApplicationResume));
        public static readonly EventHookID OnBecameInvisible = new EventHookID(typeof(UnityEvents), nameof(OnBecameInvisible));
        public static readonly EventHookID OnBecameVisible = new EventHookID(typeof(UnityEvents), nameof(OnBecameVisible));
        /// <summary>
        /// The drag, drop, pointer, scroll, select, submit and cancel IDs each stand alone. None is
        /// derived from another, so each new message needs its own field in the same form.
        /// </summary>
        public static readonly EventHookID OnBeginDrag = new EventHookID(typeof(UnityEvents), nameof(OnBeginDrag));
        /// <summary>
        /// OnButtonClick and the value-changed IDs for dropdown, input field, scroll rect,
        /// scrollbar, slider and toggle are built exactly like the message IDs, from this type and
        /// their field name.
        /// </summary>
        public static readonly EventHookID OnButtonClick = new EventHookID(typeof(UnityEvents), nameof(OnButtonClick));
        public static readonly EventHookID OnCancel = new EventHookID(typeof(UnityEvents), nameof(OnCancel));
        /// <summary>
        /// Each 3D physics ID has a separate 2D twin, such as OnCollisionEnter and
        /// OnCollisionEnter2D. Since they are different instances, a listener on one does not
        /// receive the other.
        /// </summary>
        public static readonly EventHookID OnCollisionEnter = new EventHookID(typeof(UnityEvents), nameof(OnCollisionEnter));
        public static readonly EventHookID OnCollisionEnter2D = new EventHookID(typeof(UnityEvents), nameof(OnCollisionEnter2D));
        public static readonly EventHookID OnCollisionExit = new EventHookID(typeof(UnityEvents), nameof(OnCollisionExit));
        public static readonly EventHookID OnCollisionExit2D = new EventHookID(typeof(UnityEvents), nameof(OnCollisionExit2D));
        public static readonly EventHookID OnCollisionStay = new EventHookID(typeof(UnityEvents), nameof(OnCollisionStay));
        public static readonly EventHookID OnCollisionStay2D = new EventHookID(typeof(UnityEvents), nameof(OnCollisionStay2D));
        public static readonly EventHookID OnControllerColliderHit = new EventHookID(typeof(UnityEvents), nameof(OnControllerColliderHit));
        public static readonly EventHookID OnDeselect = new EventHookID(typeof(UnityEvents), nameof(OnDeselect));
        /// <summary>
        /// Field order affects only the order in which the static initialiser creates the IDs,
        /// never which hook matches which listener.
        /// </summary>
        public static readonly EventHookID OnDestroy = new EventHookID(typeof(UnityEvents), nameof(OnDestroy));
        public static readonly EventHookID OnDisable = new EventHookID(typeof(UnityEvents), nameof(OnDisable));
        public static readonly EventHookID OnDrag = new EventHookID(typeof(UnityEvents), nameof(OnDrag));
        public static readonly EventHookID OnDrawGizmos = new EventHookID(typeof(UnityEvents), nameof(OnDrawGizmos));
        public static readonly EventHookID OnDrawGizmosSelected = new EventHookID(typeof(UnityEvents), nameof(OnDrawGizmosSelected));
        public static readonly EventHookID OnDrop = new EventHookID(typeof(UnityEvents), nameof(OnDrop));
        public static readonly EventHookID OnDropdownValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnDropdownValueChanged));
        public static readonly EventHookID OnEnable = new EventHookID(typeof(UnityEvents), nameof(OnEnable));
        public static readonly EventHookID OnEndDrag = new EventHookID(typeof(UnityEvents), nameof(OnEndDrag));
        public static readonly EventHookID OnGUI = new EventHookID(typeof(UnityEvents), nameof(OnGUI));
        public static readonly EventHookID OnInputFieldValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnInputFieldValueChanged));
        /// <summary>
        /// OnInputFieldEndEdit follows OnInputFieldValueChanged rather than preceding it
        /// alphabetically; as with every field here, that position changes only creation order.
        /// </summary>
        public static readonly EventHookID OnInputFieldEndEdit = new EventHookID(typeof(UnityEvents), nameof(OnInputFieldEndEdit));
        public static readonly EventHookID OnJointBreak = new EventHookID(typeof(UnityEvents), nameof(OnJointBreak));
        public static readonly EventHookID OnJointBreak2D = new EventHookID(typeof(UnityEvents), nameof(OnJointBreak2D));
        public static readonly EventHookID OnMouseDown = new EventHookID(typeof(UnityEvents), nameof(OnMouseDown));
        public static readonly EventHookID OnMouseDrag = new EventHookID(typeof(UnityEvents), nameof(OnMouseDrag));
        public static readonly EventHookID OnMouseEnter = new EventHookID(typeof(UnityEvents), nameof(OnMouseEnter));
        public static readonly EventHookID OnMouseExit = new EventHookID(typeof(UnityEvents), nameof(OnMouseExit));
        public static readonly EventHookID OnMouseOver = new EventHookID(typeof(UnityEvents), nameof(OnMouseOver));
        public static readonly EventHookID OnMouseUp = new EventHookID(typeof(UnityEvents), nameof(OnMouseUp));
        public static readonly EventHookID OnMouseUpAsButton = new EventHookID(typeof(UnityEvents), nameof(OnMouseUpAsButton));
        public static readonly EventHookID OnMove = new EventHookID(typeof(UnityEvents), nameof(OnMove));
        public static readonly EventHookID OnParticleCollision = new EventHookID(typeof(UnityEvents), nameof(OnParticleCollision));
        public static readonly EventHookID OnParticleTrigger = new EventHookID(typeof(UnityEvents), nameof(OnParticleTrigger));
        public static readonly EventHookID OnPointerClick = new EventHookID(typeof(UnityEvents), nameof(OnPointerClick));
        public static readonly EventHookID OnPointerDown = new EventHookID(typeof(UnityEvents), nameof(OnPointerDown));
        public static readonly EventHookID OnPointerEnter = new EventHookID(typeof(UnityEvents), nameof(OnPointerEnter));
        public static readonly EventHookID OnPointerExit = new EventHookID(typeof(UnityEvents), nameof(OnPointerExit));
        public static readonly EventHookID OnPointerUp = new EventHookID(typeof(UnityEvents), nameof(OnPointerUp));
        public static readonly EventHookID OnScroll = new EventHookID(typeof(UnityEvents), nameof(OnScroll));
        public static readonly EventHookID OnScrollRectValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnScrollRectValueChanged));
        public static readonly EventHookID OnScrollbarValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnScrollbarValueChanged));
        public static readonly EventHookID OnSelect = new EventHookID(typeof(UnityEvents), nameof(OnSelect));
        public static readonly EventHookID OnSliderValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnSliderValueChanged));
        public static readonly EventHookID OnSubmit = new EventHookID(typeof(UnityEvents), nameof(OnSubmit));
        public static readonly EventHookID OnToggleValueChanged = new EventHookID(typeof(UnityEvents), nameof(OnToggleValueChanged));
        public static readonly EventHookID OnTransformChildrenChanged = new EventHookID(typeof(UnityEvents), nameof(OnTransformChildrenChanged));
        public static readonly EventHookID OnTransformParentChanged = new EventHookID(typeof(UnityEvents), nameof(OnTransformParentChanged));
        /// <summary>
        /// Trigger IDs follow the same 3D and 2D split as the collision IDs, giving six separate
        /// instances for enter, exit and stay.
        /// </summary>
        public static readonly EventHookID OnTriggerEnter = new EventHookID(typeof(UnityEvents), nameof(OnTriggerEnter));
        public static readonly EventHookID OnTriggerEnter2D = new EventHookID(typeof(UnityEvents), nameof(OnTriggerEnter2D));
        public static readonly EventHookID OnTriggerExit = new EventHookID(typeof(UnityEvents), nameof(OnTriggerExit));
        public static readonly EventHookID OnTriggerExit2D = new EventHookID(typeof(UnityEvents), nameof(OnTriggerExit2D));
        public static readonly EventHookID OnTriggerStay = new EventHookID(typeof(UnityEvents), nameof(OnTriggerStay));
        public static readonly EventHookID OnTriggerStay2D = new EventHookID(typeof(UnityEvents), nameof(OnTriggerStay2D));
        /// <summary>
        /// Start, Update, FixedUpdate and LateUpdate are plain IDs like the rest; nothing in this
        /// class orders them relative to one another at run time.
        /// </summary>
        public static readonly EventHookID Start = new EventHookID(typeof(UnityEvents), nameof(Start));
        /// <summary>
        /// A single UnityEvent ID, built the same way; this class defines no per-event variants of
        /// it.
        /// </summary>
        public static readonly EventHookID UnityEvent = new EventHookID(typeof(UnityEvents), nameof(UnityEvent));
        /// <summary>
        /// New IDs can go anywhere in the list, provided each one uses nameof of its own field, so
        /// that its name cannot drift from the field.
        /// </summary>
        public static readonly EventHookID Update = new EventHookID(typeof(UnityEvents), nameof(Update));
    }
}
