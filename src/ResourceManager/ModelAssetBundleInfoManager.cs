/*
 * Keeps model bundle infos in ModelInfos.json, with files under the models folder. Lookups go by
 * model id, which is the resource path passed to GetModelAssetInfo. A downloaded model counts as
 * used while a requested product's resource set lists it among its model ids.
 */
using System.Collections.Generic;

namespace ResourceManager
{
    public class ModelAssetBundleInfoManager : ResInfoManagerBase<ModelAssetBundleInfo>
    {
        public ModelAssetBundleInfoManager() : base("ModelInfos.json", "models")
        {
        }

        public static ModelAssetBundleInfoManager RetrieveLocalModelAssetInfos(string[] prepack)
        {
            ModelAssetBundleInfoManager manager = new ModelAssetBundleInfoManager();
            manager.LoadLocal(prepack);
            return manager;
        }

        public ModelAssetBundleInfo GetModelAssetInfo(string respath)
        {
            return GetInfo(respath);
        }

        protected override void AddUsedIDs(ProductResSet prs, HashSet<string> ids)
        {
            prs.AddAllModelsAssetIDs(ids);
        }
    }
}
