// Stand-in for the Unity engine (UnityEngine): a plain replacement so the plug-in can run outside Unity; not the engine.
// The data the engine messages carry, as plain types: no physics, animation or rendering.
namespace UnityEngine
{
    public class Collision
    {
    }

    public class Collision2D
    {
    }

    public class ControllerColliderHit
    {
    }

    public sealed class AnimationEvent
    {
    }

    public class Collider : Component
    {
    }

    public class Collider2D : Component
    {
    }

    public class Joint2D : Component
    {
    }

    public struct Vector2
    {
        public float x;

        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
    }

    public class Texture2D : Object
    {
    }

    public enum TextAnchor
    {
    }
}
