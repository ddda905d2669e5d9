/*
 * Creates one inactive instance of each particle prefab, either all at once in Start or one per
 * frame through Init. It then plays or stops an instance by index through its
 * ARIntroParticleScript. m_initState is -1 before creation, 0 during creation and 1 when done;
 * whichever path starts first changes it, so the other path does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARIntroParticleManager : MonoBehaviour
{
	public GameObject[] m_ParticlePrefab;
	
	private GameObject[] m_particleObjs;
	
	private int m_initState = -1;
	
	// Use this for initialization
	void Start ()
	{
		// Init called before Start is already creating the objects.
		if(m_initState != -1)
			return;
		m_initState = -1;
		InstantiateObjsAtStart();
		m_initState = 1;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public int InitState 
	{
		get { return m_initState; }
	}
	
	public void Init()
	{
		if(m_initState == -1)
			StartCoroutine(InstantiateObjs());
	}
	private IEnumerator InstantiateObjs()
	{
		// 开始初始化
		m_initState = 0;
		
		// 初始化物体
		m_particleObjs = new GameObject[m_ParticlePrefab.Length];
		for(int i = 0; i < m_ParticlePrefab.Length; ++i)
		{
			m_particleObjs[i] = GameObject.Instantiate(m_ParticlePrefab[i]);
			m_particleObjs[i].SetActive(false);
			m_particleObjs[i].transform.localPosition = Vector3.zero;
			m_particleObjs[i].transform.localRotation = Quaternion.identity;
			m_particleObjs[i].transform.localScale = Vector3.one;
			// One instance per frame, so a long prefab list spreads its cost over several frames.
			yield return null;
		}
		
		// 结束初始化
		m_initState = 1;
	}
	private void InstantiateObjsAtStart()
	{
		// 开始初始化
		m_initState = 0;
		
		// 初始化物体
		m_particleObjs = new GameObject[m_ParticlePrefab.Length];
		for(int i = 0; i < m_ParticlePrefab.Length; ++i)
		{
			m_particleObjs[i] = GameObject.Instantiate(m_ParticlePrefab[i]);
			m_particleObjs[i].SetActive(false);
			m_particleObjs[i].transform.localPosition = Vector3.zero;
			m_particleObjs[i].transform.localRotation = Quaternion.identity;
			m_particleObjs[i].transform.localScale = Vector3.one;
		}
		
		// 结束初始化
		m_initState = 1;
	}
	
	/// <summary>
	/// Indexes outside 0 to Length-1 are ignored; each instance must carry an
	/// ARIntroParticleScript, which parents it to rootObj.
	/// </summary>
	public void PlayParticleEff(int index, GameObject rootObj)
	{
		if(index <= (m_particleObjs.Length - 1) && index >= 0)
		{
			m_particleObjs[index].GetComponent<ARIntroParticleScript>().StartParticle(rootObj);
		}
	}
	public void StopParticleEff(int index)
	{
		if(index <= (m_particleObjs.Length - 1) && index >= 0)
		{
			m_particleObjs[index].GetComponent<ARIntroParticleScript>().StopParticle();
		}
	}
}
