// Stand-in for UnityEngine's scene components, kept plain: rigid bodies fall under
// Physics.gravity and rest on the colliders below them, box and sphere colliders answer rays,
// cameras project as a perspective camera does; renderers, lines, lights, animations,
// particles and audio keep the state the game gives them. Nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) { return origin + direction * d; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag, angularDrag = 0.05f, mass = 1f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;
        internal bool sleeping;
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public bool IsSleeping() { return sleeping; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes at once in this stub, so reading it right after the call already shows
        /// the push. Unity applies added forces during its next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            sleeping = false;
            if (mode == ForceMode.Force) velocity += force / mass * Time.fixedDeltaTime;
            else if (mode == ForceMode.Acceleration) velocity += force * Time.fixedDeltaTime;
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
    }

    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public float spring = 2f, damper = 0.2f;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
        internal virtual bool Raycast(Ray ray, float max, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        internal virtual Vector3 Min { get { return transform.position; } }
        internal virtual Vector3 Max { get { return transform.position; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// Bounds and rays treat the box as lined up with the world axes and ignore its rotation,
        /// unlike Unity's box collider, which turns with its transform.
        /// </summary>
        internal override Vector3 Min { get { return Corner(-0.5f); } }
        internal override Vector3 Max { get { return Corner(0.5f); } }
        Vector3 Corner(float side)
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            Vector3 c = transform.TransformPoint(center);
            return new Vector3(c.x + side * Math.Abs(s.x), c.y + side * Math.Abs(s.y), c.z + side * Math.Abs(s.z));
        }
        internal override bool Raycast(Ray ray, float max, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 lo = Min, hi = Max;
            // Because near starts at 0, a ray whose origin lies inside the box hits it at distance
            // 0 with a zero normal. Unity's raycasts do not report colliders that the ray starts
            // inside.
            float near = 0, far = max;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo[i] || o > hi[i]) return false; continue; }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                Vector3 n = Vector3.zero; n[i] = d > 0 ? -1 : 1;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; normal = n; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            hit.point = ray.GetPoint(near); hit.distance = near; hit.normal = normal; hit.collider = this;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override Vector3 Min { get { return transform.TransformPoint(center) - Vector3.one * WorldRadius; } }
        internal override Vector3 Max { get { return transform.TransformPoint(center) + Vector3.one * WorldRadius; } }
        internal override bool Raycast(Ray ray, float max, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (disc < 0) return false;
            float t = -b - Mathf.Sqrt(disc);
            // An origin inside the sphere falls through to the far root, so the exit point is
            // reported as a hit. Unity's raycast would report no hit there.
            if (t < 0) t = -b + Mathf.Sqrt(disc);
            if (t < 0 || t > max) return false;
            hit.point = ray.GetPoint(t); hit.distance = t; hit.normal = (hit.point - c).normalized; hit.collider = this;
            return true;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in StandIn.Runtime.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider && ((Collider)c).enabled) yield return (Collider)c;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (Collider c in Colliders())
            {
                RaycastHit h;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, distance, out h)) continue;
                if (!found || h.distance < hit.distance) { hit = h; found = true; }
            }
            return found;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float distance, int layerMask) { return Raycast(new Ray(origin, dir), out hit, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float distance) { return Raycast(new Ray(origin, dir), out hit, distance); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask)
        {
            return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { return Linecast(start, end, out hit, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h); }

        /// One fixed step: gravity, drag and velocity move each awake, non-kinematic body; a body
        /// that reaches a collider below it rests on its top.
        internal static void Step(float dt)
        {
            // Unlike Unity's collisions, a body here is stopped only by the top of a collider
            // under it. It passes through colliders sideways or upward, and mass, constraints and
            // angularDrag play no part.
            List<Collider> all = new List<Collider>(Colliders());
            foreach (GameObject go in StandIn.Runtime.LiveObjects())
            {
                Rigidbody rb = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (rb == null || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity = rb.velocity * Mathf.Clamp01(1f - rb.drag * dt);
                if (rb.velocity.sqrMagnitude < 1e-6f && rb.sleeping) continue;
                Collider own = go.GetComponent<Collider>();
                Vector3 move = rb.velocity * dt;
                if (own != null && move.y < 0)
                {
                    float bottom = own.Min.y;
                    foreach (Collider c in all)
                    {
                        if (c == own || c.transform.IsChildOf(go.transform) || c.isTrigger) continue;
                        Vector3 lo = c.Min, hi = c.Max, mlo = own.Min, mhi = own.Max;
                        bool over = mhi.x > lo.x && mlo.x < hi.x && mhi.z > lo.z && mlo.z < hi.z;
                        if (over && bottom >= hi.y - 1e-3f && bottom + move.y <= hi.y)
                        {
                            move.y = hi.y - bottom;
                            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z) * Mathf.Clamp01(1f - 5f * dt);
                        }
                    }
                }
                go.transform.position += move;
                if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0)
                    go.transform.Rotate(rb.angularVelocity * dt * Mathf.Rad2Deg);
                rb.sleeping = rb.velocity.sqrMagnitude < 1e-4f;
            }
        }
    }


    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor = Color.black;
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
        float Aspect { get { return (float)Screen.width / Screen.height; } }
        float Tan { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = (p.x / Screen.width) * 2 - 1, ny = (p.y / Screen.height) * 2 - 1;
            Vector3 local = new Vector3(nx * Tan * Aspect, ny * Tan, 1);
            // The ray starts at the camera's position, whereas Unity starts it on the near clip
            // plane. Hit distances here therefore include the stretch in front of that plane.
            return new Ray(transform.position, transform.rotation * local);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (Math.Abs(v.z) < 1e-6f) v.z = 1e-6f;
            float nx = v.x / (v.z * Tan * Aspect), ny = v.y / (v.z * Tan);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float nx = (p.x / Screen.width) * 2 - 1, ny = (p.y / Screen.height) * 2 - 1;
            return transform.position + transform.rotation * new Vector3(nx * Tan * Aspect * p.z, ny * Tan * p.z, p.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, even a name that exists nowhere. Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Only the shader, colour and main texture carry over here. Unity's copy takes every
        /// property, including texture offset and scale.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        public void SetColor(string name, Color c) { if (name == "_Color") color = c; properties[name] = c; }
        public void SetFloat(string name, float f) { properties[name] = f; }
        public void SetTexture(string name, Texture t) { if (name == "_MainTex") mainTexture = t; properties[name] = t; }
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true, receiveShadows = true;
        Material[] materials = new Material[0];
        public Material material
        {
            // Unity's renderer.material hands back a copy of the shared material on first use.
            // This stub returns the shared material itself, so changes reach sharedMaterials and
            // any other holder.
            get { if (materials.Length == 0) materials = new[] { new Material((Shader)null) }; return materials[0]; }
            set { materials = new[] { value }; }
        }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1, endWidth = 1;
        public void SetVertexCount(int n) { Array.Resize(ref positions, n); }
        public void SetPosition(int i, Vector3 p) { positions[i] = p; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        List<int[]> submeshes = new List<int[]> { new int[0] };
        public int subMeshCount { get { return submeshes.Count; } set { while (submeshes.Count < value) submeshes.Add(new int[0]); while (submeshes.Count > value) submeshes.RemoveAt(submeshes.Count - 1); } }
        public int[] triangles { get { return submeshes[0]; } set { submeshes = new List<int[]> { value }; } }
        public int[] GetTriangles(int submesh) { return submeshes[submesh]; }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; submeshes = new List<int[]> { new int[0] }; }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get { return shared; } set { shared = value; } }
        /// <summary>
        /// Unity's mesh getter copies a shared mesh before handing it out. Here the shared mesh
        /// itself is returned and edited.
        /// </summary>
        public Mesh mesh { get { return shared ?? (shared = new Mesh()); } set { shared = value; } }
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f, range = 10f;
        public Color color = Color.white;
    }

    public class AnimationState
    {
        public string name;
        public bool enabled;
        public float weight, speed = 1f, time;
    }

    /// Keeps the clips it holds and which one plays.
    public class Animation : Behaviour
    {
        public readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string playing;
        public void AddClip(string name) { states[name] = new AnimationState { name = name }; }
        public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
        /// <summary>
        /// Clips never advance or end in this stub, so a played clip counts as playing until Stop
        /// or another Play. In Unity a non-looping clip stops playing at its end.
        /// </summary>
        public bool isPlaying { get { return playing != null; } }
        public bool Play(string name)
        {
            if (!states.ContainsKey(name)) return false;
            Stop();
            playing = name; states[name].enabled = true; states[name].weight = 1;
            return true;
        }
        /// <summary>
        /// Plays the first clip in dictionary order, where Unity plays the component's default
        /// clip.
        /// </summary>
        public bool Play() { foreach (string n in states.Keys) return Play(n); return false; }
        /// <summary>
        /// Nothing fades here: the clip takes over at once, as with Play.
        /// </summary>
        public void CrossFade(string name, float fade) { Play(name); }
        public void CrossFade(string name) { Play(name); }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.weight = 0; } playing = null; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public bool playOnAwake = true, isPlaying = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public bool isReadyToPlay = true;
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true, mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Playback never ends here, so a source with a clip stays playing until Stop, while in
        /// Unity a non-looping clip ends by itself. The PlayOneShot methods below do nothing.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
    }

    /// A texture keeps its pixels, so what the game paints on one can be read back.
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public Color32[] GetPixels32() { Color32[] c = new Color32[pixels.Length]; for (int i = 0; i < c.Length; i++) c[i] = pixels[i]; return c; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public bool isReadyToPlay = true;
        public bool loop;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// Nothing is drawn on this player.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class QualitySettings
    {
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 3;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int l) { level = Mathf.Clamp(l, 0, names.Length - 1); }
        public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level + 1); }
        public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level - 1); }
    }
}
