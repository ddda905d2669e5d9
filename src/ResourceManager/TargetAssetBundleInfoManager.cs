/*
 * Info manager for target asset bundles, passing "TargetInfos.json" and "targets" to
 * ResInfoManagerBase.
 */
using System.Collections.Generic;

namespace ResourceManager
{
    public class TargetAssetBundleInfoManager : ResInfoManagerBase<TargetAssetBundleInfo>
    {
        public TargetAssetBundleInfoManager() : base("TargetInfos.json", "targets")
        {
        }

        /// <summary>
        /// Creates a manager and fills it from LoadLocal with the prepack list in one step.
        /// </summary>
        public static TargetAssetBundleInfoManager RetrieveLocalTargetAssetInfos(string[] prepack)
        {
            TargetAssetBundleInfoManager manager = new TargetAssetBundleInfoManager();
            manager.LoadLocal(prepack);
            return manager;
        }

        public TargetAssetBundleInfo GetTargetAssetInfo(string targetname)
        {
            return GetInfo(targetname);
        }

        /// <summary>
        /// The ids a product uses come from its targets' asset ids.
        /// </summary>
        protected override void AddUsedIDs(ProductResSet prs, HashSet<string> ids)
        {
            prs.AddAllTargetsAssetIDs(ids);
        }
    }
}
