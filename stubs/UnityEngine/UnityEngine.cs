/*
 * Stand-in for Unity: objects that compare equal to null once destroyed, game objects whose
 * components receive Awake, OnEnable, Start, OnDisable and OnDestroy by name as Unity sends them,
 * positions, and a renderer whose material keeps the float arrays passed to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object left, Object right)
        {
            bool leftNull = (object)left == null || left.destroyed;
            bool rightNull = (object)right == null || right.destroyed;
            return leftNull || rightNull ? leftNull && rightNull : ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right) => !(left == right);

        public static implicit operator bool(Object target) => target != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys at once, whereas Unity marks the object and destroys it at the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is GameObject owner)
            {
                foreach (Component component in owner.Components.ToList()) Destroy(component);
                owner.destroyed = true;
            }
            else if (target is Component component && !component.destroyed)
            {
                if (component is Behaviour behaviour && behaviour.isActiveAndEnabled)
                    component.Run("OnDisable");
                component.Run("OnDestroy");
                component.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public Transform transform { get; } = new Transform();

        public bool activeSelf { get; private set; } = true;

        internal IEnumerable<Component> Components => components;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            // Awake runs even when the game object is inactive, whereas Unity waits until the
            // object is first activated.
            component.Run("Awake");
            if (activeSelf && component is Behaviour behaviour) behaviour.Activate();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                if (behaviour.destroyed) continue;
                if (value) behaviour.Activate();
                else behaviour.Run("OnDisable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal void Run(string message)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance |
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }

    public class Behaviour : Component
    {
        private bool hasStarted;

        /// <summary>
        /// Only the game object's own flag counts here; this stub has no enabled property or parent
        /// objects, both of which Unity's isActiveAndEnabled checks.
        /// </summary>
        public bool isActiveAndEnabled => !destroyed && gameObject.activeSelf;

        internal void Activate()
        {
            Run("OnEnable");
            if (hasStarted) return;
            hasStarted = true;
            // Start runs at once, inside the same call as OnEnable, whereas Unity runs it later,
            // before the component's first Update.
            Run("Start");
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class Transform
    {
        public Vector3 position { get; set; }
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

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public sealed class MeshRenderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public sealed class Material
    {
        private readonly Dictionary<string, float[]> arrays = new Dictionary<string, float[]>();

        public void SetFloatArray(string name, float[] values) => arrays[name] = (float[])values.Clone();

        public float[] GetFloatArray(string name) => arrays.GetValueOrDefault(name);
    }
}
