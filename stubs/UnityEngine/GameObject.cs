/*
 * Stand-in for Unity's GameObject: holds components, runs their Awake when added and their
 * OnEnable, Start and OnDisable as the object is activated and deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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
            component.Run("Awake");
            if (activeSelf && component is Behaviour behaviour && behaviour.enabled)
                behaviour.Activate();
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                if (!behaviour.enabled || behaviour.destroyed) continue;
                if (value) behaviour.Activate();
                else behaviour.Run("OnDisable");
            }
        }
    }
}
