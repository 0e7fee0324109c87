// Stands in for the Unity engine core: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject), the coroutine yield types and the serialization attributes.
// Lifecycle, messages and copying live in Engine (CoreEngine.cs, CoreClone.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static void Destroy(Object o) => Engine.Destroy(o);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components are searched, so asking for GameObject here gives an empty array, unlike
        /// Unity, where FindObjectsOfType&lt;GameObject&gt;() returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.Where(c => !c.destroyed && c.gameObject.Live).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true, asset;
        internal SceneData home;

        public GameObject(string name = "New Game Object") : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            Engine.Register(this);
            Engine.Create(this, transformType);
        }

        public Transform transform => _transform;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

        // Assets and scenes are the root's.
        internal bool IsAsset => _transform.root.gameObject.asset;
        internal SceneData Home => IsAsset ? null : _transform.root.gameObject.home;
        internal bool Live => activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Add(this, type);

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool all, List<T> list)
        {
            if (!all && !g.activeInHierarchy) return;
            list.AddRange(g.components.OfType<T>());
            foreach (var k in g._transform.children) Collect(k.gameObject, all, list);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        public bool CompareTag(string tag) => this.tag == tag;
        public void SendMessage(string methodName, object value = null) => Engine.SendMessage(this, methodName, value);

        // By name, or by an "a/b" path (a leading "/" anchors at a root); active scene objects only.
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.Live && Matches(g._transform, parts, parts.Length - 1));
        }

        static bool Matches(Transform t, string[] parts, int i)
        {
            if (i < 0) return true;
            if (i == 0 && parts[0] == "") return t == null;
            return t != null && t.gameObject.name == parts[i] && Matches(t._parent, parts, i - 1);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, enabledAndActive, held;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject._transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.Refresh(this); }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.FillDefaults(o, 0);
            return o;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal int frame;
        internal float until;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// Header and Space take their usage from PropertyAttribute here, so only one of each fits on a
    /// field, while Unity marks both AllowMultiple and lets a field carry several.
    /// </summary>
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    /// <summary>
    /// This stub has no parameterless constructor, so a bare [Space] does not compile, unlike
    /// Unity, where it gives a default height of 8.
    /// </summary>
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute(float height) { this.height = height; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
