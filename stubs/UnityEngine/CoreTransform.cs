// Stands in for the Unity engine core: Transform (a real hierarchy with local and world pose) and RectTransform.
// World values compose like the engine's: position = parent.TransformPoint(localPosition), rotation =
// parent.rotation * localRotation, mirrored where the parent's scale mirrors (an odd count of negative axes:
// a negative x scale flips a turn), lossyScale = parent.lossyScale * localScale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 _localPosition, _localScale = Vector3.one;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _parent.Mirror(_localRotation);
            set => _localRotation = _parent == null ? value : _parent.Mirror(Quaternion.Inverse(_parent.rotation) * value);
        }

        // A child's rotation seen through this transform's mirroring scale (its own inverse).
        Quaternion Mirror(Quaternion q)
        {
            float sx = Mathf.Sign(_localScale.x), sy = Mathf.Sign(_localScale.y), sz = Mathf.Sign(_localScale.z);
            if (sx * sy * sz > 0) return q;
            return new Quaternion(-q.x * sx, -q.y * sy, -q.z * sz, q.w);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            point = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? point : _parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent != null) point = _parent.InverseTransformPoint(point);
            return Vector3.Scale(Inverse(_localScale), Quaternion.Inverse(_localRotation) * (point - _localPosition));
        }

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;

        public void SetParent(Transform parent) => SetParent(parent, true);

        // worldPositionStays keeps the world pose; otherwise the local values stay.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var home = gameObject.Home;
            bool asset = gameObject.IsAsset;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (parent == null) { gameObject.home = home; gameObject.asset = asset; }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                _localScale = parent == null ? ws : Vector3.Scale(ws, Inverse(parent.lossyScale));
            }
            Engine.RefreshTree(gameObject);
        }

        // Local-space rotation by Euler angles.
        public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // A child by name, or a path "a/b" below this transform.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.FirstOrDefault(k => k.gameObject.name == part)) == null) return null;
            return t;
        }
    }

    // anchoredPosition is the local x, y; rect is centred on the pivot with sizeDelta as its size.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
