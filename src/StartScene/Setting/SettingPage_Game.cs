/*
 * Runs the game settings page, registered under MainSettingPageRoot's GAME id. It shows or hides
 * either at once or by fading a CanvasGroup, and binds the pan and distance sliders to speeds kept
 * on the shared Toolbox singleton. Each show or fade-in reloads the sliders through ResetVars. The
 * show state flag changes when a transition starts, not when it ends.
 */
using UnityEngine;
using System;
using System.Collections;

namespace StartScene.Setting
{
	public class SettingPage_Game : PageBaseClass
	{
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.5f;

        private CanvasGroup m_CanvasGroup;
        public SliderButton m_PanSlider;
        private SliderButton m_TiltSlider;
        public SliderButton m_DistantSlider;
        private bool m_bStateInit = false;

        private float m_ScreenHeight = 722;
        private float m_ScreenWidth = 1284;
		
		public override int GetPageID ()
		{
			return (int)MainSettingPageRoot.PAGEID.GAME;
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
            ResetVars();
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
			// Activating first lets Awake cache m_CanvasGroup and lets StartCoroutine run, which
			// Unity refuses on an inactive object.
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
            // Scales the 722 reference height by the long side over the short side and rounds up,
            // in either orientation: a 1920x1080 or 1080x1920 screen gives ceil(1920*722/1080) =
            // ceil(1283.56) = 1284.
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


            // Both sliders report selection to SelectedBtnChange, so selecting one deselects the
            // other; the pan slider starts selected.
            m_PanSlider.m_SelectedAcion = new Action<int>(SelectedBtnChange);
            m_DistantSlider.m_SelectedAcion = new Action<int>(SelectedBtnChange);

            m_PanSlider.SetSelectedState(true);
            m_DistantSlider.SetSelectedState(false);
        }
		
		// Update is called once per frame
		void Update () 
		{
		}
		
		private IEnumerator FadeInCoroutine(Action afterAction)
		{
            m_CanvasGroup.interactable = false;
            ResetVars();

            float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			
			m_CanvasGroup.alpha = 0.0f;
			
			// Alpha follows the curve over m_AnimTime seconds, one step per frame; if m_AnimTime
			// is 0 the loop is skipped and alpha jumps straight to 1.
			while ( Time.time < startTime + m_AnimTime )
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				
				m_CanvasGroup.alpha = curvevalue;
				
				yield return 0;
			}
			
			ratio = 1.0f;
			// The last frame may stop short of ratio 1, so alpha and interactability are set to
			// their final values explicitly before the callback runs.
			m_CanvasGroup.alpha = 1.0f;
			
            m_CanvasGroup.interactable = true;
			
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
			// The callback runs while the object is still active; deactivation comes last.
			gameObject.SetActive(false);
		}

        private void ResetVars()
        {
            m_PanSlider.Value = Singleton<Toolbox>.Instance.GetPanSpeed();
            m_DistantSlider.Value = Singleton<Toolbox>.Instance.GetDistSpeed();

            m_bStateInit = true;
        }

        /// <summary>
        /// Pushes slider values back to Toolbox; tilt speed takes the pan slider's value, and
        /// nothing is written before ResetVars has run once.
        /// </summary>
        private void UpdateVars()
        {
            if (m_bStateInit)
            {
                Singleton<Toolbox>.Instance.SetPanSpeed(m_PanSlider.Value);
                Singleton<Toolbox>.Instance.SetTiltSpeed(m_PanSlider.Value);
                Singleton<Toolbox>.Instance.SetDistSpeed(m_DistantSlider.Value);
            }
        }

        private void SelectedBtnChange(int id)
        {
            // Called with the id of the slider just selected; every slider whose m_ID differs is
            // switched to unselected.
            if (m_PanSlider.m_ID != id)
                m_PanSlider.ChangeState(false);
            if (m_DistantSlider.m_ID != id)
                m_DistantSlider.ChangeState(false);
        }
    }
}
