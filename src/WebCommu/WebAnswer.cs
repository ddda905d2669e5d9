using System.Collections.Generic;

namespace WebCommu
{
    /// <summary>
    /// The JSON answer of a web call; field names are those on the wire.
    /// </summary>
    public class WebAnswer<T>
    {
        public int result;
        public string str;
        public List<T> list;
    }
}
