/*
 * Stands in for one AR object on a tracked target. Each frame it checks whether its target is
 * found, reports found and lost changes to ARObjManager under its list index, and plays the
 * opening particle. m_TrackableType picks the target: 2 (Plane) follows whichever tracker in
 * m_MutexGroup is found, 1 takes the special-object path keyed by m_SpecialID, and any other value
 * reads a Vuforia TrackableBehaviour. The shown object is an ARObjScript fetched from m_ObjPool
 * when needed, and most public methods forward to it. Init must run before Update, because Update
 * and the particle calls use the manager it stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARObjDummy : MonoBehaviour
{
	public string m_TrackableName;
	public int m_TrackableLevel;
	public int m_TrackableType;
	/// <summary>
	/// Only Plane has a name here; type 1 is compared as a bare number throughout this class.
	/// </summary>
	public static class TrackableType
	{
		public const int Plane = 2;
	}
	public MutexARObjGroup m_MutexGroup;
	public int m_SpecialID;
	public string m_ResPath;
	public int m_PrefabIndex;
	/// <summary>
	/// Seconds a target of neither type 1 must stay found before it counts as detected; values
	/// below 0.01 skip the wait.
	/// </summary>
	public float m_DelayTime = 1.0f;
	
	[HideInInspector]
	public ARObjPool m_ObjPool;
	public int m_OpeningParticleIndex = -1;
	
	public int m_ID;
	public bool m_CenterScreen = true;
	public bool m_LoadRes;
	
	public bool m_Exclude;
	public bool m_DontRotateOnCard;
	
	private Vuforia.TrackableBehaviour m_TrackBehaviour;
	private ARObjManager m_Manager;
	
	[HideInInspector]
	public GameObject m_ConnectRootObj;
	
	private int m_IndexInList;
	/// <summary>
	/// Set by HideAndStop and cleared by ResumeUpdate. While it is set, Update does nothing and a
	/// running DelayRecheck releases the object.
	/// </summary>
	private bool m_bStopUpdate;
	
	private bool m_bDetected;

	private bool m_bVis;
	
	/// <summary>
	/// True while DelayRecheck runs, so Update starts at most one at a time.
	/// </summary>
	private bool m_DelayFuncRun;

	/// <summary>
	/// Keeps LateUpdate from restarting the special particle every frame.
	/// </summary>
	private bool m_bSPParticlePlaying;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_bStopUpdate)
			return;
		// For planes this call also stores the found root in m_ConnectRootObj.
		bool bDetected = GetDetectedStat();
		if(bDetected)
		{
			if(m_TrackableType == 1)
			{
				if(!m_bDetected)
				{
					PlayOpeningParticle();
					m_Manager.SetSpObjTrackModify(m_IndexInList,true);
					m_bDetected = true;
				}
			}
			else
			{
				// With no delay, the first found frame is reported at once; otherwise the particle
				// starts now and DelayRecheck decides after the delay.
				if(m_DelayTime < 0.01f)
				{
					if(!m_bDetected)
					{
						PlayOpeningParticle();
						m_Manager.SetObjTrackModify(m_IndexInList,true);
					}
					m_bDetected = true;
				}
				else if(!m_DelayFuncRun && !m_bDetected)
				{
					PlayOpeningParticle();
					StartCoroutine(DelayRecheck());
				}
				// Outside the chain above, so an object with no delay follows a hand-over too.
				if(m_bDetected && m_TrackableType == TrackableType.Plane && m_MutexGroup.IsRootChanged())
				{
					ChangeARRoot();
				}
				
			}
			
		}
		else
		{
			// Lost is reported once, on the first frame without detection after a detection.
			if(m_bDetected)
			{
				if(m_TrackableType == 1)
				{
					m_Manager.SetSpObjTrackModify(m_IndexInList, false);
					m_Manager.RemoveActiveSPObjID(m_SpecialID);
					StopOpeningParticle();
				}
				else
				{
					m_Manager.SetObjTrackModify(m_IndexInList, false);
				}
			}
			
			m_bDetected = false;
			
		}
	}

	void LateUpdate()
	{
		// While a special object is detected, the manager decides each frame whether its particle
		// should run.
		if(m_TrackableType == 1 && m_bDetected)
		{
			if(m_Manager.QueryActiveSPObjIndex(m_SpecialID))
			{
				PlayOpeningParticle();
			}
			else
			{
				StopOpeningParticle();
			}
		}
	}
	
	void PlayOpeningParticle()
	{
		if(m_OpeningParticleIndex>=0)
		{
			if(m_TrackableType == TrackableType.Plane)
			{
				m_Manager.PlayIntroParticleEff(m_OpeningParticleIndex,m_MutexGroup.GetRootObj());
			}
			else if(m_TrackableType == 1)
			{
				if(!m_bSPParticlePlaying)
				{
					m_Manager.PlayIntroParticleEff(m_OpeningParticleIndex,gameObject);
					m_bSPParticlePlaying = true;
				}
			}
			else
			{
				m_Manager.PlayIntroParticleEff(m_OpeningParticleIndex,m_TrackBehaviour.gameObject);
			}
		}
	}
	
	void StopOpeningParticle()
	{
		if(m_TrackableType == 1 && m_bSPParticlePlaying)
		{
			m_Manager.StopIntroParticleEff(m_OpeningParticleIndex);
			m_bSPParticlePlaying = false;
		}
	}
	
	/// <summary>
	/// Waits for the resource to load, then for the rest of m_DelayTime counted from the start, so
	/// load time counts toward the delay. Example: a delay of 1.0 with a 0.4 load waits 0.6 more,
	/// and a 1.5 load waits no longer. It then releases the pooled object if updates were stopped
	/// or the target is gone, and otherwise reports the detection.
	/// </summary>
	IEnumerator DelayRecheck()
	{
		m_DelayFuncRun = true;
		float starttime = Time.time;
		yield return StartCoroutine(m_ObjPool.WaitLoadResource(this));
		while(Time.time - starttime < m_DelayTime)
		{
			yield return null;
		}
		
		if(m_bStopUpdate)
		{
			m_ObjPool.ReleaseARObj(this);
		}
		else 
		{
			bool bDetected = GetDetectedStat();
			if(bDetected)
			{
				if(!m_bDetected)
				{
					Debug.Log("SetTrack:"+ m_IndexInList.ToString());
					m_Manager.SetObjTrackModify(m_IndexInList,true);
				}
				m_bDetected = true;
			}
			else
			{
				m_ObjPool.ReleaseARObj(this);
			}
		}
		m_DelayFuncRun = false;
	}
	
	
	/// <summary>
	/// A plane counts as found when its mutex group has a detected root. Others count as found when
	/// Vuforia reports DETECTED, TRACKED or EXTENDED_TRACKED, and never when no behaviour was set.
	/// </summary>
	bool GetDetectedStat()
	{
		if(m_TrackableType == TrackableType.Plane)
		{
			GameObject rootObj = m_MutexGroup.GetDetectedRoot();
			if(rootObj != null)
			{
				m_ConnectRootObj = rootObj;
				return true;
			}
			else 
				return false;
		}
		else
		{
			if(m_TrackBehaviour!=null)
			{
				if(m_TrackBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.DETECTED
					|| m_TrackBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED
						|| m_TrackBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.TRACKED)
					return true;
				else
					return false;
			}
			else
				return false;
		}
	}
	
	public void Init(Vuforia.TrackableBehaviour tb,ARObjManager manager, int index, ARObjPool objPool)
	{
		m_Manager = manager;
		m_TrackBehaviour = tb;
		m_bDetected = false;
		m_DelayFuncRun = false;
		m_IndexInList = index;
		m_ObjPool = objPool;
		// Plane objects take their root from the mutex group later; other objects are parented
		// under the trackable's object.
		if(m_TrackableType == TrackableType.Plane)
		{
			m_MutexGroup.Init();
			m_ConnectRootObj = gameObject; 
		}
		else
		{
			m_ConnectRootObj = m_TrackBehaviour.gameObject;
			transform.SetParent(m_ConnectRootObj.transform);
		}
			
		// Resetting the local transform after parenting puts the object exactly on its parent.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Type 1 objects ignore this, and repeating the current value does nothing. Hiding releases
	/// the object to the pool even when no instance was found.
	/// </summary>
	public void SetVisble(bool bVis)
	{
		if(m_TrackableType == 1)
			return;
		
		if(bVis == m_bVis)
			return;
		
		m_bVis = bVis;
		if(m_bVis)
		{
			ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
			if(objInstance!=null)
			{
				// The pooled object may still sit on the target that showed it last.
				if(m_TrackableType == TrackableType.Plane)
					ChangeARRoot();
				objInstance.SetVisble(m_bVis, m_Manager);
			}
		}
		else
		{
			ARObjScript objInstance = m_ObjPool.TryGetARObjInstance(this);
			if(objInstance!=null)
			{
				objInstance.SetVisble(m_bVis, m_Manager);
			}
			
			m_ObjPool.ReleaseARObj(this);
				
		}
	}
	
	public void ConnectToCenterObj(GameObject gameobj, Camera camera)
	{
		m_ConnectRootObj = gameobj;
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return;
		objInstance.ConnectToParent(gameobj,Vector3.zero,Vector3.one, 1, camera);
	}
	
	/// <summary>
	/// Attaches the pooled instance to the AR root, using this object for a plane with no root; it
	/// passes 0 where ConnectToCenterObj passes 1.
	/// </summary>
	public void ConnectToARRoot( Camera camera)
	{
		if(m_TrackableType != TrackableType.Plane)
			m_ConnectRootObj = m_TrackBehaviour.gameObject;
		else 
			{
				m_ConnectRootObj = m_MutexGroup.GetRootObj();
				if(m_ConnectRootObj == null)
					m_ConnectRootObj = gameObject;
			}
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return;
		objInstance.ConnectToParent(m_ConnectRootObj,Vector3.zero,Vector3.one,0, camera);
	}
	
	void ChangeARRoot()
	{ // only used by m_MutexGroup
		if(m_TrackableType == TrackableType.Plane)
		{
			m_ConnectRootObj = m_MutexGroup.GetRootObj();
			if(m_ConnectRootObj == null)
				m_ConnectRootObj = gameObject;
			ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
			if(objInstance == null)
				return;
			objInstance.ReConnectToParent(m_ConnectRootObj,Vector3.zero,Vector3.one);
		}
	}
	
	public void RotateYAxi(float delta)
	{
		if(m_DontRotateOnCard)
			return;
		// Deltas smaller than 0.01 in magnitude are dropped.
		if(Mathf.Abs(delta) < 0.01f)
			return;
		
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return;
		objInstance.RotateYAxi(delta);
	}
	
	public void ProcessTouch(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
	{
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return;
		objInstance.ProcessTouch(ref pointEvents);
	}
	
	public int ProcessClick(int subID)
	{
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return 0;
		return objInstance.ProcessClick(subID);
	}
	
	/// <summary>
	/// Stops Update. Special objects clear only their special state. Others are hidden and released
	/// at once unless DelayRecheck is running; that coroutine then sees m_bStopUpdate and releases
	/// the object itself.
	/// </summary>
	public void HideAndStop()
	{
		m_bStopUpdate = true;
		m_bDetected = false;
		
		if(m_TrackableType == 1)
		{
			m_Manager.RemoveActiveSPObjID(m_SpecialID);
			StopOpeningParticle();
			m_bVis = false;
			return;
		}
		
		if(!m_DelayFuncRun)
		{
			m_bVis = false;
			
			ARObjScript objInstance = m_ObjPool.TryGetARObjInstance(this);
			if(objInstance!=null)
			{
				objInstance.SetVisble(false,m_Manager);
				m_ObjPool.ReleaseARObj(this);
			}
		}
		
		
	}
	
	public void ResumeUpdate()
	{
		m_bStopUpdate = false;
	}
	
	public int CheckClosetHit(Ray ray, float raylength, ref float hitlength)
	{
		if(!m_bVis)
			return -1;

		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return -1;

		return  objInstance.CheckClosetHit(ray, raylength, ref hitlength);
	}
	
	public bool GetCenterCamVars(ref Vector3 centerNear, ref Vector3 centerFar, ref Vector2 tiltLimit, ref Vector2 tiltTopButtomLimit,ref Vector4 screenMoveArea, ref Vector2 distLimit, ref Vector3 defaultView)
	{
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance == null)
			return false;

		if(objInstance.m_OverrideCenterCamDefault)
		{
			// Blends the two default views by aspect ratio: 1.33333 gives 0 and 1.77777 gives 1,
			// clamped outside that range. Example: an m_AspRatio of 1.5 gives 0.375, so
			// defaultView is 0.375 of m_CenterCamDefaultVar plus 0.625 of
			// m_CenterCamDefaultVar_Alt.
			float percentage = (Singleton<Toolbox>.Instance.m_AspRatio - 1.33333f)/0.44444f;
			percentage = percentage<0.0f?0.0f:percentage > 1.0f ? 1.0f:percentage;
			centerNear.x = objInstance.m_CenterCamOffset_Near.x;
			centerNear.y = objInstance.m_CenterCamOffset_Near.y;
			centerNear.z = objInstance.m_CenterCamOffset_Near.z;
			centerFar.x = objInstance.m_CenterCamOffset_Far.x;
			centerFar.y = objInstance.m_CenterCamOffset_Far.y;
			centerFar.z = objInstance.m_CenterCamOffset_Far.z;
			tiltLimit.x = objInstance.m_CenterCamTiltLimit.x;
			tiltLimit.y = objInstance.m_CenterCamTiltLimit.y;
			tiltTopButtomLimit.x = objInstance.m_CenterCamTiltTopButtomMin.x;
			tiltTopButtomLimit.y = objInstance.m_CenterCamTiltTopButtomMin.y;
			screenMoveArea.x = objInstance.m_CenterCamScreenMoveArea.x;
			screenMoveArea.y = objInstance.m_CenterCamScreenMoveArea.y;
			screenMoveArea.z = objInstance.m_CenterCamScreenMoveArea.z;
			screenMoveArea.w = objInstance.m_CenterCamScreenMoveArea.w;
			distLimit.x = objInstance.m_CenterCamDistanceLimit.x;
			distLimit.y = objInstance.m_CenterCamDistanceLimit.y;
			defaultView.x = objInstance.m_CenterCamDefaultVar.x * percentage + (1.0f-percentage) * objInstance.m_CenterCamDefaultVar_Alt.x;
			defaultView.y = objInstance.m_CenterCamDefaultVar.y * percentage + (1.0f-percentage) * objInstance.m_CenterCamDefaultVar_Alt.y;
			defaultView.z = objInstance.m_CenterCamDefaultVar.z * percentage + (1.0f-percentage) * objInstance.m_CenterCamDefaultVar_Alt.z;
			return true;
		}
		
		return false;
	}
	
	public void SetTrackerObject(int index, GameObject obj)
	{
		if(m_TrackableType == TrackableType.Plane)
		{
			// Negative indices are ignored.
			if(index >= 0)
				m_MutexGroup.SetTrackableObj(index, obj);
		}
	}
	
	public void SetTrackerDetected(int index)
	{
		if(m_TrackableType == TrackableType.Plane)
		{
			m_MutexGroup.SetTrackerDetected(index);
		}
	}
	
	public void SetTrackerLost(int index)
	{
		if(m_TrackableType == TrackableType.Plane)
		{
			m_MutexGroup.SetTrackerLost(index);
		}
	}
	
	public int GetTrackerIndex(string name)
	{
		
		// A non-plane object has a single tracker, so it returns 0; a plane returns the first
		// matching name's index, or -1.
		if(m_TrackableType != TrackableType.Plane)
			return 0;
		
		for(int i=0; i<m_MutexGroup.m_TrackableNames.Length ; ++i)
		{
			if(string.Compare(name, m_MutexGroup.m_TrackableNames[i]) == 0)
				return i;
		}
		
		return -1;
	}

	public int GetTrackerNames(List<string> outlist)
	{
		// The list is cleared first, so the count returned covers only this object's names.
		outlist.Clear();
		
		if(m_TrackableType != TrackableType.Plane)
		{
			outlist.Add(m_TrackableName);
		}
		else 
		{
			for(int i=0; i<m_MutexGroup.m_TrackableNames.Length ; ++i)
			{
				outlist.Add(m_MutexGroup.m_TrackableNames[i]);
			}
		}
		
		return outlist.Count;
	}
	
	public void ReplayAnim()
	{
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance!=null)
		{
			objInstance.ReplayAnim();
		}
	}

	public void ReAttach()
	{
		ARObjScript objInstance = m_ObjPool.GetARObjInstance(this);
		if(objInstance!=null)
		{
			objInstance.ReAttach(m_Manager);
		}
	}
}
