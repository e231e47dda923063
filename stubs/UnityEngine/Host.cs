// Stand-in for the Unity engine: the player loop. A host builds scenes in code, sets serialized
// fields by name and plays frames; this class does what Unity's loader and loop do for the scripts.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static LoopContext context = new LoopContext();
        static int? pendingScene;
        static int frame;
        internal static int activeScene = -1;
        internal static bool playing, quit;

        /// <summary>
        /// Forgets every object, scene, coroutine and pending callback, and starts time again.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            objects.Clear();
            coroutines.Clear();
            scenes.Clear();
            Physics2D.Reset();
            pendingScene = null;
            activeScene = -1;
            quit = false;
            Time.time = 0;
            Time.timeScale = 1;
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// Registers a scene builder under the next build index.
        /// </summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static void RequestLoad(int index) => pendingScene = index;

        /// <summary>
        /// Plays one frame of deltaTime seconds. Returns false once Application.Quit was called.
        /// </summary>
        public static bool Frame(float deltaTime)
        {
            if (quit) return false;
            SynchronizationContext.SetSynchronizationContext(context);
            LoadPendingScene();
            frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            playing = true;
            try
            {
                AwakeNew();
                foreach (MonoBehaviour b in Ordered().Where(b => b.awoken && !b.started))
                {
                    if (!Live(b) || b.started) continue;
                    b.started = true;
                    Send(b, "Start");
                }
                // Unity runs FixedUpdate in fixed steps of Time.fixedDeltaTime, none or several
                // per frame. This stub runs it and the physics step once per frame with the
                // frame's scaled delta, and skips both while timeScale is 0.
                if (Time.deltaTime > 0)
                {
                    Message("FixedUpdate");
                    Physics2D.Step(Time.deltaTime);
                }
                Message("Update");
                foreach (AI.NavMeshAgent agent in Object.FindObjectsByType<AI.NavMeshAgent>(FindObjectsSortMode.None))
                {
                    if (agent.enabled) agent.Step(Time.deltaTime);
                }
                RunCoroutines();
                Message("LateUpdate");
                context.Run();
            }
            finally
            {
                playing = false;
            }
            LoadPendingScene();
            return !quit;
        }

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            activeScene = pendingScene.Value;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            coroutines.Clear();
            Physics2D.Reset();
            scenes[activeScene].build();
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> Objects() => objects.Where(go => go.activeInHierarchy).ToArray();

        /// <summary>
        /// Unity leaves the order of scripts with equal execution order unspecified; this stub
        /// breaks ties by id, so the order repeats from run to run.
        /// </summary>
        static IEnumerable<MonoBehaviour> Ordered() => Objects()
            .SelectMany(go => go.components.OfType<MonoBehaviour>())
            .OrderBy(b => Order(b.GetType()))
            .ThenBy(b => b.id)
            .ToArray();

        static int Order(Type type)
        {
            if (!orders.TryGetValue(type, out int order)) orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return order;
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void AwakeNew()
        {
            // Unity sends OnEnable right after each Awake of an enabled component; this stub sends
            // only Awake.
            foreach (MonoBehaviour b in Ordered().Where(b => !b.awoken))
            {
                if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        static void Message(string name)
        {
            foreach (MonoBehaviour b in Ordered().Where(b => b.started))
            {
                if (Live(b)) Send(b, name);
            }
        }

        /// <summary>
        /// Calls the most derived method of that name in the component's class chain, as Unity's
        /// messages do. Exceptions are logged and the loop goes on.
        /// </summary>
        internal static void Send(MonoBehaviour target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                Type[] parameters = args.Select(a => a.GetType().IsSubclassOf(typeof(Collider2D)) ? typeof(Collider2D) : a.GetType()).ToArray();
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                messages[(type, name)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyObject(child.gameObject);
            }
            bool active = go.activeInHierarchy;
            foreach (Component component in go.components.ToArray())
            {
                if (!component.destroyed) DestroyComponent(component, active);
            }
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component component, bool active)
        {
            if (component is MonoBehaviour b && b.awoken)
            {
                if (active && b.enabled) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.routine == routine)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = frame;
            try
            {
                // Unity suspends a coroutine that yields another coroutine or IEnumerator until
                // that one ends. Here every yield other than WaitForSeconds, nested routines
                // included, resumes on the next frame.
                if (!c.routine.MoveNext()) c.done = true;
                else c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                if (!c.done && c.steppedFrame != frame && Time.time >= c.resumeAt) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        static bool IsEngine(Type type) => type.Assembly == typeof(Host).Assembly;

        static bool IsSerializableClass(Type type) => type.IsClass && type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type)
            && !typeof(Delegate).IsAssignableFrom(type) && (type.IsDefined(typeof(SerializableAttribute), false) || IsEngine(type));

        /// <summary>
        /// As Unity's loader does, null serialized fields of serializable types become empty
        /// instances: lists, arrays, UnityEvents, AnimationCurves and [Serializable] classes.
        /// </summary>
        internal static void InitSerializedFields(object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()).Where(f => IsSerialized(f) && !IsEngine(f.DeclaringType)))
            {
                if (f.GetValue(target) != null) continue;
                Type type = f.FieldType;
                if (type.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsSerializableClass(type) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    object value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                    if (!IsEngine(type)) InitSerializedFields(value);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Sets a field by name, as a scene file sets a serialized field. Returns the target.
        /// </summary>
        public static T Set<T>(this T target, string field, object value)
        {
            FieldInfo f = Fields(target.GetType()).First(f => f.Name == field);
            if (value is IConvertible && f.FieldType.IsPrimitive && value.GetType() != f.FieldType) value = Convert.ChangeType(value, f.FieldType);
            f.SetValue(target, value);
            return target;
        }

        /// <summary>
        /// Copies the original's whole object with its children and components. References into the
        /// copied hierarchy are pointed at the copy; the rest are kept.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(object from, object to)>();
            foreach (Transform t in source.transform.Hierarchy())
            {
                var go = (GameObject)RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
                pairs.Add((t.gameObject, go));
                foreach (Component component in t.gameObject.components)
                {
                    pairs.Add((component, IsEngine(component.GetType()) ? RuntimeHelpers.GetUninitializedObject(component.GetType()) : Activator.CreateInstance(component.GetType(), true)));
                }
            }
            foreach ((object from, object to) in pairs) map[from] = to;
            foreach ((object from, object to) in pairs)
            {
                CopyFields(from, to, map);
                ((Object)to).id = Object.NextId();
                if (to is GameObject go) objects.Add(go);
            }
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            root.transform.parentTransform = null;
            Vector3 local = source.transform.localPosition;
            root.transform.SetParent(parent);
            root.transform.localPosition = local;
            if (position != null) root.transform.position = position.Value;
            if (playing) AwakeNew();
            return (T)map[original];
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (f.IsNotSerialized || !(IsEngine(f.DeclaringType) || IsSerialized(f))) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Runs what awaited tasks post back, on the loop's thread, at the end of a frame.
        /// </summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override SynchronizationContext CreateCopy() => this;

            internal void Run()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                {
                    try
                    {
                        work.callback(work.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
