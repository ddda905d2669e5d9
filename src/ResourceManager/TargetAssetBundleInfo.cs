using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// A target's asset bundle: its main prefab is the card's dummy object; the target also names
    /// the data set holding its image target and the models it shows.
    /// </summary>
    public class TargetAssetBundleInfo : ResInfoBase
    {
        public string m_MainPrefabName;
        public string m_DatasetID;
        public List<string> m_ModelIDs = new List<string>();

        /// <summary>
        /// Loads the bundle and instantiates the main prefab into result.m_GameObj (null when the
        /// bundle or the prefab cannot be loaded).
        /// </summary>
        public IEnumerator InstantiateAssetsInstant(MonoBehaviour host, AssetLoadResultClass result)
        {
            result.m_GameObj = null;
            AssetBundle bundle = AssetBundle.LoadFromFile(GetLocalPath());
            if (bundle == null)
            {
                Debug.Log("Target bundle not loaded: " + GetLocalPath());
                yield break;
            }
            GameObject prefab = bundle.LoadAsset<GameObject>(m_MainPrefabName);
            if (prefab != null)
            {
                result.m_GameObj = GameObject.Instantiate(prefab);
            }
            bundle.Unload(false);
        }
    }
}
