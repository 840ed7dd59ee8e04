// Stands in for Unity's 2D physics here, plainly: falling bodies, boxes landing and resting (no sliding) on static boxes,
// and trigger / collision enter messages for boxes that start to overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public bool isKinematic;
        public float gravityScale = 1;
        internal bool sleeping;

        public void Sleep()
        {
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }

        /// <summary>
        /// Changes velocity at once by force / mass times a fixed 0.02 s, whatever the frame time;
        /// Unity applies a default-mode force during the next physics step.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            if (mass > 0) velocity += force / mass * 0.02f;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var node = transform; !(node is null); node = node.parentTransform)
                {
                    var body = node.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Ignores rotation, so the box stays axis-aligned, while Unity's BoxCollider2D turns with
        /// its transform.
        /// </summary>
        internal Rect WorldBox()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + Vector3.Scale(scale, offset);
            var extent = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y));
            return new Rect(center.x - extent.x / 2, center.y - extent.y / 2, extent.x, extent.y);
        }
    }

    public struct ContactPoint2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject;
        /// <summary>
        /// Each contact holds only the two colliders, with no point or normal as Unity's
        /// ContactPoint2D has.
        /// </summary>
        public ContactPoint2D[] contacts;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal Collision2D(Collider2D own, Collider2D other)
        {
            collider = other;
            otherCollider = own;
            rigidbody = other.attachedRigidbody;
            gameObject = rigidbody != null ? rigidbody.gameObject : other.gameObject;
            contacts = new[] { new ContactPoint2D { collider = other, otherCollider = own } };
        }
    }

    public static class Physics2D
    {
        private const float Touch = 0.001f;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            touching.Clear();
        }

        /// <summary>
        /// Only BoxCollider2D shapes take part, bodies only fall and land on static boxes without
        /// pushing each other, and only enter messages are sent, with none of Unity's Stay or Exit
        /// messages.
        /// </summary>
        internal static void Step(float dt)
        {
            var active = Player.objects.Where(o => o.activeInHierarchy).ToList();
            var colliders = active.SelectMany(o => o.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var statics = colliders.Where(c => bodies[c] == null && !c.isTrigger).ToList();
            foreach (var body in active.SelectMany(o => o.components.OfType<Rigidbody2D>()))
            {
                if (body.isKinematic || body.sleeping) continue;
                var own = colliders.Where(c => !c.isTrigger && ReferenceEquals(bodies[c], body)).ToList();
                var bottoms = own.Select(c => c.WorldBox().yMin).ToList();
                body.velocity += new Vector2(0, -9.81f * body.gravityScale * dt);
                body.transform.position += (Vector3)(body.velocity * dt);
                float lift = 0;
                for (int i = 0; i < own.Count; i++)
                {
                    Rect box = own[i].WorldBox();
                    foreach (var ground in statics)
                    {
                        Rect top = ground.WorldBox();
                        if (body.velocity.y <= 0 && bottoms[i] >= top.yMax - 0.05f && box.yMin < top.yMax && box.xMin < top.xMax && box.xMax > top.xMin)
                        {
                            lift = Mathf.Max(lift, top.yMax - box.yMin);
                        }
                    }
                }
                if (lift > 0)
                {
                    body.transform.position += new Vector3(0, lift, 0);
                    body.velocity = new Vector2(0, 0);
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var enters = new List<(Collider2D, Collider2D)>();
            var boxes = colliders.ToDictionary(c => c, c => c.WorldBox());
            for (int i = 0; i < colliders.Count; i++)
            {
                var a = colliders[i];
                if (bodies[a] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    var b = colliders[j];
                    if (ReferenceEquals(bodies[a], bodies[b]) || (bodies[b] != null && j < i)) continue;
                    if (!Overlap(boxes[a], boxes[b], Touch)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) enters.Add((a, b));
                }
            }
            touching = now;
            foreach (var (a, b) in enters)
            {
                if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Deliver(a, "OnTriggerEnter2D", b);
                    Deliver(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Deliver(a, "OnCollisionEnter2D", new Collision2D(a, b));
                    Deliver(b, "OnCollisionEnter2D", new Collision2D(b, a));
                }
            }
        }

        private static bool Overlap(Rect a, Rect b, float margin)
        {
            return a.xMin < b.xMax + margin && a.xMax > b.xMin - margin && a.yMin < b.yMax + margin && a.yMax > b.yMin - margin;
        }

        private static void Deliver(Collider2D collider, string message, object value)
        {
            var body = collider.attachedRigidbody;
            (body != null ? body.gameObject : collider.gameObject).SendMessage(message, value);
        }
    }
}
