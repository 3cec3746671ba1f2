// Stand-in for the Unity engine (UnityEngine): objects and components, the engine's frame with its
// Invoke calls and coroutines, time, input, camera, 2D physics shapes, textures and text assets.
// Only the members that the actions and the host call; there is no rendering and no physics step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// A copy of original; a GameObject is copied with copies of its components.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)original.Copy();

        internal virtual Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        internal override Object Copy()
        {
            GameObject copy = (GameObject)base.Copy();
            copy.name = name + "(Clone)";
            copy.components = components.Select(c =>
            {
                Component component = (Component)c.Copy();
                component.gameObject = copy;
                return component;
            }).ToList();
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);

        /// <summary>
        /// Turns the transform by Euler angles about its own axes.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// A world point in this transform's space: position, rotation and scale undone.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = rotation.Inverse() * (point - position);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Engine.invokes.Add((this, method, Time.time + time));
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.target == this);
        }
    }

    /// <summary>
    /// The engine's frame, which the host plays: not part of Unity's API.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour target, MethodInfo method, float time)> invokes = new List<(MonoBehaviour, MethodInfo, float)>();
        private static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <summary>
        /// Plays the engine's part of a frame, after the scripts' updates: time grows by
        /// Time.deltaTime, buttons pressed before it are no longer new, due Invoke calls run and
        /// running coroutines resume.
        /// </summary>
        public static void PlayFrame()
        {
            Time.time += Time.deltaTime;
            Input.buttonsDown.Clear();

            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                due.method.Invoke(due.target, null);
            }

            foreach (IEnumerator routine in coroutines.ToList())
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// Runs the routine to its first yield; it resumes on each later frame.
        /// </summary>
        internal static void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; set; } = 1f / 60f;

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    /// <summary>
    /// The legacy input manager; the host sets the mouse position and presses buttons.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// The host's part: the button goes down on this frame.
        /// </summary>
        public static void PressMouseButton(int button) => buttonsDown.Add(button);

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
    }

    /// <summary>
    /// An orthographic camera looking along +z from its position.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public int pixelWidth { get; set; } = 1920;

        public int pixelHeight { get; set; } = 1080;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * pixelWidth / pixelHeight;
            Vector3 centre = gameObject.transform.position;
            Vector3 origin = new Vector3(
                centre.x + (pos.x / pixelWidth * 2f - 1f) * halfWidth,
                centre.y + (pos.y / pixelHeight * 2f - 1f) * halfHeight,
                centre.z);
            return new Ray(origin, new Vector3(0f, 0f, 1f));
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }

        public Vector3 direction { get; }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; }

        public float y { get; }

        public float width { get; }

        public float height { get; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; }

        public Vector3 size { get; }

        public Vector3 min => center - size * 0.5f;

        public Vector3 max => center + size * 0.5f;
    }

    public abstract class Collider2D : Component
    {
        public abstract Bounds bounds { get; }

        public abstract bool OverlapPoint(Vector2 point);
    }

    /// <summary>
    /// A circle round the object's position plus offset; rotation and scale are not applied.
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public Vector2 offset { get; set; }

        public float radius { get; set; } = 0.5f;

        private Vector3 Centre => gameObject.transform.position + offset;

        public override Bounds bounds => new Bounds(Centre, new Vector3(2f * radius, 2f * radius, 0f));

        public override bool OverlapPoint(Vector2 point)
        {
            float dx = point.x - Centre.x;
            float dy = point.y - Centre.y;
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    /// <summary>
    /// Holds the body's velocities; no simulation moves it.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public float angularVelocity { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>
        /// A sprite of the rect's pixels; pivot is relative to the rect (0 to 1).
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { bounds = new Bounds(center, size) };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
