// Part of the stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: each GameObject registers with Engine when made, holds a
    /// component list that starts with its Transform, and reports changes of activity, parent,
    /// enabled flag or components to Engine through SyncTree or SyncObject. Instantiate first
    /// builds empty copies of every object and component in the hierarchy, then copies the fields,
    /// pointing references into the source at their copies.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Like Unity: a destroyed object compares equal to null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override string ToString()
        {
            // Uses the short type name, as "Player (GameObject)", where Unity prints the full one,
            // as "Player (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Clone(original, position, rotation);
        }

        // The object goes at the end of the frame (or after delay seconds of game time).
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (obj is null)
                return;
            Engine.QueueDestroy(obj, delay);
        }

        // Marks the object's root so a level load keeps it.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null)
                return;
            go.transform.Root.gameObject.keepOnLoad = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isPrefab;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            transform = t;
            components.Add(t);
            Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue)
                    return false;
                Transform parent = transform.parentTransform;
                return parent is null ? !isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("use activeSelf / SetActive")]
        public bool active
        {
            get { return activeSelf; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            Engine.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                    UseRectTransform();
                return transform;
            }
            if (typeof(UI.Graphic).IsAssignableFrom(type))
                UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is MonoBehaviour)
                Cloner.InitSerializedFields(c);
            components.Add(c);
            Engine.SyncObject(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T found)
                    return found;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T match)
                    found.Add(match);
            return found.ToArray();
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy)
                    found.Add(go);
            return found.ToArray();
        }

        // A UI graphic needs a RectTransform: swap the plain Transform for one, keeping its state.
        private void UseRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform)
                return;
            var rt = new RectTransform();
            rt.gameObject = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.parentTransform = old.parentTransform;
            if (!(old.parentTransform is null))
            {
                List<Transform> siblings = old.parentTransform.childList;
                siblings[siblings.IndexOf(old)] = rt;
            }
            rt.childList.AddRange(old.childList);
            foreach (Transform child in rt.childList)
                child.parentTransform = rt;
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Fix-ups after Instantiate copied the fields (engine components with private state).
        internal virtual void OnCloned(Component original) { }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Engine.SyncObject(gameObject);
            }
        }

        /// <summary>
        /// Internal in this stub, while Unity exposes isActiveAndEnabled as a public property.
        /// </summary>
        internal bool isActiveAndEnabled => enabledValue && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;     // OnEnable called and no OnDisable since
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    // Position and rotation relative to the parent; world values follow the parent chain (no scale).
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> childList = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;

        internal Transform Root => parentTransform is null ? this : parentTransform.Root;

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set
            {
                localPosition = parentTransform is null
                    ? value
                    : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent is null && parentTransform is null)
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (!(parentTransform is null))
                parentTransform.childList.Remove(this);
            parentTransform = newParent;
            if (!(newParent is null))
                newParent.childList.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.SyncTree(gameObject);
        }

        // Rotates about the object's own axes by the given angles in degrees.
        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    // Handle of a running coroutine; yield it to wait until it finishes.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitFor;        // a WWW or a Coroutine, else null
        internal float resumeTime;      // for WaitForSeconds
        internal int resumeFrame;       // for anything else (yield return null)

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Instantiate's copying, and Unity's defaults for serialized fields.
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = (T)original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            Engine.SyncTree(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform rect)
                ((RectTransform)go.transform).sizeDelta = rect.sizeDelta;
            if (!(parent is null))
            {
                go.transform.parentTransform = parent;
                parent.childList.Add(go.transform);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.childList)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Copies every instance field below the engine's base classes, remapping references into the clone.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and NonSerialized ones too, unlike Unity,
            // whose Instantiate copies only serialized fields and leaves the rest at their initial
            // values.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
            if (from is Behaviour b)
                ((Behaviour)to).enabledValue = b.enabledValue;   // no messages until the whole clone is ready
            to.OnCloned(from);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case Events.UnityEvent unityEvent:
                    return unityEvent.CloneFor(map);
                case GUIStyle style:
                    return style.Copy();
                // Lists and instances of plain serializable classes fall through to here, so the
                // clone shares them with the original, unlike Unity, whose Instantiate gives the
                // clone its own copies.
                default:
                    return value;
            }
        }

        // Unity's serializer never leaves these public fields null: strings, arrays, lists, styles, events.
        internal static void InitSerializedFields(Component c)
        {
            // Only public fields get defaults here, while Unity also fills private fields marked
            // SerializeField and fields of serializable class types.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(c, "");
                else if (t.IsArray && t.GetArrayRank() == 1 && !t.GetElementType().IsArray)
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
                         || t == typeof(GUIStyle) || t == typeof(Events.UnityEvent))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }
}
