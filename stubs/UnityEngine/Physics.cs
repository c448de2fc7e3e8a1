// Stand-in for Unity's physics: boxes, not a physics engine. Bodies fall and move by their velocity,
// are pushed out of the solid boxes they overlap, and hear OnCollision and OnTrigger messages; rays
// and sphere casts find the nearest solid box.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public float mass = 1f;

        public bool useGravity = true;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Acceleration adds force times Time.deltaTime to the velocity at once and ignores
            // mass, while Unity accumulates a force and applies it during its next physics step.
            velocity += mode == ForceMode.Impulse ? force / mass : force * Time.deltaTime;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public bool isTrigger;
    }

    /// <summary>A box in the object's local space, placed by its world position; rotation is ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;

        public Vector3 size = Vector3.one;

        internal void Bounds(float grow, out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 middle = transform.position + Vector3.Scale(scale, center);
            Vector3 half = Vector3.Scale(scale, size) * 0.5f;
            for (int axis = 0; axis < 3; axis++)
            {
                half[axis] = Mathf.Abs(half[axis]) + grow;
            }
            min = middle - half;
            max = middle + half;
        }
    }

    /// <summary>Takes no part in the boxes' physics; the scripts only turn it off and on.</summary>
    public class CharacterController : Collider
    {
    }

    public struct ContactPoint
    {
        /// <summary>
        /// Only the normal is filled in, while Unity's ContactPoint also gives the point, both
        /// colliders and the separation.
        /// </summary>
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        /// <summary>
        /// Only the collider and contacts are set, while Unity's Collision also gives
        /// relativeVelocity, rigidbody and transform.
        /// </summary>
        public Collider collider { get; internal set; }

        public GameObject gameObject => collider.gameObject;

        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }

        public Vector3 normal { get; internal set; }

        public Collider collider { get; internal set; }

        public float distance { get; internal set; }

        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        const float Gravity = -9.81f;

        // Pairs of solid boxes touching since the last step, with the normal toward the first.
        static Dictionary<(BoxCollider, BoxCollider), Vector3> touching = new Dictionary<(BoxCollider, BoxCollider), Vector3>();

        static HashSet<(BoxCollider, BoxCollider)> triggering = new HashSet<(BoxCollider, BoxCollider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Cast(origin, 0f, direction, out _, distance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Cast(origin, 0f, direction, out hitInfo, distance);

        /// <summary>
        /// The radius grows each box by the same amount on every axis, so near edges and corners
        /// the sweep behaves like a cube rather than Unity's sphere.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance) => Cast(origin, radius, direction, out hitInfo, distance);

        /// <summary>
        /// The nearest solid box, grown by the radius, that the ray enters within the distance; a box
        /// that holds the origin inside it is skipped, one whose surface holds it is hit there. The
        /// point lies on the box itself.
        /// </summary>
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (BoxCollider box in Colliders())
            {
                // Trigger boxes are never hit by casts here, while Unity's casts hit trigger
                // colliders by default unless Physics.queriesHitTriggers is turned off.
                if (box.isTrigger)
                {
                    continue;
                }
                box.Bounds(radius, out Vector3 min, out Vector3 max);
                float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
                int face = -1;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    inside &= origin[axis] > min[axis] && origin[axis] < max[axis];
                    if (Mathf.Abs(dir[axis]) < 1E-09f)
                    {
                        if (origin[axis] < min[axis] || origin[axis] > max[axis])
                        {
                            leave = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / dir[axis], t2 = (max[axis] - origin[axis]) / dir[axis];
                    if (System.Math.Min(t1, t2) > enter)
                    {
                        enter = System.Math.Min(t1, t2);
                        face = axis;
                    }
                    leave = System.Math.Min(leave, System.Math.Max(t1, t2));
                }
                if (inside || face < 0 || enter > leave || enter < 0f || enter > distance || (found && enter >= hitInfo.distance))
                {
                    continue;
                }
                Vector3 normal = Vector3.zero;
                normal[face] = dir[face] > 0f ? -1f : 1f;
                hitInfo = new RaycastHit { point = origin + dir * enter - normal * radius, normal = normal, collider = box, distance = enter };
                found = true;
            }
            return found;
        }

        internal static void Reset()
        {
            touching.Clear();
            triggering.Clear();
        }

        static List<BoxCollider> Colliders()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.active)
                {
                    foreach (Component c in g.components)
                    {
                        if (c is BoxCollider box && box.enabled)
                        {
                            boxes.Add(box);
                        }
                    }
                }
            }
            return boxes;
        }

        /// <summary>The body that a collider belongs to: its own object's, or its nearest parent's.</summary>
        static Rigidbody BodyOf(Collider collider)
        {
            for (Transform t = collider.transform; t != null; t = t.parent)
            {
                Rigidbody body = t.gameObject.rigidbody;
                if (body)
                {
                    return body;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves each body by gravity and its velocity, pushes it out of the solid boxes it overlaps
        /// along the axis of least overlap, then sends the collision and trigger messages.
        /// </summary>
        internal static void Step(float dt)
        {
            List<BoxCollider> boxes = Colliders();
            Dictionary<BoxCollider, Rigidbody> bodyOf = new Dictionary<BoxCollider, Rigidbody>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (BoxCollider box in boxes)
            {
                bodyOf[box] = BodyOf(box);
            }
            foreach (GameObject g in Engine.objects)
            {
                Rigidbody body = g.active ? g.rigidbody : null;
                if (body)
                {
                    bodies.Add(body);
                    if (body.useGravity)
                    {
                        body.velocity += new Vector3(0f, Gravity * dt, 0f);
                    }
                    body.transform.position += body.velocity * dt;
                }
            }
            Dictionary<(BoxCollider, BoxCollider), Vector3> now = new Dictionary<(BoxCollider, BoxCollider), Vector3>();
            foreach (Rigidbody body in bodies)
            {
                foreach (BoxCollider own in boxes)
                {
                    if (own.isTrigger || bodyOf[own] != body)
                    {
                        continue;
                    }
                    foreach (BoxCollider other in boxes)
                    {
                        if (other.isTrigger || bodyOf[other] == body || !Overlap(own, other, out int axis, out float depth, out float side))
                        {
                            continue;
                        }
                        Vector3 normal = Vector3.zero;
                        normal[axis] = side;
                        body.transform.position += normal * depth;
                        float into = Vector3.Dot(body.velocity, normal);
                        if (into < 0f)
                        {
                            // Only the part of the velocity going into the surface is removed,
                            // with no bounce or friction, while Unity's default physic material
                            // applies friction.
                            body.velocity -= normal * into;
                        }
                        if (!now.ContainsKey((other, own)))
                        {
                            now[(own, other)] = normal;
                        }
                    }
                }
            }
            HashSet<(BoxCollider, BoxCollider)> overlapping = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (BoxCollider trigger in boxes)
            {
                foreach (BoxCollider other in boxes)
                {
                    if (trigger.isTrigger && other != trigger && (bodyOf[trigger] || bodyOf[other]) && bodyOf[trigger] != bodyOf[other]
                        && !overlapping.Contains((other, trigger)) && Overlap(trigger, other, out _, out _, out _))
                    {
                        overlapping.Add((trigger, other));
                    }
                }
            }
            foreach ((BoxCollider a, BoxCollider b) in touching.Keys)
            {
                if (!now.ContainsKey((a, b)) && !now.ContainsKey((b, a)))
                {
                    Deliver(a, "OnCollisionExit", new Collision { collider = b, contacts = new ContactPoint[0] });
                    Deliver(b, "OnCollisionExit", new Collision { collider = a, contacts = new ContactPoint[0] });
                }
            }
            foreach (KeyValuePair<(BoxCollider, BoxCollider), Vector3> pair in now)
            {
                (BoxCollider a, BoxCollider b) = pair.Key;
                string message = touching.ContainsKey((a, b)) || touching.ContainsKey((b, a)) ? "OnCollisionStay" : "OnCollisionEnter";
                Deliver(a, message, new Collision { collider = b, contacts = new[] { new ContactPoint { normal = pair.Value } } });
                Deliver(b, message, new Collision { collider = a, contacts = new[] { new ContactPoint { normal = -pair.Value } } });
            }
            touching = now;
            foreach ((BoxCollider a, BoxCollider b) in triggering)
            {
                if (!overlapping.Contains((a, b)) && !overlapping.Contains((b, a)))
                {
                    Deliver(a, "OnTriggerExit", b);
                    Deliver(b, "OnTriggerExit", a);
                }
            }
            foreach ((BoxCollider a, BoxCollider b) in overlapping)
            {
                string message = triggering.Contains((a, b)) || triggering.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
                Deliver(a, message, b);
                Deliver(b, message, a);
            }
            triggering = overlapping;
        }

        /// <summary>
        /// Whether two boxes overlap; if so, the axis of least overlap, its depth, and the side (+1 or
        /// -1) on which the first box lies from the second.
        /// </summary>
        static bool Overlap(BoxCollider a, BoxCollider b, out int axis, out float depth, out float side)
        {
            a.Bounds(0f, out Vector3 aMin, out Vector3 aMax);
            b.Bounds(0f, out Vector3 bMin, out Vector3 bMax);
            axis = -1;
            depth = float.PositiveInfinity;
            side = 1f;
            for (int k = 0; k < 3; k++)
            {
                float overlap = System.Math.Min(aMax[k], bMax[k]) - System.Math.Max(aMin[k], bMin[k]);
                if (overlap <= 0f)
                {
                    return false;
                }
                if (overlap < depth)
                {
                    depth = overlap;
                    axis = k;
                    side = aMin[k] + aMax[k] >= bMin[k] + bMax[k] ? 1f : -1f;
                }
            }
            return true;
        }

        /// <summary>Sends a message to the scripts on the collider's object and on its body's object.</summary>
        static void Deliver(Collider collider, string message, object argument)
        {
            GameObject own = collider.gameObject;
            Rigidbody body = BodyOf(collider);
            foreach (GameObject g in body && body.gameObject != own ? new[] { own, body.gameObject } : new[] { own })
            {
                if (g.active && g.inScene)
                {
                    g.SendToScripts(message, argument);
                }
            }
        }
    }
}
