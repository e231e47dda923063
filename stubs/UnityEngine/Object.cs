// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        static int count;
        [NonSerialized] internal int id = NextId();
        [NonSerialized] internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        internal static int NextId() => ++count;

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// The scripts destroy whole objects only; the object goes at once, with its children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A component or asset passed here is ignored, unlike Unity, which removes those too.
            if (obj is GameObject go && !IsNull(go)) Host.DestroyObject(go);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, parent, null);

        /// <summary>
        /// The rotation is ignored because transforms here have none; Unity applies it to the
        /// clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Host.Clone(original, parent, position);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Host.Objects().Cast<T>().ToArray();
            return Host.Objects().SelectMany(go => go.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        /// <summary>
        /// A RectTransform among the types makes the object's transform a RectTransform, as in Unity.
        /// </summary>
        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
            Host.Register(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Host.InitSerializedFields(component);
            Attach(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            // Activating sends nothing in this stub, while Unity calls OnEnable on the behaviours
            // that become active, and Awake on first activation.
            if (!wasActive || value) return;
            foreach (Transform t in transform.Hierarchy())
            {
                foreach (Component component in t.gameObject.components)
                {
                    if (component is MonoBehaviour behaviour && behaviour.enabled && behaviour.awoken) Host.Send(behaviour, "OnDisable");
                }
            }
        }

        /// <summary>
        /// Any string works as a tag here, and an unknown one gives null, unlike Unity, which
        /// throws for a tag not defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Host.Objects().FirstOrDefault(go => go.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                // Turning a behaviour on sends nothing here, unlike Unity, which calls OnEnable
                // when its object is active.
                if (!value && this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy) Host.Send(behaviour, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            Host.InitSerializedFields(asset);
            return asset;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        /// <summary>
        /// Only the scale and position of the parent chain apply; Unity's TransformPoint also
        /// rotates.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale, delta = point - position;
            return new Vector3(scale.x == 0 ? 0 : delta.x / scale.x, scale.y == 0 ? 0 : delta.y / scale.y, scale.z == 0 ? 0 : delta.z / scale.z);
        }

        /// <summary>
        /// Keeps the world position, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        internal IEnumerable<Transform> Hierarchy() => new[] { this }.Concat(children.ToArray().SelectMany(c => c.Hierarchy()));
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// Bottom-left, top-left, top-right, bottom-right, around the position.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // The corners are centred on the position, as if the pivot sat in the middle and
            // anchors did not count; Unity builds them from the pivot and the rect.
            Vector3 half = Vector3.Scale(lossyScale, sizeDelta) / 2;
            Vector3 p = position;
            corners[0] = new Vector3(p.x - half.x, p.y - half.y, p.z);
            corners[1] = new Vector3(p.x - half.x, p.y + half.y, p.z);
            corners[2] = new Vector3(p.x + half.x, p.y + half.y, p.z);
            corners[3] = new Vector3(p.x + half.x, p.y - half.y, p.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order;
        public DefaultExecutionOrder(int order) => this.order = order;
    }
}
