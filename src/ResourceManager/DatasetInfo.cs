using Newtonsoft.Json;

namespace ResourceManager
{
    /// <summary>
    /// A Vuforia data set (NAME.xml): a prepacked one is loaded by its name from the app's
    /// storage, a downloaded one by its full path.
    /// </summary>
    public class DatasetInfo : ResInfoBase
    {
        [JsonIgnore]
        public string DatasetLoadURL
        {
            get { return (m_STORETYPE == 0) ? m_ID : GetLocalPath(); }
        }
    }
}
