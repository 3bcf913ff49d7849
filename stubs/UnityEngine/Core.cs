// Stands in for the Unity engine's object model: UnityEngine.Object, GameObject, Component, Behaviour,
// Transform/RectTransform and MonoBehaviour (messages, coroutines, Invoke). The frame loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal volatile bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        // As in Unity, a destroyed object compares equal to null and is false.
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destruction happens at the end of the current frame (Engine.Frame).
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null)) return;
            lock (Engine.gate) Engine.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// The flag is set on any object, root or child; Unity applies DontDestroyOnLoad only to
        /// root GameObjects and components on them, and warns for any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.activeInHierarchy) { Component c = go.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner == null ? null : owner.name; } set { owner.name = value; } }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && !destroyed && owner.activeInHierarchy; } }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, keepOnLoad;
        bool active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene, bool rect = false)
        {
            this.name = name;
            this.inScene = inScene;
            transform = rect ? new RectTransform() : new Transform();
            transform.owner = this;
            components.Add(transform);
            if (inScene) lock (Engine.gate) Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return inScene && !destroyed && active && (transform.parentT == null || transform.parentT.owner.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Wake(this);
            else
                foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
                    if (!b.gameObject.activeInHierarchy) b.StopAllCoroutines();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            bool needsRect = type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type);
            if (needsRect && !(transform is RectTransform)) UseRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            lock (Engine.gate)
            {
                components.Add(c);
                if (c is MonoBehaviour && inScene) Engine.behaviours.Add((MonoBehaviour)c);
            }
            if (c is MonoBehaviour && activeInHierarchy) ((MonoBehaviour)c).WakeUp();
            return c;
        }

        // Adding a UI component to a plain object turns its Transform into a RectTransform, as in Unity.
        void UseRectTransform()
        {
            Transform old = transform;
            RectTransform r = new RectTransform();
            r.owner = this;
            r.localPosition = old.localPosition;
            r.localEulerAngles = old.localEulerAngles;
            r.localScale = old.localScale;
            lock (Engine.gate)
            {
                r.parentT = old.parentT;
                r.children.AddRange(old.children);
                foreach (Transform child in r.children) child.parentT = r;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
                components[components.IndexOf(old)] = r;
            }
            transform = r;
        }

        public Component GetComponent(Type type)
        {
            lock (Engine.gate) return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }
        public T GetComponent<T>()
        {
            lock (Engine.gate) return components.OfType<T>().FirstOrDefault();
        }

        // Depth first, this object first; inactive objects only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            lock (Engine.gate) Collect(this, includeInactive, found);
            return found.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.owner, includeInactive, found);
        }

        // Finds an active object by name or by path ("A/B", or "/A/B" from a root), as Unity does.
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.owner.name == parts[i]) { t = t.parentT; i--; }
                if (i < 0 && (!fromRoot || t == null)) return go;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        // World values follow the parents' positions; parents' rotation and scale are not applied (nothing is drawn).
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        public Quaternion rotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }
        /// <summary>
        /// The angles are simply added to the local Euler angles, whereas Unity's Rotate composes
        /// the turn in local space; the two agree when the object is turned about that one axis
        /// alone, e.g. (0, 30, 0) rotated by (0, 15, 0) gives (0, 45, 0) in both.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles = localEulerAngles + new Vector3(xAngle, yAngle, zAngle);
        }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount { get { lock (Engine.gate) return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { lock (Engine.gate) return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Only the world position is kept when worldPositionStays is true; Unity also keeps
            // the world rotation and scale.
            Vector3 world = position;
            lock (Engine.gate)
            {
                if (parentT != null) parentT.children.Remove(this);
                parentT = p;
                if (p != null) p.children.Add(this);
            }
            if (worldPositionStays) position = world;
            if (owner.activeInHierarchy) Engine.Wake(owner);
        }

        // Looks among the children (active or not) by name, or by a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                lock (Engine.gate) t = t.children.FirstOrDefault(c => c.owner.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            Transform[] copy;
            lock (Engine.gate) copy = children.ToArray();
            return copy.GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        // The rectangle in local space, for anchors at one point (no stretching against a parent).
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + Vector2.Scale(d, pivot);
            }
        }

        // Anchors the rectangle to one edge of its parent, inset from it and sized along that axis.
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            float end = edge == Edge.Top || edge == Edge.Right ? 1 : 0;
            int axis = vertical ? 1 : 0;
            Vector2 aMin = anchorMin, aMax = anchorMax, sd = sizeDelta, ap = anchoredPosition;
            float p = vertical ? pivot.y : pivot.x;
            float pos = end == 0 ? inset + size * p : -inset - size * (1 - p);
            if (axis == 0) { aMin.x = aMax.x = end; sd.x = size; ap.x = pos; }
            else { aMin.y = aMax.y = end; sd.y = size; ap.y = pos; }
            anchorMin = aMin; anchorMax = aMax; sizeDelta = sd; anchoredPosition = ap;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        internal void WakeUp()
        {
            if (awake) return;
            awake = true;
            SendMessage("Awake");
        }

        // Calls a message method (Awake, Start, Update, OnDestroy, an Invoke target) declared anywhere in the class chain.
        internal void SendMessage(string method)
        {
            MethodInfo m = Engine.FindMessage(GetType(), method);
            // A class with no such method is skipped silently, where Unity's public SendMessage,
            // with its default option, logs an error when no receiver exists.
            if (m == null) return;
            try
            {
                object r = m.Invoke(this, null);
                // Every message that returns an IEnumerator becomes a coroutine here, Awake and
                // Update included; Unity runs Start this way but not Awake or Update.
                if (r is IEnumerator) StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // As in Unity, the routine runs at once up to its first yield; it then goes on in Engine.Frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            lock (Engine.gate) Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            lock (Engine.gate)
            {
                foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == (object)this)) c.done = true;
                Engine.coroutines.RemoveAll(c => c.done);
            }
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeat rate of 0 is taken here, and Invoke passes it; Unity's InvokeRepeating
            // throws for a rate that small.
            lock (Engine.gate) Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke()
        {
            lock (Engine.gate) Engine.invokes.RemoveAll(i => i.owner == (object)this);
        }
    }
}
