// Stands in for UnityEngine.GameObject and Transform / RectTransform (hierarchy, activation, lookups).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> _comps = new List<Component>();
        internal Transform _transform;
        internal bool _active = true, _ddol, _asset;
        internal bool _placeholder; // scene or prefab content: lookups of what is not there answer placeholders

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform; in Unity, only UI
            // objects have one and a plain GameObject gets a Transform.
            _transform = new RectTransform { _go = this };
            _comps.Add(_transform);
            _placeholder = Engine.Building;
            Engine.Objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (_dead || _asset) return false;
                for (var t = _transform; t != null; t = t._parent) if (!t._go._active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            var before = _transform.SelfAndDescendants().Where(t => t._go.activeInHierarchy).Select(t => t._go).ToList();
            _active = value;
            if (value) Engine.Activate(this);
            else foreach (var go in before) Engine.Deactivated(go);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in r.types)
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _comps.Add(c);
            if (_placeholder) Engine.FillPlaceholders(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        /// <summary>
        /// Unlike Unity, where GetComponent returns null when the component is absent, an object
        /// made while the scene was being built (_placeholder) adds and returns the missing
        /// component whenever Engine.CanAdd allows that type.
        /// </summary>
        public Component GetComponent(Type type)
        {
            foreach (var c in _comps) if (type.IsInstanceOfType(c) && !c._dead) return c;
            if (_placeholder && Engine.CanAdd(type)) return AddComponent(type);
            return null;
        }
        public T[] GetComponents<T>() { return _comps.Where(c => c is T && !c._dead).Cast<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _transform.SelfAndDescendants().Where(t => includeInactive || t._go.activeInHierarchy)
                .SelectMany(t => t._go._comps).Where(c => c is T && !c._dead).Cast<T>().ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            foreach (var t in _transform.SelfAndDescendants())
                if (t._go.activeInHierarchy)
                    foreach (var c in t._go._comps) if (c is T found && !c._dead) return found;
            // As with GetComponent, a placeholder object falls back to adding the missing
            // component to itself instead of giving default(T) as Unity would.
            return _placeholder && Engine.CanAdd(typeof(T)) ? GetComponent<T>() : default(T);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) { return Engine.FindPath(name, true, true); }
        /// <summary>
        /// A tag that matches no active object gives null here, even when the tag was never
        /// defined; Unity throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        Vector3 _lpos, _lscale = Vector3.one;
        Quaternion _lrot = Quaternion.identity;

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in _children.ToArray()) foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || p?._go == null) p = null;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = _go.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; if (p != null) { var ps = p.lossyScale; _lscale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); } else _lscale = scale; }
            bool nowActive = _go.activeInHierarchy;
            if (!wasActive && nowActive) Engine.Activate(_go);
            else if (wasActive && !nowActive) foreach (var t in SelfAndDescendants()) Engine.Deactivated(t._go);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform Find(string path) { return Engine.FindChild(this, path, _go._placeholder); }

        public Vector3 localPosition { get { return _lpos; } set { _lpos = value; } }
        public Quaternion localRotation { get { return _lrot; } set { _lrot = value; } }
        public Vector3 localScale { get { return _lscale; } set { _lscale = value; } }
        public Vector3 lossyScale { get { var s = _lscale; return _parent == null ? s : Vector3.Scale(_parent.lossyScale, s); } }
        public Vector3 position
        {
            get { return _parent == null ? _lpos : _parent.TransformPoint(_lpos); }
            set { _lpos = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _lrot : _parent.rotation * _lrot; }
            set { _lrot = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position); var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    public sealed class RectTransform : Transform { }
}
