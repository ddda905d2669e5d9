/*
 * Confirmation page kept in a settings page stack: OK pops itself with an intent whose
 * m_PopReturnValue is 10, and Cancel pops with no value. ShowPage and ClosePage switch visibility
 * and interactivity at once. The fade coroutines animate the CanvasGroup alpha along m_MovingCurve
 * over m_AnimTime and block interaction while they run. SettingPageIntent carries values between
 * setting pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ActivateInfo;
using CustomUI;
using ResourceManager;
using UnityEngine;
using UnityEngine.UI;

namespace StartScene.Setting {
	public class ConfirmPage : PageBaseClass {
		/// <summary>
		/// Fade length in seconds; the curve is sampled at elapsed/m_AnimTime, e.g. 0.2 s into 0.4
		/// s gives 0.5.
		/// </summary>
		public float m_AnimTime = 0.4f;
		public AnimationCurve m_MovingCurve;
		public Button m_OKButton;
		public Button m_CancelButton;
		
		private CanvasGroup m_CanvasGroup;
		private PageStackManager m_ParentPageStack;
		
		public override int GetPageID()
		{
			return (int)MainSettingPageRoot.PAGEID.CONFIRM;
		}
		
		public override void OnInFocus()
		{
			this.GetComponent<CanvasGroup>().interactable = true;
		}
		
		public override void OnLostFocus()
		{
			this.GetComponent<CanvasGroup>().interactable = false;
		}
		
		public override void ShowPage()
		{
			this.GetComponent<CanvasGroup>().alpha = 1;
			this.GetComponent<CanvasGroup>().interactable = true;
			this.gameObject.SetActive(true);
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void ClosePage()
		{
			this.GetComponent<CanvasGroup>().alpha = 0;
			this.GetComponent<CanvasGroup>().interactable = false;
			this.gameObject.SetActive(false);
			m_ShowState = SHOW_STATE_HIDE;
		}
		
		public override void StartFadeIn (System.Action endAction)
		{
			this.gameObject.SetActive(true);
			StartCoroutine(FadeinCoroutine(endAction));
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void StartFadeOut (System.Action endAction)
		{
			StartCoroutine(FadeoutCoroutine(endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}
		
		void Awake()
		{
			m_CanvasGroup = this.GetComponent<CanvasGroup>();
			// Awake needs a parent object that has a PageStackManager, since both buttons pop
			// through it.
			m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();
			// Listeners are cleared first so each button has exactly one handler, even if others
			// were assigned in the editor.
			m_OKButton.onClick.RemoveAllListeners();
			m_CancelButton.onClick.RemoveAllListeners();
			m_OKButton.onClick.AddListener(CloseWindow_Signout);
			m_CancelButton.onClick.AddListener(CloseWindow);
		}
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		private void CloseWindow()
		{
			m_ParentPageStack.PopPage();
		}
		
		private void CloseWindow_Signout()
		{
			SettingPageIntent returnVal = new SettingPageIntent();
			returnVal.m_PopReturnValue = 10;
			m_ParentPageStack.PopPage(returnVal);
		}
		
		private IEnumerator FadeinCoroutine(System.Action afterAction)
		{
			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			
			m_CanvasGroup.interactable = false;
			while(Time.time<startTime+m_AnimTime)
			{
				ratio = (Time.time-startTime)/m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				m_CanvasGroup.alpha = curvevalue;
				yield return null;
			}
			// The last loop frame samples a ratio below 1, so alpha and interactivity are set to
			// their end values explicitly.
			ratio = 1.0f;
			m_CanvasGroup.alpha = 1.0f;
			m_CanvasGroup.interactable = true;
			if(afterAction != null) afterAction();
		}
		
		private IEnumerator FadeoutCoroutine(System.Action afterAction)
		{
			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			
			m_CanvasGroup.interactable = false;
			m_CanvasGroup.alpha = 1.0f;
			while(Time.time<startTime+m_AnimTime)
			{
				ratio = (Time.time-startTime)/m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				// Playing the same curve inverted makes the fade-out mirror the fade-in.
				curvevalue = 1.0f - curvevalue;
				m_CanvasGroup.alpha = curvevalue;
				yield return null;
			}
			m_CanvasGroup.alpha = 0;
			if(afterAction != null) afterAction();
			// The object is deactivated only after afterAction has run.
			this.gameObject.SetActive(false);
		}
	}
	
	public class SettingPageIntent
	{
		public string m_PhoneNumber;
		public string m_Password;
		public int m_State;
		public float m_SelfCloseTime;
		public int m_Result;
		public string m_ResultStr;
		public int m_PopReturnValue; /*10 log out*/
		
		public SettingPageIntent()
		{
			m_PhoneNumber = string.Empty;
			m_Password = string.Empty;
			m_Result = 0;
			m_State = 0;
			m_SelfCloseTime = 1.0f;
			m_ResultStr = string.Empty;
			m_PopReturnValue = 0;
		}
	}
}
