// Engine stand-in (UnityEngine): the engine player's loop. Scenes are built by functions that the
// host registers; one Step is one frame at 1/60 s, in the order that Unity runs a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool building;
        private static string switchTo;

        /// <summary>Where Debug.Log, analytics and errors are printed.</summary>
        public static TextWriter Output = Console.Out;
        public static string ActiveScene { get; private set; }
        public static float SceneTime { get; private set; }
        public static bool QuitRequested { get; set; }
        /// <summary>Runs at the start of each frame, before the game reads its input.</summary>
        internal static event Action InputPhase;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static bool HasScene(string name) { return scenes.ContainsKey(name); }

        /// <summary>Removes a built object and its children from the scene: a prefab is never awoken or updated.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (Component c in go.components)
                Unregister(c);
            foreach (Transform child in go.transform.children)
                MakePrefab(child.gameObject);
            return go;
        }

        internal static void RequestScene(string name) { switchTo = name; }

        /// <summary>Destroys the active scene's objects, builds the named scene and awakes it.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
                throw new ArgumentException("No scene named " + name);
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            components.Clear();
            colliders.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            loads.Clear();
            switchTo = null;
            ActiveScene = name;
            SceneTime = 0f;
            Output.WriteLine("scene: " + name);
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    Awaken(go);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Only the routines waiting when the frame begins resume in it, as in Unity: one
            // started during this frame has already run to its first yield.
            Coroutine[] waiting = coroutines.ToArray();
            if (InputPhase != null)
                InputPhase();
            // Each frame here lasts exactly FrameTime of unscaled time, unlike Unity, where
            // deltaTime follows the measured length of each frame.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            SceneTime += FrameTime;

            Physics2D.SendTriggers();

            // A frame here sends only Start and Update to behaviours, while Unity also sends
            // FixedUpdate and LateUpdate each frame, which Step never does.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    object routine = Send(b, "Start", null);
                    if (routine is IEnumerator)
                        StartCoroutine(b, (IEnumerator)routine);
                }
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Live(b))
                    Send(b, "Update", null);

            foreach (Coroutine c in waiting)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                object wait = c.routine.Current;
                if (wait is WaitForSeconds)
                {
                    c.waitLeft -= Time.deltaTime;
                    if (c.waitLeft > 0f)
                        continue;
                }
                else if (wait is WWW && !((WWW)wait).isDone)
                    continue;
                // Any yielded value other than WaitForSeconds or an unfinished WWW resumes on the
                // next Step. In Unity, a yielded Coroutine instead waits for that routine to
                // finish, and WaitForEndOfFrame resumes at the end of the same frame.
                Resume(c);
            }

            foreach (Object o in toDestroy.ToArray())
                DestroyNow(o);
            toDestroy.Clear();

            if (switchTo == null)
            {
                foreach (AsyncOperation op in loads)
                    if (op.allowSceneActivation)
                        switchTo = op.sceneName;
            }
            if (switchTo != null)
                LoadScene(switchTo);
        }

        internal static bool Live(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Register(Component c)
        {
            components.Add(c);
            if (c is Collider2D)
                colliders.Add((Collider2D)c);
            if (c is MonoBehaviour)
            {
                behaviours.Add((MonoBehaviour)c);
                if (!building && c.gameObject.activeInHierarchy)
                    Awake((MonoBehaviour)c);
            }
        }

        private static void Unregister(Component c)
        {
            components.Remove(c);
            if (c is Collider2D)
                colliders.Remove((Collider2D)c);
            if (c is MonoBehaviour)
                behaviours.Remove((MonoBehaviour)c);
        }

        private static void Awake(MonoBehaviour b)
        {
            if (b.awoken)
                return;
            b.awoken = true;
            Send(b, "Awake", null);
        }

        /// <summary>Awakes the behaviours of an active object and its children, once each.</summary>
        internal static void Awaken(GameObject go)
        {
            if (building || go.isPrefab || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    Awake((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        /// <summary>Calls a message by name, public or private, with or without its one parameter.</summary>
        internal static object Send(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Output.WriteLine("error: " + e.InnerException);
                return null;
            }
        }

        private static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m))
                return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1)
                        m = candidate;
            }
            methods[(type, name)] = m;
            return m;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        private static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Output.WriteLine("error: " + e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            if (c.routine.Current is WaitForSeconds)
                c.waitLeft = ((WaitForSeconds)c.routine.Current).seconds;
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o))
                toDestroy.Add(o);
        }

        private static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Remove((Component)o);
                ((Component)o).gameObject.components.Remove((Component)o);
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
                DestroyNow(child.gameObject);
            foreach (Component c in go.components)
                Remove(c);
            go.destroyed = true;
            objects.Remove(go);
            if (go.transform.parent != null && !go.transform.parent.destroyed)
                go.transform.parent.children.Remove(go.transform);
        }

        private static void Remove(Component c)
        {
            if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                Send((MonoBehaviour)c, "OnDestroy", null);
            c.destroyed = true;
            Unregister(c);
        }

        /// <summary>
        /// Clones an object with its children into the active scene, copying every component's
        /// fields and pointing the fields that refer inside the original at the clone's own parts.
        /// </summary>
        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is GameObject ? (GameObject)(Object)original : ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (Object o in map.Values)
                if (o is Component && !(o is Transform))
                    Repoint((Component)o, map);
            foreach (Object o in map.Values)
            {
                if (o is GameObject)
                    objects.Add((GameObject)o);
                else if (!(o is Transform))
                    Register((Component)o);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform, false);
            go.layer = source.layer;
            go.SetActiveQuietly(source.activeSelf);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.eulerAngles = source.transform.eulerAngles;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component copy = c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour)
                    ((MonoBehaviour)copy).awoken = ((MonoBehaviour)copy).started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            // Only fields holding an Object or an Object array are repointed here, unlike Unity's
            // Instantiate, which also remaps references held in List fields.
            for (Type t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    Object target;
                    if (value is Object && map.TryGetValue((Object)value, out target))
                        f.SetValue(c, target);
                    else if (value is Object[])
                    {
                        Array array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) is Object && map.TryGetValue((Object)array.GetValue(i), out target))
                                array.SetValue(target, i);
                        f.SetValue(c, array);
                    }
                }
            }
        }
    }
}
