/*
 * Info manager for video files, passing "VideoInfos.json" and "videos" to ResInfoManagerBase.
 */
using System.Collections.Generic;

namespace ResourceManager
{
    public class VideoAssetFileInfoManager : ResInfoManagerBase<VideoAssetFileInfo>
    {
        public VideoAssetFileInfoManager() : base("VideoInfos.json", "videos")
        {
        }

        /// <summary>
        /// Creates a manager and fills it from LoadLocal with the prepack list in one step.
        /// </summary>
        public static VideoAssetFileInfoManager RetrieveLocalVideoAssetInfos(string[] prepack)
        {
            VideoAssetFileInfoManager manager = new VideoAssetFileInfoManager();
            manager.LoadLocal(prepack);
            return manager;
        }

        public VideoAssetFileInfo GetVideoAssetInfo(string filename)
        {
            return GetInfo(filename);
        }

        /// <summary>
        /// The ids a product uses come from its video ids.
        /// </summary>
        protected override void AddUsedIDs(ProductResSet prs, HashSet<string> ids)
        {
            prs.AddAllVideoIDs(ids);
        }
    }
}
