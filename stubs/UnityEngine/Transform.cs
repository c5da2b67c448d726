// Stand-in for UnityEngine's Transform: the hierarchy (parent, children, root, Find, SetParent),
// local and world position, rotation and scale, directions, and the point and direction
// transforms between local and world space. Each Transform keeps its local values; the world ones
// are worked out through the parents (scale as a per-axis product, as lossyScale is).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of a GameObject, and its place in the hierarchy.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Vector3 LocalPosition = Vector3.zero;
        private Quaternion LocalRotation = Quaternion.identity;
        private Vector3 LocalScale = Vector3.one;
        private Transform Parent;
        internal readonly List<Transform> ChildList = new List<Transform>();

        /// <summary>
        /// A replacement Transform (a RectTransform) takes the old one's values and place.
        /// </summary>
        internal void TakeOver(Transform old)
        {
            LocalPosition = old.LocalPosition;
            LocalRotation = old.LocalRotation;
            LocalScale = old.LocalScale;
            Parent = old.Parent;
            if (Parent != null)
            {
                Parent.ChildList[Parent.ChildList.IndexOf(old)] = this;
            }
            foreach (Transform child in old.ChildList)
            {
                child.Parent = this;
                ChildList.Add(child);
            }
            old.ChildList.Clear();
            old.Parent = null;
        }

        #region Hierarchy
        public Transform parent
        {
            get => Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform current = this;
                while (current.Parent != null)
                {
                    current = current.Parent;
                }
                return current;
            }
        }

        public int childCount => ChildList.Count;

        public Transform GetChild(int index)
        {
            return ChildList[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves under parent (null: to the scene root). With worldPositionStays the world position,
        /// rotation and scale are kept; otherwise the local ones are.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, Parent))
            {
                return;
            }
            for (Transform ancestor = parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor == this)
                {
                    Debug.LogError("SetParent: '" + name + "' can't be a child of itself or of its children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            AttachSilently(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                LocalScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            Lifecycle.RefreshHierarchy(gameObject);
        }

        /// <summary>
        /// Puts this under parent keeping the local values, without sending messages.
        /// </summary>
        internal void AttachSilently(Transform parent)
        {
            Parent?.ChildList.Remove(this);
            Parent = parent;
            parent?.ChildList.Add(this);
        }

        /// <summary>
        /// The child by name, or by a path of names ("Arm/Hand") below this Transform.
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.ChildList)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return ChildList.ToArray().GetEnumerator();
        }
        #endregion

        #region Local values
        public Vector3 localPosition
        {
            get => LocalPosition;
            set => LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => LocalRotation;
            set => LocalRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => LocalScale;
            set => LocalScale = value;
        }
        #endregion

        #region World values
        public Vector3 position
        {
            get => Parent == null ? LocalPosition : Parent.TransformPoint(LocalPosition);
            set => LocalPosition = Parent == null ? value : Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => Parent == null ? LocalRotation : Parent.rotation * LocalRotation;
            set => LocalRotation = Quaternion.Normalize(Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value);
        }

        /// <summary>
        /// The world scale as the product of the local scales up the hierarchy.
        /// </summary>
        public Vector3 lossyScale => Parent == null ? LocalScale : Vector3.Scale(Parent.lossyScale, LocalScale);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        /// <summary>
        /// Setting it turns the Transform the shortest way that brings its right axis onto the value.
        /// </summary>
        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = FromTo(Vector3.right, value);
        }

        /// <summary>
        /// Setting it turns the Transform the shortest way that brings its up axis onto the value.
        /// </summary>
        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = FromTo(Vector3.up, value);
        }

        /// <summary>
        /// The rotation about the axis perpendicular to both that turns from onto to.
        /// </summary>
        private static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            Vector3 target = to.normalized;
            if (target.sqrMagnitude < 1e-12f)
            {
                return Quaternion.identity;
            }
            float cos = Mathf.Clamp(Vector3.Dot(from, target), -1f, 1f);
            Vector3 axis = Vector3.Cross(from, target);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (cos > 0f)
                {
                    return Quaternion.identity;
                }
                axis = Vector3.Cross(from, Mathf.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up);
            }
            return Quaternion.AngleAxis(MathF.Acos(cos) * Mathf.Rad2Deg, axis.normalized);
        }
        #endregion

        #region Space conversions
        /// <summary>
        /// A point from local to world space: scale, rotate and move through every parent.
        /// </summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 result = LocalPosition + LocalRotation * Vector3.Scale(LocalScale, position);
            return Parent == null ? result : Parent.TransformPoint(result);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 local = Parent == null ? position : Parent.InverseTransformPoint(position);
            return Divide(Quaternion.Inverse(LocalRotation) * (local - LocalPosition), LocalScale);
        }

        /// <summary>
        /// A direction from local to world space: rotated only, its length kept.
        /// </summary>
        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        private static Vector3 Divide(Vector3 value, Vector3 scale)
        {
            return new Vector3(
                scale.x == 0f ? 0f : value.x / scale.x,
                scale.y == 0f ? 0f : value.y / scale.y,
                scale.z == 0f ? 0f : value.z / scale.z);
        }
        #endregion

        #region Movement
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion rotationBy = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = LocalRotation * rotationBy;
            }
            else
            {
                rotation = rotationBy * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = LocalRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        /// <summary>
        /// Turns about an axis in the Transform's own space by an angle in radians (the form of the
        /// old API that Rotate(axis, degrees) replaced).
        /// </summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            Rotate(axis, angle * Mathf.Rad2Deg, Space.Self);
        }

        /// <summary>
        /// Turns about the world axis through point, moving the position along.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        /// <summary>
        /// Points forward at the world position, with up as near worldUp as it can be.
        /// </summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-12f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(direction, worldUp);
        }
        #endregion
    }
}
