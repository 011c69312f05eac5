// Stand-in for the Unity engine (UnityEngine): objects, components and the scene tree.
// Unity itself is not rebuilt; this keeps the objects that the game's scripts use and runs them as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.gameObject, null) ? c.gameObject.name : objectName; }
            set { if (this is Component c && !ReferenceEquals(c.gameObject, null)) c.gameObject.name = value; else objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Gives only the name, unlike Unity, which also adds the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        // A deep copy of the object, its children and components; references inside the copied tree point at the copies.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
                return original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from)
                    CopyFields(from, (Component)pair.Value, map);
            var position = source.transform.position;
            copy.transform.parentTransform = parent;
            if (parent != null)
                parent.children.Add(copy.transform);
            if (worldPositionStays)
                copy.transform.position = position;
            Engine.Refresh(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components)
            {
                if (component is Transform)
                    continue;
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.gameObject = copy;
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // As Unity serializes: public fields and [SerializeField] ones, no delegates.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    var value = field.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                        value = mapped;
                    else if (value is Object[] array)
                    {
                        var copied = (Object[])array.Clone();
                        for (int i = 0; i < copied.Length; i++)
                            if (copied[i] != null && map.TryGetValue(copied[i], out var m))
                                copied[i] = m;
                        value = copied;
                    }
                    // Values other than engine objects and arrays of them, such as lists or
                    // serializable class instances, are assigned by reference, so the copy shares
                    // them with the original, unlike Unity, which serializes them into separate
                    // copies.
                    field.SetValue(to, value);
                }
            }
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }

        /// <summary>
        /// An empty body here, unlike Unity, where the object is kept alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool seenActive;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.objects.Add(this);
            seenActive = register;
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (seenActive && c is MonoBehaviour mb)
                Engine.Activate(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        // Calls the method of that name on every script of this object, as Unity's SendMessage.
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    Engine.Call(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.seenActive)
                {
                    if (value)
                        Engine.Activate(mb);
                    else if (mb.awoken)
                        Engine.Call(mb, "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, false); }
        }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position moves
        /// with the new parent, unlike Unity, which adjusts local values to keep it when the flag
        /// is true (and does so too for the parent setter).
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            Engine.Refresh(gameObject);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // Finds a child by path ("A/B/C"), inactive ones included.
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                var next = current.children.Find(c => c.gameObject.name == part && !c.destroyed);
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        Vector3 lossyScale
        {
            get { var s = parent == null ? Vector3.one : parent.lossyScale; return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z); }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// There is no rotation, so a point is only scaled and moved, unlike Unity, which also
        /// rotates it.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            var s = lossyScale;
            return position + new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        int resumeFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready { get { return Engine.frame >= resumeFrame && Time.time >= resumeTime; } }

        internal void MoveNext()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            resumeFrame = Engine.frame + 1;
            // Only WaitForSeconds delays by time; any other yielded value, including another
            // Coroutine, resumes on the next frame, unlike Unity, which waits for a yielded
            // coroutine to finish.
            resumeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
    }
}
