/*
 * Slides a background panel down from above and a side panel in from the left, either at once with
 * ShowBG and HideBG or over m_AnimTime seconds shaped by m_MovingCurve. Topic names set through
 * SetTopicNames become button infos that are handed to the side panel script when the panels come
 * into view. Its buttons are released when the panels leave. The fade-in does not run
 * m_ActionAfterAnim itself: it starts the side panel's button fade, which runs and clears that
 * action afterward. The fade-out runs and clears the action once its own slide ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DescTemp1
{
	public class DescBGScript : MonoBehaviour
	{
		private RectTransform m_BGRectTrans;
		private RectTransform m_SideRectTrans;

		public AnimationCurve m_MovingCurve;
		public float m_AnimTime;


		public GameObject m_BGPanel;
		public GameObject m_SidePanel;
		private DescSidePanelScript m_SidePanelScript;

		[HideInInspector]
		public Action m_ActionAfterAnim;


		private float m_StartTime;
		private float m_ScreenHeight;
		private float m_SidePanelSize;
		private float m_SidePanelOffset;

		List<TestDescButtonInfo> m_TopicButtons=new List<TestDescButtonInfo>();
		// Use this for initialization
		void Awake()
		{
			m_BGRectTrans=m_BGPanel.GetComponent<RectTransform>();
			m_SideRectTrans=m_SidePanel.GetComponent<RectTransform>();
			m_SidePanelScript=m_SidePanel.GetComponent<DescSidePanelScript>();
		}
		// One button a topic, its ID the topic index.
		public void SetTopicNames(string[] names)
		{
			m_TopicButtons.Clear();
			for(int i=0;i<names.Length;i++)
			{
				m_TopicButtons.Add(new TestDescButtonInfo(i, names[i]));
			}
		}
		void Start()
		{
			m_ScreenHeight=720f;
			m_SidePanelSize=280f;
			// The side panel's scene x is read before the next line moves it, so every later
			// position is relative to the layout position; with an offset of 10, hidden is -270
			// and shown is 10.
			m_SidePanelOffset=m_SideRectTrans.localPosition.x;

			// Starts hidden, with the background 720 units up and the side panel one panel width
			// (280) left of its layout position.
			m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, m_ScreenHeight, 0f);
			m_SideRectTrans.localPosition=new Vector3(-m_SidePanelSize+m_SidePanelOffset, 0f, 0f);
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}


		public void ShowBG()
		{
			m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, 0f, 0f);
			m_SideRectTrans.localPosition=new Vector3(m_SidePanelOffset, 0f, 0f);

			m_SidePanelScript.CreateButtons(m_TopicButtons);
			m_SidePanelScript.ShowAllButton();
		}

		public void HideBG()
		{
			m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, m_ScreenHeight, 0f);
			m_SideRectTrans.localPosition=new Vector3(-m_SidePanelSize+m_SidePanelOffset, 0f, 0f);

			m_SidePanelScript.ReleaseButtons();
		}



		IEnumerator FadeinCoroutine()
		{
			m_StartTime=Time.time;

			float ratio=0f;
			float curvevalue=0f;
			float sideoffset=0f;

			while(Time.time<m_StartTime+m_AnimTime)
			{
				ratio=(Time.time-m_StartTime)/m_AnimTime;
				curvevalue=m_MovingCurve.Evaluate(ratio);

				// With the curve running from 0 to 1, c=0 gives -280 (hidden) and c=1 gives 0,
				// while the background y of (1-c)*720 falls from 720 to 0 at the same pace.
				sideoffset=m_SidePanelSize*(curvevalue-1f);

				curvevalue=1f-curvevalue;

				curvevalue*=m_ScreenHeight;

				m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, curvevalue, 0f);
				m_SideRectTrans.localPosition=new Vector3(sideoffset+m_SidePanelOffset, 0f, 0f);
				yield return 0;
			}
			// Final positions are set outright because the loop stops on the last frame before
			// m_AnimTime, where the curve has not reached its end value.
			ratio=1f;
			m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, 0f, 0f);
			m_SideRectTrans.localPosition=new Vector3(m_SidePanelOffset, 0f, 0f);
			m_SidePanelScript.CreateButtons(m_TopicButtons);
			m_SidePanelScript.StartFadeIn();
		}
		IEnumerator FadeoutCoroutine()
		{
			m_StartTime=Time.time;
			
			float ratio=0f;
			float curvevalue=0f;
			float sideoffset=0f;
			
			while(Time.time<m_StartTime+m_AnimTime)
			{
				ratio=(Time.time-m_StartTime)/m_AnimTime;
				curvevalue=m_MovingCurve.Evaluate(ratio);
				// Same curve, opposite direction: c=0 leaves both panels shown, and c=1 moves the
				// background to 720 and the side panel 280 units left.
				sideoffset=m_SidePanelSize*curvevalue;
				
				curvevalue*=m_ScreenHeight;

				m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, curvevalue, 0f);
				m_SideRectTrans.localPosition=new Vector3(-sideoffset+m_SidePanelOffset, 0f, 0f);
				yield return 0;
			}
			ratio=1f;
			m_BGRectTrans.localPosition=new Vector3(0.5f*m_SidePanelSize, m_ScreenHeight, 0f);
			m_SideRectTrans.localPosition=new Vector3(-m_SidePanelSize+m_SidePanelOffset, 0f, 0f);
			m_SidePanelScript.ReleaseButtons();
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
