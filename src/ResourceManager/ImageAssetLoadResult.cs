/*
 * A holder that an icon package load fills through m_ImgPak.
 */
namespace ResourceManager
{
    public class ImageAssetLoadResult
    {
        public ImageAssetBundlePackageInfo m_ImgPak;

        public ImageAssetLoadResult()
        {
        }
    }
}
