// Stands in for Unity's engine (UnityEngine.Object): the plainest working stand-in. A destroyed object
// compares equal to null, as in Unity; Destroy takes effect at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var component = target as Component;
            var go = component != null ? component.gameObject : target as GameObject;
            // The flag is set on any GameObject here, with no root check, whereas Unity logs a
            // warning and ignores a GameObject that has a parent.
            if (!IsNull(go))
                go.dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Copies a GameObject (or the GameObject of a component, returning the copy's matching
        /// component) with its children and components. Serialized fields (public or
        /// [SerializeField]) are copied memberwise; references to objects inside the copied
        /// hierarchy are pointed at their copies, as Unity does. The copy is a new root.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var component = original as Component;
            var source = component != null ? component.gameObject : original as GameObject;
            // Unlike Unity, which also copies assets such as a ScriptableObject or Material, this
            // stub copies only a GameObject or a component's GameObject and throws this same
            // exception for any other kind of Object.
            if (IsNull(source))
                throw new ArgumentException("The Object you want to instantiate is null.");

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = Clone(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            foreach (var pair in map)
            {
                var from = pair.Key as Component;
                if (from != null && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            }
            clone.MakeLive();
            Engine.Refresh(clone);
            return component != null ? map[component] : clone;
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, true);
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            if (parent != null)
                clone.transform.parent = parent;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (var component in source.components)
            {
                if (component is Transform)
                    continue;
                var copy = clone.AddComponentOnly(component.GetType());
                var behaviour = component as Behaviour;
                if (behaviour != null)
                    ((Behaviour)copy).enabledValue = behaviour.enabledValue;
                map[component] = copy;
            }
            foreach (var child in source.transform.children)
                Clone(child.gameObject, clone.transform, map);
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object copied;
            var unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
                return map.TryGetValue(unityObject, out copied) ? copied : value;

            var array = value as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                for (var i = 0; i < arrayCopy.Length; i++)
                    arrayCopy.SetValue(CopyValue(arrayCopy.GetValue(i), map), i);
                return arrayCopy;
            }

            var list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    listCopy.Add(CopyValue(item, map));
                return listCopy;
            }
            // A serializable plain class instance, or a dictionary, ends up shared between the
            // original and the copy here, while Unity's serializer gives the copy its own
            // instance.
            return value;
        }
    }
}
