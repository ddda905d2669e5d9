namespace ResourceManager
{
    /// <summary>
    /// A product named by its group, subgroup and id (m_IndexID, the key of its resource set).
    /// </summary>
    public class ProductID
    {
        public int m_Group;
        public int m_Subgroup;
        public int m_IndexID;
    }
}
