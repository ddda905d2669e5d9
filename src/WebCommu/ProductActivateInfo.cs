namespace WebCommu
{
    /// <summary>
    /// One activation record of a product on a device, as the web service sends it.
    /// </summary>
    public class ProductActivateInfo
    {
        public int m_ActType;
        // below 0: no product given
        public int m_PID = -1;
        public string m_PhoneNum;
        public string m_Code;
        public int m_ActValue;
    }
}
