/*
 * Indexes the description prefabs by the m_ID of each prefab's DescObjScript once, in Awake. An ID
 * lookup returns the matching prefab, or null if the ID is unknown.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DescTemp3
{
public class DescPrefabManager : MonoBehaviour {
	public GameObject[] m_DescPrefabs;
	Dictionary<int, int> m_ObjMapping=new Dictionary<int, int>();
	// Use this for initialization
	void Awake () {
		DescObjScript instobj;
		for(int i=0;i<m_DescPrefabs.Length;i++){
			instobj=m_DescPrefabs[i].GetComponent<DescObjScript>();
			// Each prefab needs a DescObjScript, and two prefabs sharing an ID make Dictionary.Add
			// throw.
			m_ObjMapping.Add(instobj.m_ID,i);
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public bool HasID(int ID){
		return m_ObjMapping.ContainsKey(ID);
	}

	public GameObject GetDescObj(int ID){
		if (!m_ObjMapping.ContainsKey(ID)){
				return null;
			}
		return m_DescPrefabs[m_ObjMapping[ID]];
		}

}
}
