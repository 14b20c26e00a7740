// The engine stand-in (UnityEngine): colliders. They keep their shape and give world bounds from the transform;
// a ray hits a collider's bounds (see Physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The world-space box around the collider (a point at the transform for a shapeless collider).
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, 0f, out hitInfo, maxDistance); }

        // The ray against the bounds grown by the radius (slab test): the entry point, the face's normal, the distance.
        internal bool Raycast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Bounds b = bounds;
            b.extents += new Vector3(radius, radius, radius);
            if (b.Contains(ray.origin))
            {
                // A sphere that already overlaps the collider at its start touches it at distance 0 (point unknown).
                if (radius <= 0f) return false;
                hitInfo.normal = -ray.direction;
                hitInfo.collider = this;
                return true;
            }
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < b.min[i] || o > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0)
                return false;
            Vector3 normal = Vector3.zero;
            normal[axis] = ray.direction[axis] > 0f ? -1f : 1f;
            hitInfo.distance = near;
            hitInfo.point = ray.GetPoint(near) - normal * radius;
            hitInfo.normal = normal;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Bounds.FromLocalBox(transform, center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // The axis the capsule runs along: 0 = x, 1 = y, 2 = z.
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds()
        {
            Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
            size[direction] = Mathf.Max(height, radius * 2f);
            return Bounds.FromLocalBox(transform, center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null) return base.WorldBounds();
            Bounds mb = sharedMesh.bounds;
            return Bounds.FromLocalBox(transform, mb.center, mb.size);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        // The engine's older name of offset.
        public Vector2 center { get { return offset; } set { offset = value; } }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }
}
