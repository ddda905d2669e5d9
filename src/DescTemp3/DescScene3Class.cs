/*
 * Runs description scene 3. The stored ID is resolved to a prefab through DescPrefabManager,
 * DescShowManager builds and destroys that prefab's buttons, panels and 3D model, and DescBGScript
 * shows or animates the background. SetDescObjID must run before ShowDesc or StartFadeIn, because
 * both look up m_DescObjID, which starts at -1 and returns no prefab.
 */
using UnityEngine;
using System;

namespace DescTemp3
{
public class DescScene3Class : BaseDescSceneClass {
	private DescPrefabManager m_DescPrefabManager;
	private DescSceneDispatcher m_ParentDispatcher;
	private DescShowManager m_DescShowManager;
	private int m_DescObjID=-1;
	public UnityEngine.UI.Button m_CloseBut;
	public ARObjManager m_ARManager;
	private DescBGScript m_BGScript; 
	private System.Action m_ParentAction;
	public RenderTexture m_DescRT;

	public override int GetID (){
		return 3;
		}


	void Awake () {
		m_DescPrefabManager=GetComponent<DescPrefabManager>();
		m_DescShowManager=GetComponent<DescShowManager>();
		// The dispatcher must sit on the direct parent object.
		m_ParentDispatcher=transform.parent.gameObject.GetComponent<DescSceneDispatcher>();
		m_BGScript=GetComponent<DescBGScript>();
		m_CloseBut.onClick.AddListener(OnCloseButClick);
			
	}

	// Use this for initialization
	void Start () {
		m_BGScript.SetBGImg(m_DescRT);		
	}
	
	// Update is called once per frame
	void Update () {
	}

	public override bool IsDescObjValid(int ID){
		return m_DescPrefabManager.HasID(ID);
	}

	public override void SetDescObjID(int ID){
		m_DescObjID=ID;
	}

	public override void ShowDesc(){
		m_DescShowManager.InitDesc(m_DescPrefabManager.GetDescObj(m_DescObjID));
		m_DescShowManager.SetCamActive(true);
		m_BGScript.ShowBG();
	}

	public override void CloseDesc(){
		m_BGScript.HideBG();
		m_DescShowManager.SetCamActive(false);
		m_DescShowManager.DestroyDesc();
	}

	void OnCloseButClick(){
		m_ParentDispatcher.CloseDescScene();
	}

	/// <summary>
	/// endAction is handed to the background script to run after its fade. The content and cameras
	/// are set up before that fade starts.
	/// </summary>
	public override void StartFadeIn(Action beginAction, Action endAction){
		m_BGScript.m_ActionAfterAnim=endAction;
		if (beginAction!=null){
			beginAction();
		}
		m_DescShowManager.InitDesc(m_DescPrefabManager.GetDescObj(m_DescObjID));
		m_DescShowManager.SetCamActive(true);
		m_BGScript.StartFadeIn();
	}

	public override void StartFadeOut(Action beginAction, Action endAction){
		m_ParentAction=endAction;
		// Teardown is deferred until the background fade completes. MyActionFadeOut then disables
		// the cameras, destroys the content and runs the caller's endAction last.
		m_BGScript.m_ActionAfterAnim=MyActionFadeOut;
		if (beginAction!=null){
			beginAction();
		}
		m_BGScript.StartFadeOut();
	}

	void MyActionFadeOut(){
		m_DescShowManager.SetCamActive(false);
		m_DescShowManager.DestroyDesc();
		if (m_ParentAction!=null){
			m_ParentAction();
		}
	}

}
}
