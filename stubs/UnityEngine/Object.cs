// Engine stand-in (UnityEngine): objects, components, transforms and behaviours, run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        /// <summary>
        /// Compares references only, so a destroyed object does not count as Equals to null here.
        /// Unity's Equals treats a destroyed object as equal to null, as its == does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o) { Engine.Destroy(o); }

        /// <summary>
        /// The rotation argument is ignored here, and only the position is set on the clone's
        /// transform. Unity applies both.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Engine.Instantiate(original);
            (clone is GameObject ? ((GameObject)(Object)clone).transform : ((Component)(Object)clone).transform).position = position;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Engine.components)
                if (c is T && c.gameObject.activeInHierarchy)
                    return (T)(Object)c;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        private bool active = true;

        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform))
                    AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (register)
                Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void SetActiveQuietly(bool value) { active = value; }

        /// <summary>
        /// Deactivating only clears the flag here. Unity also sends OnDisable to the object's
        /// enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            if (value)
                Engine.Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed)
                    return (T)(object)c;
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        private Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (!isPrefab)
                Engine.Register(c);
            return c;
        }

        /// <summary>Calls the named method on every behaviour of this object and its children.</summary>
        internal void BroadcastMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour)
                    Engine.Send((MonoBehaviour)c, methodName, null);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.BroadcastMessage(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public virtual Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    /// <summary>Translation-only hierarchy: a child's position is its parent's plus its local position.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 euler;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public override Transform transform { get { return this; } }

        /// <summary>
        /// This is read-only and internal in this stub. Unity's Transform.parent is public and can
        /// be set, doing what SetParent does with the world position kept.
        /// </summary>
        internal Transform parent { get { return parentTransform; } }

        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            Vector3 world = worldPositionStays ? position : localPosition;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null)
                value.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>Angles in degrees, read back from 0 to 360.</summary>
        public Vector3 eulerAngles
        {
            get { return euler; }
            set { euler = new Vector3(Repeat(value.x), Repeat(value.y), Repeat(value.z)); }
        }

        private static float Repeat(float angle)
        {
            angle %= 360f;
            return angle < 0f ? angle + 360f : angle;
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found here. Unity's Find also takes
        /// a slash-separated path through the children.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in children)
                if (child.name == childName)
                    return child;
            return null;
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float waitLeft;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
