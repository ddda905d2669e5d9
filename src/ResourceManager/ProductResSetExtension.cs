using System.Collections;
using System.Collections.Generic;

namespace ResourceManager
{
    public static class ProductResSetExtension
    {
        /// <summary>
        /// Works the resource set of the product out again, so it names what the product uses now.
        /// </summary>
        public static IEnumerator RefreshProductResSet(this Dictionary<int, ProductResSet> sets, ProductID id)
        {
            ProductResSet prs;
            if (sets.TryGetValue(id.m_IndexID, out prs))
            {
                prs.RefreshAll();
            }
            yield break;
        }
    }
}
