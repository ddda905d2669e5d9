/*
 * Fetches resource infos from the web service and downloads resource files, as coroutines that
 * must run through StartCoroutine on this component. SyncInfos backs the four Sync*Info methods:
 * it sends one getResInfos call for every id in m_RequestInfoIDs and stores each returned info,
 * keyed by m_ID, in the matching WebInfodataCache dictionary. m_TaskResult is shared by all tasks,
 * so a caller reads it right after the task it started ends. DownloadImageRes chains the steps: it
 * loads the icon ids into m_RequestInfoIDs, syncs them, then downloads each missing or older icon
 * and records it with the image info manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using WebCommu;
using UnityJsonInterface;

namespace ResourceManager
{
    /// <summary>
    /// Web tasks on the resources: asks the web service for the infos of the ids in
    /// m_RequestInfoIDs, downloads resource files and the icon packages.
    /// </summary>
    public class ResourceTaskHelper : MonoBehaviour
    {
        public WebCallClass g_WebCallClass;
        public WebInfodataCache g_WebInfoCache;
        public TargetAssetBundleInfoManager g_TargetInfoManager;
        public DatasetInfoManager g_DatasetInfoManager;
        public ModelAssetBundleInfoManager g_ModelInfoManager;
        public VideoAssetFileInfoManager g_VideoInfoManager;
        public ImageResInfoManager g_ImageInfoManager;
        public JsonInterface g_Json;

        /// <summary>
        /// Ids for the next sync; SyncInfos never clears it, so a caller refills it for each kind
        /// it syncs.
        /// </summary>
        public HashSet<string> m_RequestInfoIDs = new HashSet<string>();
        // result of the last task: above 0 success, -1 not found, -4 no answer
        public int m_TaskResult;

        /// <summary>
        /// Set only after a pass whose sync succeeded; a failed sync leaves it false, so the next
        /// call tries again.
        /// </summary>
        bool m_bImgResDownloaded;

        public IEnumerator SyncTargetsInfo()
        {
            return SyncInfos("target", g_WebInfoCache.m_AllTargetWebInfo);
        }

        public IEnumerator SyncDatasetsInfo()
        {
            return SyncInfos("dataset", g_WebInfoCache.m_AllDatasetWebInfo);
        }

        public IEnumerator SyncModelsInfo()
        {
            return SyncInfos("model", g_WebInfoCache.m_AllModelWebInfo);
        }

        public IEnumerator SyncVideosInfo()
        {
            return SyncInfos("video", g_WebInfoCache.m_AllVideoWebInfo);
        }

        IEnumerator SyncInfos<T>(string kind, Dictionary<string, T> cache) where T : ResInfoBase
        {
            // With no ids the task counts as a success and no request is sent.
            m_TaskResult = 1;
            if (m_RequestInfoIDs.Count < 1)
            {
                yield break;
            }
            yield return StartCoroutine(g_WebCallClass.CallMethod<T>(g_Json, (result, str, list) =>
            {
                // The cache changes only on a positive result; cached ids the answer leaves out
                // keep their old info, and an id that comes back replaces the older entry.
                m_TaskResult = result;
                if (result > 0)
                {
                    foreach (T info in list)
                    {
                        cache[info.m_ID] = info;
                    }
                }
            }, "getResInfos", "kind", kind, "ids", string.Join(",", m_RequestInfoIDs)));
        }

        /// <summary>
        /// Fetches the file of info into the resource folder; m_TaskResult 1, -1 (not on the
        /// server) or -4 (no answer).
        /// </summary>
        public IEnumerator DownloadResFile(ResInfoBase info)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(g_WebCallClass.MakeUrl("getFile", "name", info.m_File)))
            {
                yield return request.SendWebRequest();
                if (request.responseCode != 200)
                {
                    // A 404 gives -1; any other code, including 0 when no connection is made,
                    // gives -4.
                    m_TaskResult = (request.responseCode == 404) ? -1 : WebCallClass.RESULT_NO_RESPONSE;
                    yield break;
                }
                string path = ResInfoBase.ResPath + "/" + info.m_File;
                // m_File may hold subfolders, and missing ones are created here; an existing file
                // is overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, request.downloadHandler.data);
                m_TaskResult = 1;
            }
        }

        public void ResetDownloadFlag()
        {
            m_bImgResDownloaded = false;
        }

        /// <summary>
        /// Downloads the icon packages that are missing here or older than on the server, once until
        /// the flag is reset.
        /// </summary>
        public IEnumerator DownloadImageRes(HashSet<string> imgresids)
        {
            if (m_bImgResDownloaded)
            {
                yield break;
            }
            m_RequestInfoIDs.Clear();
            m_RequestInfoIDs.UnionWith(imgresids);
            yield return StartCoroutine(SyncInfos("image", g_WebInfoCache.m_AllImgResWebInfo));
            if (m_TaskResult <= 0)
            {
                yield break;
            }
            foreach (string id in imgresids)
            {
                ImageResInfo web;
                if (!g_WebInfoCache.m_AllImgResWebInfo.TryGetValue(id, out web))
                {
                    continue;
                }
                ImageResInfo local = g_ImageInfoManager.GetImgResInfo(id);
                // Example: local version 3, web version 3 and the file present means skipped; web
                // version 4, or the file gone, means downloaded.
                if (local != null && local.m_Version >= web.m_Version && File.Exists(local.GetLocalPath()))
                {
                    continue;
                }
                yield return StartCoroutine(DownloadResFile(web));
                // A failed icon stops neither the loop nor the flag set below, so it is not tried
                // again until ResetDownloadFlag.
                if (m_TaskResult > 0)
                {
                    g_ImageInfoManager.AddDownloaded(web);
                }
            }
            m_bImgResDownloaded = true;
        }
    }
}
