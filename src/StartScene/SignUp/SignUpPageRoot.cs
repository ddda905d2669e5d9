/*
 * Runs a sign-up page that sits in the page stack found on the root object and keeps its own page
 * stack on this object for its sub-pages. ShowPage and StartFadeIn clear that inner stack and push
 * the GET_SMS_VALUE sub-page, handing it whatever m_Intent holds, so SetIntent needs to run first.
 * The fade coroutines drive the CanvasGroup alpha along m_MovingCurve over m_AnimTime seconds. The
 * close methods hand control back to the parent stack. They either replace this page with the
 * welcome page, optionally carrying a phone number, or pop it with an intent that points the start
 * button at sign-in.
 */
using UnityEngine;
using System.Collections;
using System;

namespace StartScene.SignUp
{
public class SignUpPageRoot : PageBaseClass {
	public float m_AnimTime = 0.4f;
	public AnimationCurve m_MovingCurve;
	/// <summary>
	/// Set only by SetIntent, which never leaves it null, and passed to the first sub-page;
	/// NonSerialized keeps Unity from saving it with the scene.
	/// </summary>
	[NonSerialized]SignupPageIntent
		m_Intent;

	/// <summary>
	/// Filled in Awake: the parent manager comes from the root object of the hierarchy and the
	/// current one from this object.
	/// </summary>
	PageStackManager m_ParentPageManager;
	PageStackManager m_CurrentPageManager;

	public override int GetPageID(){
		return PAGE_INDEX.SIGN_UP;
	}

	public override void OnInFocus(){
	}

	public override void OnLostFocus(){
	}


	public override void ShowPage(){
		// Clearing first leaves GET_SMS_VALUE as the only sub-page, even if the page was shown
		// before.
		GetComponent<PageStackManager>().ClearAllPage();
		GetComponent<PageStackManager>().PushPage((int)SignUpPage.GET_SMS_VALUE, 1, m_Intent);

		gameObject.SetActive(true);
		m_ShowState = SHOW_STATE_SHOW;
	}

	public override void ClosePage(){
		GetComponent<PageStackManager>().ClearAllPage();
		gameObject.SetActive(false);
		m_ShowState = SHOW_STATE_HIDE;
	}

	public override void StartFadeIn(Action endAction)
	{
		gameObject.SetActive(true);
		StartCoroutine(FadeInCoroutine(endAction));
		// The show state changes at once, not when the fade finishes.
		m_ShowState = SHOW_STATE_SHOW;
	}

	public override void StartFadeOut(Action endAction){
		StartCoroutine( FadeOutCoroutine(endAction));
		m_ShowState = SHOW_STATE_HIDE;
	}


	public override void SetIntent(System.Object obj){
		// A null argument or any other type falls back to a default intent.
		m_Intent = obj as SignupPageIntent;
		if( m_Intent == null )
			m_Intent = new SignupPageIntent();
	}


	// Use this for initialization

	void Awake(){
		m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();
		m_CurrentPageManager = GetComponent<PageStackManager>();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


#region Function
	public void CloseSignUpPage()
	{
		// The welcome page replaces this one with no intent attached.
		m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 1);
	}
	public void CloseSignUpPage(string PhoneNumber)
	{
		MainPageButtonIntent intent = new MainPageButtonIntent();
		intent.m_PhoneNumber = PhoneNumber;

		m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 1, intent);
	}

	public void CloseSignUp_SignIn(string PhoneNumber, string Password)
	{
		MainPageButtonIntent intent = new MainPageButtonIntent();
		intent.m_PhoneNumber = PhoneNumber;
		intent.m_StartButtonPageID = PAGE_INDEX.SIGN_IN;

		// Pops back to the previous page with sign-in as the start button page, instead of
		// replacing the stack like CloseSignUpPage.
		m_ParentPageManager.PopPage(intent);
	}
#endregion

#region Coroutine


	IEnumerator FadeInCoroutine(Action afteraction){

		// Clearing first keeps the sub-page pushed below from stacking on top of sub-pages left
		// from an earlier showing.
		m_CurrentPageManager.ClearAllPage();

		CanvasGroup canvasgroup = GetComponent<CanvasGroup>();
		float startTime = Time.time;
		float ratio = 0.0f;
		float curvevalue = 0.0f;
		canvasgroup.alpha = 0.0f;

		bool  bStartSubPage = false;
		while (Time.time < startTime + m_AnimTime)
		{
			// The sub-page is pushed once, after 40% of the fade; with m_AnimTime 0.4 that is
			// after 0.16 s.
			if( Time.time > startTime + ( 0.4f * m_AnimTime ) && !bStartSubPage )
			{
				bStartSubPage = true;
				m_CurrentPageManager.PushPage((int)SignUpPage.GET_SMS_VALUE, 0, m_Intent);
			}

			// The ratio runs from 0 toward 1; with m_AnimTime 0.4, a frame at 0.2 s gives 0.5.
			ratio = (Time.time - startTime) / m_AnimTime;
			curvevalue = m_MovingCurve.Evaluate(ratio);
			canvasgroup.alpha = curvevalue;
			
			yield return null;
		}
		// This push runs if the loop ended before the 40% mark, for example when one frame jumps
		// past the end, so the sub-page is always pushed.
		if( !bStartSubPage )
		{
			bStartSubPage = true;
			m_CurrentPageManager.PushPage((int)SignUpPage.GET_SMS_VALUE, 0, m_Intent);
		}

		ratio = 1.0f;
		// The loop exits before the ratio reaches 1, so the alpha is snapped to fully opaque here.
		canvasgroup.alpha = 1.0f;
		
		if( afteraction != null )
		{
			afteraction();
		}
	}
	
	IEnumerator FadeOutCoroutine(Action afteraction){
		CanvasGroup canvasgroup = GetComponent<CanvasGroup>();
		float startTime = Time.time;
		float ratio = 0.0f;
		float curvevalue = 0.0f;
		canvasgroup.alpha = 1.0f;
		
		while (Time.time < startTime + m_AnimTime)
		{
			ratio = (Time.time - startTime) / m_AnimTime;
			curvevalue = m_MovingCurve.Evaluate(ratio);
			// The curve is inverted, so a curve rising from 0 to 1 fades the page from opaque to
			// clear.
			canvasgroup.alpha = 1.0f - curvevalue;
			
			yield return 0;
		}
		
		ratio = 1.0f;
		canvasgroup.alpha = 0.0f;

		if( afteraction != null )
		{
			afteraction();
		}

		// The callback runs while the object is still active, and only then is the object
		// deactivated.
		gameObject.SetActive(false);
	}
#endregion
}
}
