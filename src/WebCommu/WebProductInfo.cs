using System.Collections.Generic;

namespace WebCommu
{
    /// <summary>
    /// One entry of the product catalogue as the web service sends it (getProductInfos list).
    /// </summary>
    public class WebProductInfo
    {
        public int m_ID;
        // 0 = product, 1 = category
        public int m_Type;
        public int m_CategoryID;
        public int m_DisplayIndex;
        public int m_Group;
        public int m_SubGroup;
        public string m_Name = "";
        public string m_Desc = "";
        public string m_IconResID = "";
        // what the newest version brings (shown while an update is pending)
        public string m_UpdateDesc = "";
        public bool m_IsDemo;
        public int m_Version;
        // target asset ids the product needs; its data sets, models and videos follow from them
        public List<string> m_TargetIDs = new List<string>();
    }
}
