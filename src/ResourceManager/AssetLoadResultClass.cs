/*
 * A plain holder whose one field, m_GameObj, carries a GameObject.
 */
using UnityEngine;

namespace ResourceManager
{
    public class AssetLoadResultClass
    {
        public GameObject m_GameObj;
    }
}
