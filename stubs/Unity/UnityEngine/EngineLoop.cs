// Stands in for the Unity player loop: the driver API used by the start program and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameStep = 0.02f;
        public static Action<string> SceneBuilder;
        public static string SceneName { get; private set; }
        public static bool QuitRequested { get { return Application.QuitRequested; } }
        static string pendingScene;
        static List<AsyncOperation> pendingOps = new List<AsyncOperation>();

        public static void Reset()
        {
            Engine.Clear();
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset(); Application.Reset(); Random.Reset();
            pendingScene = null; pendingOps.Clear(); SceneName = null;
            ResetHooks?.Invoke();
        }

        // Plug-in stand-ins (ads, store, localisation) register here to clear their static state on Reset.
        internal static event Action ResetHooks;

        public static void Start(string firstScene) { LoadNow(firstScene); }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            if (op != null) pendingOps.Add(op);
        }

        static void LoadNow(string name)
        {
            foreach (var root in Engine.Roots.Where(g => !g._ddol).ToList()) Engine.DestroyNow(root);
            SceneName = name;
            Engine.Building = true;
            try { SceneBuilder?.Invoke(name); }
            catch (Exception e) { Debug.LogException(e); }
            Engine.EndBuilding();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var go in Engine.Objects.ToArray())
                foreach (var c in go._comps.ToArray())
                    if (c is MonoBehaviour mb && !mb._dead && mb._enabled && mb._awoken && go.activeInHierarchy) yield return mb;
        }

        static void RunRoutines()
        {
            foreach (var co in Engine.Routines.ToArray())
            {
                if (co.done || co.lastFrame == Time.frameCount) continue;
                if (!Object.Alive(co.owner) || !co.owner._go.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready()) co.Step();
            }
            Engine.Routines.RemoveAll(c => c.done);
        }

        static void Each(string message, bool start)
        {
            foreach (var mb in Live().ToList())
                if (!mb._dead && mb._enabled && mb._go.activeInHierarchy && mb._started != start)
                {
                    if (start) mb._started = true;
                    Engine.Message(mb, message);
                }
        }

        public static void Frame()
        {
            Time.frameCount++;
            // deltaTime is always FrameStep times timeScale, so every frame lasts exactly 0.02
            // scaled seconds; in Unity, deltaTime is the measured time of the last frame and
            // varies from frame to frame.
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.timeD += 0.02 * Time.timeScale;

            Each("Start", true);
            while (Time.timeScale > 0 && Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + Engine.Eps)
            {
                Time.fixedTimeD += Math.Round((double)Time.fixedDeltaTime, 6);
                Each("FixedUpdate", false);
            }
            Each("Update", false);

            foreach (var inv in Engine.Invokes.Where(i => i.at <= Time.timeD + Engine.Eps).ToList())
            {
                if (!Engine.Invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else Engine.Invokes.Remove(inv);
                if (!Object.Alive(inv.owner)) { Engine.Invokes.Remove(inv); continue; }
                var m = Engine.FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else
                {
                    var r = Engine.Call(inv.owner, m, null);
                    if (r is System.Collections.IEnumerator e && inv.owner._go.activeInHierarchy) inv.owner.StartCoroutine(e);
                }
            }

            RunRoutines();
            Each("LateUpdate", false);
            Engine.RunDestroys(false);
            Input.EndFrame();

            if (pendingScene != null)
            {
                var name = pendingScene; var ops = pendingOps.ToList();
                pendingScene = null; pendingOps.Clear();
                foreach (var op in ops) op.progress = 0.9f;
                LoadNow(name);
                foreach (var op in ops) { op.progress = 1f; op.isDone = true; }
            }
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) { Frames((int)Math.Ceiling(s / FrameStep - 1e-4)); }

        // Application quit: OnApplicationQuit on every script, then everything is destroyed.
        public static void Quit()
        {
            foreach (var go in Engine.Objects.ToArray())
                foreach (var mb in go._comps.OfType<MonoBehaviour>().ToArray())
                    if (!mb._dead && mb._awoken) Engine.Message(mb, "OnApplicationQuit");
            foreach (var root in Engine.Roots.ToList()) Engine.DestroyNow(root);
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in Live().ToList()) Engine.Message(mb, "OnApplicationPause", paused);
        }

        public static GameObject Find(string path)
        {
            return Engine.FindPath(path, false, false);
        }

        // The active object at path, as a touch can reach it; null (and the error printed) otherwise.
        static GameObject Touchable(string path)
        {
            var go = Find(path);
            if (go == null) Console.Out.WriteLine("error: no object " + path);
            else if (!go.activeInHierarchy) Console.Out.WriteLine("error: object " + path + " is inactive");
            else return go;
            return null;
        }

        public static void Call(string path, string method, string arg)
        {
            var go = Touchable(path);
            if (go == null) return;
            if (!Engine.Send(go, method, arg, true)) Console.Out.WriteLine("error: no method " + method + " on " + path);
        }

        public static void Set(string path, string text)
        {
            var go = Find(path);
            if (go == null) { Console.Out.WriteLine("error: no object " + path); return; }
            var label = go._comps.OfType<UI.Text>().FirstOrDefault();
            var nlabel = go._comps.OfType<global::UILabel>().FirstOrDefault();
            if (label != null) label.text = text;
            else if (nlabel != null) nlabel.text = text;
            else Console.Out.WriteLine("error: no text field at " + path);
        }

        // A tap on the Toggle at PATH flips it, as Unity's Toggle does on a click.
        public static void Tap(string path)
        {
            var go = Touchable(path);
            if (go == null) return;
            var toggle = go._comps.OfType<UI.Toggle>().FirstOrDefault();
            if (toggle != null) toggle.isOn = !toggle.isOn;
            else Console.Out.WriteLine("error: no toggle at " + path);
        }

        public static void Mouse(string action, float x, float z)
        {
            Input.mousePosition = new Vector3(x, z, 0);
            switch (action)
            {
                case "down": Input.down = true; Input.held = true; break;
                case "up": Input.up = true; Input.held = false; break;
                case "move": break;
                default: Console.Out.WriteLine("error: mouse down|move|up"); break;
            }
        }

        public static void Key(string key)
        {
            if (Enum.TryParse<KeyCode>(key, true, out var k)) Input.keysUp.Add(k);
            else Console.Out.WriteLine("error: no key " + key);
        }

        public static string Show(string path)
        {
            var sb = new StringBuilder();
            if (path == null) foreach (var r in Engine.Roots.ToList()) ShowTree(sb, r._transform, 0);
            else
            {
                var go = Find(path);
                if (go == null) return "error: no object " + path + "\n";
                if (!go.activeInHierarchy) return path + " (inactive)\n";
                ShowTree(sb, go._transform, 0);
            }
            return sb.ToString();
        }

        static void ShowTree(StringBuilder sb, Transform t, int depth)
        {
            if (!t._go._active) return;
            sb.Append(' ', depth * 2).Append(t._go.name);
            foreach (var c in t._go._comps)
            {
                if (c is UI.Text tx) sb.Append(" \"").Append(tx.text).Append('"');
                else if (c is global::UILabel lb) sb.Append(" \"").Append(lb.text).Append('"');
            }
            var renderers = t._go._comps.OfType<Renderer>().ToList();
            if (renderers.Count > 0 && renderers.All(r => !r.enabled)) sb.Append(" (hidden)");
            sb.Append('\n');
            foreach (var ch in t._children) ShowTree(sb, ch, depth + 1);
        }
    }
}
