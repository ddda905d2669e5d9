using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityJsonInterface;
using WebCommu;

namespace ActivateInfo
{
    /// <summary>
    /// The product activation records of one device, as the web service granted them; records of
    /// another device count for nothing.
    /// </summary>
    public class ActivateInfoClass
    {
        // the device the records belong to
        public string D = string.Empty;
        public List<ProductActivateInfo> m_Infos = new List<ProductActivateInfo>();

        public void Reset()
        {
            D = string.Empty;
            m_Infos.Clear();
        }

        public bool LoadInfo(string data, JsonInterface json)
        {
            Reset();
            try
            {
                ActivateInfoClass info = json.DeserializeObject<ActivateInfoClass>(data);
                if (info == null || info.m_Infos == null)
                {
                    return false;
                }
                D = info.D ?? string.Empty;
                m_Infos = info.m_Infos;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadInfo(Stream s, JsonInterface json)
        {
            using (StreamReader reader = new StreamReader(s, Encoding.UTF8, true, 1024, true))
            {
                return LoadInfo(reader.ReadToEnd(), json);
            }
        }

        public string CreateActivateString(JsonInterface json)
        {
            return json.SerializeObject(this);
        }

        public void SaveActivateInfo(Stream s, JsonInterface json)
        {
            byte[] data = Encoding.UTF8.GetBytes(CreateActivateString(json));
            s.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The web service's list replaces the records; returns 1 when they changed, else 0.
        /// </summary>
        public int SyncActivateInfo(string did, List<ProductActivateInfo> list, JsonInterface json)
        {
            string before = CreateActivateString(json);
            D = did;
            m_Infos = list.FindAll(info => info.m_PID >= 0);
            return (before == CreateActivateString(json)) ? 0 : 1;
        }

        /// <summary>
        /// Adds the record, or replaces the product's older one.
        /// </summary>
        public int UpdateActivateInfo(string did, ProductActivateInfo info, JsonInterface json)
        {
            if (did != D)
            {
                Reset();
                D = did;
            }
            m_Infos.RemoveAll(old => old.m_PID == info.m_PID);
            m_Infos.Add(info);
            return 1;
        }

        public void GetProductActivationStats(string did, Dictionary<int, ActivateStat> actdict)
        {
            if (did != D)
            {
                return;
            }
            foreach (ProductActivateInfo info in m_Infos)
            {
                actdict[info.m_PID] = StatOf(info);
            }
        }

        public ActivateStat GetProductActivationStat(string did, int productid)
        {
            ProductActivateInfo info = (did == D) ? m_Infos.Find(i => i.m_PID == productid) : null;
            return (info == null) ? ActivateStat.NotActivated : StatOf(info);
        }

        // act type 0 is the lasting activation the app records; other types grant nothing here
        static ActivateStat StatOf(ProductActivateInfo info)
        {
            return (info.m_ActType == 0) ? ActivateStat.Activated : ActivateStat.NotActivated;
        }
    }
}
