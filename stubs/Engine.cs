// Stand-in for the Unity engine, not the engine: objects, components, messages, coroutines, cloning,
// the frame loop and scene loading, just enough for the game's scripts to run. The host (example/ or
// a test) builds scenes and steps frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, position);

        /// <summary>
        /// Destroys a GameObject after t seconds of game time, at the end of that frame.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroys.Add(((GameObject)obj, Time.time + t));

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        /// <summary>
        /// The first component of type T on an object that is active in the hierarchy.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => Engine.Components<T>(true).FirstOrDefault();
    }

    /// <summary>
    /// An object in a scene: a transform, components and child objects.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// Activating wakes what becomes active in the hierarchy; deactivating ends its coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            activeSelf = value;
            if (Engine.Building || was == activeInHierarchy)
            {
                return;
            }
            if (value)
            {
                Engine.WakeTree(this);
            }
            else
            {
                Engine.Sleep();
            }
        }
    }

    /// <summary>
    /// Base of everything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    /// <summary>
    /// A component that can be switched off.
    /// </summary>
    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A script: gets Awake, OnEnable and Update, and runs coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, Routine = routine };
            Engine.Coroutines.Add(coroutine);
            Engine.Advance(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.Coroutines.RemoveAll(c => c.Owner == this);
    }

    /// <summary>
    /// Position and scale, through the parents; rotation is not kept.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                var origin = parent == null ? new Vector3() : parent.position;
                var scale = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                localPosition = new Vector3((value.x - origin.x) / scale.x, (value.y - origin.y) / scale.y, (value.z - origin.z) / scale.z);
            }
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    /// <summary>
    /// A running coroutine.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal float ResumeAt;
    }

    /// <summary>
    /// Yielded by a coroutine to resume after this many seconds of game time.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// The frame's times; deltaTime is scaled by timeScale.
    /// </summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// The host's side of the stand-in: it builds scenes, steps frames and starts afresh.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(GameObject target, float at)> Destroys = new List<(GameObject, float)>();
        internal static bool Building;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs the builder, then wakes what it built, so its inspector fields are set first.
        /// </summary>
        public static void Build(Action builder)
        {
            var first = Objects.Count;
            Building = true;
            try
            {
                builder();
            }
            finally
            {
                Building = false;
            }
            foreach (var built in Objects.Skip(first).ToList())
            {
                Wake(built);
            }
        }

        /// <summary>
        /// Makes the scene that SceneManager.LoadScene(name) builds.
        /// </summary>
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>
        /// One frame: Updates, then coroutines that are due, then due destroys; a shown ad ends, and
        /// the frame's input and sounds are cleared.
        /// </summary>
        public static void Step(float seconds)
        {
            foreach (var source in Components<AudioSource>(false))
            {
                source.isPlaying = false;
            }
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            var due = Coroutines.ToList();
            foreach (var behaviour in Components<MonoBehaviour>(true).ToList())
            {
                if (behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (var coroutine in due.Where(c => Time.time >= c.ResumeAt))
            {
                if (Coroutines.Contains(coroutine))
                {
                    Advance(coroutine);
                }
            }
            foreach (var destroy in Destroys.Where(d => Time.time >= d.at).ToList())
            {
                Destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
            Advertisement.EndShow();
            Input.Clear();
        }

        /// <summary>
        /// Starts afresh: no objects, scenes, coroutines, input or shown ad, time at zero, and the
        /// same random sequence each time. PlayerPrefs stay, as they do across starts of the game.
        /// </summary>
        public static void Reset()
        {
            Objects.Clear();
            Coroutines.Clear();
            Destroys.Clear();
            scenes.Clear();
            Time.time = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Random.Generator = new System.Random(1);
            Input.Clear();
            Advertisement.Reset();
        }

        internal static IEnumerable<T> Components<T>(bool activeOnly) => Objects.Where(g => !activeOnly || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        internal static void LoadScene(string name)
        {
            foreach (var root in Objects.Where(g => g.transform.parent == null && !g.kept).ToList())
            {
                DestroyNow(root);
            }
            Build(scenes[name]);
        }

        internal static void Advance(Coroutine coroutine)
        {
            if (!coroutine.Routine.MoveNext())
            {
                Coroutines.Remove(coroutine);
                return;
            }
            coroutine.ResumeAt = Time.time + ((coroutine.Routine.Current as WaitForSeconds)?.Seconds ?? 0f);
        }

        internal static void WakeTree(GameObject target)
        {
            Wake(target);
            foreach (var child in target.transform.children.ToList())
            {
                WakeTree(child.gameObject);
            }
        }

        /// <summary>
        /// Awake once, then OnEnable on each activation, for the scripts of an active object.
        /// </summary>
        static void Wake(GameObject target)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken && target.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
                if (!behaviour.live && behaviour.enabled && target.activeInHierarchy)
                {
                    behaviour.live = true;
                    Send(behaviour, "OnEnable");
                }
            }
        }

        /// <summary>
        /// What is no longer active in the hierarchy loses its coroutines and gets OnEnable again
        /// when it next becomes active.
        /// </summary>
        internal static void Sleep()
        {
            foreach (var behaviour in Objects.Where(g => !g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>())
            {
                behaviour.live = false;
            }
            Coroutines.RemoveAll(c => !c.Owner.gameObject.activeInHierarchy);
        }

        static void DestroyNow(GameObject target)
        {
            foreach (var child in target.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            target.transform.parent?.children.Remove(target.transform);
            target.destroyed = true;
            target.components.ForEach(c => c.destroyed = true);
            Objects.Remove(target);
            Coroutines.RemoveAll(c => c.Owner.gameObject == target);
        }

        /// <summary>
        /// Messages are private methods, also those of a base class.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>
        /// Copies an object with its children and components; references to objects inside the
        /// original point at their copies. The copy keeps the original's own active state and
        /// wakes at once.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree((original as Component)?.gameObject ?? original as GameObject, map);
            copy.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                for (var type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    if (type == typeof(Component) || type == typeof(MonoBehaviour) || type == typeof(Transform))
                    {
                        continue;
                    }
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object inside && map.TryGetValue(inside, out var copied) ? copied : value);
                    }
                }
            }
            if (!Building)
            {
                WakeTree(copy);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name + "(Clone)") { activeSelf = source.activeSelf };
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => c != source.transform))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
