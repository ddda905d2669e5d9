/*
 * Tracks, for one product id, the ids of the resources it needs and which of them are missing or
 * outdated on this device. RefreshAll derives the sets in order. Targets come from the product
 * info, data sets and models from the local target infos, and videos from the local model infos,
 * with each kind checked against the local and web infos right after it is known.
 * CalculateProductResStat then turns the two result sets and m_bUpdateError into one state, read
 * by GetProductStat. The Add*IDs methods hand the derived ids to callers that collect what
 * requested products use.
 */
using System.Collections.Generic;
using System.IO;

namespace ResourceManager
{
    /// <summary>
    /// The resources one product needs (targets, and from them data sets, models and videos) and
    /// their state on this device: missing, older than the web version, or ready.
    /// </summary>
    public class ProductResSet
    {
        /// <summary>
        /// ResNotready has the same value as NotDown, so the two cannot be told apart.
        /// </summary>
        public enum ResourceStat
        {
            NotDown = 0,
            ResNotready = NotDown,
            PendingUpdate = 1,
            Ready = 2,
            UpdateError = 3
        }

        // set when the last update of the product failed; the older files stay usable
        public bool m_bUpdateError;

        int m_ProductID;
        /// <summary>
        /// Stays NotDown until CalculateProductResStat runs.
        /// </summary>
        ResourceStat m_Stat = ResourceStat.NotDown;
        HashSet<string> m_TargetIDs = new HashSet<string>();
        HashSet<string> m_DatasetIDs = new HashSet<string>();
        HashSet<string> m_ModelIDs = new HashSet<string>();
        HashSet<string> m_VideoIDs = new HashSet<string>();
        // "kind:id" of resources with no local file, and of those with a newer web version
        HashSet<string> m_MissingRes = new HashSet<string>();
        HashSet<string> m_UpdateRes = new HashSet<string>();

        public ProductResSet(int pid)
        {
            m_ProductID = pid;
        }

        /// <summary>
        /// Without a catalogue entry the product has no targets, which CalculateProductResStat
        /// counts as NotDown.
        /// </summary>
        public void InitTargets(ProductInfoManager pim, TargetAssetBundleInfoManager tmanager)
        {
            m_TargetIDs.Clear();
            ProductInfo info = pim.GetProduct(m_ProductID);
            if (info != null)
            {
                m_TargetIDs.UnionWith(info.m_TargetIDs);
            }
        }

        /// <summary>
        /// Data sets and models follow from the local target infos.
        /// </summary>
        public void InitDataset_ModelDependents(TargetAssetBundleInfoManager tmanager, DatasetInfoManager dmanager, ModelAssetBundleInfoManager mmanager)
        {
            m_DatasetIDs.Clear();
            m_ModelIDs.Clear();
            foreach (string id in m_TargetIDs)
            {
                TargetAssetBundleInfo info = tmanager.GetTargetAssetInfo(id);
                // A target without a local info adds no dependents, so its data set and models
                // stay unknown until its info is recorded.
                if (info == null)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(info.m_DatasetID))
                {
                    m_DatasetIDs.Add(info.m_DatasetID);
                }
                m_ModelIDs.UnionWith(info.m_ModelIDs);
            }
        }

        public void InitVideoDependents(ModelAssetBundleInfoManager mmanager, VideoAssetFileInfoManager vmanager)
        {
            m_VideoIDs.Clear();
            foreach (string id in m_ModelIDs)
            {
                ModelAssetBundleInfo info = mmanager.GetModelAssetInfo(id);
                if (info != null)
                {
                    m_VideoIDs.UnionWith(info.m_VideoIDs);
                }
            }
        }

        public void CheckTargetUpdate(Dictionary<string, TargetAssetBundleInfo> webinfos, TargetAssetBundleInfoManager manager)
        {
            CheckRes("t:", m_TargetIDs, webinfos, manager);
        }

        public void CheckDatasetUpdate(Dictionary<string, DatasetInfo> webinfos, DatasetInfoManager manager)
        {
            CheckRes("d:", m_DatasetIDs, webinfos, manager);
        }

        public void CheckModelUpdate(Dictionary<string, ModelAssetBundleInfo> webinfos, ModelAssetBundleInfoManager manager)
        {
            CheckRes("m:", m_ModelIDs, webinfos, manager);
        }

        public void CheckVideoUpdate(Dictionary<string, VideoAssetFileInfo> webinfos, VideoAssetFileInfoManager manager)
        {
            CheckRes("v:", m_VideoIDs, webinfos, manager);
        }

        void CheckRes<T>(string kind, HashSet<string> ids, Dictionary<string, T> webinfos, ResInfoManagerBase<T> manager) where T : ResInfoBase
        {
            // Removing the old entries with this kind's prefix first lets each check replace only
            // its own kind; the prefix keeps equal ids of different kinds apart.
            m_MissingRes.RemoveWhere(s => s.StartsWith(kind));
            m_UpdateRes.RemoveWhere(s => s.StartsWith(kind));
            foreach (string id in ids)
            {
                T local = manager.GetInfo(id);
                T web;
                // Missing means no local info or no file at its path; such a resource is never
                // also listed as an update.
                if (local == null || !File.Exists(local.GetLocalPath()))
                {
                    m_MissingRes.Add(kind + id);
                }
                else if (webinfos.TryGetValue(id, out web) && web.m_Version > local.m_Version)
                {
                    // Only a known web info with a higher version counts: local 2 and web 3 put
                    // "m:id" here, while local 3 and web 3 do not.
                    m_UpdateRes.Add(kind + id);
                }
            }
        }

        public void AddAllTargetsAssetIDs(HashSet<string> ids)
        {
            ids.UnionWith(m_TargetIDs);
        }

        public void AddAllDatasetIDs(HashSet<string> ids)
        {
            ids.UnionWith(m_DatasetIDs);
        }

        public void AddAllModelsAssetIDs(HashSet<string> ids)
        {
            ids.UnionWith(m_ModelIDs);
        }

        public void AddAllVideoIDs(HashSet<string> ids)
        {
            ids.UnionWith(m_VideoIDs);
        }

        public void CalculateProductResStat()
        {
            // A missing resource outranks any pending update: one missing video and two outdated
            // models still give NotDown.
            if (m_TargetIDs.Count < 1 || m_MissingRes.Count > 0)
            {
                m_Stat = ResourceStat.NotDown;
            }
            else if (m_UpdateRes.Count > 0)
            {
                // m_bUpdateError only matters while updates are pending; with none left the state
                // is Ready whatever its value.
                m_Stat = m_bUpdateError ? ResourceStat.UpdateError : ResourceStat.PendingUpdate;
            }
            else
            {
                m_Stat = ResourceStat.Ready;
            }
        }

        public ResourceStat GetProductStat()
        {
            return m_Stat;
        }

        /// <summary>
        /// Works the whole set out again from the product info, the local infos and the web infos
        /// held by the Toolbox.
        /// </summary>
        public void RefreshAll()
        {
            Toolbox tb = Singleton<Toolbox>.Instance;
            // The order matters: data sets and models are read from m_TargetIDs and videos from
            // m_ModelIDs, so each Init must follow the one it reads.
            InitTargets(tb.m_ProductInfoManager, tb.m_TargetAssetInfoManager);
            CheckTargetUpdate(tb.m_WebInfoDataCache.m_AllTargetWebInfo, tb.m_TargetAssetInfoManager);
            InitDataset_ModelDependents(tb.m_TargetAssetInfoManager, tb.m_DatasetInfoManager, tb.m_ModelAssetInfoManager);
            CheckDatasetUpdate(tb.m_WebInfoDataCache.m_AllDatasetWebInfo, tb.m_DatasetInfoManager);
            CheckModelUpdate(tb.m_WebInfoDataCache.m_AllModelWebInfo, tb.m_ModelAssetInfoManager);
            InitVideoDependents(tb.m_ModelAssetInfoManager, tb.m_VideoFileInfoManager);
            CheckVideoUpdate(tb.m_WebInfoDataCache.m_AllVideoWebInfo, tb.m_VideoFileInfoManager);
            CalculateProductResStat();
        }

        /// <summary>
        /// Appends one text: with mode 1 what the pending update brings, with mode 0 nothing to add.
        /// </summary>
        public void CopyUpdateStrings(List<string> dest, int mode, ProductInfoManager pim)
        {
            ProductInfo info = pim.GetProduct(m_ProductID);
            // Exactly one entry is added per call, an empty string unless mode is 1 and the
            // product is known.
            dest.Add((mode == 1 && info != null) ? info.m_UpdateDesc : string.Empty);
        }
    }
}
