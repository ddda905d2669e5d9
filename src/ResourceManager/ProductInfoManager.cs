/*
 * Holds the product catalogue and the requested product ids, saved together as ProductInfos.json
 * in the data folder. RetrieveLocalProductInfos reads that file, adds the prepacked entries whose
 * ids are absent, and saves the result, while SyncFromWebData replaces the whole catalogue. After
 * any change to m_Products, Rebuild must run so the id map and group lists match it. Each lasting
 * change to either list is written back through Save.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using ActivateInfo;
using WebCommu;

namespace ResourceManager
{
    /// <summary>
    /// The product catalogue (products and categories) and the products given to this device,
    /// kept in a JSON file of the data folder; the prepacked catalogue fills in what is missing.
    /// </summary>
    public class ProductInfoManager
    {
        /// <summary>
        /// Products only, with categories left out, grouped by group and subgroup; rebuilt from
        /// m_Products and never saved.
        /// </summary>
        [JsonIgnore]
        public List<ProductGeneralInfo> m_GeneralInfoes = new List<ProductGeneralInfo>();

        [JsonProperty]
        private List<ProductInfo> m_Products = new List<ProductInfo>();
        // the products given to this device: the ones it downloads and loads into the AR scene
        [JsonProperty]
        private List<int> m_RequestedProducts = new List<int>();
        /// <summary>
        /// Id lookup for GetProduct. It is private without JsonProperty, so it is not serialized
        /// and stays empty until Rebuild runs.
        /// </summary>
        private Dictionary<int, ProductInfo> m_ProductMap = new Dictionary<int, ProductInfo>();

        static string InfoFile
        {
            get { return ResInfoBase.DataPath + "/ProductInfos.json"; }
        }

        public static ProductInfoManager RetrieveLocalProductInfos(string[] prepack)
        {
            ProductInfoManager manager = new ProductInfoManager();
            Directory.CreateDirectory(ResInfoBase.DataPath);
            if (File.Exists(InfoFile))
            {
                try
                {
                    // PopulateObject fills the private JsonProperty fields, so the saved catalogue
                    // and requested list come back; the map and group lists do not.
                    JsonConvert.PopulateObject(File.ReadAllText(InfoFile), manager);
                }
                catch (System.Exception e)
                {
                    Debug.Log("Bad product info file: " + e.Message);
                    // A file that fails to parse is dropped entirely, requested products included,
                    // since anything partly filled goes with the discarded manager.
                    manager = new ProductInfoManager();
                }
            }
            // The map is built first so that GetProduct below can tell which prepacked ids the
            // saved catalogue already holds.
            manager.Rebuild();
            foreach (string name in (prepack ?? new string[0]))
            {
                string path = Application.streamingAssetsPath + "/" + name;
                if (!File.Exists(path))
                {
                    Debug.Log("Prepack list missing: " + path);
                    continue;
                }
                foreach (ProductInfo info in JsonConvert.DeserializeObject<List<ProductInfo>>(File.ReadAllText(path)))
                {
                    // A saved entry always wins over a prepacked one with the same id, whatever
                    // their contents.
                    if (manager.GetProduct(info.m_ID) == null)
                    {
                        manager.m_Products.Add(info);
                    }
                }
            }
            // Rebuilt again so the added prepacked entries are included, then saved so the file
            // holds the merged catalogue.
            manager.Rebuild();
            manager.Save();
            return manager;
        }

        public void RequestProduct(int pid)
        {
            // A repeated request changes nothing and writes no file.
            if (!m_RequestedProducts.Contains(pid))
            {
                m_RequestedProducts.Add(pid);
                Save();
            }
        }

        public void UnrequestProduct(int pid)
        {
            if (m_RequestedProducts.Remove(pid))
            {
                Save();
            }
        }

        /// <summary>
        /// Keeps only the requested products that the activation states say are activated.
        /// </summary>
        public void FilterByProductActivateStat(Dictionary<int, ActivateStat> actstats)
        {
            // A requested id goes when actstats lacks it or holds any state but Activated:
            // requested {3, 5} with actstats {3: Activated} leaves {3}.
            if (m_RequestedProducts.RemoveAll(pid => !actstats.ContainsKey(pid) || actstats[pid] != ActivateStat.Activated) > 0)
            {
                Save();
            }
        }

        /// <summary>
        /// The web catalogue replaces the local one.
        /// </summary>
        public void SyncFromWebData(List<WebProductInfo> list)
        {
            // The JSON round trip turns each WebProductInfo into a ProductInfo by matching member
            // names; the requested list is left as it is.
            m_Products = JsonConvert.DeserializeObject<List<ProductInfo>>(JsonConvert.SerializeObject(list));
            Rebuild();
            Save();
        }

        public void GetAllProduct(ref List<int> pids)
        {
            pids.Clear();
            foreach (ProductInfo info in m_Products)
            {
                if (info.m_Type == ProductInfoType.product)
                {
                    pids.Add(info.m_ID);
                }
            }
        }

        public void GetAllDemoProduct(ref List<int> pids)
        {
            pids.Clear();
            foreach (ProductInfo info in m_Products)
            {
                if (info.m_Type == ProductInfoType.product && info.m_IsDemo)
                {
                    pids.Add(info.m_ID);
                }
            }
        }

        public void GetAllRequestedProduct(ref List<int> pids)
        {
            pids.Clear();
            pids.AddRange(m_RequestedProducts);
        }

        public ProductInfo GetProduct(int id)
        {
            ProductInfo info;
            m_ProductMap.TryGetValue(id, out info);
            return info;
        }

        public bool IsProductRequired(int id)
        {
            return m_RequestedProducts.Contains(id);
        }

        /// <summary>
        /// Categories count too, and ids is not cleared first, so the call adds to whatever the
        /// caller already holds.
        /// </summary>
        public void GetAllIconRes(ref HashSet<string> ids)
        {
            foreach (ProductInfo info in m_Products)
            {
                if (!string.IsNullOrEmpty(info.m_IconResID))
                {
                    ids.Add(info.m_IconResID);
                }
            }
        }

        /// <summary>
        /// Example: products A (1, 2), B (1, 3) and C (1, 2) give two groups, (1, 2) holding A and
        /// C and (1, 3) holding B, in first-seen order.
        /// </summary>
        void Rebuild()
        {
            m_ProductMap.Clear();
            m_GeneralInfoes.Clear();
            foreach (ProductInfo info in m_Products)
            {
                m_ProductMap[info.m_ID] = info;
                if (info.m_Type != ProductInfoType.product)
                {
                    continue;
                }
                ProductGeneralInfo general = m_GeneralInfoes.Find(g => g.m_Group == info.m_Group && g.m_SubGroup == info.m_SubGroup);
                if (general == null)
                {
                    general = new ProductGeneralInfo();
                    general.m_Group = info.m_Group;
                    general.m_SubGroup = info.m_SubGroup;
                    m_GeneralInfoes.Add(general);
                }
                general.m_ProductIDList.Add(info.m_ID);
            }
        }

        void Save()
        {
            Directory.CreateDirectory(ResInfoBase.DataPath);
            // Only the JsonProperty fields, the catalogue and the requested list, go into the
            // file.
            File.WriteAllText(InfoFile, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
