/*
 * Republishes Unity's OnMouse callbacks on EventBus, one hook per callback, each targeted at this
 * GameObject and carrying no arguments, so handlers receive the empty placeholder argument.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
    public sealed class MouseEventProxy : EventProxy
    {
        public void OnMouseDown()
        {
            EventBus.Invoke(UnityEvents.OnMouseDown, gameObject);
        }

        public void OnMouseDrag()
        {
            EventBus.Invoke(UnityEvents.OnMouseDrag, gameObject);
        }

        public void OnMouseEnter()
        {
            EventBus.Invoke(UnityEvents.OnMouseEnter, gameObject);
        }

        public void OnMouseExit()
        {
            EventBus.Invoke(UnityEvents.OnMouseExit, gameObject);
        }

        public void OnMouseOver()
        {
            EventBus.Invoke(UnityEvents.OnMouseOver, gameObject);
        }

        public void OnMouseUp()
        {
            EventBus.Invoke(UnityEvents.OnMouseUp, gameObject);
        }

        /// <summary>
        /// Unlike OnMouseUp, Unity calls this only when the release happens over the same collider
        /// that was pressed.
        /// </summary>
        public void OnMouseUpAsButton()
        {
            EventBus.Invoke(UnityEvents.OnMouseUpAsButton, gameObject);
        }
    }
}
