// Stands in for the Unity engine: objects, components, the transform hierarchy and the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every GameObject of the loaded scene.
        internal static readonly List<GameObject> live = new List<GameObject>();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            live.SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();

        /// <summary>
        /// Destroy removes the object at once, where Unity waits for the end of the frame; a
        /// component passed here fails the GameObject cast, where Unity removes only that
        /// component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            live.Remove(gameObject);
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Unlike Unity, this neither calls Awake nor adds the components that a RequireComponent
        /// attribute names.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the named method on every script of this object that has one, as the engine calls Start or Update.
        public void SendMessage(string methodName, object value = null)
        {
            // When no script has the method, nothing happens; Unity by default logs an error
            // instead.
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
            {
                script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(script, value == null ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        // Only the form that keeps the local pose: the engine's part parents objects before placing them.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        public Vector3 TransformPoint(Vector3 position) => this.position + rotation * position;
        public Vector3 InverseTransformPoint(Vector3 position) => Quaternion.Inverse(rotation) * (position - this.position);
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
