using System.Collections.Generic;

namespace ResourceManager
{
    /// <summary>
    /// The products of one group and subgroup.
    /// </summary>
    public class ProductGeneralInfo
    {
        public int m_Group;
        public int m_SubGroup;
        public List<int> m_ProductIDList = new List<int>();
    }
}
