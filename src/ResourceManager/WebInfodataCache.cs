using System.Collections.Generic;

namespace ResourceManager
{
    /// <summary>
    /// The resource infos the web service last sent, by id; a newer version there means an update.
    /// </summary>
    public class WebInfodataCache
    {
        public Dictionary<string, TargetAssetBundleInfo> m_AllTargetWebInfo = new Dictionary<string, TargetAssetBundleInfo>();
        public Dictionary<string, DatasetInfo> m_AllDatasetWebInfo = new Dictionary<string, DatasetInfo>();
        public Dictionary<string, ModelAssetBundleInfo> m_AllModelWebInfo = new Dictionary<string, ModelAssetBundleInfo>();
        public Dictionary<string, VideoAssetFileInfo> m_AllVideoWebInfo = new Dictionary<string, VideoAssetFileInfo>();
        public Dictionary<string, ImageResInfo> m_AllImgResWebInfo = new Dictionary<string, ImageResInfo>();
    }
}
