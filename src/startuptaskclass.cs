/*
 * Runs the startup steps as coroutines and leaves their results in the shared Toolbox singleton.
 * The steps load the local resource info managers from the prepack lists, sync activation, sign-in
 * and product lists over the web with retries, build one resource set per product, then sync and
 * check target, dataset, model and video info in dependency order. m_TaskStat is shared state: web
 * callbacks write it, retry loops stop on a positive value, and the Sync* methods skip their
 * requests while it is negative. The later steps read managers that LoadLocalInfos assigns and
 * iterate the sets that CreateProductResSets builds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEditor;
using UnityEngine.Networking;
using UnityJsonInterface;
using ResourceManager;
using WebCommu;
using ResPackageInfo;
using ActivateInfo;

public class StartupTaskClass : MonoBehaviour
{
    /// <summary>
    /// Gets the same manager references as Toolbox, and carries the request ID list and task result
    /// used by the Sync* coroutines.
    /// </summary>
    public ResourceTaskHelper		m_ResInfoHelper;
    /// <summary>
    /// Source of the prepack file lists that LoadLocalInfos builds the managers from and that
    /// UpdatePrepackLocalFileInfos syncs against.
    /// </summary>
    public PrepackResources			m_PrepackAssets;
    /// <summary>
    /// Fills a product-to-ActivateStat map that is then used to filter the product list.
    /// </summary>
    public SpecialUserClass			m_SpecialUser;
    public int 						m_ProductID;

    /// <summary>
    /// Status of the last web step. Callbacks copy the server result into it; a positive value ends
    /// a retry loop, and a negative value makes the Sync* methods skip their web request. It is not
    /// reset between steps, so a failure carries forward.
    /// </summary>
    private int 		m_TaskStat;
    // Use this for initialization
    void Start ()
    {
        
    }
	
    // Update is called once per frame
    void Update ()
    {
    
    }

    /// <summary>
    /// Builds each resource manager from its prepack list, stores it in Toolbox and mirrors it into
    /// the helper's g_ fields. It yields one frame after each group to spread the work. The product
    /// info manager is kept only in Toolbox. When CopyStreamingAssets() is true, it then runs each
    /// manager's streaming-asset copy and waits for each one to finish before starting the next.
    /// </summary>
    public IEnumerator LoadLocalInfos()
    {
        Singleton<Toolbox>.Instance.m_TargetAssetInfoManager = TargetAssetBundleInfoManager.RetrieveLocalTargetAssetInfos(m_PrepackAssets.m_PrepackTargetFiles);
        m_ResInfoHelper.g_TargetInfoManager = Singleton<Toolbox>.Instance.m_TargetAssetInfoManager;
        yield return null;
        Singleton<Toolbox>.Instance.m_DatasetInfoManager = DatasetInfoManager.RetrieveLocalDatasetInfos(m_PrepackAssets.m_PrepackDatasetFiles);
        Singleton<Toolbox>.Instance.m_ModelAssetInfoManager = ModelAssetBundleInfoManager.RetrieveLocalModelAssetInfos(m_PrepackAssets.m_PrepackModelFiles);
        m_ResInfoHelper.g_DatasetInfoManager = Singleton<Toolbox>.Instance.m_DatasetInfoManager;
        m_ResInfoHelper.g_ModelInfoManager = Singleton<Toolbox>.Instance.m_ModelAssetInfoManager;
        yield return null;
        Singleton<Toolbox>.Instance.m_ImageResInfoManager = ImageResInfoManager.RetrieveLocalImgResInfos(m_PrepackAssets.m_PrepackImgResFiles);
        Singleton<Toolbox>.Instance.m_VideoFileInfoManager = VideoAssetFileInfoManager.RetrieveLocalVideoAssetInfos(m_PrepackAssets.m_PrepackVideoFiles);
        m_ResInfoHelper.g_ImageInfoManager = Singleton<Toolbox>.Instance.m_ImageResInfoManager;
        m_ResInfoHelper.g_VideoInfoManager = Singleton<Toolbox>.Instance.m_VideoFileInfoManager;
        yield return null;

        Singleton<Toolbox>.Instance.m_ProductInfoManager = ProductInfoManager.RetrieveLocalProductInfos(m_PrepackAssets.m_PrepackProductInfos);

        // The copies run only after all five managers are assigned, because each copy coroutine is
        // started on a manager that must already exist.
        if (Singleton<Toolbox>.Instance.CopyStreamingAssets())
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ImageResInfoManager.CopyAllStreamingAssetsRes(this));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_VideoFileInfoManager.CopyAllStreamingAssetsRes(this));

            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.CopyAllStreamingAssetsRes(this));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.CopyAllStreamingAssetsRes(this));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_DatasetInfoManager.CopyAllStreamingAssetsRes(this));
        }
    }
    
    /// <summary>
    /// Re-syncs every manager against its prepack list in the order target, dataset, model, image,
    /// video. A manager's streaming assets are copied again only when copying is enabled and
    /// SyncPerpackData returned true. The product info manager is not re-synced here.
    /// </summary>
    public IEnumerator UpdatePrepackLocalFileInfos()
    {
        // The flag is reused for each manager, so every copy decision depends only on that
        // manager's own sync result.
        bool    updated = Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.SyncPerpackData(m_PrepackAssets.m_PrepackTargetFiles);

        if (Singleton<Toolbox>.Instance.CopyStreamingAssets() && updated)
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.CopyAllStreamingAssetsRes(this));
        }
        updated = Singleton<Toolbox>.Instance.m_DatasetInfoManager.SyncPerpackData(m_PrepackAssets.m_PrepackDatasetFiles);
        if (Singleton<Toolbox>.Instance.CopyStreamingAssets() && updated)
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_DatasetInfoManager.CopyAllStreamingAssetsRes(this));
        }

        yield return null;

        updated = Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.SyncPerpackData(m_PrepackAssets.m_PrepackModelFiles);
        if (Singleton<Toolbox>.Instance.CopyStreamingAssets() && updated)
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.CopyAllStreamingAssetsRes(this));
        }
        updated = Singleton<Toolbox>.Instance.m_ImageResInfoManager.SyncPerpackData(m_PrepackAssets.m_PrepackImgResFiles);
        if (Singleton<Toolbox>.Instance.CopyStreamingAssets() && updated)
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ImageResInfoManager.CopyAllStreamingAssetsRes(this));
        }

        yield return null;

        updated = Singleton<Toolbox>.Instance.m_VideoFileInfoManager.SyncPerpackData(m_PrepackAssets.m_PrepackVideoFiles);
        if (Singleton<Toolbox>.Instance.CopyStreamingAssets() && updated)
        {
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_VideoFileInfoManager.CopyAllStreamingAssetsRes(this));
        }
    }

    /// <summary>
    /// Clears files for all five managers one after another, all into one shared FileOpResultClass,
    /// so whatever each call records ends up in a single object.
    /// </summary>
    public IEnumerator ClearWideFiles()
    {
        FileOpResultClass        result = new FileOpResultClass();

        yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ImageResInfoManager.ClearWideFiles(this,result));
        yield return StartCoroutine(Singleton<Toolbox>.Instance.m_VideoFileInfoManager.ClearWideFiles(this,result));
        yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.ClearWideFiles(this,result));
        yield return StartCoroutine(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.ClearWideFiles(this,result));
        yield return StartCoroutine(Singleton<Toolbox>.Instance.m_DatasetInfoManager.ClearWideFiles(this,result));
    }

    /// <summary>
    /// Loads the stored activation info, then requests it from the server at most twice. For
    /// example, retry is 2; a failed first call leaves m_TaskStat at or below 0, so retry drops to
    /// 1 and the loop runs again; a second failure drops retry to 0 and the loop ends.
    /// </summary>
    public IEnumerator SyncActivateInfos()
    {
        int         retry = 2;
        Singleton<Toolbox>.Instance.LoadActivateInfo();

        // The loop stops early only when OnRetrieveActiveInfo has set m_TaskStat above 0 during
        // the awaited request.
        do
        {
            yield return StartCoroutine(GetProductActivationClass.GetActivateInfos(ActivateInfoManager.GetDeviceUUID(),OnRetrieveActiveInfo, Singleton<Toolbox>.Instance.m_WebCallHelper, Singleton<Toolbox>.Instance.m_Json));
            if (m_TaskStat > 0)
                break;
            retry--;
        }
        while (retry > 0);
    }
    /// <summary>
    /// Signs in only when the stored user info passes CheckUserInfoValid() with a positive result,
    /// and then retries the same way as SyncActivateInfos, at most twice.
    /// </summary>
    public IEnumerator SyncUserInfos()
    {
        int         retry = 2;

        Singleton<Toolbox>.Instance.RetrieveUserInfo();
        if (Singleton<Toolbox>.Instance.m_UserInfo.CheckUserInfoValid() > 0)
        {
            do
            {
                yield return StartCoroutine(UserSigninClass.UserSignin(Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber, Singleton<Toolbox>.Instance.m_UserInfo.Password, OnSigninResult, Singleton<Toolbox>.Instance.m_WebCallHelper, Singleton<Toolbox>.Instance.m_Json));
                if (m_TaskStat > 0)
                    break;
                retry--;
            }
            while (retry > 0);
        }
    }

    /// <summary>
    /// Copies the result into m_TaskStat. On success it merges the server list into m_ActivateInfo
    /// and saves it only when SyncActivateInfo reports a change (r &gt; 0). It then sets the status
    /// to 1, so any positive result code ends the retry loop.
    /// </summary>
    public void OnRetrieveActiveInfo(int result,string did,List<ProductActivateInfo> palist)
    {
        m_TaskStat = result;
        if (result > 0)
        {
            int     r = Singleton<Toolbox>.Instance.m_ActivateInfo.SyncActivateInfo(did, palist, Singleton<Toolbox>.Instance.m_Json);
            if (r > 0)
                ActivateInfoManager.SaveActivateInfo();
            m_TaskStat = 1;
        }
    }

    /// <summary>
    /// Result 0 or -1 clears the stored user, saves that, and counts as finished (status 1), so no
    /// retry follows. A positive result also counts as finished and updates the stored nickname
    /// only when it differs. Any other negative value stays in m_TaskStat, which makes
    /// SyncUserInfos retry and the later Sync* requests skip.
    /// </summary>
    void OnSigninResult(int result,string nickname)
    {
        m_TaskStat = result;
        if (result == 0 || result == -1)
        {
            Singleton<Toolbox>.Instance.m_UserInfo.Reset();
            Singleton<Toolbox>.Instance.UpdateUserInfo();
            m_TaskStat = 1;
        }
        else if (result > 0)
        {
            m_TaskStat = 1;
            // string.Compare with no options is culture-sensitive, and any non-zero result counts
            // as a different nickname.
            if (string.Compare(Singleton<Toolbox>.Instance.m_UserInfo.NickName, nickname) != 0)
            {
                Singleton<Toolbox>.Instance.m_UserInfo.NickName = nickname;
                Singleton<Toolbox>.Instance.UpdateUserInfo();
            }
        }
    }

    /// <summary>
    /// Requests product m_ProductID, resets the activation info and writes a single activation
    /// entry for this device and product built from fixed field values. It then filters the product
    /// list by the special user's activation stats, as UpdateProductInfos does.
    /// </summary>
    public void PrepairProductInfo()
    {
        Singleton<Toolbox>.Instance.m_ProductInfoManager.RequestProduct(m_ProductID);
        Singleton<Toolbox>.Instance.m_ActivateInfo.Reset();
        ProductActivateInfo     pinfo = new ProductActivateInfo();
        pinfo.m_ActType = 0;
        pinfo.m_PID = m_ProductID;
        pinfo.m_PhoneNum = Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber;
        pinfo.m_Code = "ABC";
        pinfo.m_ActValue = 0;

        Singleton<Toolbox>.Instance.m_ActivateInfo.UpdateActivateInfo(ActivateInfoManager.GetDeviceUUID(),pinfo,Singleton<Toolbox>.Instance.m_Json);

        Dictionary<int,ActivateStat>           productactinfo = new Dictionary<int, ActivateStat>();
        m_SpecialUser.GetProductActivationStats(productactinfo);
        Singleton<Toolbox>.Instance.m_ProductInfoManager.FilterByProductActivateStat(productactinfo);
    }
    /// <summary>
    /// Fetches the product list at most twice. retry is decremented before the status check, which
    /// still allows two attempts. The activation-stat filter runs after the loop whether or not the
    /// fetch succeeded.
    /// </summary>
    public IEnumerator UpdateProductInfos ()
    {
        int         retry = 2;

        do
        {
            yield return StartCoroutine(GetProductInfoClass.GetProductInfos(OnProductInfoResult, Singleton<Toolbox>.Instance.m_WebCallHelper, Singleton<Toolbox>.Instance.m_Json));
            retry--;
            if (m_TaskStat > 0)
                break;
        }
        while (retry > 0);

        Dictionary<int,ActivateStat>           productactinfo = new Dictionary<int, ActivateStat>();
        m_SpecialUser.GetProductActivationStats(productactinfo);
        Singleton<Toolbox>.Instance.m_ProductInfoManager.FilterByProductActivateStat(productactinfo);
    }
    /// <summary>
    /// Syncs the product manager from the web list only on a positive result; otherwise the stored
    /// status lets the retry loop try again.
    /// </summary>
    void OnProductInfoResult(int result,string str,List<WebProductInfo> list)
    {
        m_TaskStat = result;
        if (result > 0)
        {
            Singleton<Toolbox>.Instance.m_ProductInfoManager.SyncFromWebData(list);
        }
    }
    /// <summary>
    /// Rebuilds m_AllProductResSet from scratch: one ProductResSet per product ID with its targets
    /// initialized, one product per frame. Dictionary.Add throws on a repeated key, so
    /// GetAllProduct must return each ID once.
    /// </summary>
    public IEnumerator CreateProductResSets()
    {
        Singleton<Toolbox>.Instance.m_AllProductResSet.Clear();
        List<int>       plist = new List<int>();

        Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllProduct(ref plist);
        for (int i = 0; i < plist.Count; i++)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet.Add(plist[i], new ProductResSet(plist[i]));
            Singleton<Toolbox>.Instance.m_AllProductResSet[plist[i]].InitTargets(Singleton<Toolbox>.Instance.m_ProductInfoManager, Singleton<Toolbox>.Instance.m_TargetAssetInfoManager);
            yield return null;
        }
    }

    /// <summary>
    /// Checks updates against the cached web info without making new requests. Each phase finishes
    /// for every product before the next begins, because later phases build on earlier ones:
    /// dataset and model dependents come from targets, and video dependents come from models.
    /// </summary>
    public IEnumerator CheckAllProductRes()
    {
        // Copying the keys into an array fixes the product set once and uses it for all the phases
        // below.
        int[]   productids = new int[Singleton<Toolbox>.Instance.m_AllProductResSet.Count];
        Singleton<Toolbox>.Instance.m_AllProductResSet.Keys.CopyTo(productids,0);

        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckTargetUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllTargetWebInfo, Singleton<Toolbox>.Instance.m_TargetAssetInfoManager);
        }
        yield return null;

        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].InitDataset_ModelDependents(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager, Singleton<Toolbox>.Instance.m_DatasetInfoManager, Singleton<Toolbox>.Instance.m_ModelAssetInfoManager);
        }
        yield return null;

        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckDatasetUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllDatasetWebInfo, Singleton<Toolbox>.Instance.m_DatasetInfoManager);
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckModelUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllModelWebInfo, Singleton<Toolbox>.Instance.m_ModelAssetInfoManager);
            yield return null;
        }
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].InitVideoDependents(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager,Singleton<Toolbox>.Instance.m_VideoFileInfoManager);
            yield return null;
        }
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckVideoUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllVideoWebInfo, Singleton<Toolbox>.Instance.m_VideoFileInfoManager);
            yield return null;
        }
    }
    
    /// <summary>
    /// Collects every product's target asset IDs into the helper's request list and asks the helper
    /// to sync them, unless an earlier step left m_TaskStat negative. It then takes the helper's
    /// result as the new status. Target updates are checked against the web cache in either case,
    /// so a skipped request falls back to whatever the cache already holds.
    /// </summary>
    public IEnumerator SyncAllTargetsInfos()
    {
        int[]   productids = new int[Singleton<Toolbox>.Instance.m_AllProductResSet.Count];
        Singleton<Toolbox>.Instance.m_AllProductResSet.Keys.CopyTo(productids,0);

        m_ResInfoHelper.m_RequestInfoIDs.Clear();
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].AddAllTargetsAssetIDs(m_ResInfoHelper.m_RequestInfoIDs);
        }
        if (m_TaskStat >= 0)
        {
            yield return StartCoroutine(m_ResInfoHelper.SyncTargetsInfo());
            m_TaskStat = m_ResInfoHelper.m_TaskResult;
        }
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckTargetUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllTargetWebInfo, Singleton<Toolbox>.Instance.m_TargetAssetInfoManager);
        }
    }
    /// <summary>
    /// Derives dataset and model dependents first, so that their IDs exist before they are
    /// collected. It then syncs datasets and then models. A negative result from the dataset sync
    /// carries into m_TaskStat, so the model sync is skipped as well.
    /// </summary>
    public IEnumerator SyncAllDataset_ModelInfos()
    {
        int[]   productids = new int[Singleton<Toolbox>.Instance.m_AllProductResSet.Count];
        Singleton<Toolbox>.Instance.m_AllProductResSet.Keys.CopyTo(productids,0);

        m_ResInfoHelper.m_RequestInfoIDs.Clear();
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].InitDataset_ModelDependents(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager, Singleton<Toolbox>.Instance.m_DatasetInfoManager, Singleton<Toolbox>.Instance.m_ModelAssetInfoManager);
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].AddAllDatasetIDs(m_ResInfoHelper.m_RequestInfoIDs);
            yield return null;
        }
        if (m_TaskStat >= 0)
        {
            yield return StartCoroutine(m_ResInfoHelper.SyncDatasetsInfo());
            m_TaskStat = m_ResInfoHelper.m_TaskResult;
        }
        // The list is cleared again so that the model request does not also contain the dataset
        // IDs from the previous request.
        m_ResInfoHelper.m_RequestInfoIDs.Clear();
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].AddAllModelsAssetIDs(m_ResInfoHelper.m_RequestInfoIDs);
            yield return null;
        }
        if (m_TaskStat >= 0)
        {
            yield return StartCoroutine(m_ResInfoHelper.SyncModelsInfo());
            m_TaskStat = m_ResInfoHelper.m_TaskResult;
        }
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckDatasetUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllDatasetWebInfo, Singleton<Toolbox>.Instance.m_DatasetInfoManager);
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckModelUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllModelWebInfo, Singleton<Toolbox>.Instance.m_ModelAssetInfoManager);
            yield return null;
        }
    }
    /// <summary>
    /// Same pattern for videos: derive video dependents from models, collect their IDs, sync when
    /// the status is not negative, then check each product against the video web cache.
    /// </summary>
    public IEnumerator SyncAllVideoInfos()
    {
        int[]   productids = new int[Singleton<Toolbox>.Instance.m_AllProductResSet.Count];
        Singleton<Toolbox>.Instance.m_AllProductResSet.Keys.CopyTo(productids,0);

        m_ResInfoHelper.m_RequestInfoIDs.Clear();
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].InitVideoDependents(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager,Singleton<Toolbox>.Instance.m_VideoFileInfoManager);
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].AddAllVideoIDs(m_ResInfoHelper.m_RequestInfoIDs);
            yield return null;
        }
        if (m_TaskStat >= 0)
        {
            yield return StartCoroutine(m_ResInfoHelper.SyncVideosInfo());
            m_TaskStat = m_ResInfoHelper.m_TaskResult;
        }
        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CheckVideoUpdate(Singleton<Toolbox>.Instance.m_WebInfoDataCache.m_AllVideoWebInfo, Singleton<Toolbox>.Instance.m_VideoFileInfoManager);
            yield return null;
        }
    }
    /// <summary>
    /// Calculates the resource stat for each product set, one product per frame. This should run
    /// after the check and sync steps that the stat is based on.
    /// </summary>
    public IEnumerator GenProductStat()
    {
        int[]   productids = new int[Singleton<Toolbox>.Instance.m_AllProductResSet.Count];
        Singleton<Toolbox>.Instance.m_AllProductResSet.Keys.CopyTo(productids,0);

        foreach (int pid in productids)
        {
            Singleton<Toolbox>.Instance.m_AllProductResSet[pid].CalculateProductResStat();
            yield return null;
        }
    }
    /// <summary>
    /// Fills Toolbox's dataset and target lists with unique IDs from the demo products (trial) or
    /// from the requested products. Products without a resource set, or whose status is
    /// ResNotready, are skipped. It returns false when either set ends up empty.
    /// </summary>
    public bool     GenProductLoadList(bool bTrial)
    {
        List<string>        datasets = Singleton<Toolbox>.Instance.GetDatasets();
        List<string>        assetids = Singleton<Toolbox>.Instance.GetTargets();

        // The lists are cleared before any check, so a false return leaves both lists empty rather
        // than holding the previous contents.
        datasets.Clear();
        assetids.Clear();
        List<int>           everlist = new List<int>();
        if (bTrial)
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllDemoProduct(ref everlist);
        else
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllRequestedProduct(ref everlist);

        // The HashSets remove duplicates; for example, two products that share a target add it
        // only once. HashSet enumeration order is not defined, so the output order is not defined
        // either.
        HashSet<string>     tids = new HashSet<string>();
        HashSet<string>     dids = new HashSet<string>();
        tids.Clear();
        dids.Clear();
        for (int i = 0; i < everlist.Count; i++)
        {
            if (Singleton<Toolbox>.Instance.m_AllProductResSet.ContainsKey(everlist[i]))
            {
                ProductResSet   prs = Singleton<Toolbox>.Instance.m_AllProductResSet[everlist[i]];
                if (prs.GetProductStat() == ProductResSet.ResourceStat.ResNotready)             //Resource not ready, ignore the product
                    continue;
                prs.AddAllTargetsAssetIDs(tids);
                prs.AddAllDatasetIDs(dids);
            }
        }
        if (tids.Count < 1 || dids.Count < 1)
            return false;

        foreach (string tid in tids)
        {
            assetids.Add(tid);
        }
        foreach (string did in dids)
        {
            datasets.Add(did);
        }
        return true;
    }
}
