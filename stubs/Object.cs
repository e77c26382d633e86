// Stand-in for the Unity engine (the host of the scripts in src/): objects, components and the
// messages the host sends them. Only what src/, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        bool destroyed;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            Alive(a) && Alive(b) ? ReferenceEquals(a, b) : !Alive(a) && !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => o is Object other && this == other;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction happens at once and only OnDestroy is sent. Unity destroys at the end of the
        /// frame and sends OnDisable first to enabled behaviours.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go)
                foreach (Component c in go.components.ToArray()) Destroy(c);
            else if (obj is Component component)
            {
                GameObject.Send(component, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool isStatic;
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only Awake is sent, unlike Unity, which also sends OnEnable and later Start.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>
        /// A method that no component has is skipped silently, whereas Unity's SendMessage logs an
        /// error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) Send(c, methodName);
        }

        // Out of play mode only [ExecuteInEditMode] scripts get messages; a disabled behaviour gets no Update.
        internal static void Send(Component c, string methodName)
        {
            if (!Application.isPlaying && !c.GetType().IsDefined(typeof(ExecuteInEditMode), true)) return;
            if (methodName == "Update" && c is Behaviour b && !b.enabled) return;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(c, null); return; }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 up = new Vector3(0, 1, 0);
    }

    public static class Application
    {
        public static bool isPlaying = true;
    }

    public static class Debug
    {
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
