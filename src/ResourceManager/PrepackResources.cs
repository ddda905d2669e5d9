using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// The info lists of the resources that ship with the app, as paths under StreamingAssets;
    /// each list is a JSON array of infos whose files lie under StreamingAssets too.
    /// </summary>
    public class PrepackResources : MonoBehaviour
    {
        public string[] m_PrepackTargetFiles = { "Prepack/targets.json" };
        public string[] m_PrepackDatasetFiles = { "Prepack/datasets.json" };
        public string[] m_PrepackModelFiles = { "Prepack/models.json" };
        public string[] m_PrepackImgResFiles = new string[0];
        public string[] m_PrepackVideoFiles = { "Prepack/videos.json" };
        public string[] m_PrepackProductInfos = { "Prepack/products.json" };
    }
}
