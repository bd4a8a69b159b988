// Stands in for Unity's engine (Transform): the plainest working stand-in. Position and scale only (no
// rotation); setting parent keeps the world position and scale, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
            localScale = Vector3.one;
        }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; }

        public Vector3 position
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                    return localPosition;
                return parentTransform.position + Multiply(parentTransform.lossyScale, localPosition);
            }
            set
            {
                localPosition = ReferenceEquals(parentTransform, null)
                    ? value
                    : Divide(value - parentTransform.position, parentTransform.lossyScale);
            }
        }

        /// <summary>
        /// Private in this stub, while Unity exposes lossyScale publicly.
        /// </summary>
        private Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                    return localScale;
                return Multiply(parentTransform.lossyScale, localScale);
            }
        }

        /// <summary>
        /// Unity also offers SetParent(parent, worldPositionStays), which this stub lacks; here
        /// reparenting always keeps the world position and scale.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (ReferenceEquals(parentTransform, value))
                    return;
                var worldPosition = position;
                var worldScale = lossyScale;
                if (!ReferenceEquals(parentTransform, null))
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (!ReferenceEquals(value, null))
                    value.children.Add(this);
                localScale = ReferenceEquals(value, null) ? worldScale : Divide(worldScale, value.lossyScale);
                position = worldPosition;
                Engine.Refresh(gameObject);
            }
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? a.x : a.x / b.x, b.y == 0f ? a.y : a.y / b.y, b.z == 0f ? a.z : a.z / b.z);
        }
    }
}
