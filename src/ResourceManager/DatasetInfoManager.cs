/*
 * Keeps data set infos in DatasetInfos.json, with files under the QCAR folder of the resource
 * folder. A downloaded data set counts as used while a requested product's resource set names it.
 */
using System.Collections.Generic;

namespace ResourceManager
{
    public class DatasetInfoManager : ResInfoManagerBase<DatasetInfo>
    {
        public DatasetInfoManager() : base("DatasetInfos.json", "QCAR")
        {
        }

        public static DatasetInfoManager RetrieveLocalDatasetInfos(string[] prepack)
        {
            DatasetInfoManager manager = new DatasetInfoManager();
            manager.LoadLocal(prepack);
            return manager;
        }

        public DatasetInfo GetDatasetInfo(string datasetid)
        {
            return GetInfo(datasetid);
        }

        protected override void AddUsedIDs(ProductResSet prs, HashSet<string> ids)
        {
            prs.AddAllDatasetIDs(ids);
        }
    }
}
