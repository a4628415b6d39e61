// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which does not run here. Only the
// members the scripts call, plus Engine: the frame driver the host calls in the engine's place.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        class Routine { public MonoBehaviour owner; public IEnumerator it; public int frame; public float at; }

        public static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static int frame;

        /// <summary>
        /// One frame: Awake, then Start, once each, Update on enabled behaviours of active objects,
        /// due coroutines, then the objects whose Destroy time has come.
        /// </summary>
        public static void Frame(float dt) {
            Time.deltaTime = dt;
            Time.time += dt;
            frame++;
            var live = Live<MonoBehaviour>().ToList();
            foreach (var b in live.Where(b => !b.awoken)) {
                b.awoken = true;
                b.Send("Awake");
            }
            foreach (var b in live.Where(b => !b.started && b.enabled)) {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in live.Where(b => b.enabled && b.gameObject.activeSelf && b)) {
                b.Send("Update");
            }
            foreach (var r in routines.ToList()) {
                // Routines end here only when their owner is destroyed; Unity also stops them when
                // the owner's object is deactivated.
                if (!r.owner) {
                    routines.Remove(r);
                } else if (r.frame < frame && r.at <= Time.time) {
                    routines.Remove(r);
                    Run(r.owner, r.it);
                }
            }
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList()) {
                doomed.Remove(d);
                Remove(d.obj);
            }
        }

        /// <summary>
        /// Unloads every object, as a scene change does.
        /// </summary>
        public static void Unload() {
            foreach (var g in objects.ToList()) {
                Remove(g);
            }
            routines.Clear();
            doomed.Clear();
        }

        // The components of type T on active objects.
        internal static IEnumerable<T> Live<T>() => objects.Where(g => g.activeSelf).SelectMany(g => g.comps.OfType<T>());

        internal static void Run(MonoBehaviour owner, IEnumerator it) {
            if (it.MoveNext()) {
                float wait = it.Current is WaitForSeconds w ? w.seconds : 0;
                routines.Add(new Routine { owner = owner, it = it, frame = frame, at = Time.time + wait });
            }
        }

        internal static void Destroy(Object obj, float t) => doomed.Add((obj, Time.time + t));

        static void Remove(Object obj) {
            obj.destroyed = true;
            if (obj is GameObject g) {
                objects.Remove(g);
                g.comps.ForEach(c => c.destroyed = true);
            } else if (obj is Component c) {
                c.gameObject.comps.Remove(c);
            }
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class Object {
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            var g = new GameObject(original.name) { tag = original.tag };
            g.transform.position = position;
            g.transform.rotation = rotation;
            g.transform.localScale = original.transform.localScale;
            // Only this object's own components are copied, memberwise, so their fields still
            // refer to the objects the original refers to and no children are copied; Unity clones
            // the whole hierarchy and points references inside it at the clones.
            foreach (var c in original.comps.Where(c => !(c is Transform))) {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = g;
                if (copy is MonoBehaviour b) {
                    b.awoken = b.started = false;
                }
                g.comps.Add(copy);
            }
            return g;
        }
    }

    public class GameObject : Object {
        public string name, tag = "Untagged";
        internal readonly List<Component> comps = new List<Component>();
        bool active = true;

        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;

        /// <summary>
        /// Deactivation sends OnDisable to every behaviour; reactivation sends no OnEnable, unlike
        /// Unity.
        /// </summary>
        public void SetActive(bool value) {
            if (active && !value) {
                comps.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send("OnDisable"));
            }
            active = value;
        }

        /// <summary>
        /// Awake waits for the next Engine.Frame here, while Unity calls it inside AddComponent on
        /// an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            comps.Add(c);
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, null);

        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Children do not move with their parent.
    /// </summary>
    public class Transform : Component {
        public Vector3 position, localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        Transform p;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// The same field as position, unlike Unity, where localPosition is relative to the parent.
        /// </summary>
        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 forward => rotation.facing;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void LookAt(Vector3 point) => rotation = new Quaternion((point - position).normalized);

        public Transform parent {
            get => p;
            set {
                p?.children.Remove(this);
                p = value;
                p?.children.Add(this);
            }
        }
    }

    /// <summary>
    /// Kept as just the direction it faces.
    /// </summary>
    public struct Quaternion {
        public readonly Vector3 facing;
        public Quaternion(Vector3 facing) => this.facing = facing;
        public static Quaternion identity => new Quaternion(new Vector3(0, 0, 1));
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => Mathf.Sqrt(Dot(this, this));
        public Vector3 normalized => this * (1 / magnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0, 1);
    }

    public static class Mathf {
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0, 1);
    }

    public static class Random {
        static readonly System.Random rnd = new System.Random();

        public static float Range(float min, float max) => min + (float)rnd.NextDouble() * (max - min);

        public static Vector3 insideUnitSphere {
            get {
                Vector3 v;
                do {
                    v = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1));
                } while (Vector3.Dot(v, v) > 1);
                return v;
            }
        }
    }

    public static class Debug {
        // No renderer: nothing is drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public class RangeAttribute : System.Attribute {
        public RangeAttribute(float min, float max) { }
    }

    public static class PlayerPrefs {
        /// <summary>
        /// Kept in memory only; Unity keeps these values between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) => ints.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public struct Ray {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// A sphere of radius around its object's position.
    /// </summary>
    public class Collider : Component {
        public float radius = 0.5f;
    }

    public static class Physics {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance);

        /// <summary>
        /// The nearest active collider along the ray; one the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
            hit = new RaycastHit { distance = float.MaxValue };
            var d = direction.normalized;
            foreach (var c in Engine.Live<Collider>()) {
                var oc = origin - c.transform.position;
                float b = Vector3.Dot(oc, d), q = Vector3.Dot(oc, oc) - c.radius * c.radius, disc = b * b - q;
                float t = -b - Mathf.Sqrt(disc);
                if (q > 0 && disc >= 0 && t >= 0 && t <= maxDistance && t < hit.distance) {
                    hit = new RaycastHit { point = origin + d * t, distance = t, collider = c };
                }
            }
            return hit.collider != null;
        }
    }

    public class Rigidbody : Component { }

    public class Camera : Behaviour {
        /// <summary>
        /// A fixed 16:9 aspect, where Unity follows the screen size.
        /// </summary>
        public float fieldOfView = 60, aspect = 16f / 9;

        public Ray ViewportPointToRay(Vector3 p) => new Ray(transform.position, Through(p));

        public Vector3 ViewportToWorldPoint(Vector3 p) => transform.position + Through(p) * p.z;

        // The direction through a viewport point, one unit ahead along the camera's facing.
        Vector3 Through(Vector3 p) {
            var f = transform.forward;
            var right = Vector3.Cross(new Vector3(0, 1, 0), f).normalized;
            float h = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360);
            return f + right * ((2 * p.x - 1) * h * aspect) + Vector3.Cross(f, right) * ((2 * p.y - 1) * h);
        }
    }

    /// <summary>
    /// Records what the scripts set, so the host can show it.
    /// </summary>
    public class Animator : Behaviour {
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetTrigger(string name) => values[name] = (int)values.GetValueOrDefault(name, 0) + 1;
        public void SetBool(string name, bool value) => values[name] = value;
        public void SetInteger(string name, int value) => values[name] = value;
    }

    public class AudioClip : Object { }

    /// <summary>
    /// No sound device: plays are counted.
    /// </summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public int plays;
        public void PlayOneShot(AudioClip clip) => plays++;
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Behaviour {
        public string text = "";
    }

    public class Outline : Behaviour { }
}
