/*
 * Fades a CanvasGroup's alpha in or out over m_FadeTime seconds using m_FadeCurve, and switches
 * whether the group accepts input.
 */
using UnityEngine;
using System.Collections;

namespace DescTemp3
{
	public class DescButtonGroupScript : MonoBehaviour
	{
		CanvasGroup m_CanvasGroup;
		
		public AnimationCurve m_FadeCurve;
		public float m_FadeTime = 0.6f;
		
		private float m_StartTime;
		// Use this for initialization
		void Awake()
		{
			m_CanvasGroup=GetComponent<CanvasGroup>();
		}
		void Start()
		{
			
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}
		
		
		IEnumerator FadeinCoroutine()
		{
			m_StartTime=Time.time;
			
			float ratio=0f;
			float curvevalue=0f;
			
			while(Time.time<m_StartTime+m_FadeTime)
			{
				ratio=(Time.time-m_StartTime)/m_FadeTime;
				curvevalue=m_FadeCurve.Evaluate(ratio);
				m_CanvasGroup.alpha = curvevalue;

				yield return 0;
			}
			ratio=1f;
			m_CanvasGroup.alpha = 1.0f;
			// The fade-in turns input on only at its end, and the fade-out turns it off before its
			// first frame.
			m_CanvasGroup.interactable=true;
		}
		IEnumerator FadeoutCoroutine()
		{
			m_StartTime=Time.time;
			
			float ratio=0f;
			float curvevalue=0f;

			m_CanvasGroup.interactable=false;

			while(Time.time<m_StartTime+m_FadeTime)
			{
				ratio=(Time.time-m_StartTime)/m_FadeTime;
				// The fade-out plays the fade-in curve backwards: at 0.15 seconds of 0.6 it reads
				// the curve at 0.75.
				ratio=1f-ratio;
				curvevalue=m_FadeCurve.Evaluate(ratio);
				m_CanvasGroup.alpha = curvevalue;

				yield return 0;
			}
			m_CanvasGroup.alpha = 0.0f;
		}
		
		public void StartFadeIn()
		{
			StartCoroutine(FadeinCoroutine());
		}
		
		public void StartFadeOut()
		{
			StartCoroutine(FadeoutCoroutine());
		}

		public void SetVis(bool bVis)
		{
			if(bVis)
			{
				m_CanvasGroup.interactable = true;
				m_CanvasGroup.alpha = 1.0f;
			}
			else
			{
				m_CanvasGroup.interactable = false;
				m_CanvasGroup.alpha = 0.0f;
			}
		}
	}
}
