// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which can't be had here.
// Only the members that src/ and the example call: real arithmetic for the vectors, Mathf and an
// orthographic camera, and the engine's own part, adding components and running frames (Engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only a null check in this stub; Unity's also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return (object)exists != null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf = true;

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        /// <summary>
        /// Only sets the flag: RunFrame still calls Update on an inactive object's behaviours,
        /// which Unity would not.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    // The engine's own part: each frame advances Time.time by Time.deltaTime, then calls every new
    // MonoBehaviour's Start once and every MonoBehaviour's Update, in the order they were added.
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static void NewScene()
        {
            behaviours.Clear();
            Time.time = 0f;
        }

        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                Call(behaviour, "Update");
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(behaviour, null);
            }
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Always orthographic and ignores rotation in this stub; Unity's follows the camera's
        /// projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var aspect = (float)Screen.width / Screen.height;
            var x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            var y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
            return transform.position + new Vector3(x, y, position.z);
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 forward = new Vector3(0f, 0f, 1f);

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static readonly Color green = new Color(0f, 1f, 0f);
        public static readonly Color black = new Color(0f, 0f, 0f);
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return Math.Max(0f, Math.Min(1f, value));
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// Throws when given no values; Unity's gives 0.
        /// </summary>
        public static float Min(params float[] values)
        {
            var result = values[0];
            foreach (var value in values)
            {
                result = Math.Min(result, value);
            }
            return result;
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// Fixed at 1/60 s per frame in this stub; Unity's varies with the real frame time.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Never reaches 1 in this stub; Unity's range includes 1.
        /// </summary>
        public static float value
        {
            get { return (float)random.NextDouble(); }
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Debug
    {
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: AddComponent in this stub adds no required component, as Unity's
        /// would.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color;
    }
}
