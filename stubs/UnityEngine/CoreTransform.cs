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
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => p == null ? lp : p.TransformPoint(lp);
            set => lp = p == null ? value : p.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : p.rotation * p.Mirror(lr);
            set => lr = p == null ? value : p.Mirror(Quaternion.Inverse(p.rotation) * value);
        }

        // A child's rotation seen through this transform's mirroring scale (its own inverse).
        Quaternion Mirror(Quaternion q)
        {
            float sx = Mathf.Sign(ls.x), sy = Mathf.Sign(ls.y), sz = Mathf.Sign(ls.z);
            if (sx * sy * sz > 0) return q;
            return new Quaternion(-q.x * sx, -q.y * sy, -q.z * sz, q.w);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            point = lp + lr * Vector3.Scale(ls, point);
            return p == null ? point : p.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (p != null) point = p.InverseTransformPoint(point);
            return Vector3.Scale(Inverse(ls), Quaternion.Inverse(lr) * (point - lp));
        }

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p == null ? this : p.root;

        public void SetParent(Transform parent) => SetParent(parent, true);

        // worldPositionStays keeps the world pose; otherwise the local values stay.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, p)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var home = gameObject.Home;
            bool asset = gameObject.IsAsset;
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
            if (parent == null) { gameObject.home = home; gameObject.asset = asset; }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = parent == null ? ws : Vector3.Scale(ws, Inverse(parent.lossyScale));
            }
            Engine.RefreshTree(gameObject);
        }

        // Local-space rotation by Euler angles.
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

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
                if ((t = t.kids.FirstOrDefault(k => k.gameObject.name == part)) == null) return null;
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
