// Stand-in for Unity's Transform: parent and children, local and world position and rotation (the
// world values are the parent's transform of the local ones), Euler angles, scale and child lookup
// by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        Transform parentTransform;

        Vector3 localPos;

        Quaternion localRot = Quaternion.identity;

        Vector3 scale = Vector3.one;

        // The Euler angles last set, read back as set (in 0..360) until the rotation is set otherwise.
        Vector3? eulerHint;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set
            {
                localRot = value.Normalized();
                eulerHint = null;
            }
        }

        public Vector3 localScale
        {
            get => scale;
            set => scale = value;
        }

        public Vector3 localEulerAngles
        {
            get => eulerHint ?? localRot.eulerAngles;
            set
            {
                localRot = Quaternion.Euler(value);
                eulerHint = Quaternion.Wrap(value);
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRotation = parentTransform == null ? value : parentTransform.rotation.Inverse() * value;
        }

        public Vector3 eulerAngles
        {
            get => parentTransform == null ? localEulerAngles : rotation.eulerAngles;
            set
            {
                if (parentTransform == null)
                {
                    localEulerAngles = value;
                }
                else
                {
                    rotation = Quaternion.Euler(value);
                }
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                // World scale is not kept in this stub, because the local scale stays as it is;
                // Unity also adjusts the local scale.
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a descendant by a path of child names such as "car/Body".</summary>
        public Transform FindChild(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/'))
            {
                found = found.children.Find(c => c.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        internal Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        /// <summary>
        /// Applies only this transform's own scale, unlike Unity's TransformPoint, which also
        /// applies every ancestor's scale.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(scale, point);

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = rotation.Inverse() * (point - position);
            for (int axis = 0; axis < 3; axis++)
            {
                local[axis] = scale[axis] == 0f ? 0f : local[axis] / scale[axis];
            }
            return local;
        }

        internal void CopyLocal(Transform source, Transform newParent)
        {
            parentTransform = newParent;
            newParent?.children.Add(this);
            localPos = source.localPos;
            localRot = source.localRot;
            scale = source.scale;
            eulerHint = source.eulerHint;
        }
    }
}
