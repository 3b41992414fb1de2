// Plain stand-in for Unity's 2D physics components: they hold their settings; nothing is simulated (contacts arrive from the host).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Static = 2
    }

    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;

        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                    velocity = Vector2.zero;
            }
        }

        public Vector2 velocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    // The contact a collision message carries (the code reads nothing of it).
    public class Collision2D
    {
    }
}
