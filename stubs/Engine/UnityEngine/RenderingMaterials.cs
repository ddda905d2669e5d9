// Stand-in of the Unity engine: Shader, Material, Graphics and GL, blank (property values kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static Dictionary<int, Vector4> s_GlobalVectors = new Dictionary<int, Vector4>();

        public static Shader Find(string name)
        {
            // Any name gives a new shader, where Unity returns null for a shader it cannot find.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalVector(string name, Vector4 vec)
        {
            s_GlobalVectors[PropertyToID(name)] = vec;
        }
    }

    public class Material : Object
    {
        Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Texture mainTexture
        {
            get { return Get<Texture>(Shader.PropertyToID("_MainTex")); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name)
        {
            // True only once a value has been set here, unlike Unity, which asks the shader.
            return m_Values.ContainsKey(Shader.PropertyToID(name));
        }

        T Get<T>(int id)
        {
            object v;
            return m_Values.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID); }
        public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
        public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }

        public static void InvalidateState()
        {
        }
    }
}
