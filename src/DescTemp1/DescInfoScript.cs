using UnityEngine;
namespace DescTemp1
{
/// <summary>
/// Per-prefab data: m_ParentID is the lookup key and m_TopicObjIndex maps a topic position to an
/// index into m_TopicObjects.
/// </summary>
public class DescInfoScript : MonoBehaviour
{
		public int m_ParentID;
		public string[] m_TopicName;
		public int[] m_TopicObjIndex;
		public GameObject[] m_TopicObjects;
		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
}
}
