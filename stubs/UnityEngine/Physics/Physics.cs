// Stands in for Unity's 2-D and 3-D physics: colliders, bodies and joints hold their values; nothing simulates, so a ray hits nothing.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D[0]; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }
}
