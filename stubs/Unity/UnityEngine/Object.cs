// Stands in for UnityEngine.Object, Component, Behaviour, MonoBehaviour and the engine's attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal int _id = ++_nextId;
        internal bool _dead;
        string _name;

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return (object)o != null && !o._dead; }
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return _id; }

        internal Object CloneShallow()
        {
            var c = (Object)MemberwiseClone();
            c._id = ++_nextId;
            c._dead = false;
            return c;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// Unlike Unity, which applies DontDestroyOnLoad only to root objects and warns for others,
        /// this stub marks the root of the target's hierarchy even when the target is a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._ddol = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Instantiate(original, position, rotation, null); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go._comps)
                    if (c is T t && !c._dead) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go.transform; } }
        public override string name { get { return _go.name; } set { _go.name = value; } }
        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && _go != null) mb.EnabledChanged();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _onEnabled, _started;
        internal List<Coroutine> _routines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        internal void EnabledChanged()
        {
            if (_enabled && _go.activeInHierarchy && _awoken && !_onEnabled) { _onEnabled = true; Engine.Message(this, "OnEnable"); }
            else if (!_enabled && _onEnabled) { _onEnabled = false; Engine.Message(this, "OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            if (!_go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return co; }
            _routines.Add(co);
            Engine.Routines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.timeD + time, repeat = -1 }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.timeD + time, repeat = repeatRate }); }
        public void CancelInvoke() { Engine.Invokes.RemoveAll(i => i.owner == (object)this); }
        public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
        internal double until;
        internal int lastFrame = -1;

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.timeD >= until - Engine.Eps;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        // Runs the routine until its next yield; nested enumerators run at once, as Unity does.
        internal void Step()
        {
            lastFrame = Time.frameCount;
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; break; }
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) until = Time.timeD + w.seconds;
                return;
            }
            done = true;
            owner?._routines.Remove(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
