// The engine stand-in (UnityEngine): a rigid body. Its state is kept and forces change its velocity;
// no physics world moves it.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                if (value) constraints |= RigidbodyConstraints.FreezeRotation;
                else constraints &= ~RigidbodyConstraints.FreezeRotation;
            }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Velocity changes at once in this stub, while Unity gathers forces and applies them in
        /// the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            Vector3 dv;
            switch (mode)
            {
                case ForceMode.Force: dv = force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: dv = force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: dv = force / m; break;
                default: dv = force; break;
            }
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
            velocity += dv;
        }

        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

        /// <summary>
        /// Moves the transform at once in this stub, while Unity carries the move out during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }
}
