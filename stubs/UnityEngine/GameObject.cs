// Stands in for Unity's engine (GameObject): the plainest working stand-in. A new GameObject joins the
// live world (Engine.Objects); its hierarchy goes through Transform.parent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// A template (an asset bundle's prefab, or a copy being built) is not part of the live
        /// world: it gets no messages and no frames.
        /// </summary>
        internal bool isTemplate;
        internal bool dontDestroyOnLoad;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            if (!template)
                Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parentTransform;
                return active && (ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy);
            }
        }

        internal bool IsLive
        {
            get { return !destroyed && !isTemplate; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components named by [RequireComponent] first; Awake and OnEnable run at once
        /// when the object is active.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                    AddComponent(required.type);
            }
            var component = AddComponentOnly(componentType);
            var behaviour = component as Behaviour;
            if (behaviour != null)
                Engine.Refresh(behaviour);
            return component;
        }

        internal Component AddComponentOnly(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var component in components)
            {
                if (component is T)
                    found.Add((T)(object)component);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>
        /// This object first, then its children depth first; inactive objects only when asked.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (var child in transform.children)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        /// <summary>
        /// Missing art: a clip is blank (it has no curves), so sampling it at any time leaves the
        /// object as it is.
        /// </summary>
        public void SampleAnimation(AnimationClip clip, float time)
        {
        }

        internal void MakeLive()
        {
            isTemplate = false;
            Engine.Register(this);
            foreach (var child in transform.children)
                child.gameObject.MakeLive();
        }
    }
}
