using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// Downloads, deletes and rates the resources of one product at a time, through the web tasks
    /// of m_ResInfoHelper.
    /// </summary>
    public class ProductDownloadHelper : MonoBehaviour
    {
        public ResourceTaskHelper m_ResInfoHelper;
        // after DownloadProduct: 1 done, -2 cancelled, other negative values failed
        public int m_DownloadResult;
        // the product's node state must be worked out again (set at every end of DownloadProduct)
        public bool m_bNeedRefreshStat;

        float m_Progress;
        bool m_bCancel;
        // the files still to fetch and, for each, how it is recorded once fetched
        List<ResInfoBase> m_Files = new List<ResInfoBase>();
        List<System.Action> m_Records = new List<System.Action>();

        public void ResetStat()
        {
            m_Progress = 0f;
            m_DownloadResult = 0;
            m_bNeedRefreshStat = false;
            m_bCancel = false;
        }

        public float GetProductDownloadProgress()
        {
            return m_Progress;
        }

        public void CancelProductDownload()
        {
            m_bCancel = true;
        }

        /// <summary>
        /// Asks for the web infos of the product's targets, then of the data sets and models they
        /// name, then of the models' videos, and fetches every file that is missing here or older.
        /// </summary>
        public IEnumerator DownloadProduct(int productid, ProductInfoManager pim, Dictionary<int, ProductResSet> sets)
        {
            ResourceTaskHelper helper = m_ResInfoHelper;
            WebInfodataCache web = helper.g_WebInfoCache;
            ProductInfo info = pim.GetProduct(productid);
            bool bUpdate = sets.ContainsKey(productid) && sets[productid].GetProductStat() == ProductResSet.ResourceStat.PendingUpdate;
            m_Files.Clear();
            m_Records.Clear();
            m_DownloadResult = (info == null || info.m_TargetIDs.Count < 1) ? -1 : 1;

            HashSet<string> ids = new HashSet<string>(info == null ? new List<string>() : info.m_TargetIDs);
            yield return StartCoroutine(CollectFiles(ids, helper.SyncTargetsInfo, web.m_AllTargetWebInfo, helper.g_TargetInfoManager));
            HashSet<string> datasetids = new HashSet<string>();
            HashSet<string> modelids = new HashSet<string>();
            foreach (string id in ids)
            {
                TargetAssetBundleInfo target;
                if (web.m_AllTargetWebInfo.TryGetValue(id, out target))
                {
                    datasetids.Add(target.m_DatasetID);
                    modelids.UnionWith(target.m_ModelIDs);
                }
            }
            yield return StartCoroutine(CollectFiles(datasetids, helper.SyncDatasetsInfo, web.m_AllDatasetWebInfo, helper.g_DatasetInfoManager));
            yield return StartCoroutine(CollectFiles(modelids, helper.SyncModelsInfo, web.m_AllModelWebInfo, helper.g_ModelInfoManager));
            HashSet<string> videoids = new HashSet<string>();
            foreach (string id in modelids)
            {
                ModelAssetBundleInfo model;
                if (web.m_AllModelWebInfo.TryGetValue(id, out model))
                {
                    videoids.UnionWith(model.m_VideoIDs);
                }
            }
            yield return StartCoroutine(CollectFiles(videoids, helper.SyncVideosInfo, web.m_AllVideoWebInfo, helper.g_VideoInfoManager));

            for (int i = 0; i < m_Files.Count && m_DownloadResult > 0 && !m_bCancel; i++)
            {
                yield return StartCoroutine(helper.DownloadResFile(m_Files[i]));
                if (helper.m_TaskResult <= 0)
                {
                    m_DownloadResult = helper.m_TaskResult;
                    break;
                }
                m_Records[i]();
                m_Progress = (i + 1f) / m_Files.Count;
            }

            if (m_bCancel)
            {
                m_DownloadResult = -2;
            }
            else if (m_DownloadResult > 0)
            {
                m_Progress = 1f;
                pim.RequestProduct(productid);
            }
            if (sets.ContainsKey(productid) && (bUpdate || m_DownloadResult > 0))
            {
                sets[productid].m_bUpdateError = (m_DownloadResult < 0 && m_DownloadResult != -2);
            }
            m_bNeedRefreshStat = true;
        }

        /// <summary>
        /// Gets the web infos of ids and queues the files that are missing here or older; a failed
        /// request or an id the server does not know fails the download.
        /// </summary>
        IEnumerator CollectFiles<T>(HashSet<string> ids, System.Func<IEnumerator> sync, Dictionary<string, T> webinfos, ResInfoManagerBase<T> manager) where T : ResInfoBase
        {
            if (m_DownloadResult <= 0 || m_bCancel || ids.Count < 1)
            {
                yield break;
            }
            m_ResInfoHelper.m_RequestInfoIDs.Clear();
            m_ResInfoHelper.m_RequestInfoIDs.UnionWith(ids);
            yield return StartCoroutine(sync());
            if (m_ResInfoHelper.m_TaskResult <= 0)
            {
                m_DownloadResult = m_ResInfoHelper.m_TaskResult;
                yield break;
            }
            foreach (string id in ids)
            {
                T webinfo;
                if (!webinfos.TryGetValue(id, out webinfo))
                {
                    m_DownloadResult = -1;
                    yield break;
                }
                T local = manager.GetInfo(id);
                if (local == null || local.m_Version < webinfo.m_Version || !File.Exists(local.GetLocalPath()))
                {
                    m_Files.Add(webinfo);
                    m_Records.Add(() => manager.AddDownloaded(webinfo));
                }
            }
        }

        /// <summary>
        /// The product is no longer given to this device; its downloaded files go, except those
        /// another requested product uses.
        /// </summary>
        public void DeleteProduct(int productid, ProductInfoManager pim)
        {
            pim.UnrequestProduct(productid);
            FileOpResultClass result = new FileOpResultClass();
            m_ResInfoHelper.g_TargetInfoManager.ClearNoUse(result);
            m_ResInfoHelper.g_DatasetInfoManager.ClearNoUse(result);
            m_ResInfoHelper.g_ModelInfoManager.ClearNoUse(result);
            m_ResInfoHelper.g_VideoInfoManager.ClearNoUse(result);
            RefreshProductResRef(productid, Singleton<Toolbox>.Instance.m_AllProductResSet);
        }

        public ProductResSet.ResourceStat RefreshProductStat(int productid, Dictionary<int, ProductResSet> sets)
        {
            if (!sets.ContainsKey(productid))
            {
                return ProductResSet.ResourceStat.NotDown;
            }
            sets[productid].RefreshAll();
            return sets[productid].GetProductStat();
        }

        public void RefreshProductResRef(int productid, Dictionary<int, ProductResSet> sets)
        {
            if (sets.ContainsKey(productid))
            {
                sets[productid].RefreshAll();
            }
        }
    }
}
