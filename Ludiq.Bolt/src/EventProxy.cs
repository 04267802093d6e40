/*
 * Abstract base for the callback-forwarding components; the empty menu path hides it from Add
 * Component.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[AddComponentMenu("")]
	[Extract(false)]
	public abstract class EventProxy : MonoBehaviour
	{
		protected EventProxy() { }
	}
}
