// Stand-in for Unity's physics: plain car motion on wheel torques within each wheel's grip, axis-aligned box contacts and rays; not a physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// The position is ignored, so no torque or spin results, unlike Unity, where a force away
        /// from the centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(transform.lossyScale, size) / 2;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            min = c - s;
            max = c + s;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
        public float forwardSlip;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.35f;
        public float rpm;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1 };
        /// <summary>Rim speed beyond the road speed (m/s), and lateral demand beyond the sideways grip (a share of it).</summary>
        internal float forwardSlip, sidewaysSlip;

        /// <summary>
        /// True whenever the wheel is active, whether or not anything is under it, unlike Unity,
        /// which needs contact with the ground.
        /// </summary>
        public bool isGrounded { get { return gameObject.activeInHierarchy; } }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit { point = transform.position - transform.up * radius, forwardSlip = forwardSlip, sidewaysSlip = sidewaysSlip };
            return isGrounded;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
    }

    public static class Physics
    {
        const float Wheelbase = 2.5f;
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void Clear() { touching.Clear(); }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody rb in Engine.Components<Rigidbody>())
            {
                if (rb.constraints == RigidbodyConstraints.FreezeAll) continue;
                var wheels = new List<WheelCollider>();
                foreach (GameObject go in Engine.Subtree(rb.gameObject))
                {
                    var w = go.GetComponent<WheelCollider>();
                    if (w != null && go.activeInHierarchy) wheels.Add(w);
                }
                if (wheels.Count > 0) DriveCar(rb, wheels, dt);
                // Only wheeled motion and velocity move a body here. Gravity, useGravity,
                // centerOfMass and angular motion are ignored, unlike Unity.
                rb.transform.position += rb.velocity * dt;
            }
            Contacts();
        }

        /// <summary>
        /// Of each friction curve, only extremumValue and stiffness are used, as a flat grip limit.
        /// The slip points and asymptote that shape Unity's curve have no effect, and there is no
        /// suspension.
        /// </summary>
        static void DriveCar(Rigidbody rb, List<WheelCollider> wheels, float dt)
        {
            Transform t = rb.transform;
            float v = Vector3.Dot(rb.velocity, t.forward), drive = 0, brake = 0, steer = 0, yaw = 0, load = rb.mass * 9.81f / wheels.Count;
            int front = 0;
            foreach (WheelCollider w in wheels)
            {
                // A wheel driven past its grip spins up (the rim of a 20 kg wheel takes half its mass) and passes on only the grip.
                float force = w.motorTorque / w.radius, grip = load * w.forwardFriction.extremumValue * w.forwardFriction.stiffness;
                w.forwardSlip = Math.Max(0, w.forwardSlip + (Math.Abs(force) - grip) / 10 * dt);
                drive += w.forwardSlip > 0 ? Math.Sign(force) * grip : force;
                brake += w.brakeTorque / w.radius;
                if (t.InverseTransformPoint(w.transform.position).z > 0) { steer += w.steerAngle; front++; }
            }
            v += drive / rb.mass * dt;
            float stop = brake / rb.mass * dt;
            v = v > 0 ? Math.Max(0, v - stop) : Math.Min(0, v + stop);
            if (front > 0)
            {
                yaw = v * Mathf.Tan(steer / front * Mathf.Deg2Rad) / Wheelbase;
                t.rotation = Quaternion.Euler(0, yaw * Mathf.Rad2Deg * dt, 0) * t.rotation;
            }
            rb.velocity = t.forward * v;
            foreach (WheelCollider w in wheels)
            {
                float sideGrip = load * w.sidewaysFriction.extremumValue * w.sidewaysFriction.stiffness;
                w.sidewaysSlip = Math.Max(0, Math.Abs(v * yaw) * rb.mass / wheels.Count / sideGrip - 1);
                w.rpm = (v + Math.Sign(w.motorTorque) * w.forwardSlip) / (2 * Mathf.PI * w.radius) * 60;
            }
        }

        static void Contacts()
        {
            var boxes = new List<BoxCollider>();
            boxes.AddRange(Engine.Components<BoxCollider>());
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            var min = new Vector3[boxes.Count];
            var max = new Vector3[boxes.Count];
            var bodies = new Rigidbody[boxes.Count];
            for (int i = 0; i < boxes.Count; i++) { boxes[i].Bounds(out min[i], out max[i]); bodies[i] = boxes[i].attachedRigidbody; }
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (bodies[i] == bodies[j] || !Overlap(min[i], max[i], min[j], max[j])) continue;
                    var pair = new KeyValuePair<Collider, Collider>(boxes[i], boxes[j]);
                    now.Add(pair);
                    bool isNew = !touching.Contains(pair);
                    if (boxes[i].isTrigger || boxes[j].isTrigger)
                        Trigger(boxes[i], boxes[j], isNew ? "OnTriggerEnter" : "OnTriggerStay");
                    else if (isNew)
                    {
                        // Solid boxes that touch get OnCollisionEnter once and nothing more.
                        // Nothing pushes them apart, so they keep overlapping, and no
                        // OnCollisionStay or OnCollisionExit follows, both of which Unity would
                        // send.
                        Vector3 point = (Max(min[i], min[j]) + Min(max[i], max[j])) / 2;
                        Collide(bodies[i], boxes[j], bodies[j], point);
                        Collide(bodies[j], boxes[i], bodies[i], point);
                    }
                }
            foreach (var pair in touching)
                if (!now.Contains(pair) && !pair.Key.destroyed && !pair.Value.destroyed && (pair.Key.isTrigger || pair.Value.isTrigger))
                    Trigger((BoxCollider)pair.Key, (BoxCollider)pair.Value, "OnTriggerExit");
            touching = now;
        }

        static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
        static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static GameObject Side(Collider c, Rigidbody rb) { return rb != null ? rb.gameObject : c.gameObject; }

        static void Collide(Rigidbody selfBody, Collider other, Rigidbody otherBody, Vector3 point)
        {
            if (selfBody == null) return;
            var col = new Collision
            {
                relativeVelocity = selfBody.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = point } },
                gameObject = Side(other, otherBody)
            };
            SendAll(selfBody.gameObject, "OnCollisionEnter", col);
        }

        static void Trigger(BoxCollider a, BoxCollider b, string message)
        {
            BoxCollider trigger = a.isTrigger ? a : b, other = a.isTrigger ? b : a;
            SendAll(trigger.gameObject, message, other);
            SendAll(Side(other, other.attachedRigidbody), message, trigger);
        }

        static void SendAll(GameObject go, string message, object arg)
        {
            // Disabled behaviours get nothing here, whereas Unity also sends collision and trigger
            // messages to disabled MonoBehaviours.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) Engine.Send((MonoBehaviour)c, message, arg);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            // Only box colliders can be hit here, while Unity's raycast tests every collider type.
            foreach (BoxCollider box in Engine.Components<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 min, max, normal;
                box.Bounds(out min, out max);
                float dist;
                if (!RayBox(origin, d, min, max, out dist, out normal) || dist > best) continue;
                best = dist;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * dist, normal = normal, collider = box };
            }
            return found;
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float dist, out Vector3 normal)
        {
            dist = 0;
            normal = Vector3.zero;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            if (os[0] > mins[0] && os[0] < maxs[0] && os[1] > mins[1] && os[1] < maxs[1] && os[2] > mins[2] && os[2] < maxs[2]) return false;
            float tEnter = 0, tExit = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit) return false;
            }
            if (axis < 0) return false;
            float[] n = new float[3];
            n[axis] = ds[axis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            dist = tEnter;
            return true;
        }
    }
}
