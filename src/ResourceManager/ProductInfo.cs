using System.Collections.Generic;
using Newtonsoft.Json;

namespace ResourceManager
{
    /// <summary>
    /// One catalogue entry, a product or a category, in the form the web service sends it.
    /// </summary>
    public class ProductInfo
    {
        public int m_ID;
        public ProductInfoType m_Type;
        public int m_CategoryID;
        public int m_DisplayIndex;
        public int m_Group;
        public int m_SubGroup;
        public string m_Name = "";
        public string m_Desc = "";
        public string m_IconResID = "";
        // what the newest version brings, shown while an update is pending
        public string m_UpdateDesc = "";
        public bool m_IsDemo;
        public List<string> m_TargetIDs = new List<string>();

        [JsonIgnore]
        public int ID
        {
            get { return m_ID; }
        }
    }
}
