using System.Collections.Generic;
using Newtonsoft.Json;

namespace ResourceManager
{
    /// <summary>
    /// A model's asset bundle, found by the dummy's resource path (its id); the model names the
    /// videos it plays.
    /// </summary>
    public class ModelAssetBundleInfo : ResInfoBase
    {
        public string m_PrefabName;
        public List<string> m_VideoIDs = new List<string>();

        [JsonIgnore]
        public ModelABLoadParams LoadParmas
        {
            get
            {
                ModelABLoadParams loadparams = new ModelABLoadParams();
                loadparams.m_ABName = GetLocalPath();
                loadparams.m_PrefabName = m_PrefabName;
                loadparams.m_LoadType = 2;
                return loadparams;
            }
        }
    }
}
