/*
 * Builds a vertical column of topic buttons from button infos and fades them in or out one after
 * another, each starting m_ButtonFadeOffsetTime after the one before. The DescBGScript on the
 * parent object supplies the follow-up action: when either fade ends, its m_ActionAfterAnim is run
 * and cleared, and the fade-out also releases the buttons. m_SubButtons and m_SubButtonScript are
 * kept in step, so one index names the same button in both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace DescTemp1
{
	public class TestDescButtonInfo
	{
		public int 		m_ButtonID;
		public string 	m_ButtonText;

		public TestDescButtonInfo(int id, string text)
		{
			m_ButtonID=id;
			m_ButtonText=text;
		}
	}
	public class DescSidePanelScript : MonoBehaviour
	{
		public AnimationCurve m_FadeCurve;

		public GameObject 		m_DescButtonPrefab;
		public GameObject 		m_ButtonPanelObj;
		public GameObject 		m_DescCanvasObj;

		public float 		m_FadeTime;
		public float 		m_ButtonFadeOffsetTime;


		private float m_StartTime;
		private float m_EndTime;
		private DescBGScript m_DescBGScript;
		List<GameObject> m_SubButtons=new List<GameObject>();
		List<DescButtonClass> m_SubButtonScript=new List<DescButtonClass>();

		void Awake()
		{
			m_DescBGScript=transform.parent.gameObject.GetComponent<DescBGScript>();
		}
		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}


		IEnumerator FadeInCoroutine()
		{
			m_StartTime=Time.time;
			// The fade lasts until the last button finishes: with a fade time of 0.5, an offset of
			// 0.1 and 4 buttons, it ends 0.8 seconds after the start.
			m_EndTime=m_StartTime+m_FadeTime+(System.Convert.ToSingle(m_SubButtons.Count-1))*m_ButtonFadeOffsetTime;
			float tvalue=0f;
			float ratio=0f;
			while(Time.time<m_EndTime)
			{
				tvalue=Time.time-m_StartTime;
				for(int i=0;i<m_SubButtons.Count;i++)
				{
					// tvalue drops by the offset for each later button, so at 0.3 seconds buttons
					// 0 to 3 get ratios 0.6, 0.4, 0.2 and 0, and buttons whose turn hasn't come
					// are clamped to 0.
					ratio=tvalue/m_FadeTime;
					ratio=ratio<0f ? 0f : ratio>1f ? 1f : ratio;
					m_SubButtonScript[i].SetAlpha(m_FadeCurve.Evaluate(ratio));
					tvalue-=m_ButtonFadeOffsetTime;
				}
				yield return 0;
			}
			// The loop can stop short of the curve's end, so every button is set to the curve's
			// final value.
			for(int i=0;i<m_SubButtons.Count;i++)
			{
				m_SubButtonScript[i].SetAlpha(m_FadeCurve.Evaluate(1f));
			}
			if(m_DescBGScript.m_ActionAfterAnim!=null)
			{
				m_DescBGScript.m_ActionAfterAnim();
				m_DescBGScript.m_ActionAfterAnim=null;
			}
		}

		IEnumerator FadeOutCoroutine()
		{
			m_StartTime=Time.time;
			m_EndTime=m_StartTime+m_FadeTime+(System.Convert.ToSingle(m_SubButtons.Count-1))*m_ButtonFadeOffsetTime;
			float tvalue=0f;
			float ratio=0f;
			while(Time.time<m_EndTime)
			{
				tvalue=Time.time-m_StartTime;
				for(int i=0;i<m_SubButtons.Count;i++)
				{
					ratio=tvalue/m_FadeTime;
					ratio=ratio<0f ? 0f : ratio>1f ? 1f : ratio;
					m_SubButtonScript[i].SetAlpha(1f-m_FadeCurve.Evaluate(ratio));

					tvalue-=m_ButtonFadeOffsetTime;
				}
				yield return 0;
			}
			ReleaseButtons();
			if(m_DescBGScript.m_ActionAfterAnim!=null)
			{
				m_DescBGScript.m_ActionAfterAnim();
				m_DescBGScript.m_ActionAfterAnim=null;
			}
		}
		public void StartFadeIn()
		{
			StartCoroutine(FadeInCoroutine());
		}
		public void StartFadeOut()
		{
			StartCoroutine(FadeOutCoroutine());
		}

		public void ReleaseButtons()
		{
			m_SubButtonScript.Clear();
			for(int i=0;i<m_SubButtons.Count;i++)
			{
				Destroy(m_SubButtons[i]);
			}
			m_SubButtons.Clear();
		}
		public void CreateButtons(List<TestDescButtonInfo> buttoninfos)
		{
			ReleaseButtons();
			int buttonH=80;		// one button height
			int i=0;
			int totalH=buttoninfos.Count*buttonH;
			// The panel height follows the count: 3 buttons give a totalH of 240, so the panel
			// spans -120 to 120 vertically and -115 to 115 horizontally around its anchors.
			m_ButtonPanelObj.GetComponent<RectTransform>().offsetMin=new Vector2(-115f, -totalH/2);
			m_ButtonPanelObj.GetComponent<RectTransform>().offsetMax=new Vector2(+115f, +totalH/2);
			// The first button's centre sits half a button below the top, 120 - 40 = 80 for 3
			// buttons, and the next ones follow at 0 and -80.
			float posy=totalH/2-buttonH/2;
			DescButtonClass newTempButtonClass;
			foreach(TestDescButtonInfo info in buttoninfos)
			{
				m_SubButtons.Add(Instantiate(m_DescButtonPrefab));
				m_SubButtons[i].GetComponent<RectTransform>().SetParent(m_ButtonPanelObj.transform, false);
				m_SubButtons[i].GetComponent<RectTransform>().anchoredPosition=new Vector2(0f, posy);

				newTempButtonClass=m_SubButtons[i].GetComponent<DescButtonClass>();
				newTempButtonClass.Init(info.m_ButtonText, info.m_ButtonID, m_DescCanvasObj);

				i++;
				posy-=buttonH;

				newTempButtonClass.SetAlpha(0.0f);
				m_SubButtonScript.Add(newTempButtonClass);
			}
			// The child named ButtonMask must hold a ScrollRect; its vertical position is set to
			// 0, the bottom.
			transform.FindChild("ButtonMask").GetComponent<ScrollRect>().verticalNormalizedPosition=0.0f;
		}

		public void ShowAllButton()
		{
			for(int i=0;i<m_SubButtons.Count;i++)
			{
				m_SubButtonScript[i].SetAlpha(1.0f);
			}
		}
	}
}
