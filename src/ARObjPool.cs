/*
 * Keeps a cache of instantiated AR objects keyed by trackable name. GetARObjInstance creates them
 * synchronously, and WaitLoadResource loads them asynchronously from a Resources path, an asset
 * bundle file or a WWW bundle. Each ARObjInstance tracks its load state, last reference time and
 * in-use flag; callers poll GetLoadState or TryGetARObjInstance, and the first successful fetch
 * parents and resets the loaded object. When the cache reaches m_ARObjLimit, unused idle entries
 * are destroyed oldest first. LateUpdate runs Resources.UnloadUnusedAssets once no loads are
 * pending and a load has marked cleanup as needed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ARObjPool : MonoBehaviour {
	/// <summary>
	/// One cached object. m_LoadType 0 means already instantiated and set up; 1, 2 and 3 mean a
	/// deferred Resources, bundle-file or WWW-bundle load whose setup ValidateLoad finishes. m_Name
	/// is the cache key used for eviction.
	/// </summary>
	private class ARObjInstance
	{
		public GameObject m_GameObj;
		public ARObjScript m_InstanceScript;
		public bool m_bInUse;
		public float m_RefTime;
		public string m_Name;
		private string m_AssetBundleName;
		private string m_ObjName;
		private bool m_bLoading;
		private int m_LoadType;
		public ARObjInstance(GameObject prefabObj, GameObject parentNode,int id,  float time, string idname)
		{
			m_GameObj = GameObject.Instantiate(prefabObj);
			m_bInUse = true;
			SetupInstance(parentNode, id);
			m_RefTime = time;
			m_Name = idname;
			m_bLoading = false;
			m_LoadType = 0;
		}
		public ARObjInstance(string ObjName, float time, string idname)
		{
			m_GameObj = null;
			m_bInUse = true;
			m_InstanceScript = null;
			m_RefTime = time;
			m_Name = idname;
			m_ObjName = ObjName;
			m_bLoading = false;
			m_LoadType = 1;
		}
		public ARObjInstance(string ABName,string ObjName, float time, string idname, int loadtype)
		{
			m_GameObj = null;
			m_bInUse = true;
			m_InstanceScript = null;
			m_RefTime = time;
			m_AssetBundleName = ABName;
			m_Name = idname;
			m_ObjName = ObjName;
			m_bLoading = false;
			m_LoadType = loadtype;
		}
		public void RefObj(float reftime)
		{
			m_bInUse = true;
			m_RefTime = reftime;
		}
		/// <summary>
		/// Loads and instantiates the object under connectRoot according to the load type, and does
		/// nothing if a load is already running or the type is 0. Every failure path clears
		/// m_bLoading while m_GameObj is still null, so GetLoadStat then reports -1. The bundle is
		/// unloaded with false, which keeps the instantiated object.
		/// </summary>
		public IEnumerator WaitLoadComplete(GameObject connectRoot)
		{
			if(!m_bLoading)
			{
				if(m_LoadType==3)//WWW bundle mode
				{
					m_bLoading = true;
					WWW abwww = new WWW(m_AssetBundleName);
					yield return abwww;
					if(!string.IsNullOrEmpty(abwww.error))
					{
						abwww.Dispose();
						m_bLoading = false;
						yield break;
					}
					AssetBundle ab = abwww.assetBundle;
					if(ab==null)
					{
						abwww.Dispose();
						m_bLoading = false;
						yield break;
					}
					AssetBundleRequest abr = ab.LoadAssetAsync(m_ObjName);
					yield return abr;
					if(abr.asset!=null)
					{
						m_GameObj = GameObject.Instantiate(abr.asset) as GameObject;
						m_GameObj.transform.SetParent(connectRoot.transform);
					}
					abr = null;
					ab.Unload(false);
					abwww.Dispose();
					m_bLoading = false;
				}
				if(m_LoadType==2)//file bundle mode
				{
					m_bLoading = true;
					AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(m_AssetBundleName);
					yield return abcr;
					AssetBundle ab = abcr.assetBundle;
					if(ab==null)
					{
						m_bLoading = false;
						yield break;
					}
					
					AssetBundleRequest abr = ab.LoadAssetAsync(m_ObjName);
					yield return abr;
					if(abr.asset!=null)
					{
						m_GameObj = GameObject.Instantiate(abr.asset) as GameObject;
						m_GameObj.transform.SetParent(connectRoot.transform);
					}
					abr = null;
					ab.Unload(false);
					m_bLoading = false;
				}
				if(m_LoadType==1)//Resource Path mode
				{
					m_bLoading = true;
					ResourceRequest rr = Resources.LoadAsync(m_ObjName);
					yield return rr;
					if(rr.asset!=null)
					{
						m_GameObj = GameObject.Instantiate(rr.asset) as GameObject;
						m_GameObj.transform.SetParent(connectRoot.transform);
					}
					rr = null;
					yield return null;
					m_bLoading = false;
				}
			}
		}
		/// <summary>
		/// Returns 0 while loading, -1 when no object exists (the load failed or never started),
		/// and 1 when the object exists.
		/// </summary>
		public int GetLoadStat()
		{
			if(m_bLoading)
				return 0;
			if(m_GameObj==null)
				return -1;
			return 1;
		}
		/// <summary>
		/// Works like GetLoadStat, but on the first success of a deferred load it parents and
		/// resets the object, then sets the type to 0 so later calls skip setup.
		/// </summary>
		public int ValidateLoad(GameObject parentNode,int id)
		{
			if(m_bLoading)
				return 0;
			if(m_LoadType>0)
			{
				if(m_GameObj==null)
					return -1;
				SetupInstance(parentNode,id);
				m_LoadType=0;
			}
			return 1;
		}
		/// <summary>
		/// The object must carry an ARObjScript, because the result is used without a check; Reset
		/// is called with exist type 1.
		/// </summary>
		private void SetupInstance(GameObject parentNode, int id)
		{
			m_InstanceScript = m_GameObj.GetComponent<ARObjScript>();
			m_InstanceScript.Reset(1, parentNode,id);
		}
	};
	
	/// <summary>
	/// Sorts by last reference time in ascending order, so the least recently used entry comes
	/// first.
	/// </summary>
	static Comparison<ARObjInstance> s_RefTimeComparison = delegate(ARObjInstance a, ARObjInstance b) {
		return a.m_RefTime < b.m_RefTime ? -1 : (a.m_RefTime > b.m_RefTime? 1: 0);
	};
	
	public GameObject[] PrefabsForID;
	public GameObject m_FakeObj;
	public int m_ARObjLimit = 50;
	public bool m_AsyncLoad = true;
	public float m_CleanPeriodLimit = 5.0f;
	public float m_CleanPeriod = -1.0f;
	
	private bool m_bCleaning;
	private bool m_bNeedClean;
	private Dictionary<string,ARObjInstance> m_CreatedARObj = new Dictionary<string, ARObjInstance>();
	private float m_LastCleanTime = -1.0f;
	private List<ARObjInstance> m_NoUseInstance = new List<ARObjInstance>();
	private HashSet<string> m_LoadingObjs = new HashSet<string>();
	
	public GameObject m_BackupRoot;
	
	void Awake()
	{
		m_LoadingObjs.Clear();
	}
	
	// Use this for initialization
	void Start () {
	
		// Pushes the last-clean mark 10 seconds ahead, so with a 5-second limit the first
		// automatic cleanup waits about 15 seconds.
		m_LastCleanTime = Time.time + 10.0f;
		m_bCleaning = false;
	}
	
	/// <summary>
	/// m_bNeedClean is cleared before the unload so that loads finishing during it can set the flag
	/// again. WaitLoadResource waits on m_bCleaning before touching the cache.
	/// </summary>
	private IEnumerator CleanCoroutine()
	{
		m_LastCleanTime = Time.time;
		m_bCleaning = true;
		m_bNeedClean = false;
		yield return Resources.UnloadUnusedAssets();
		m_bCleaning = false;
		m_LastCleanTime = Time.time;
	}
	
	public void CleanUnuseRes()
	{
		if(!m_bCleaning)
			StartCoroutine(CleanCoroutine());
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Cleanup needs m_bNeedClean to have been set by an earlier load, no load in progress, and
		// m_CleanPeriodLimit seconds since the last clean.
		if(!m_bCleaning&&m_bNeedClean&&m_LoadingObjs.Count<1)
		{
			if(Time.time - m_LastCleanTime>m_CleanPeriodLimit)
			{
				CleanUnuseRes();
			}
		}
	}

	/// <summary>
	/// Failed entries are dropped so the next request reloads them; other entries are marked
	/// unused, which lets CleanUnusedObj evict them.
	/// </summary>
	public void ReleaseARObj(ARObjDummy objinfo)
	{
		if(m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
		{
			int loadstat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
			if(loadstat<0)
			{
				m_CreatedARObj.Remove(objinfo.m_TrackableName);
				return;
			}
			m_CreatedARObj[objinfo.m_TrackableName].m_bInUse = false;
		}
	}
	
	/// <summary>
	/// Coroutine that starts or retries an async load. It returns at once unless the object uses a
	/// resource and async loading is on. An entry that is still loading is only re-referenced.
	/// </summary>
	public IEnumerator WaitLoadResource(ARObjDummy objinfo)
	{
		if(!objinfo.m_LoadRes||!m_AsyncLoad)
			yield break;
		if(!m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
		{
			while(m_bCleaning)
			{
				yield return null;
			}
			// Another request or a sync get may have made the entry during the wait.
			if(m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
				yield break;
			// Marking the name as loading holds back the cleanup in LateUpdate until
			// RemoveLoadingObj runs.
			AddLoadingObj(objinfo.m_TrackableName);
			ARObjInstance objinstance = null;
			ResourceManager.ModelAssetBundleInfo bundleinfo = Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.GetModelAssetInfo(objinfo.m_ResPath);
			if(bundleinfo!=null)
			{
				ResourceManager.ModelABLoadParams loadparams = bundleinfo.LoadParmas;
				objinstance = new ARObjInstance(loadparams.m_ABName, loadparams.m_PrefabName, Time.time, objinfo.m_TrackableName, loadparams.m_LoadType);
			}
			else
			{
				objinstance = new ARObjInstance(objinfo.m_ResPath, Time.time, objinfo.m_TrackableName);
			}
			CleanUnusedObj();
			// The entry is added before loading so that polls and repeat requests find it instead
			// of starting a second load.
			m_CreatedARObj.Add(objinfo.m_TrackableName, objinstance);
			yield return StartCoroutine(objinstance.WaitLoadComplete(m_BackupRoot));
			RemoveLoadingObj(objinfo.m_TrackableName);
			m_bNeedClean = true;
		}
		else
		{
			//check loadstat
			int loadstat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
			m_CreatedARObj[objinfo.m_TrackableName].RefObj(Time.time);
			if(loadstat<0)
			{
				while(m_bCleaning)
				{
					yield return null;
				}
				// A poll may have dropped the failed entry during the wait; the next request starts over.
				if(!m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
					yield break;
				AddLoadingObj(objinfo.m_TrackableName);
				Debug.Log("Retry load Obj:"+objinfo.m_TrackableName);
				yield return StartCoroutine(m_CreatedARObj[objinfo.m_TrackableName].WaitLoadComplete(m_BackupRoot));
				RemoveLoadingObj(objinfo.m_TrackableName);
				m_bNeedClean = true;
			}
		}
	}
	/// <summary>
	/// Returns the entry's load state and removes failed entries. With no entry, it returns -1 in
	/// async mode, telling the caller to request a load, and 1 in sync mode, so that
	/// GetARObjInstance creates the object on the spot.
	/// </summary>
	public int GetLoadState(ARObjDummy objinfo)
	{
		if(m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
		{
			int loadstat = m_CreatedARObj[objinfo.m_TrackableName].GetLoadStat();
			if(loadstat<0)
			{
				m_CreatedARObj.Remove(objinfo.m_TrackableName);
			}
			return loadstat;
		}
		if(m_AsyncLoad)
			return -1;
		return 1;
	}
	/// <summary>
	/// Uses the same lookup as GetARObjInstance but never creates an entry; returns null while
	/// loading or after a failure.
	/// </summary>
	public ARObjScript TryGetARObjInstance(ARObjDummy objinfo)
	{
		if(m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
		{
			int nValidCode = m_CreatedARObj[objinfo.m_TrackableName].ValidateLoad(objinfo.m_ConnectRootObj, objinfo.m_ID);
			if(nValidCode<0)
			{
				m_CreatedARObj.Remove(objinfo.m_TrackableName);
				return null;
			}
			else if(nValidCode==0)
			{
				return null;
			}
			else
			{
				m_CreatedARObj[objinfo.m_TrackableName].RefObj(Time.time);
				return m_CreatedARObj[objinfo.m_TrackableName].m_InstanceScript;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the cached script and refreshes its reference time, or returns null while loading or
	/// after a failed load. With no entry, it creates the object synchronously, evicting first if
	/// the cache is full.
	/// </summary>
	public ARObjScript GetARObjInstance(ARObjDummy objinfo)
	{
		if(m_CreatedARObj.ContainsKey(objinfo.m_TrackableName))
		{
			int nValidCode = m_CreatedARObj[objinfo.m_TrackableName].ValidateLoad(objinfo.m_ConnectRootObj, objinfo.m_ID);
			if(nValidCode<0)
			{
				m_CreatedARObj.Remove(objinfo.m_TrackableName);
				return null;
			}
			else if(nValidCode==0)
			{
				return null;
			}
			else
			{
				m_CreatedARObj[objinfo.m_TrackableName].RefObj(Time.time);
				return m_CreatedARObj[objinfo.m_TrackableName].m_InstanceScript;
			}
		}
		CleanUnusedObj();
		if(objinfo.m_LoadRes)
		{
			GameObject prefabObj = null;
			ResourceManager.ModelAssetBundleInfo bundleinfo = Singleton<Toolbox>.Instance.m_ModelAssetInfoManager.GetModelAssetInfo(objinfo.m_ResPath);
			AssetBundle bundle = null;
			if(bundleinfo!=null)
			{
				ResourceManager.ModelABLoadParams loadparams = bundleinfo.LoadParmas;
				
				// Type 3, the WWW mode, has no synchronous path here, so the call returns null.
				if(loadparams.m_LoadType>2)
				{
					return null;
				}
				// Load type 1 names a Resources prefab, as in WaitLoadComplete.
				if(loadparams.m_LoadType==1)
				{
					prefabObj = Resources.Load<GameObject>(loadparams.m_PrefabName);
				}
				else
				{
					bundle = AssetBundle.LoadFromFile(loadparams.m_ABName);
					if(bundle==null)
						return null;
					prefabObj = bundle.LoadAsset<GameObject>(loadparams.m_PrefabName);
					if(prefabObj==null)
					{
						bundle.Unload(false);
						return null;
					}
				}
				
			}
			else
			{
				prefabObj = Resources.Load<GameObject>(objinfo.m_ResPath);
			}
			if(prefabObj==null)
			{
				return null;
			}
			ARObjInstance objinstance = new ARObjInstance(prefabObj, objinfo.m_ConnectRootObj,objinfo.m_ID, Time.time, objinfo.m_TrackableName);
			m_CreatedARObj.Add(objinfo.m_TrackableName, objinstance);
			m_bNeedClean = true;
			prefabObj = null;
			if(bundle!=null)
				bundle.Unload(false);
			return objinstance.m_InstanceScript;
		}
		else
		{
			// Objects without a resource come from PrefabsForID by index, and an out-of-range
			// index returns null. These entries do not set m_bNeedClean.
			if(objinfo.m_PrefabIndex>=0&&objinfo.m_PrefabIndex<PrefabsForID.Length)
			{
				ARObjInstance objinstance = new ARObjInstance(PrefabsForID[objinfo.m_PrefabIndex], objinfo.m_ConnectRootObj,objinfo.m_ID, Time.time, objinfo.m_TrackableName);
				m_CreatedARObj.Add(objinfo.m_TrackableName, objinstance);
				return objinstance.m_InstanceScript;
			}
		}
		return null;
	}
	private bool CanDeleteRes(ARObjInstance inst)
	{
		if(inst.GetLoadStat()==0)
			return false;
		if(inst.m_bInUse)
			return false;
		return true;
	}
	
	private void CleanUnusedObj()
	{
		if(m_CreatedARObj.Count<m_ARObjLimit)
			return;
		// Example: with a limit of 50 and 50 entries, 2 are removed, leaving room below the limit.
		// The count is capped by the number of evictable entries, so in-use or loading entries are
		// never removed.
		int nDeleteCount = m_CreatedARObj.Count - m_ARObjLimit+2;
		m_NoUseInstance.Clear();
		foreach(KeyValuePair<string, ARObjInstance> pair in m_CreatedARObj)
		{
			if(CanDeleteRes(pair.Value))
			{
				m_NoUseInstance.Add(pair.Value);
			}
		}
		if(m_NoUseInstance.Count>0)
		{
			m_NoUseInstance.Sort(s_RefTimeComparison);
			nDeleteCount = nDeleteCount>m_NoUseInstance.Count? m_NoUseInstance.Count : nDeleteCount;
			for(int i=0;i<nDeleteCount;i++)
			{
				m_CreatedARObj.Remove(m_NoUseInstance[i].m_Name);
				Destroy(m_NoUseInstance[i].m_GameObj);
			}
			m_NoUseInstance.Clear();
		}
	}
	
	/// <summary>
	/// The set merges duplicate names, so one removal clears a name however many loads added it.
	/// </summary>
	private void AddLoadingObj(string nameid)
	{
		m_LoadingObjs.Add(nameid);
	}
	private void RemoveLoadingObj(string nameid)
	{
		m_LoadingObjs.Remove(nameid);
	}
}
