/*
 * Maps each description ID to a prefab through the m_ParentID of its DescInfoScript, and
 * instantiates topic models on demand, caching one instance per topic object index for the current
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;
namespace DescTemp1
{
public class DescPrefabManager : MonoBehaviour
{
		public GameObject[] m_DescPrefabs;

		private Dictionary<int, int> m_ObjMapping=new Dictionary<int, int>();
		private Dictionary<int, GameObject> m_CreatedObjs=new Dictionary<int, GameObject>();

		private DescInfoScript m_CurrentDescInfo=null;

		private int m_CurrentID=-1;
		// Use this for initialization
		void Awake () 
		{
			DescInfoScript descInfo;
			for(int i=0;i<m_DescPrefabs.Length;i++)
			{
				descInfo=m_DescPrefabs[i].GetComponent<DescInfoScript>();
				// Each prefab needs a DescInfoScript, and two prefabs with the same m_ParentID
				// make Dictionary.Add throw.
				m_ObjMapping.Add(descInfo.m_ParentID, i);
			}
		}
		public bool HasID(int ID)
		{
			return m_ObjMapping.ContainsKey(ID);
		}
		public string[] GetTopicNames(int ID)
		{
			return m_DescPrefabs[m_ObjMapping[ID]].GetComponent<DescInfoScript>().m_TopicName;
		}
		void Start()
		{
			
		}
		public void CleanAllCreatedObjs()
		{
			foreach(KeyValuePair<int, GameObject> entry in m_CreatedObjs)
			{
				Destroy(entry.Value);
			}
			m_CreatedObjs.Clear();
		}

		// Update is called once per frame
		void Update()
		{
			
		}

		public GameObject GetDescPrefab(int ID, int topicindex)
		{
			// Asking for a different ID destroys every instance made for the previous one, even if
			// the new ID turns out to be unknown.
			if(m_CurrentID!=ID)
			{
				CleanAllCreatedObjs();
				m_CurrentID=ID;
			}
			if(!m_ObjMapping.ContainsKey(ID))
			{
				return null;
			}
			m_CurrentDescInfo=m_DescPrefabs[m_ObjMapping[ID]].GetComponent<DescInfoScript>();
			if(m_CurrentDescInfo.m_TopicObjIndex.Length<=topicindex)
			{
				return null;
			}
			// Instances are keyed by object index, not topic index: with m_TopicObjIndex {0,0,1},
			// topics 0 and 1 get the same instance.
			if(m_CreatedObjs.ContainsKey(m_CurrentDescInfo.m_TopicObjIndex[topicindex]))
			{
				return m_CreatedObjs[m_CurrentDescInfo.m_TopicObjIndex[topicindex]];
			}
			GameObject descObj=Instantiate(m_CurrentDescInfo.m_TopicObjects[m_CurrentDescInfo.m_TopicObjIndex[topicindex]]);
			m_CreatedObjs.Add(m_CurrentDescInfo.m_TopicObjIndex[topicindex], descObj);
			return descObj;
		}
}
}
