namespace ResourceManager
{
    public class ModelABLoadParams
    {
        // bundle file path (type 2) or URL (type 3)
        public string m_ABName;
        public string m_PrefabName;
        // 1 Resources, 2 bundle file, 3 bundle by WWW
        public int m_LoadType;
    }
}
