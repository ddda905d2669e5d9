using System.Collections;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// An icon package: an asset bundle holding one ImageAssetBundlePackageInfo named like the id.
    /// </summary>
    public class ImageResInfo : ResInfoBase
    {
        /// <summary>
        /// Always sets result.m_ImgPak: the package, or null when it cannot be loaded.
        /// </summary>
        public IEnumerator LoadResource(MonoBehaviour host, ImageAssetLoadResult result)
        {
            result.m_ImgPak = null;
            AssetBundle bundle = AssetBundle.LoadFromFile(GetLocalPath());
            if (bundle == null)
            {
                yield break;
            }
            result.m_ImgPak = bundle.LoadAsset<ImageAssetBundlePackageInfo>(m_ID);
            bundle.Unload(false);
        }
    }
}
