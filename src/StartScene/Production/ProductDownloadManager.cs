/*
 * Runs product downloads one at a time from a first-in, first-out queue of ProductNodeLogicClass
 * nodes, pushing the helper's progress into the running node every frame. Update starts the
 * DownloadRun coroutine whenever it is idle and work is queued. After each download that flags a
 * stat refresh, the tree manager reloads node stats and the queue is pruned of nodes that can no
 * longer be downloaded. While that refresh runs, new requests are parked in a side list and merged
 * afterwards. The component also deletes content and refreshes icon and resource references, and
 * on closing it cancels work and clears unused files.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ResourceManager;

namespace StartScene.Production
{
    public class ProductDownloadManager : MonoBehaviour
    {
        bool m_bRunning;
        List<ProductNodeLogicClass> m_TaskList = new List<ProductNodeLogicClass>();
        /// <summary>
        /// Requests that arrive while m_bUpdateStat is true wait here, without SetPending, until
        /// RefreshNodeStat merges them.
        /// </summary>
        List<ProductNodeLogicClass> m_PendingAddTask = new List<ProductNodeLogicClass>();
        /// <summary>
        /// The node being downloaded; it is removed from m_TaskList before its download starts.
        /// </summary>
        ProductNodeLogicClass m_RunTask;
        ProductDownloadHelper m_DownloadHelper;
        ResourceTaskHelper m_ResInfoHelper;
        List<int> m_RemoveIndex = new List<int>();
        ProductTreeManager m_ProductTreeManager;
        /// <summary>
        /// True only while RefreshNodeStat waits on the tree manager; it puts AddToDownloadList
        /// into parking mode and makes DeleteContent wait.
        /// </summary>
        bool m_bUpdateStat = false;

        #region Task Manage
        // Use this for initialization
        void Start()
        {
            // Requires ProductDownloadHelper and ProductTreeManager on the same GameObject.
            m_DownloadHelper = GetComponent<ProductDownloadHelper>();
            m_ResInfoHelper = m_DownloadHelper.m_ResInfoHelper;
            m_ProductTreeManager = GetComponent<ProductTreeManager>();
        }

        // Update is called once per frame
        void Update()
        {
            // DownloadRun sets m_bRunning before its first yield, and StartCoroutine runs a
            // coroutine up to that point immediately, so later frames see it running and do not
            // start a second loop.
            if(m_bRunning == false )
            {
                if(m_TaskList.Count > 0)
                {
                    StartCoroutine(DownloadRun());
                }
            }
            if( m_RunTask != null )
            {
                // Progress is pushed from here rather than from the coroutine, once per frame for
                // as long as a task is active.
                m_RunTask.SetProgress(m_DownloadHelper.GetProductDownloadProgress());
            }
        }

        public void AddToDownloadList(ProductNodeLogicClass node)
        {
            if (m_bUpdateStat)
            {
                // Duplicates are skipped so that a node is merged at most once after the refresh.
                bool bAlreadyInCache = false;
                for(int i=0; i<m_PendingAddTask.Count; i++)
                {
                    if( m_PendingAddTask[i] == node )
                    {
                        bAlreadyInCache = true;
                        break;
                    }
                }
                if (bAlreadyInCache == false)
                {
                    m_PendingAddTask.Add(node);
                }
            }
            else
            {
                lock (m_TaskList)
                {
                    if (!m_TaskList.Contains(node))
                    {
                        // A node already queued or currently downloading is ignored, so repeated
                        // clicks do not enqueue it twice.
                        if (m_RunTask == node)
                        {
                            return;
                        }
                        node.SetPending();
                        m_TaskList.Add(node);
                    }
                }
            }
        }

        public bool CancleDownloadTask(ProductNodeLogicClass node)
        {
            lock (m_TaskList)
            {
                // The running task is only asked to cancel; it stays in m_RunTask until
                // DownloadProduct returns and DownloadRun clears it.
                if (m_RunTask == node)
                {
                    // cancel Current download
                    m_DownloadHelper.CancelProductDownload();
                    return (true);
                }
                else
                {
                    if (m_TaskList.Contains(node))
                    {
                        node.ReleasePending();
                        m_TaskList.Remove(node);
                        return (true);
                    }
                    else
                    {
                        // a request parked during a stat refresh is dropped too
                        return (m_PendingAddTask.Remove(node));
                    }
                }
            }
        }

        public void CancelAllTask()
        {
            lock (m_TaskList)
            {
                for ( int i=0; i<m_TaskList.Count; i++)
                {
                    // Queued nodes have their pending mark released; parked nodes were never
                    // marked, so they are simply dropped.
                    m_TaskList[i].ReleasePending();
                }
                m_TaskList.Clear();
                m_PendingAddTask.Clear();
                if (m_RunTask != null)
                {
                    // After the cancel, DownloadRun finds the queue empty and exits, which clears
                    // m_bRunning; OnClosing waits for that.
                    m_DownloadHelper.CancelProductDownload();
                }
            }
        }

        public IEnumerator WaitNotRunning()
        {
            while(m_bRunning == true)
            {
                yield return null;
            }
        }

        bool IsRuning()
        {
            return m_bRunning;
        }
        #endregion Task Manage

        #region Functional
        public IEnumerator DeleteContent(ProductNodeLogicClass node)
        {
            lock (m_TaskList)
            {
                if(m_TaskList.Contains(node))
                {
                    node.ReleasePending();
                    m_TaskList.Remove(node);
                }
                // A node that is downloading is not deleted; the coroutine ends at once and leaves
                // the node as it is.
                if( m_RunTask == node )
                {
                    yield break;
                }
            }
            // Deletion waits until any stat refresh in progress has finished.
            while( m_bUpdateStat )
            {
                yield return null;
            }

            m_DownloadHelper.DeleteProduct(node.ProductID, Singleton<Toolbox>.Instance.m_ProductInfoManager);
            node.NodeStat = ProductNodeLogicClass.ProductNodeStat.NotDownload;

        }
        #endregion Functional

        #region Running Coroutine
        IEnumerator DownloadRun()
        {
            m_bRunning = true;

            while(true)
            {
                m_bUpdateStat = false;
                lock (m_TaskList)
                {
                    m_RunTask = null;
                    if (m_TaskList.Count > 0)
                    {
                        // Takes the head of the queue, so downloads run in the order they were
                        // added.
                        m_RunTask = m_TaskList[0];
                        m_TaskList.RemoveAt(0);
                    }
                }
                if (m_RunTask == null)
                {
                    break;
                }

                m_DownloadHelper.ResetStat();

                // 隐藏一个小细节，yield return 调用的是coroutine的迭代器，执行这一句，
                // 并且服这个coroutine执行的过程会被yield暂停。
                // 之后的一句会被执行
                yield return StartCoroutine(m_DownloadHelper.DownloadProduct(m_RunTask.ProductID, Singleton<Toolbox>.Instance.m_ProductInfoManager, Singleton<Toolbox>.Instance.m_AllProductResSet));

                // Negative results count as failures, except -2, which gets no failure handling.
                if( (m_DownloadHelper.m_DownloadResult < 0 )&&( m_DownloadHelper.m_DownloadResult != -2) )
                {
                    // Download Failed, Call Download Failed react
                    m_ProductTreeManager.DownloadFailed();
                }

                // Cleared before the refresh so that progress updates stop and AddToDownloadList
                // no longer treats this node as running.
                m_RunTask = null;

                if( m_DownloadHelper.m_bNeedRefreshStat)
                {
                    yield return StartCoroutine(RefreshNodeStat());
                }
            }
            m_bRunning = false;
            m_RunTask = null;
        }

        IEnumerator RefreshNodeStat()
        {
            m_bUpdateStat = true;
            yield return StartCoroutine(m_ProductTreeManager.RefreshNodeStats(m_DownloadHelper));
            m_bUpdateStat = false;
            lock (m_TaskList)
            {
                m_RemoveIndex.Clear();
                for ( int i=0; i<m_TaskList.Count; i++)
                {
                    // Queued nodes that the refresh marked NotDownload or NotPurchase are dropped,
                    // and the rest are marked pending again.
                    if( ( m_TaskList[i].NodeStat == ProductNodeLogicClass.ProductNodeStat.NotDownload )
                        || ( m_TaskList[i].NodeStat == ProductNodeLogicClass.ProductNodeStat.NotPurchase ))
                    {
                        // 该内容被扔到队列里边再删除的话，可能是出现了错误的情况下布置新的下载操作而导致的
                        m_RemoveIndex.Add(i);
                    }
                    else
                    {
                        m_TaskList[i].SetPending();
                    }
                }

                // Removing from the highest index down keeps the stored indices valid; e.g. with
                // indices 1 and 3, removing 3 first leaves index 1 unchanged.
                for (int i = m_RemoveIndex.Count - 1; i >= 0; i-- )
                {
                    m_TaskList.RemoveAt(m_RemoveIndex[i]);
                }

                // 因为服务器端可能因为系统的过载而并未能马上下载完所有新的状况，我们仍然需要再一次下载这些资源
                for ( int i=0; i<m_PendingAddTask.Count; i++ )
                {
                    if( ( m_PendingAddTask[i].NodeStat == ProductNodeLogicClass.ProductNodeStat.NotDownload )
                        ||( m_PendingAddTask[i].NodeStat  == ProductNodeLogicClass.ProductNodeStat.NotPurchase ) )
                    {
                        continue;
                    }

                    ProductNodeLogicClass node = m_PendingAddTask[i];
                    node.SetPending();
                    // A parked node that is already in the queue is not added twice.
                    if( !m_TaskList.Contains(node))
                    {
                        m_TaskList.Add(node);
                    }
                }
                // Cleared inside the lock after the merge, so parked requests are applied exactly
                // once.
                m_PendingAddTask.Clear();
            }
        }
        #endregion Running Coroutine

        public void RefreshNodeStat(ProductNodeLogicClass node)
        {
            m_ProductTreeManager.RefreshNodeStat(m_DownloadHelper,node);
        }
        public IEnumerator RefreshAllNodeStats()
        {
            yield return StartCoroutine(m_ProductTreeManager.RefreshNodeStats(m_DownloadHelper));
        }

        #region Initial Resource Apply Function
        public IEnumerator UpdateAllProductImgRes()
        {
            // A HashSet, so each icon resource is requested once even if several products share
            // it.
            HashSet<string> reslist = new HashSet<string>();
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllIconRes( ref reslist );
            m_ResInfoHelper.ResetDownloadFlag();
            yield return StartCoroutine(m_ResInfoHelper.DownloadImageRes(reslist));
        }

        public IEnumerator ReinitResRef()
        {
            // 重新更新资源引用关系
            for (int i = 0; i < Singleton<Toolbox>.Instance.m_ProductInfoManager.m_GeneralInfoes.Count; i++)
            {
                for (int j = 0; j < Singleton<Toolbox>.Instance.m_ProductInfoManager.m_GeneralInfoes[i].m_ProductIDList.Count; j++)
                {
                    // Each product ID combines the group and subgroup of its general info entry
                    // with one index from that entry's list; the refreshes run one after another.
                    ProductID productid = new ProductID();
                    productid.m_Group = Singleton<Toolbox>.Instance.m_ProductInfoManager.m_GeneralInfoes[i].m_Group;
                    productid.m_Subgroup = Singleton<Toolbox>.Instance.m_ProductInfoManager.m_GeneralInfoes[i].m_SubGroup;
                    productid.m_IndexID = Singleton<Toolbox>.Instance.m_ProductInfoManager.m_GeneralInfoes[i].m_ProductIDList[j];
                    yield return StartCoroutine( Singleton<Toolbox>.Instance.m_AllProductResSet.RefreshProductResSet( productid ));
                }
            }
        }

        public IEnumerator OnClosing(UnityEngine.Events.UnityAction closeaction)
        {
            CancelAllTask();
            // WaitWhile polls IsRuning each frame, so the resource steps start only after
            // DownloadRun has exited.
            yield return new WaitWhile(IsRuning);       // wait for running task to stop
            yield return StartCoroutine(ReinitResRef());

            FileOpResultClass result = new FileOpResultClass();
            // The five cleanup passes run in sequence and share one FileOpResultClass instance.
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.ClearNoUseFiles(this,result));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_DatasetInfoManager.ClearNoUseFiles(this, result));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.ClearNoUseFiles(this, result));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_VideoFileInfoManager.ClearNoUseFiles(this,result));
            yield return StartCoroutine(Singleton<Toolbox>.Instance.m_ImageResInfoManager.ClearWideFiles(this, result));

            if( closeaction != null )
            {
                // Called only after all cleanup coroutines have finished.
                closeaction();
            }
        }
        #endregion Initial Resource Apply Function

    }
}
