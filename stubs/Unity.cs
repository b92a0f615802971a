// Stand-in for the Unity engine: plain objects and components, with no engine behind them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public enum ForceMode
    {
        Impulse
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public class Object
    {
        public static void DestroyImmediate(Component component)
        {
            component.gameObject.components.Remove(component);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => (T)gameObject.components.Find(c => c is T);
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Transform parent;
        /// <summary>
        /// position and localPosition are independent fields here, so setting parent or either
        /// position never updates the other, unlike Unity, which derives them through the parent
        /// hierarchy.
        /// </summary>
        public Vector3 position, localPosition, eulerAngles;
        /// <summary>
        /// forward stays fixed here whatever eulerAngles holds; in Unity it follows the rotation.
        /// </summary>
        public Vector3 forward = new Vector3(0f, 0f, 1f);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Does nothing here; Unity's Rigidbody applies the force.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode)
        {
        }
    }

    public class CharacterController : Component
    {
    }
}

namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : Component
    {
    }

    public class GridLayoutGroup : Component
    {
    }

    public class ContentSizeFitter : Component
    {
    }
}
