// Stands in for Unity's Input, KeyCode, Camera and Physics (a camera looking straight down on the ground plane y = 0).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static bool held, down, up;
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        internal static void EndFrame() { down = up = false; keysUp.Clear(); }
        internal static void Reset() { EndFrame(); held = false; mousePosition = Vector3.zero; }
    }

    // Screen point (x, y) is the ground point (x, 0, y): the stand-in camera looks straight down.
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5f;
        public bool orthographic;

        public static Camera main
        {
            get
            {
                var go = GameObject.FindGameObjectWithTag("MainCamera");
                if (go == null)
                {
                    go = Engine.NewChild(null, "Main Camera");
                    go.tag = "MainCamera";
                }
                return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return new Vector3(position.x, position.z, 100f - position.y); }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, 100f, position.y), Vector3.down); }
    }

    public static class Physics
    {
        // Every ray that meets the ground plane y = 0 hits it, whatever the layer mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            if (Math.Abs(ray.direction.y) < 1e-6f) return false;
            float d = -ray.origin.y / ray.direction.y;
            if (d < 0 || d > maxDistance) return false;
            hitInfo.point = ray.GetPoint(d);
            hitInfo.point.y = 0;
            return true;
        }
    }
}
