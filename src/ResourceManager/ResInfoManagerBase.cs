/*
 * Keeps the infos of one resource kind by id, loaded from its JSON file in the data folder and
 * topped up from prepacked lists in StreamingAssets. Downloads are recorded with AddDownloaded.
 * The clear passes delete downloaded files and put the prepacked info back where there is one.
 * Every lasting change to m_Infos is followed by Save, which rewrites the whole file. Subclasses
 * choose the file and the folder, and through AddUsedIDs they choose which ids count as used.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace ResourceManager
{
    /// <summary>
    /// Keeps the local infos of one kind of resource in a JSON file of the data folder, merged with
    /// the prepacked infos that the lists in StreamingAssets give.
    /// </summary>
    public class ResInfoManagerBase<T> where T : ResInfoBase
    {
        /// <summary>
        /// The current info of each id, prepacked or downloaded; this is what Save writes.
        /// </summary>
        protected Dictionary<string, T> m_Infos = new Dictionary<string, T>();
        // the prepacked info of each id, put back when a downloaded one is dropped
        protected Dictionary<string, T> m_PrepackInfos = new Dictionary<string, T>();
        protected string m_InfoFile;
        // this kind's folder under the resource folder
        protected string m_Folder;

        public ResInfoManagerBase(string infofile, string folder)
        {
            m_InfoFile = infofile;
            m_Folder = folder;
        }

        public T GetInfo(string id)
        {
            T info;
            // The null check is needed because a Dictionary lookup throws on a null key.
            if (id == null || !m_Infos.TryGetValue(id, out info))
            {
                return null;
            }
            return info;
        }

        protected void LoadLocal(string[] prepack)
        {
            Directory.CreateDirectory(ResInfoBase.DataPath);
            string path = ResInfoBase.DataPath + "/" + m_InfoFile;
            if (File.Exists(path))
            {
                try
                {
                    foreach (T info in JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)))
                    {
                        m_Infos[info.m_ID] = info;
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Bad info file " + path + ": " + e.Message);
                    // A broken file leaves no local infos at all; the prepacked lists below then
                    // refill what they can.
                    m_Infos.Clear();
                }
            }
            SyncPerpackData(prepack);
        }

        /// <summary>
        /// Takes a prepacked info where the local one is missing or older; true when one was taken.
        /// </summary>
        public bool SyncPerpackData(string[] prepack)
        {
            bool updated = false;
            foreach (string name in (prepack ?? new string[0]))
            {
                string path = Application.streamingAssetsPath + "/" + name;
                if (!File.Exists(path))
                {
                    Debug.Log("Prepack list missing: " + path);
                    continue;
                }
                foreach (T info in JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)))
                {
                    // Every prepacked info is marked as stored in StreamingAssets and remembered,
                    // even when the local one is kept.
                    info.m_STORETYPE = 0;
                    m_PrepackInfos[info.m_ID] = info;
                    T local = GetInfo(info.m_ID);
                    // An equal version keeps the local info: a downloaded version 3 stays over a
                    // prepacked version 3, while a prepacked 4 replaces it.
                    if (local == null || local.m_Version < info.m_Version)
                    {
                        m_Infos[info.m_ID] = info;
                        updated = true;
                    }
                }
            }
            if (updated)
            {
                Save();
            }
            return updated;
        }

        /// <summary>
        /// Copies the prepacked files into the resource folder, where they count as downloaded.
        /// </summary>
        public IEnumerator CopyAllStreamingAssetsRes(MonoBehaviour host)
        {
            // A copy of the values is walked because the loop yields after each file, and other
            // calls may change m_Infos in between.
            foreach (T info in new List<T>(m_Infos.Values))
            {
                if (info.m_STORETYPE != 0 || !File.Exists(info.GetLocalPath()))
                {
                    continue;
                }
                string dest = ResInfoBase.ResPath + "/" + info.m_File;
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                // The copy is made before m_STORETYPE changes, since GetLocalPath picks its folder
                // from that field.
                File.Copy(info.GetLocalPath(), dest, true);
                info.m_STORETYPE = 1;
                yield return null;
            }
            Save();
        }

        public void AddDownloaded(T info)
        {
            // Any earlier info for the id, prepacked or downloaded, is replaced, and the file is
            // saved at once.
            info.m_STORETYPE = 1;
            m_Infos[info.m_ID] = info;
            Save();
        }

        /// <summary>
        /// Drops the infos of downloaded files that are gone, and deletes the files of this kind's
        /// folder that no info names (left by older versions or broken downloads).
        /// </summary>
        public IEnumerator ClearWideFiles(MonoBehaviour host, FileOpResultClass result)
        {
            HashSet<string> kept = new HashSet<string>();
            List<string> lost = new List<string>();
            foreach (T info in m_Infos.Values)
            {
                // Prepacked infos are skipped because their files lie in StreamingAssets, not in
                // the resource folder.
                if (info.m_STORETYPE == 0)
                {
                    continue;
                }
                if (File.Exists(info.GetLocalPath()))
                {
                    // Full paths are compared so the same file reached with different separators
                    // or relative parts still matches.
                    kept.Add(Path.GetFullPath(info.GetLocalPath()));
                }
                else
                {
                    lost.Add(info.m_ID);
                }
            }
            // Removal waits until after the walk, since changing m_Infos while enumerating its
            // values would throw.
            foreach (string id in lost)
            {
                RemoveLocal(id, result);
            }
            if (lost.Count > 0)
            {
                Save();
            }
            string folder = ResInfoBase.ResPath + "/" + m_Folder;
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    // Example: with the info of models/a.ab kept, a stray models/old.ab is deleted
                    // and models/a.ab is left alone.
                    if (!kept.Contains(Path.GetFullPath(file)))
                    {
                        result.DeleteFile(file);
                    }
                }
            }
            yield break;
        }

        public IEnumerator ClearNoUseFiles(MonoBehaviour host, FileOpResultClass result)
        {
            ClearNoUse(result);
            yield break;
        }

        /// <summary>
        /// Deletes the downloaded files that no requested product uses, as their resource sets
        /// name them.
        /// </summary>
        public void ClearNoUse(FileOpResultClass result)
        {
            HashSet<string> used = new HashSet<string>();
            List<int> pids = new List<int>();
            // Only requested products that have a resource set add ids, and only as far as
            // AddUsedIDs adds them; the base adds none.
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllRequestedProduct(ref pids);
            foreach (int pid in pids)
            {
                ProductResSet prs;
                if (Singleton<Toolbox>.Instance.m_AllProductResSet.TryGetValue(pid, out prs))
                {
                    AddUsedIDs(prs, used);
                }
            }
            List<string> unused = new List<string>();
            foreach (T info in m_Infos.Values)
            {
                // Example: requested products 1 and 2 using models a and b, with downloaded infos
                // a, b and c, remove c alone; prepacked infos are never removed here.
                if (info.m_STORETYPE != 0 && !used.Contains(info.m_ID))
                {
                    unused.Add(info.m_ID);
                }
            }
            foreach (string id in unused)
            {
                RemoveLocal(id, result);
            }
            if (unused.Count > 0)
            {
                Save();
            }
        }

        /// <summary>
        /// Subclasses add the ids of their kind that prs names; without an override nothing counts
        /// as used.
        /// </summary>
        protected virtual void AddUsedIDs(ProductResSet prs, HashSet<string> ids)
        {
        }

        void RemoveLocal(string id, FileOpResultClass result)
        {
            // Ids reach here only from m_Infos keys, so GetInfo finds them.
            T info = GetInfo(id);
            if (info.m_STORETYPE != 0 && File.Exists(info.GetLocalPath()))
            {
                result.DeleteFile(info.GetLocalPath());
            }
            T prepack;
            // The prepacked info comes back where there is one, otherwise the id is dropped; the
            // caller saves afterwards.
            if (m_PrepackInfos.TryGetValue(id, out prepack))
            {
                m_Infos[id] = prepack;
            }
            else
            {
                m_Infos.Remove(id);
            }
        }

        protected void Save()
        {
            Directory.CreateDirectory(ResInfoBase.DataPath);
            File.WriteAllText(ResInfoBase.DataPath + "/" + m_InfoFile, JsonConvert.SerializeObject(new List<T>(m_Infos.Values), Formatting.Indented));
        }
    }
}
