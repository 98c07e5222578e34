// Stand-in for the Unity engine, not the engine: the value types, input, 2D picking, preferences,
// attributes and the plain components that the game's scripts use. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2();

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    /// <summary>
    /// An axis-aligned box; Contains includes its faces.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public bool Contains(Vector3 point) => Math.Abs(point.x - center.x) <= size.x / 2f && Math.Abs(point.y - center.y) <= size.y / 2f && Math.Abs(point.z - center.z) <= size.z / 2f;
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws when min is greater than max; Unity's Mathf.Clamp does not throw in
        /// that case.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Floor(float f) => MathF.Floor(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
    }

    public static class Random
    {
        internal static System.Random Generator = new System.Random();

        /// <summary>
        /// The maximum is excluded.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : Generator.Next(minInclusive, maxExclusive);

        /// <summary>
        /// The maximum is included.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)(Generator.Next() / (double)(int.MaxValue - 1)) * (maxInclusive - minInclusive);
    }

    /// <summary>
    /// Preferences, kept in memory.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
    }

    public enum KeyCode { J, K, R }

    /// <summary>
    /// The host presses the mouse or a key for the next frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;

        static bool mouseDown;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static void Press(Vector3 position)
        {
            mousePosition = position;
            mouseDown = true;
        }

        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void Clear()
        {
            mouseDown = false;
            keys.Clear();
        }
    }

    /// <summary>
    /// Screen and world units are the same here.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active Camera is returned, whatever its tag; in Unity, Camera.main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the zero direction is cast: a hit is an active collider whose bounds hold the point.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Engine.Components<BoxCollider2D>(true).FirstOrDefault(c => c.enabled && c.bounds.Contains(origin))
        };
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1f, 1f);

        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size));
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f);
        public Sprite sprite;
    }

    /// <summary>
    /// Animations are not played.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// The trigger name is ignored here; in Unity it sets that trigger parameter on the
        /// animator's controller.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }

    /// <summary>
    /// Nothing is heard: a play shows as isPlaying until the next frame starts.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool mute;
        public bool isPlaying { get; internal set; }

        public void Play() => isPlaying = true;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class Canvas : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        Color startColor = new Color(1f, 1f, 1f);

        public MainModule main => new MainModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped; Unity draws it above the field in the inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The listed types are dropped; in Unity, adding a script with this attribute also adds
        /// the required components to its object.
        /// </summary>
        public RequireComponent(params Type[] types)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every root object not kept by DontDestroyOnLoad, then builds the scene.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
