// Stand-in for the Unity engine's player loop: the life cycle (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, SendMessage, triggers, simulated
// time, scene building and the placeholders for scene and prefab content the host does not build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done, failed;
        internal object wait;
        internal float waitUntil;
        internal int frame = -1;

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= waitUntil - 1e-4f;
            // As in Unity, a coroutine that waits on one that threw is never resumed.
            if (wait is Coroutine) return ((Coroutine)wait).done && !((Coroutine)wait).failed;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
            return frame != Time.frameCount;
        }

        internal void Advance()
        {
            frame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = failed = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                wait = current;
                if (current is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)current).seconds;
                return;
            }
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static int building;
        internal static bool assetBuild;
        static List<Component> pending = new List<Component>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Tuple<Object, float>> destroyQueue = new List<Tuple<Object, float>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> later = new List<Action>();
        static readonly HashSet<Tuple<Component, Collider>> inside = new HashSet<Tuple<Component, Collider>>();
        static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        class Invocation { public MonoBehaviour target; public string method; public float time; }

        /// <summary>Stand-ins with state of their own forget it here too.</summary>
        public static event Action Resetting;

        /// <summary>Forgets every object and restarts the clock: a fresh start of the game.</summary>
        public static void Reset()
        {
            if (Resetting != null) Resetting();
            Application.lastOpenedURL = null;
            foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); destroyQueue.Clear(); invokes.Clear(); later.Clear(); inside.Clear(); loads.Clear(); pending.Clear();
            building = 0; assetBuild = false;
            Time.Reset(); Input.Clear(); Resources.Clear(); PlayerPrefs.Reload();
            SceneManager.activeScene = "";
        }

        internal static void Register(GameObject go)
        {
            go.isAsset = assetBuild;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.isAsset && !g.destroyed).ToList(); }

        internal static GameObject GameObjectOf(Object o) { return o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null; }

        /// <summary>Runs a block that builds scene or prefab content: life-cycle calls wait until it is complete.</summary>
        public static void Build(Action build)
        {
            building++;
            int start = pending.Count;
            try { build(); }
            finally
            {
                for (int i = start; i < pending.Count; i++) FillContent(pending[i]);
                building--;
            }
            if (building == 0)
            {
                List<Component> wake = pending;
                pending = new List<Component>();
                foreach (Component c in wake) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
            }
        }

        internal static void Added(Component c)
        {
            if (building > 0) { pending.Add(c); return; }
            FillDefaults(c);
            if (c is MonoBehaviour) Wake((MonoBehaviour)c);
        }

        internal static Component AddContent(GameObject go, Type type)
        {
            Component c = null;
            Build(() => c = go.AddComponent(type));
            return c;
        }

        internal static Transform Blank(string name, Transform parent)
        {
            Transform t = null;
            bool wasAsset = assetBuild;
            assetBuild = parent != null && parent.gameObject.isAsset;
            try
            {
                Build(() =>
                {
                    GameObject go = new GameObject(name);
                    go.isContent = true;
                    go.transform.SetParent(parent, false);
                    t = go.transform;
                });
            }
            finally { assetBuild = wasAsset; }
            return t;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), true) && !f.IsInitOnly)
                        yield return f;
        }

        // Unity's defaults for a component the game adds at run time: empty lists and arrays, "" strings.
        static void FillDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>Gives scene content under a component its placeholders now, so that the scene setup can adjust them.</summary>
        public static void Fill(Component root)
        {
            Build(() => { foreach (Component c in root.GetComponentsInChildren<Component>(true)) FillContent(c); });
        }

        // Scene and prefab content: each empty reference the editor would have set gets a blank placeholder.
        static void FillContent(Component c)
        {
            FillDefaults(c);
            if (c.gameObject == null || !c.gameObject.isContent) return;
            int depth = 0;
            for (Transform t = c.transform; t != null; t = t.parent) depth++;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                object value = f.GetValue(c);
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    if (value == null || ((Object)value).destroyed) f.SetValue(c, Placeholder(f.FieldType, f.Name, c, depth));
                }
                else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    Array array = (Array)value;
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name + "_" + i, c, depth), i);
                }
            }
        }

        static Object Placeholder(Type type, string name, Component owner, int depth)
        {
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(Object))
            {
                Transform t = Blank(name, owner.transform);
                return type == typeof(Transform) ? t : t.gameObject;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || depth > 12 || Ancestors(owner.transform).Any(a => a.components.Any(x => x.GetType() == type))) return null;
                Transform t = Blank(name, owner.transform);
                Component made = null;
                Build(() => made = t.gameObject.AddComponent(type));
                return made;
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            Object blank = (Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }

        static IEnumerable<GameObject> Ancestors(Transform t) { for (; t != null; t = t.parent) yield return t.gameObject; }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (building > 0 || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.live = true; Call(mb, "OnEnable", null); }
        }

        internal static void Activated(GameObject go)
        {
            if (building > 0) return;
            foreach (GameObject g in Tree(go).ToList())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToList()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
        }

        internal static void Deactivating(GameObject go, bool parentChanged = false)
        {
            foreach (GameObject g in Tree(go).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Sleep(mb);
        }

        static void Sleep(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.coroutines) c.done = true;
            mb.coroutines.Clear();
            if (mb.live) { mb.live = false; Call(mb, "OnDisable", null); }
        }

        internal static void Enable(Behaviour b) { if (b is MonoBehaviour) Wake((MonoBehaviour)b); }
        internal static void Disable(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.live) { mb.live = false; Call(mb, "OnDisable", null); }
        }

        internal static void Destroy(Object obj, float delay) { destroyQueue.Add(Tuple.Create(obj, Time.time + delay)); }

        /// <summary>
        /// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses and
        /// logs an error. OnDestroy is also sent to every MonoBehaviour in the tree, even ones
        /// never awoken, while Unity sends it only to objects that were once active.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                List<GameObject> tree = Tree(go).ToList();
                Deactivating(go);
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Call(mb, "OnDestroy", null);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
            else if (obj is Component)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour) { Sleep((MonoBehaviour)c); Call((MonoBehaviour)c, "OnDestroy", null); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        /// <summary>
        /// A non-GameObject original, such as a ScriptableObject or a texture, comes back here as a
        /// new blank instance with only its name copied. Unity's Instantiate copies its data.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = GameObjectOf(original);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType());
                copy.name = original.name;
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Build(() =>
            {
                root = CloneTree(source, parent, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (!(pair.Key is Component) || pair.Key is Transform) continue;
                    // Every non-readonly field is copied, private and non-serialized ones
                    // included, while Unity's Instantiate carries over only serialized fields.
                    for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsInitOnly) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                    if (pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
                }
            });
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.isContent = true;
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(go);
                go.components.Add(copy);
                pending.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object && map.ContainsKey((Object)value)) return map[(Object)value];
            if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
            {
                Array copy = (Array)((Array)value).Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object o in (IList)value) copy.Add(Remap(o, map));
                return copy;
            }
            return value;
        }

        static MethodInfo Method(Type type, string name, int parameters)
        {
            Tuple<Type, string, int> key = Tuple.Create(type, name, parameters);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            methods[key] = found;
            return found;
        }

        internal static bool Has(Component c, string name, int parameters) { return Method(c.GetType(), name, parameters) != null; }

        /// <summary>Calls a method by name as the engine does, logging what it throws.</summary>
        public static object Call(Component target, string name, object arg, bool withArg = false)
        {
            MethodInfo m = withArg || arg != null ? Method(target.GetType(), name, 1) ?? Method(target.GetType(), name, 0) : Method(target.GetType(), name, 0) ?? Method(target.GetType(), name, 1);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // A coroutine returned by Awake or OnEnable is started here as well; Unity runs
                // only Start as a coroutine.
                if (result is IEnumerator && target is MonoBehaviour && (name == "Start" || name == "OnEnable" || name == "Awake"))
                    ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void SendMessage(GameObject go, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour) || (Method(c.GetType(), name, 0) == null && Method(c.GetType(), name, 1) == null)) continue;
                received = true;
                Call(c, name, arg);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver on " + go.name + "!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            if (routine == null) { c.done = true; return c; }
            if (!owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && i.method == method);
        }

        /// <summary>Runs an action at the start of the next frame (plug-in callbacks arrive this way).</summary>
        public static void Later(Action action) { later.Add(action); }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
                if (!go.isAsset && !go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is MonoBehaviour && ((MonoBehaviour)c).live) list.Add((MonoBehaviour)c);
            return list;
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.live && mb.started && !mb.destroyed && Has(mb, method, 0)) Call(mb, method, null);
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            List<Action> now = later.ToList();
            later.Clear();
            foreach (Action a in now) a();
            foreach (AsyncOperation op in loads.ToList()) op.Step();
            foreach (MonoBehaviour mb in Live())
                if (mb.live && !mb.started) { mb.started = true; Call(mb, "Start", null); }
            Each("FixedUpdate");
            Triggers();
            Each("Update");
            foreach (Invocation i in invokes.Where(i => i.time <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(i);
                if (!i.target.destroyed) Call(i.target, i.method, null);
            }
            Resume(false);
            Each("LateUpdate");
            Resume(true);
            foreach (Tuple<Object, float> d in destroyQueue.Where(d => d.Item2 <= Time.time + 1e-4f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Item1);
            }
            Input.Clear();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.coroutines.ToList())
                    if (c.Ready(endOfFrame)) c.Advance();
                mb.coroutines.RemoveAll(c => c.done);
            }
        }

        /// <summary>
        /// Trigger contact here is a distance test on collider radii that ignores Rigidbodies,
        /// trigger flags and layers. It sends only OnTriggerEnter, even to a behaviour with no
        /// collider of its own. Unity needs a trigger collider and a Rigidbody in the pair, and
        /// also sends OnTriggerStay and OnTriggerExit.
        /// </summary>
        static void Triggers()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy) colliders.AddRange(go.components.OfType<Collider>().Where(c => c.enabled));
            if (colliders.Count == 0) return;
            foreach (MonoBehaviour mb in Live())
            {
                if (!Has(mb, "OnTriggerEnter", 1)) continue;
                Collider own = mb.gameObject.components.OfType<Collider>().FirstOrDefault(c => c.enabled);
                foreach (Collider col in colliders)
                {
                    if (col.gameObject == mb.gameObject || col.destroyed || !mb.live) continue;
                    Tuple<Component, Collider> pair = Tuple.Create((Component)mb, col);
                    if (Vector3.Distance(mb.transform.position, col.transform.position) < col.radius + (own == null ? 0f : own.radius))
                    {
                        if (inside.Add(pair)) Call(mb, "OnTriggerEnter", col);
                    }
                    else inside.Remove(pair);
                }
            }
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }
    }
}
