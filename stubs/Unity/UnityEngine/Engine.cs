// Stands in for the Unity player's native core: object registry, script messages, destroy, instantiate, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public double at; public float repeat; }

        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<Coroutine> Routines = new List<Coroutine>();
        internal static List<Invocation> Invokes = new List<Invocation>();
        internal static bool Building;
        static List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Type> filling = new List<Type>();
        internal const double Eps = 1e-5;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Clear()
        {
            foreach (var go in Objects.ToArray()) { go._dead = true; foreach (var c in go._comps) c._dead = true; }
            Objects.Clear(); Routines.Clear(); Invokes.Clear(); deferred.Clear(); destroys.Clear();
            Building = false; filling.Clear();
        }

        internal static IEnumerable<GameObject> Roots { get { return Objects.Where(g => g._transform._parent == null); } }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Message(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            var r = Call(mb, m, args.Length == 0 ? null : args);
            if (r is IEnumerator e && mb._go.activeInHierarchy) mb.StartCoroutine(e);
        }

        internal static object Convert(object value, Type to)
        {
            if (value == null || to.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                if (to.IsEnum) return Enum.Parse(to, s, true);
                return System.Convert.ChangeType(s, to, System.Globalization.CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(value, to);
        }

        // SendMessage: every script on the object that has the method gets it (0 or 1 parameter).
        internal static bool Send(GameObject go, string name, object value, bool requireActive)
        {
            if (requireActive && !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var mb in go._comps.OfType<MonoBehaviour>().ToArray())
            {
                if (mb._dead) continue;
                var m = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    try { args = new[] { value == null ? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) : Convert(value, ps[0].ParameterType) }; }
                    catch (Exception e) { Debug.LogError("SendMessage " + name + ": bad argument '" + value + "': " + e.Message); continue; }
                }
                var r = Call(mb, m, args);
                if (r is IEnumerator en && go.activeInHierarchy) mb.StartCoroutine(en);
            }
            return any;
        }

        // ---- life cycle ----
        internal static void Added(MonoBehaviour mb)
        {
            if (Building) deferred.Add(mb);
            else if (mb._go.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb._dead || !mb._go.activeInHierarchy) return;
            if (!mb._awoken) { mb._awoken = true; Message(mb, "Awake"); }
            if (mb._enabled && !mb._onEnabled && !mb._dead && mb._go.activeInHierarchy) { mb._onEnabled = true; Message(mb, "OnEnable"); }
        }

        internal static void EndBuilding()
        {
            Building = false;
            var list = deferred.ToList(); deferred.Clear();
            foreach (var mb in list) Wake(mb);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var t in go._transform.SelfAndDescendants().ToList())
                if (t._go.activeInHierarchy)
                    foreach (var mb in t._go._comps.OfType<MonoBehaviour>().ToList())
                        if (Building) { if (!deferred.Contains(mb)) deferred.Add(mb); } else Wake(mb);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var mb in go._comps.OfType<MonoBehaviour>().ToList())
            {
                foreach (var co in mb._routines) co.done = true;
                mb._routines.Clear();
                if (mb._onEnabled) { mb._onEnabled = false; Message(mb, "OnDisable"); }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t)); }

        internal static void RunDestroys(bool all)
        {
            var due = destroys.Where(d => all || d.Value <= Time.timeD + Eps).ToList();
            destroys.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var tree = go._transform.SelfAndDescendants().ToList();
                foreach (var t in tree) if (t._go.activeInHierarchy) Deactivated(t._go);
                foreach (var t in tree)
                {
                    foreach (var c in t._go._comps.ToList()) KillComponent(c);
                    t._go._dead = true;
                    Objects.Remove(t._go);
                }
                go._transform._parent?._children.Remove(go._transform);
                go._transform._parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb._onEnabled) { mb._onEnabled = false; Message(mb, "OnDisable"); }
                KillComponent(comp);
                comp._go._comps.Remove(comp);
            }
            else obj._dead = true;
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                foreach (var co in mb._routines) co.done = true;
                mb._routines.Clear();
                Invokes.RemoveAll(i => i.owner == (object)mb);
                if (mb._awoken && !mb._dead) Message(mb, "OnDestroy");
            }
            c._dead = true;
        }

        // ---- placeholders ----
        internal static bool CanAdd(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t);
        }

        internal static GameObject NewChild(Transform parent, string name)
        {
            var g = new GameObject(name) { _placeholder = true };
            if (parent == null) return g;
            if (parent._go._asset) { Objects.Remove(g); g._asset = true; }
            g._transform._parent = parent;
            parent._children.Add(g._transform);
            return g;
        }

        internal static GameObject NewAsset(string name)
        {
            var g = new GameObject(name) { _placeholder = true, _asset = true };
            Objects.Remove(g);
            return g;
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static IEnumerable<FieldInfo> GameFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        // A component added to scene or prefab content gets a blank stand-in for each unset object field.
        internal static void FillPlaceholders(Component c)
        {
            // Unity leaves an unassigned serialized object field null. This stub fills it with a
            // blank child object, component or asset named after the field, so scripts run without
            // their scene data. The filling list stops recursion: a type already being filled is
            // skipped, and nesting goes no deeper than four types.
            if (filling.Count > 3 || filling.Contains(c.GetType())) return;
            filling.Add(c.GetType());
            try
            {
                foreach (var f in GameFields(c.GetType()))
                {
                    if (!Serialized(f) || !typeof(Object).IsAssignableFrom(f.FieldType) || Object.Alive((Object)f.GetValue(c))) continue;
                    var ft = f.FieldType;
                    if (filling.Contains(ft)) continue;
                    object v = null;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                    {
                        if (ft != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(ft) && !CanAdd(ft)) continue;
                        var child = c.transform.Find(f.Name)?.gameObject ?? NewChild(c.transform, f.Name);
                        v = ft == typeof(GameObject) ? child : (object)child.GetComponent(ft);
                    }
                    else if (!ft.IsAbstract && ft != typeof(Object))
                    {
                        var o = (Object)Activator.CreateInstance(ft, true);
                        o.name = f.Name;
                        v = o;
                    }
                    if (v != null) f.SetValue(c, v);
                }
            }
            finally { filling.RemoveAt(filling.Count - 1); }
        }

        // ---- finding ----
        internal static Transform FindChild(Transform from, string path, bool create)
        {
            if (from == null || path == null) return null;
            var t = from;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t._children.FirstOrDefault(c => c._go.name == part);
                if (next == null)
                {
                    if (!create || !t._go._placeholder) return null;
                    next = NewChild(t, part)._transform;
                }
                t = next;
            }
            return t;
        }

        internal static GameObject FindPath(string path, bool activeOnly, bool create)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var parts = path.Trim('/').Split(new[] { '/' }, 2);
            var rest = parts.Length > 1 ? parts[1] : null;
            var starts = Roots.Where(g => g.name == parts[0]).ToList();
            if (starts.Count == 0 && !path.StartsWith("/")) starts = Objects.Where(g => g.name == parts[0]).ToList();
            if (activeOnly) starts = starts.OrderBy(g => g.activeInHierarchy ? 0 : 1).ToList();
            foreach (var s in starts)
            {
                var found = rest == null ? s._transform : FindChild(s._transform, rest, false);
                if (found != null && (!activeOnly || found._go.activeInHierarchy)) return found._go;
            }
            // With create set, a missing path below a found root is built from new placeholder
            // children. Unity's lookups by path only ever return objects that already exist.
            if (create && rest != null)
                foreach (var s in starts)
                    if (!activeOnly || s.activeInHierarchy)
                    {
                        var made = FindChild(s._transform, rest, true);
                        if (made != null && (!activeOnly || made._go.activeInHierarchy)) return made._go;
                    }
            return null;
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?._go;
            if (srcGo == null)
            {
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = Building;
            Building = true;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                if (parent != null) clone._transform.SetParent(parent, false);
                if (pos.HasValue) clone._transform.position = pos.Value;
                if (rot.HasValue) clone._transform.rotation = rot.Value;
            }
            finally { Building = wasBuilding; }
            if (!Building) EndBuilding();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { _placeholder = src._placeholder, tag = src.tag, layer = src.layer, _active = src._active };
            map[src] = g;
            map[src._transform] = g._transform;
            g._transform.localPosition = src._transform.localPosition;
            g._transform.localRotation = src._transform.localRotation;
            g._transform.localScale = src._transform.localScale;
            foreach (var c in src._comps)
            {
                if (c is Transform || c._dead) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = g;
                if (n is Behaviour b) b._enabled = ((Behaviour)c)._enabled;
                g._comps.Add(n);
                map[c] = n;
                if (n is MonoBehaviour mb) deferred.Add(mb);
            }
            foreach (var ct in src._transform._children)
            {
                var child = CloneTree(ct._go, map);
                child._transform._parent = g._transform;
                g._transform._children.Add(child._transform);
            }
            return g;
        }

        static object Remap(object v, Type ft, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a && !(v is byte[]))
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), null, map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) nl.Add(Remap(e, null, map));
                return nl;
            }
            return v;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub || Serialized(f)) f.SetValue(dst, Remap(f.GetValue(src), f.FieldType, map));
            }
        }
    }
}
