/*
 * Slides a background panel down into view from 720 units above and back up, either at once with
 * ShowBG and HideBG or over m_AnimTime seconds shaped by m_MovingCurve, and lets callers swap the
 * panel's texture. Both fades end by setting the final position outright, then run and clear
 * m_ActionAfterAnim, so each action fires once per animation.
 */
using UnityEngine;
using System.Collections;
using System;

namespace DescTemp3
{
public class DescBGScript : MonoBehaviour
{
		private RectTransform m_BGRectTrans;
		
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime;
		public GameObject m_BGPanel;
		[HideInInspector]
		public Action m_ActionAfterAnim;
		
		private float m_StartTime;
		private float m_ScreenHeight;

		private UnityEngine.UI.RawImage m_BGImg;
		// Use this for initialization
		void Awake()
		{
			m_BGRectTrans=m_BGPanel.GetComponent<RectTransform>();
			// The panel needs a RawImage as well as a RectTransform, since SetBGImg writes its
			// texture.
			m_BGImg=m_BGPanel.GetComponent<UnityEngine.UI.RawImage>();
		}
		void Start()
		{
			m_ScreenHeight=720f;
			m_BGRectTrans.localPosition=new Vector3(0f, m_ScreenHeight, 0f);
		}

		// Update is called once per frame
		void Update()
		{
			
		}

		public void SetBGImg(Texture tex)
		{
			m_BGImg.texture=tex;
		}
		public void ShowBG()
		{
			m_BGRectTrans.localPosition=new Vector3(0f, 0f, 0f);
		}
		
		public void HideBG()
		{
			m_BGRectTrans.localPosition=new Vector3(0f, m_ScreenHeight, 0f);
		}
		
		
		
		IEnumerator FadeinCoroutine()
		{
			m_StartTime=Time.time;
			
			float ratio=0f;
			float curvevalue=0f;
			
			while(Time.time<m_StartTime+m_AnimTime)
			{
				ratio=(Time.time-m_StartTime)/m_AnimTime;
				curvevalue=m_MovingCurve.Evaluate(ratio);

				// With the curve running from 0 to 1, the fade-in places the panel at (1-c)*720,
				// moving from 720 at c=0 down to 0 at c=1; the fade-out uses c*720, so the same
				// curve moves it back up.
				curvevalue=1f-curvevalue;
				
				curvevalue*=m_ScreenHeight;
				
				m_BGRectTrans.localPosition=new Vector3(0f, curvevalue, 0f);
				yield return 0;
			}
			ratio=1f;
			m_BGRectTrans.localPosition=new Vector3(0f, 0f, 0f);
			if(m_ActionAfterAnim!=null)
			{
				m_ActionAfterAnim();
				m_ActionAfterAnim=null;
			}
		}
		IEnumerator FadeoutCoroutine()
		{
			m_StartTime=Time.time;
			
			float ratio=0f;
			float curvevalue=0f;
			
			while(Time.time<m_StartTime+m_AnimTime)
			{
				ratio=(Time.time-m_StartTime)/m_AnimTime;
				curvevalue=m_MovingCurve.Evaluate(ratio);

				curvevalue*=m_ScreenHeight;
				
				m_BGRectTrans.localPosition=new Vector3(0f, curvevalue, 0f);
				yield return 0;
			}
			ratio=1f;
			m_BGRectTrans.localPosition=new Vector3(0f, m_ScreenHeight, 0f);
			if(m_ActionAfterAnim!=null)
			{
				m_ActionAfterAnim();
				m_ActionAfterAnim=null;
			}
		}
		
		public void StartFadeIn()
		{
			StartCoroutine(FadeinCoroutine());
		}
		
		public void StartFadeOut()
		{
			StartCoroutine(FadeoutCoroutine());
		}
}
}
