using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// The art and layout values of a category or product card, addressed by fixed index.
    /// </summary>
    public class ImageAssetBundlePackageInfo : ScriptableObject
    {
        public Texture[] m_Textures = new Texture[0];
        public Vector4[] m_VecValues = new Vector4[0];
        public float[] m_FloatValues = new float[0];
    }
}
