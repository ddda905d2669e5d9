/*
 * Video file info whose VideoPath is its local file path, kept out of JSON.
 */
using Newtonsoft.Json;

namespace ResourceManager
{
    public class VideoAssetFileInfo : ResInfoBase
    {
        [JsonIgnore]
        public string VideoPath
        {
            get { return GetLocalPath(); }
        }
    }
}
