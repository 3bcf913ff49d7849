// Stands in for the Unity engine's player loop: the frame call (Engine.Frame), Time, coroutines and yield
// instructions, Instantiate/Destroy, and UnityEngine.SceneManagement (no scene files exist, so a load only clears).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // The game starts coroutines and makes objects from timer threads, so every list is guarded by this lock.
        internal static readonly object gate = new object();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal class Invocation { public MonoBehaviour owner; public string method; public double at; public float repeat; }

        // Runs one frame: Time advances by Time.deltaTime; Start for new behaviours, Update, due Invokes,
        // coroutines whose wait is over, then the destructions asked for.
        public static void Frame()
        {
            Time.frameCount++;
            MonoBehaviour[] list;
            lock (gate) list = behaviours.ToArray();
            foreach (MonoBehaviour b in list)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; b.SendMessage("Start"); }
            foreach (MonoBehaviour b in list)
                if (b.started && b.isActiveAndEnabled) b.SendMessage("Update");

            Invocation[] due;
            lock (gate)
            {
                due = invokes.Where(i => Time.clock >= i.at - 1e-6).ToArray();
                foreach (Invocation i in due) if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
            }
            foreach (Invocation i in due) if (!i.owner.destroyed) i.owner.SendMessage(i.method);

            Coroutine[] running;
            lock (gate) running = coroutines.ToArray();
            foreach (Coroutine c in running) if (!c.done && c.Ready()) c.Step();

            Object[] dead;
            lock (gate) { dead = pendingDestroy.ToArray(); pendingDestroy.Clear(); }
            foreach (Object o in dead) DestroyNow(o);
        }

        internal static GameObject[] SceneObjects() { lock (gate) return objects.ToArray(); }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (gate)
            {
                MethodInfo m;
                if (messages.TryGetValue((type, name), out m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, name)] = m;
                return m;
            }
        }

        // Awake for every behaviour of an active object and its active children that has not had it yet.
        internal static void Wake(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(false))
                if (b.owner.inScene) b.WakeUp();
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.owner);
                lock (gate)
                {
                    if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                    objects.Remove(go);
                }
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
            }
            else if (o is Component && !(o is Transform))
                lock (gate) ((Component)o).owner.components.Remove((Component)o);
            o.destroyed = true;
            MonoBehaviour b = o as MonoBehaviour;
            if (b != null)
            {
                lock (gate)
                {
                    behaviours.Remove(b);
                    invokes.RemoveAll(i => i.owner == (object)b);
                }
                b.StopAllCoroutines();
                if (b.awake) b.SendMessage("OnDestroy");
            }
        }

        // Instantiate: a GameObject is copied with its children and components (fields copied one by one;
        // references into the copied hierarchy point to the copies; lists are copied; events start without runtime listeners).
        internal static Object Clone(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> made = new List<Component>();
            GameObject root = CloneTree(src, map, made);
            root.name = src.name + "(Clone)";
            foreach (Component c in made)
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        object mapped;
                        if (v != null && map.TryGetValue(v, out mapped)) f.SetValue(c, mapped);
                        else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                        else if (v is IList && v.GetType().IsGenericType) f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
                    }
            if (root.activeInHierarchy) Wake(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> made)
        {
            GameObject go = new GameObject(src.name, true, src.transform is RectTransform);
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localEulerAngles = src.transform.localEulerAngles;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, private and unserialized ones included,
                // unlike Unity's Instantiate, which builds a fresh component and copies only its
                // serialized fields.
                Component copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                copy.owner = go;
                MonoBehaviour b = copy as MonoBehaviour;
                if (b != null) { b.awake = false; b.started = false; }
                lock (gate)
                {
                    go.components.Add(copy);
                    if (b != null) behaviours.Add(b);
                }
                map[c] = copy;
                made.Add(copy);
            }
            foreach (Transform child in src.transform)
            {
                GameObject cc = CloneTree(child.owner, map, made);
                lock (gate) { cc.transform.parentT = go.transform; go.transform.children.Add(cc.transform); }
            }
            return go;
        }

        // Loading a scene in Single mode destroys every object not kept with DontDestroyOnLoad (at once).
        internal static void ClearScene()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parentT == null && !go.keepOnLoad) DestroyNow(go);
        }
    }

    public static class Time
    {
        internal static int frameCount;
        // A fixed step keeps runs and tests repeatable.
        public static float deltaTime { get { return 1f / 60f; } }
        internal static double clock { get { return frameCount / 60.0; } }
        public static float time { get { return (float)clock; } }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> finished = () => true;
        public bool isDone { get { return finished(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal volatile bool done;
        object waitFor;
        int yieldFrame = int.MaxValue; // not ready before its first step has run
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Ready()
        {
            if (Time.frameCount <= yieldFrame) return false;
            if (waitFor is WaitForSeconds) return Time.clock >= resumeAt - 1e-6;
            if (waitFor is Coroutine) return ((Coroutine)waitFor).done;
            if (waitFor is CustomYieldInstruction) return !((CustomYieldInstruction)waitFor).keepWaiting;
            if (waitFor is AsyncOperation) return ((AsyncOperation)waitFor).isDone;
            return true;
        }

        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || done)
            {
                done = true;
                lock (Engine.gate) Engine.coroutines.Remove(this);
                return;
            }
            waitFor = routine.Current;
            yieldFrame = Time.frameCount;
            if (waitFor is WaitForSeconds) resumeAt = Time.clock + ((WaitForSeconds)waitFor).seconds;
            else if (waitFor is IEnumerator) waitFor = owner.StartCoroutine((IEnumerator)waitFor);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        /// <summary>
        /// Before any LoadScene this gives a Scene whose name is null, unlike Unity, where an
        /// active scene is always loaded.
        /// </summary>
        public static Scene GetActiveScene() { return active; }

        // No scene files exist: Single mode destroys the current scene's objects, and the name is recorded.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The objects are destroyed during this call, whereas Unity finishes a LoadScene on
            // the next frame, so code after the call here already finds them gone.
            if (mode == LoadSceneMode.Single) Engine.ClearScene();
            // Additive mode renames the active scene here too, unlike Unity, where an additive
            // load leaves the active scene unchanged.
            active.name = sceneName;
        }
    }
}
