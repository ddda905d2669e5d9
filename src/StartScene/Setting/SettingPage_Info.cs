/*
 * Controls the info page of the settings screen, which holds no data of its own. It appears and
 * disappears either at once or by fading a CanvasGroup's alpha along m_MovingCurve. Show and
 * fade-in make the page interactable, while close and fade-out disable input first. The show state
 * flag flips as soon as a transition starts, and Awake must have cached m_CanvasGroup before
 * either fade coroutine runs.
 */
using UnityEngine;
using System;
using System.Collections;

namespace StartScene.Setting
{
	public class SettingPage_Info : PageBaseClass
	{
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.5f;

        private CanvasGroup m_CanvasGroup;

        private float m_ScreenHeight = 722;
        private float m_ScreenWidth = 1284;

		public override int GetPageID ()
		{
			return (int)MainSettingPageRoot.PAGEID.INFO;
		}

		public override void OnInFocus ()
		{
            GetComponent<CanvasGroup>().interactable = true;
		}
		
		public override void OnLostFocus ()
		{
            GetComponent<CanvasGroup>().interactable = false;
		}
		
		public override void ShowPage ()
		{
			gameObject.SetActive(true);
			GetComponent<CanvasGroup>().interactable = true;
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void ClosePage ()
		{
			GetComponent<CanvasGroup>().interactable = false;
			gameObject.SetActive(false);
			m_ShowState = SHOW_STATE_HIDE;
		}
		
		public override void StartFadeIn (Action endAction)
		{
			// Must precede StartCoroutine: an inactive object can't run coroutines, and activation
			// is what triggers Awake.
			gameObject.SetActive(true);
			StartCoroutine( FadeInCoroutine(endAction) );
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void StartFadeOut (Action endAction)
		{
			StartCoroutine( FadeOutCoroutine(endAction) );
			m_ShowState = SHOW_STATE_HIDE;
		}

        private void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
        }

		// Use this for initialization
		void Start () 
		{
            // Width at the 722 reference height for this aspect, rounded up; 2560x1440 gives
            // ceil(2560*722/1440) = ceil(1283.56) = 1284.
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
            }
        }
		
		// Update is called once per frame
		void Update () 
		{
		}
		
		private IEnumerator FadeInCoroutine(Action afterAction)
		{
			// Input stays off for the whole fade and is only re-enabled after alpha is forced to
			// 1.
			m_CanvasGroup.interactable = false;
			
			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			
			m_CanvasGroup.alpha = 0.0f;
			
			while ( Time.time < startTime + m_AnimTime )
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				
				m_CanvasGroup.alpha = curvevalue;
				
				yield return 0;
			}
			
			ratio = 1.0f;
			m_CanvasGroup.alpha = 1.0f;
			
			GetComponent<CanvasGroup>().interactable = true;
			
			if (afterAction != null)
			{
				afterAction();
			}
		}
		
		private IEnumerator FadeOutCoroutine(Action afterAction)
		{
			float startTime = Time.time;
			m_CanvasGroup.interactable = false;
			
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			
			m_CanvasGroup.alpha = 1.0f;
			
			// Alpha is 1 minus the curve value, so a curve rising from 0 to 1 fades the page out;
			// a zero m_AnimTime skips straight to alpha 0.
			while ( Time.time < startTime + m_AnimTime )
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				curvevalue = 1.0f - curvevalue;
				
				m_CanvasGroup.alpha = curvevalue;
				
				yield return 0;
			}
			
			m_CanvasGroup.alpha = 0.0f;
			
			if (afterAction != null)
			{
				afterAction();
			}
			gameObject.SetActive(false);
		}
    }
}
