// Stand-in of the Unity engine: Camera, Renderer, colliders, CanvasGroup, AudioSource/AudioClip and ParticleSystem (no drawing, physics or sound).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        // Only set while a camera renders; nothing renders here.
        public static Camera current { get { return null; } }

        // Nothing is drawn here.
        public void Render()
        {
        }

        // Takes the other camera's settings and its place, as Unity does.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            targetTexture = other.targetTexture;
            clearFlags = other.clearFlags;
            m_WorldToCamera = other.m_WorldToCamera;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        [NonSerialized] Matrix4x4? m_WorldToCamera;

        // From the transform (camera looking down -z, as in OpenGL) unless set.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCamera.HasValue)
                {
                    return m_WorldToCamera.Value;
                }
                Transform t = transform;
                Vector3 p = t.position, r = t.right, u = t.up, f = t.forward;
                Matrix4x4 m = Matrix4x4.identity;
                m.m00 = r.x; m.m01 = r.y; m.m02 = r.z; m.m03 = -Vector3.Dot(r, p);
                m.m10 = u.x; m.m11 = u.y; m.m12 = u.z; m.m13 = -Vector3.Dot(u, p);
                m.m20 = -f.x; m.m21 = -f.y; m.m22 = -f.z; m.m23 = Vector3.Dot(f, p);
                return m;
            }
            set { m_WorldToCamera = value; }
        }

        /// <summary>
        /// Read-only here and always the ratio of the whole screen or target texture (1920 by 1080
        /// gives about 1.78); Unity's aspect can also be set.
        /// </summary>
        public float aspect
        {
            get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
        }

        // Pinhole projection from the camera's transform; the screen is the target texture when there is one.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            float nx = pos.x / w * 2f - 1f, ny = pos.y / h * 2f - 1f;
            Transform t = transform;
            // Both kinds of ray start in the plane of the camera's position here, while Unity's
            // start on the near clip plane, so hit distances differ.
            if (orthographic)
            {
                Vector3 origin = t.position + t.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
                return new Ray(origin, t.forward);
            }
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Ray(t.position, t.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f));
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[1];

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        // Nothing draws here, so the renderer's own material is its shared one.
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Hit distance along the ray in world space, or -1; the shape is tested in the collider's local space.
        internal abstract float Intersect(Ray local);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            float s = Intersect(new Ray(o, d));
            if (s < 0f)
            {
                return false;
            }
            Vector3 point = t.TransformPoint(o + d.normalized * s);
            float distance = Vector3.Distance(ray.origin, point);
            if (distance > maxDistance)
            {
                return false;
            }
            // Only point and distance are set here; Unity's hit also gives the collider and the
            // normal.
            hitInfo.point = point;
            hitInfo.distance = distance;
            return true;
        }

        // The nearest enabled collider of the active objects that the ray hits.
        internal static Collider RaycastAll(Ray ray)
        {
            Collider best = null;
            float bestDistance = float.MaxValue;
            foreach (GameObject root in EngineHost.s_Roots.ToArray())
            {
                foreach (Collider c in root.GetComponentsInChildren<Collider>())
                {
                    RaycastHit hit;
                    if (c.Raycast(ray, out hit, float.MaxValue) && hit.distance < bestDistance)
                    {
                        best = c;
                        bestDistance = hit.distance;
                    }
                }
            }
            return best;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Intersect(Ray r)
        {
            float near = 0f, far = float.MaxValue;
            float[] o = { r.origin.x - center.x, r.origin.y - center.y, r.origin.z - center.z };
            float[] d = { r.direction.x, r.direction.y, r.direction.z };
            float[] half = { size.x / 2f, size.y / 2f, size.z / 2f };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > half[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float a = (-half[i] - o[i]) / d[i], b = (half[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near <= far ? near : -1f;
        }
    }

    // Nothing is drawn: a canvas only marks the root of a UI tree.
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Channels and stream are ignored and no samples are held, unlike Unity; length is
            // lengthSamples / frequency.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays in virtual time: playing until the clip's length has passed, unless it loops.
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// A source starts only through Play here; in Unity, playOnAwake is on by default and plays
        /// the clip on enable.
        /// </summary>
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        [NonSerialized] float m_Start = -1f;

        public bool isPlaying
        {
            get { return m_Start >= 0f && m_Live && (loop || (clip != null && Time.time - m_Start < clip.length)); }
        }

        public void Play()
        {
            // This starts the clock even on a disabled source, which then reports playing once
            // enabled; Unity refuses to play a disabled source.
            m_Start = Time.time;
        }

        public void Stop()
        {
            m_Start = -1f;
        }

        internal override void OnLiveChanged(bool live)
        {
            if (!live)
            {
                Stop();
            }
        }
    }

    // Emits for its duration in virtual time (or until stopped when it loops); Play and Stop include the child systems.
    public class ParticleSystem : Component
    {
        /// <summary>
        /// A system starts only through Play here; in Unity, playOnAwake is on by default and
        /// starts it by itself.
        /// </summary>
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        [NonSerialized] float m_Start = -1f;

        public bool isPlaying
        {
            get { return m_Start >= 0f && gameObject.activeInHierarchy && (loop || Time.time - m_Start < duration); }
        }

        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.m_Start = Time.time;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.m_Start = -1f;
            }
        }
    }
}
