/*
 * Help page shown through its parent's PageStackManager: the help button pops it off the stack,
 * and focus changes toggle whether it accepts input. Fades animate CanvasGroup alpha along
 * m_MovingCurve over m_AnimTime while input is blocked.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace StartScene
{

	public class ActivateHelpPage : PageBaseClass
	{
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.4f;

		public Button m_helpBtn;

		/// <summary>
		/// Cached in Awake for the coroutines; the other methods fetch the CanvasGroup again on
		/// each call.
		/// </summary>
		private CanvasGroup m_CanvasGroup;
		private PageStackManager m_ParentPageStack;

		public override int GetPageID()
		{
			return PAGE_INDEX.INSTRUCTIONS;
		}

		public override void OnInFocus()
		{
			GetComponent<CanvasGroup>().interactable = true;
		}

		public override void OnLostFocus()
		{
			GetComponent<CanvasGroup>().interactable = false;
		}

		public override void ShowPage()
		{
			GetComponent<CanvasGroup>().alpha=1.0f; // make visable
			GetComponent<CanvasGroup>().interactable=true;
			gameObject.SetActive(true);
			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void ClosePage()
		{
			// if initially hidden, then just hide
			GetComponent<CanvasGroup>().alpha=0.0f;
			GetComponent<CanvasGroup>().interactable=false;
			gameObject.SetActive(false);
			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void StartFadeIn(Action endAction)
		{
			gameObject.SetActive(true);

			StartCoroutine(FadeinCoroutine(endAction));
			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void StartFadeOut(Action endAction)
		{

			StartCoroutine(FadeoutCoroutine(endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}

		void Awake()
		{
			m_CanvasGroup = GetComponent<CanvasGroup>();
			// Read from the direct parent only, so the page must be a child of the stack object.
			m_ParentPageStack= transform.parent.GetComponent<PageStackManager>();
		}

		// Use this for initialization
		void Start()
		{
			m_helpBtn.onClick.RemoveAllListeners();
			m_helpBtn.onClick.AddListener(CloseWindow);
		}

		// Update is called once per frame
		void Update()
		{
		}

		private void CloseWindow()
		{
			m_ParentPageStack.PopPage();
		}

		private IEnumerator FadeinCoroutine(Action afterAction)
		{
			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			// Input stays off for the whole fade, so a tap cannot pop the page mid-animation; it
			// is restored only after alpha reaches 1.
			m_CanvasGroup.interactable = false;

			while (Time.time < startTime + m_AnimTime)
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				m_CanvasGroup.alpha = curvevalue; // 透明度变化

				yield return null;
			}

			ratio = 1.0f;
			m_CanvasGroup.alpha = 1.0f;

			m_CanvasGroup.interactable = true;

			if (afterAction != null)
			{
				afterAction();
			}
		}

		private IEnumerator FadeoutCoroutine(Action afterAction)
		{
			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			m_CanvasGroup.interactable = false;
			// Starting from full alpha makes the fade-out begin fully visible even if alpha was
			// lower beforehand.
			m_CanvasGroup.alpha = 1.0f;

			while (Time.time < startTime + m_AnimTime)
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				// Mirrors the fade-in: a curve rising from 0 to 1 gives alpha falling from 1 to 0.
				curvevalue = (1.0f - curvevalue); // 反转

				m_CanvasGroup.alpha = curvevalue; // 透明度变化

				yield return null;
			}

			m_CanvasGroup.alpha = 0.0f;

			if (afterAction != null)
			{
				// The callback runs before the object is deactivated, while it is still active.
				afterAction();
			}

			// 退出就关窗口
			gameObject.SetActive(false);
		}

	}

}
