// Stands in for the Unity engine's physics: axis-aligned box colliders, shape casts against them and a
// character controller that moves without sinking into them. Rotated shapes are swept as their bounding box.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class CharacterController : Component
    {
        // Kept between the controller and what it stands on, so touching never counts as overlapping.
        const float Skin = 0.001f;

        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;

        // Each axis moves on its own, so a blocked fall still lets the controller slide along the floor.
        public void Move(Vector3 motion)
        {
            Slide(new Vector3(0f, motion.y, 0f));
            Slide(new Vector3(motion.x, 0f, 0f));
            Slide(new Vector3(0f, 0f, motion.z));
        }

        void Slide(Vector3 motion)
        {
            float length = motion.magnitude;
            if (length == 0f)
            {
                return;
            }
            Vector3 direction = motion / length;
            if (Physics.Sweep(transform.position + center, new Vector3(radius, height / 2f, radius), direction, length + Skin, ~0, out RaycastHit hit))
            {
                length = Math.Max(0f, hit.distance - Skin);
            }
            transform.position += direction * length;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Sweep(origin, Vector3.zero, direction, maxDistance, layerMask, out hitInfo);

        // The sphere is swept as its bounding box, which reaches a little further only at box edges.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Sweep(origin, new Vector3(radius, radius, radius), direction, maxDistance, layerMask, out hitInfo);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 bounds = Vector3.zero;
            foreach (Vector3 axis in new[] { new Vector3(halfExtents.x, 0f, 0f), new Vector3(0f, halfExtents.y, 0f), new Vector3(0f, 0f, halfExtents.z) })
            {
                Vector3 turned = orientation * axis;
                bounds += new Vector3(Math.Abs(turned.x), Math.Abs(turned.y), Math.Abs(turned.z));
            }
            return Sweep(center, bounds, direction, maxDistance, layerMask, out hitInfo);
        }

        // Sweeps a box of the given half extents along direction: each collider grown by those extents is
        // hit by a ray from origin. A collider the box already overlaps at the start is passed over.
        internal static bool Sweep(Vector3 origin, Vector3 halfExtents, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 offset = origin - (box.transform.position + box.center);
                Vector3 extents = box.size / 2f + halfExtents;
                float near = 0f, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    bool within = Math.Abs(offset[i]) < extents[i];
                    inside &= within;
                    if (direction[i] == 0f)
                    {
                        far = within ? far : -1f;
                        continue;
                    }
                    float enter = (-extents[i] - offset[i]) / direction[i], exit = (extents[i] - offset[i]) / direction[i];
                    near = Math.Max(near, Math.Min(enter, exit));
                    far = Math.Min(far, Math.Max(enter, exit));
                }
                if (!inside && near <= far && (!found || near < hit.distance))
                {
                    hit = new RaycastHit { distance = near, transform = box.transform };
                    found = true;
                }
            }
            return found;
        }
    }
}
