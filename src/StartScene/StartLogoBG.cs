/*
 * Slides a full-screen background in from the left and back out by driving its RectTransform x
 * position along m_MovingCurve, and fits its texture to the screen aspect. Each slide ends by
 * calling m_ActionAfterAnim once and clearing it, so a caller sets the callback before every
 * StartFadeIn or StartFadeOut. BlockButtons toggles input on the CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace StartScene
{
	public class StartLogoBG : MonoBehaviour
	{

		private CanvasGroup m_CanvasGroup;
		private RawImage m_BGPanalImg;

		public Texture2D m_BGSourceImg;
		public Material m_CropMaterial;

		public AnimationCurve m_MovingCurve;
		public float m_AnimTime;

		[HideInInspector]
		public System.Action m_ActionAfterAnim;

		private RectTransform m_BGRectTrans;

		private float m_StartTime;

		/// <summary>
		/// Screen width in a canvas 720 units high, used as the slide distance. Example: 1920x1080
		/// gives ceil(1920 * 720 / 1080) = 1280.
		/// </summary>
		private float m_ScreenWidth;

		private void Awake()
		{
			m_BGRectTrans = GetComponent<RectTransform>();
			m_BGPanalImg = GetComponent<RawImage>();

			m_ScreenWidth = Convert.ToSingle(Screen.width) * 720.0f;
			m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
		}

		// Use this for initialization
		void Start () {
		
			// cal the sprite trans & crop parameters
			Vector4 cropUV = Vector4.zero;
			cropUV.w = 0.0f;
			cropUV.z = 0.0f;
			cropUV.y = 1.0f;
			cropUV.x = 1.0f;
			float screen_ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
			{

				if(m_BGSourceImg != null)
				{
					float tex_ratio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);
					if(tex_ratio > screen_ratio)
					{
						cropUV.x = screen_ratio / tex_ratio;
					}
					else
					{
						cropUV.y = tex_ratio / screen_ratio;
					}

					m_CropMaterial.SetVector("_UVScale", cropUV);
					m_BGPanalImg.material = m_CropMaterial;



					m_BGPanalImg.texture = m_BGSourceImg;
				}


			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}


		public void ShowBG()
		{
			m_BGRectTrans.localPosition = new Vector3(0, 0, 0);
		}

		public void HideBG()
		{
			// Parks the panel one full screen width to the left.
			m_BGRectTrans.localPosition = new Vector3(-m_ScreenWidth, 0, 0);
		}

		public void BlockButtons(bool bBlock)
		{
			// Fetched on first use, since Awake does not cache the CanvasGroup.
			if(m_CanvasGroup == null)
			{
				m_CanvasGroup = GetComponent<CanvasGroup>();
			}
				
			if(bBlock == true)
			{
				m_CanvasGroup.interactable = false;
			}
			else
			{
				m_CanvasGroup.interactable = true;
			}
		}

		private IEnumerator FadeinCoroutine()
		{
			m_StartTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			while(Time.time < m_StartTime + m_AnimTime)
			{
				ratio = (Time.time - m_StartTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				// With a curve rising from 0 to 1, x goes from -m_ScreenWidth to 0, sliding the
				// panel in from the left. Example: width 1280 and a curve value of 0.25 give x =
				// -(0.75 * 1280) = -960.
				curvevalue = 1-curvevalue;
				curvevalue *= m_ScreenWidth; // 横向坐标
				m_BGRectTrans.localPosition = new Vector3(-curvevalue, 0.0f, 0.0f);

				yield return 0;
			}

			ratio = 1.0f;
			m_BGRectTrans.localPosition = new Vector3(0, 0, 0);

			if(m_ActionAfterAnim != null)
			{
				m_ActionAfterAnim();
				// Cleared after use so a later slide does not call the same action again.
				m_ActionAfterAnim = null;
			}
		}


		private IEnumerator FadeoutCoroutine()
		{
			m_StartTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			while(Time.time < m_StartTime + m_AnimTime)
			{
				ratio = (Time.time - m_StartTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				// 不用反转，移动方向是由左到右
				curvevalue *= m_ScreenWidth; // 横向坐标
				// x goes from 0 toward -m_ScreenWidth as the curve rises, and is set exactly to
				// -m_ScreenWidth after the loop.
				m_BGRectTrans.localPosition = new Vector3(-curvevalue, 0.0f, 0.0f);

				yield return 0;
			}
				
			ratio = 1.0f;
			m_BGRectTrans.localPosition = new Vector3(-m_ScreenWidth, 0, 0);

			if(m_ActionAfterAnim != null)
			{
				m_ActionAfterAnim();
				m_ActionAfterAnim = null;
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
