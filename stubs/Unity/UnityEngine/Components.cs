// Stands in for Unity's rendering, audio, animation and physics components and assets: they only keep the values set.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Shader : Object
    {
        /// <summary>
        /// Find returns a new shader for any name, unlike Unity, which gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
    public class Material : Object
    {
        public Shader shader;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
    }
    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }
    public class MeshFilter : Component { public Mesh mesh; }
    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem ps;
            public float simulationSpeed { get { return ps._speed; } set { ps._speed = value; } }
        }
        internal float _speed = 1f;
        public MainModule main { get { return new MainModule { ps = this }; } }
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Play does nothing here: no sound is made and no playback state is kept.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public enum ForceMode { Force = 0, Impulse = 1 }
    public class Rigidbody : Component
    {
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
    }
    public class Collider : Component { public bool enabled = true; }
}
