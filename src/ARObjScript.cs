/*
 * Central component of an AR object. Reset finds the animation, logic, display, info panel,
 * commentary and phase components on the same GameObject, parents the object and hides its visual.
 * SetVisble attaches or detaches the manager-driven parts when visibility changes and brings
 * renderers back over two frames. Click, touch, rotation and phase calls are routed to the
 * animation and logic components. The phase component calls back into ChangePhase, and
 * ProcessClick reads the current phase to choose an action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARObjScript : MonoBehaviour {
	[HideInInspector]
	public int m_ObjExistType = 1;//1 EXIST, 0 NONEXIST
	
	public GameObject[] m_ColliderObjs;
	public GameObject m_VisbleGameObj;
	public bool m_OverrideCenterCamDefault = false;
	public Vector3 m_CenterCamOffset_Near = new Vector3(0, 2.0f, 0);
	public Vector3 m_CenterCamOffset_Far = new Vector3(0, 2.0f, 0);
	public Vector2 m_CenterCamTiltLimit = new Vector2(-0.3f, 1.4279966f);
	public Vector2 m_CenterCamTiltTopButtomMin = new Vector2(-0.3f, -0.3f);
	public Vector2 m_CenterCamDistanceLimit = new Vector2(17.3f, 40);
	public Vector3 m_CenterCamDefaultVar = new Vector3(0, 0.5f, 19f);
	public Vector3 m_CenterCamDefaultVar_Alt = new Vector3(0, 0.5f, 19f);
	public Vector4 m_CenterCamScreenMoveArea = new Vector4(-0.45f, 0.45f, -0.45f, 0.45f);
	private bool m_bVis = false;
	private Collider[] m_Colliders;
	private IARObjAnimInterf m_AniClass;
	private ARObjLogicClass m_LogicClass;
	private ARObjCommentaryClass m_CommVoiceClass;
	private ARObjInfoPanel m_InfoPanelClass;
	private ARObjPhaseClass m_PhaseClass;
	private float m_YRotate;
	private IARObjDisplayInterf m_DisplayClass;

	private Dictionary<int, int> m_CurrentAniStateDict = new Dictionary<int, int>();
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Caches one Collider per entry of m_ColliderObjs, in the same order; when there are none,
	/// m_Colliders stays unset.
	/// </summary>
	private void InitColliders()
	{
		if(m_ColliderObjs.Length>0)
		{
			m_Colliders = new Collider[m_ColliderObjs.Length];
			for(int i=0;i<m_ColliderObjs.Length;i++)
			{
				m_Colliders[i] = m_ColliderObjs[i].GetComponent<Collider>();
			}
		}
	}
	/// <summary>
	/// Animation and logic components are required, since they are used without null checks, while
	/// display, info panel, commentary and phase components are optional. The object ends hidden at
	/// the parent's local origin with unit scale.
	/// </summary>
	public void Reset(int existType, GameObject oriGameobj, int id)
	{
		m_ObjExistType = existType;
		InitColliders();
		m_DisplayClass = GetComponent<IARObjDisplayInterf>();
		if(m_DisplayClass!=null)
		{
			m_DisplayClass.Init(ClickAnim);
		}
		m_YRotate = 0.0f;
		m_AniClass = GetComponent<IARObjAnimInterf>();
		m_AniClass.Init();
		m_LogicClass = GetComponent<ARObjLogicClass>();
		m_LogicClass.InitPhaseStateLogic();
		m_InfoPanelClass = GetComponent<ARObjInfoPanel>();
		if(m_InfoPanelClass!=null)
			m_InfoPanelClass.InitPages(id);
		m_CommVoiceClass = GetComponent<ARObjCommentaryClass>();
		if(m_CommVoiceClass!=null)
			m_CommVoiceClass.Init(id);
		m_PhaseClass = GetComponent<ARObjPhaseClass>();
		if(m_PhaseClass!=null)
		{
			m_PhaseClass.Init(this);
		}
		transform.SetParent(oriGameobj.transform);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		m_bVis = false;
		m_VisbleGameObj.SetActive(m_bVis);
		
	}
	//Check hit self or children object
	public int CheckClosetHit(Ray ray, float raylength, ref float hitlength)
	{
		// Returns the index into m_Colliders of the nearest hit within raylength and writes its
		// distance to hitlength. With no hit it returns -1 and hitlength becomes 1e6. A hidden
		// object or one without colliders returns -1 and leaves hitlength unchanged.
		if(!m_bVis)
		{
			return -1;
		}
		if(m_ColliderObjs.Length<1)
		{//no collider
			return -1;
		}
		int hitidx = -1;
		RaycastHit hit;
		float minlength=1.0e+6f;
		for(int i=0; i<m_Colliders.Length;i++)
		{
			if(m_Colliders[i].Raycast(ray, out hit, raylength))
			{
				if(hit.distance<minlength)
				{
					hitidx = i;
					minlength = hit.distance;
				}
			}
		}
		hitlength = minlength;
		return hitidx;
	}
	/// <summary>
	/// Does nothing if visibility is unchanged. Hiding clears the phase component's manager, which
	/// resets its phase to 0, so showing again plays the idle animation for phase 0 until a new
	/// match changes it.
	/// </summary>
	public void SetVisble(bool bVis, ARObjManager manager)
	{
		if(bVis==m_bVis)
			return;
		m_bVis = bVis;
		if(!m_bVis)
		{
			if(m_PhaseClass!=null)
			{
				m_PhaseClass.SetManager(null);
			}
			m_AniClass.OnTrackLost();
			if(m_InfoPanelClass!=null)
			{
				manager.DetachInfoPanel(m_InfoPanelClass);
			}
			if(m_CommVoiceClass!=null)
			{
				manager.DetachCommVoice(m_CommVoiceClass);
			}
		}
		StartCoroutine(SetVisibleLate(manager));
		if(m_bVis)
		{

			int nCurrentPhase = 0;
			if(m_PhaseClass!=null)
			{
				m_PhaseClass.SetManager(manager);
				nCurrentPhase = m_PhaseClass.GetCurrentPhase();
			}
			if(m_LogicClass!=null)
			{
				m_AniClass.PlayIdleAnim(m_LogicClass.GetPhaseIdleAnimIndex(nCurrentPhase));
			}
			else
			{
				m_AniClass.PlayIdleAnim(-1);
			}
			if(m_InfoPanelClass!=null)
			{
				manager.AttachInfoPanel(m_InfoPanelClass);
			}
			if(m_CommVoiceClass!=null)
			{
				manager.AttachCommVoice(m_CommVoiceClass);
			}
		}

	}
	/// <summary>
	/// When showing, all child renderers and colliders are disabled, then renderers come back in
	/// two halves over the next two frames, with colliders last. Example: 5 renderers give a half
	/// of 2, so indices 0-1 return after one frame, and 2-4 return with the colliders after the
	/// second.
	/// </summary>
	private IEnumerator SetVisibleLate(ARObjManager manager)
	{
		m_VisbleGameObj.SetActive(m_bVis);
		if(m_bVis)
		{
			Renderer[] rendererComponents = m_VisbleGameObj.GetComponentsInChildren<Renderer>(true);
			Collider[] colliderComponents = m_VisbleGameObj.GetComponentsInChildren<Collider>(true);
			int nRendererCount = rendererComponents.Length;
			int nHalfCount = nRendererCount /2;
			for(int i=0;i<nRendererCount;i++ )
			{
				rendererComponents[i].enabled = false;
			}
			foreach(Collider component in colliderComponents)
			{
				component.enabled = false;
			}
			yield return null;
			for(int i=0;i<nHalfCount;i++ )
			{
				rendererComponents[i].enabled = true;
			}
			yield return null;
			for(int i=nHalfCount;i<nRendererCount;i++ )
			{
				rendererComponents[i].enabled = true;
			}
			foreach(Collider component in colliderComponents)
			{
				component.enabled = true;
			}
		}
	}
	/// <summary>
	/// Returns the scene ID for a SwitchScene action and 0 for every other action, including after
	/// a trigger animation is started.
	/// </summary>
	public int ProcessClick(int subID)
	{
		m_AniClass.GetCurrentAniState(m_CurrentAniStateDict);
		ARObjLogicClass.LogicState state = m_LogicClass.GetAction(subID, m_CurrentAniStateDict, GetCurrentPhase());
		switch(state.m_Action)
		{
			case ARObjLogicClass.ClickAction.PlayTriggerAnim:
			m_AniClass.StartPlayTriggerAnim(state.m_ActionDest, state.m_PostAnimIndex);
			return 0;
			case ARObjLogicClass.ClickAction.SwitchScene:
			return state.m_ActionDest;
		}
		return 0;
	}
	public void ConnectToParent(GameObject gameobj, Vector3 localoffset, Vector3 localscale, int parenttype, Camera camera)
	{
		transform.SetParent(gameobj.transform);
		transform.localPosition = localoffset;
		transform.localRotation = Quaternion.identity;
		transform.localScale = localscale;
		m_YRotate = 0;
		if(m_DisplayClass!=null)
		{
			m_DisplayClass.ChangeRootType(parenttype, camera);
		}
	}
	/// <summary>
	/// Unlike ConnectToParent, which zeroes the yaw, this keeps the yaw accumulated by RotateYAxi.
	/// </summary>
	public void ReConnectToParent(GameObject gameobj, Vector3 localoffset, Vector3 localscale)
	{
		transform.SetParent(gameobj.transform);
		transform.localPosition = localoffset;
		transform.localRotation = Quaternion.Euler(0, m_YRotate, 0);
		transform.localScale = localscale;
	}
	
	public void RotateYAxi(float delta)
	{
		if(m_DisplayClass!=null)
		{
			m_YRotate+=delta;
			transform.localRotation = Quaternion.Euler(0, m_YRotate, 0);
		}
		else
		{
			m_YRotate+=delta;
			transform.localRotation = Quaternion.Euler(0, m_YRotate, 0);
		}
	}
	public void ProcessTouch(ref Dictionary<int, MyTouchEvent> pointEvents)
	{
		if(m_DisplayClass!=null)
		{
			m_DisplayClass.ProcessTouch(ref pointEvents);
		}
	}
	/// <summary>
	/// Called by ARObjPhaseClass when the matched phase changes; -1 is passed when there is no
	/// logic component.
	/// </summary>
	public void ChangePhase(int destphase)
	{
		if(m_LogicClass!=null)
		{
			m_AniClass.PlayIdleAnim(m_LogicClass.GetPhaseIdleAnimIndex(destphase));
		}
		else
		{
			m_AniClass.PlayIdleAnim(-1);
		}
	}
	public void ReAttach(ARObjManager manager)
	{
		if(manager!=null)
		{
			manager.AttachCommVoice(m_CommVoiceClass);
			manager.AttachInfoPanel(m_InfoPanelClass);
		}
	}
	public void ReplayAnim()
	{
		if(m_AniClass!=null)
		{
			m_AniClass.Replay();
		}
	}
	public void PauseAnim()
	{
		if(m_AniClass!=null)
		{
			m_AniClass.PauseAnim();
		}
	}
	/// <summary>
	/// Callback given to the display component in Reset; true pauses the animation and false
	/// resumes it.
	/// </summary>
	public void ClickAnim(bool bPaused)
	{
		if(m_AniClass!=null)
		{
			if(bPaused)
			{
				m_AniClass.PauseAnim();
			}
			else
			{
				m_AniClass.ResumeAnim();
			}
		}
	}
	public void ResumeAnim()
	{
		if(m_AniClass!=null)
		{
			m_AniClass.ResumeAnim();
		}
	}
	/// <summary>
	/// Phase 0 stands for objects without a phase component.
	/// </summary>
	private int GetCurrentPhase()
	{
		if(m_PhaseClass!=null)
			return m_PhaseClass.GetCurrentPhase();
		return 0;
	}
}
