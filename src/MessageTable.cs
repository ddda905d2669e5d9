/*
 * Builds an ID-to-entry lookup in Awake from the list filled in the inspector, then serves the
 * first string stored for an ID, or an empty string for an unknown ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageTable : MonoBehaviour {

    /// <summary>
    /// 消息记录类
    /// </summary>
    [System.Serializable]
    public class MsgClass
    {
        public int m_ID;
        public string[] m_Msgs;
    }

    //Message Dictionary
    private Dictionary<int, MsgClass> m_MsgDict = new Dictionary<int, MsgClass>();

    //Message Array
    public List<MsgClass> m_Msgs;

    void Awake()
    {
        m_MsgDict.Clear();
        for (int i = 0; i < m_Msgs.Count; ++i)
        {
            if (m_Msgs[i].m_Msgs.Length > 0)
            {
                // Entries with empty arrays are left out, so the [0] in GetMsg always has an
                // element; a repeated ID makes Dictionary.Add throw.
                m_MsgDict.Add(m_Msgs[i].m_ID, m_Msgs[i]);
            }
            
        }

    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 获取消息内容
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetMsg(int id)
    {
        if (m_MsgDict.ContainsKey(id))
        {
            // Only the first string of an entry is ever returned.
            return m_MsgDict[id].m_Msgs[0];
        }
        return string.Empty;
    }
}
