// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): transforms, the script lifecycle, frames,
// box-collider physics, and scenes that the host builds in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => this / magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Angle(Vector3 from, Vector3 to) => MathF.Acos(Math.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Euler(float x, float y, float z) => Turn(Vector3.up, y) * Turn(Vector3.right, x) * Turn(Vector3.forward, z);
        static Quaternion Turn(Vector3 axis, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
            return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 forward = this * Vector3.forward, right = this * Vector3.right, up = this * Vector3.up;
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-forward.y, -1f, 1f))), Degrees(MathF.Atan2(forward.x, forward.z)), Degrees(MathF.Atan2(right.y, up.y)));
            }
        }

        static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static void Frame(float deltaTime)
        {
            SceneManager.LoadPending();
            Time.deltaTime = deltaTime;
            // Only Start and Update run here, unlike Unity, which also calls FixedUpdate and
            // LateUpdate.
            List<MonoBehaviour> live = GameObject.Behaviours().ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in live) behaviour.Call("Update");
            InputSystem.InputSystem.EndFrame();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor { public static CursorLockMode lockState; }

    public struct LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, name) => mask | 1 << NameToLayer(name));

        /// <summary>
        /// An unknown name is added as a new layer here, whereas Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
    }

    public class SerializeField : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when given a tag that is not defined
        /// in its tag manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
        internal static IEnumerable<MonoBehaviour> Behaviours() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awake && b.enabled);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Wake();
            return component;
        }

        /// <summary>
        /// Here deactivating calls no OnDisable, and reactivating an object that is already awake
        /// calls no OnEnable; Unity calls both.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        internal void Wake()
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) behaviour.Wake();
            foreach (Transform child in transform.children.ToList()) child.gameObject.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls neither OnEnable nor OnDisable, as Unity does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);

        internal void Wake()
        {
            if (awake || SceneManager.loading || !gameObject.activeInHierarchy) return;
            awake = true;
            Call("Awake");
            if (enabled) Call("OnEnable");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void SetParent(Transform newParent)
        {
            Vector3 keptPosition = position;
            Quaternion keptRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = keptPosition;
            rotation = keptRotation;
        }
    }

    public class Camera : Behaviour
    {
        public Ray ViewportPointToRay(Vector3 position)
        {
            // A fixed 60° vertical view and a 16:9 aspect are used here, whereas Unity takes these
            // from the camera's fieldOfView and aspect.
            float height = MathF.Tan(30 * Mathf.Deg2Rad), width = height * 16 / 9;
            return new Ray(transform.position, transform.rotation * new Vector3((position.x * 2 - 1) * width, (position.y * 2 - 1) * height, 1));
        }
    }

    public class AudioListener : Behaviour { }

    public class Animator : Behaviour
    {
        public string state;
        /// <summary>
        /// Only the state name is stored, so nothing animates over time as it would in Unity.
        /// </summary>
        public void Play(string stateName) => state = stateName;
    }

    public class BoxCollider : Behaviour
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
    }

    // A capsule two units tall, centred on its object.
    public class CharacterController : Behaviour
    {
        /// <summary>
        /// Only downward motion collides here, by landing on a box found just below the capsule;
        /// sideways and upward moves pass through boxes, unlike Unity's capsule sweep.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 next = transform.position + motion;
            if (motion.y < 0 && Physics.Raycast(new Vector3(next.x, transform.position.y - 0.99f, next.z), Vector3.down, out RaycastHit hit, 0.01f - motion.y, -1))
            {
                next.y = hit.point.y + 1;
            }
            transform.position = next;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> Boxes(int layerMask) => GameObject.scene.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
            .SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.enabled);

        static Vector3 InBox(BoxCollider box, Vector3 point) => Quaternion.Inverse(box.transform.rotation) * (point - box.transform.position) - box.center;

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Boxes(layerMask).Any(box =>
        {
            Vector3 p = InBox(box, position), half = box.size / 2;
            return Vector3.Distance(p, new Vector3(Math.Clamp(p.x, -half.x, half.x), Math.Clamp(p.y, -half.y, half.y), Math.Clamp(p.z, -half.z, half.z))) <= radius;
        });

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = -1) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            direction = direction.normalized;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                Vector3 o = InBox(box, origin), d = Quaternion.Inverse(box.transform.rotation) * direction, half = box.size / 2;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int face = 0;
                for (int i = 0; i < 3; i++)
                {
                    float enter = (-half[i] - o[i]) / d[i], exit = (half[i] - o[i]) / d[i];
                    if (enter > exit) (enter, exit) = (exit, enter);
                    if (enter > near) (near, face) = (enter, i);
                    far = MathF.Min(far, exit);
                }
                if (near >= 0 && near <= far && near <= hitInfo.distance)
                {
                    Vector3 normal = new Vector3(face == 0 ? 1 : 0, face == 1 ? 1 : 0, face == 2 ? 1 : 0) * -MathF.Sign(d[face]);
                    hitInfo = new RaycastHit { point = origin + direction * near, normal = box.transform.rotation * normal, distance = near, transform = box.transform };
                }
            }
            return hitInfo.transform != null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string next;
        internal static bool loading;
        public static string activeScene { get; private set; }
        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;
        public static void LoadScene(string sceneName) => next = sceneName;

        internal static void LoadPending()
        {
            if (next == null) return;
            // Objects of the old scene get OnDisable but never OnDestroy, which Unity also calls
            // when it unloads a scene.
            foreach (MonoBehaviour behaviour in GameObject.Behaviours().ToList()) behaviour.Call("OnDisable");
            GameObject.scene.Clear();
            activeScene = next;
            next = null;
            loading = true;
            scenes[activeScene]();
            loading = false;
            foreach (GameObject gameObject in GameObject.scene.ToList()) gameObject.Wake();
        }
    }
}
