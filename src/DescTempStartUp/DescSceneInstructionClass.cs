/*
 * Runs description scene 2, a set of instruction pages held by a PageStackManager on the same
 * object. SetDescObjID clears the stack and pushes the requested page. Fades animate the
 * CanvasGroup alpha along m_MovingCurve and block input while they run. The fade-out calls its end
 * action, then clears the pages and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DescTempStartUp
{
public class DescSceneInstructionClass : BaseDescSceneClass {
	private DescSceneDispatcher m_ParentDispatcher;
	private PageStackManager m_PageManager;
	public ARObjManager m_ARManager;
	private System.Action m_ParentAction;
	private CanvasGroup m_CanvasGroup;
	public float m_AnimTime=0.4f;
	public AnimationCurve m_MovingCurve;

	public override int GetID (){
		return 2;
		}

	// Use this for initialization
	void Awake () {
		m_CanvasGroup=GetComponent<CanvasGroup>();
		m_PageManager=GetComponent<PageStackManager>();
		// The dispatcher is taken from the root of the hierarchy.
		m_ParentDispatcher=transform.root.gameObject.GetComponent<DescSceneDispatcher>();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public override bool IsDescObjValid(int ID){
		// The manager is fetched again here so the check also works if Awake has not yet run.
		m_PageManager=GetComponent<PageStackManager>();
		return m_PageManager.HasPage(ID);
	}

	public override void SetDescObjID(int ID){
		m_PageManager.ClearAllPage();
		m_PageManager.PushPage(ID,1);
	}

	public override void ShowDesc(){
		gameObject.SetActive(true);
		m_CanvasGroup.alpha=1;
		m_CanvasGroup.interactable=true;
	}

	public override void CloseDesc(){
		m_CanvasGroup.interactable=false;
		gameObject.SetActive(false);
	}

	public void OnCloseButClick(){
		m_ParentDispatcher.CloseDescScene();
	}

	public override void StartFadeIn(Action beginAction, Action endAction){
		// The object is activated first, because Unity cannot start a coroutine on an inactive
		// object.
		gameObject.SetActive(true);
		if (beginAction!=null){
			beginAction();
		}
		StartCoroutine(FadeInCoroutine(endAction));
	}

	public override void StartFadeOut(Action beginAction, Action endAction){
		if (beginAction!=null){
			beginAction();
		}
		StartCoroutine(FadeOutCoroutine(endAction));
	}

	void MyActionFadeOut(){
		if (m_ParentAction!=null){
			m_ParentAction();
		}
	}	

	IEnumerator FadeInCoroutine(Action afteraction){
		Debug.Log("Begin Transit");
		CanvasGroup canvas=GetComponent<CanvasGroup>();
		canvas.interactable=false;
		float startTime=Time.time;
		float ratio=0;
		float curvevalue=0;
		canvas.alpha=0;
		// Alpha follows the curve over m_AnimTime. With 0.4 s and 0.1 s elapsed, alpha is the
		// curve at 0.25. The final alpha of 1 is set after the loop because the last frame stops
		// short of it.
		while(Time.time<startTime+m_AnimTime){
			ratio=(Time.time-startTime)/m_AnimTime;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			canvas.alpha=curvevalue;
			yield return null;
		}
		ratio=1;
	canvas.alpha=1;
		canvas.interactable=true;
		if (afteraction!=null){
			afteraction();
			}
	}

	IEnumerator FadeOutCoroutine(Action afteraction){
		CanvasGroup canvas=GetComponent<CanvasGroup>();
		canvas.interactable=false;
		float startTime=Time.time;
		float ratio=0;
		float curvevalue=0;
		canvas.alpha=1;
		while(Time.time<startTime+m_AnimTime){
			ratio=(Time.time-startTime)/m_AnimTime;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			// The curve is inverted so alpha runs from 1 down toward 0 with the same shape as the
			// fade-in.
			curvevalue=1-curvevalue;
			canvas.alpha=curvevalue;
			yield return 0;
		}
		ratio=1;
		canvas.alpha=0;
		if (afteraction!=null){
			// The callback runs before the pages are cleared and the object is deactivated, so it
			// still sees the current stack.
			afteraction();
			}
		m_PageManager.ClearAllPage();
		gameObject.SetActive(false);
	}

}
}
