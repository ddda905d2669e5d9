/*
 * Full-screen about page driven by a page stack: it shows or hides instantly, or fades its
 * CanvasGroup alpha along m_FadeOutCurve. Its close button pops the top page from the
 * PageStackManager on the root object. Start fits the background texture to the screen aspect
 * before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

namespace StartScene
{
	public class AboutPanel : PageBaseClass {

		private RawImage m_BGPanalImg;

		public Texture2D m_BGSourceImg;
		public Material m_CropMaterial;

		/// <summary>
		/// Shared by both fades: fade-in uses the curve value as alpha, fade-out uses one minus it,
		/// and m_FadeOutTime is the duration of each.
		/// </summary>
		public AnimationCurve m_FadeOutCurve;
		public float m_FadeOutTime = 1.0f;

		public Button m_CloseButton;

		private PageStackManager m_ParentPageManager;


		public override int GetPageID() 
		{
			return 14;
		}

		public override void OnInFocus()  {}
		public override void OnLostFocus() {}

		public override void ShowPage() 
		{
			gameObject.SetActive(true);
			GetComponent<CanvasGroup>().alpha=1.0f;
			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void ClosePage() 
		{
			// if initially hidden, then just hide
			GetComponent<CanvasGroup>().alpha=0.0f;
			gameObject.SetActive(false);
			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void StartFadeIn(Action endAction)
		{
			gameObject.SetActive(true);
			StartCoroutine(FadeInCoroutine(endAction));
			// The state flips to shown at once, before the fade finishes; StartFadeOut likewise
			// marks the page hidden at the start of its fade.
			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void StartFadeOut(Action endAction)
		{
			StartCoroutine(FadeOutCoroutine(endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}



		void Awake()
		{
			m_BGPanalImg = GetComponent<RawImage>();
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
					// Only the axis on which the texture is relatively longer gets a scale below
					// 1. Example: a 2048x1024 texture (2.0) on a 1920x1080 screen (1.78) gives x =
					// 1.78 / 2.0 ≈ 0.89 and y = 1.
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

			// Taken from the root of the hierarchy, so the PageStackManager must sit on the
			// topmost object.
			m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();

			m_CloseButton.onClick.RemoveAllListeners();
			m_CloseButton.onClick.AddListener(OnCloseButton);

		}
		
		// Update is called once per frame
		void Update () {
	
		}

		private void OnCloseButton()
		{
			m_ParentPageManager.PopPage();
		}


		private IEnumerator FadeInCoroutine(Action afteraction)
		{
			CanvasGroup cgroup = GetComponent<CanvasGroup>();
			cgroup.alpha = 0.0f;
			gameObject.SetActive(true);

			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;


			// With m_FadeOutTime at zero the loop is skipped and alpha jumps straight to 1.
			while(Time.time < startTime + m_FadeOutTime)
			{

				ratio = (Time.time - startTime) / m_FadeOutTime;

				curvevalue = m_FadeOutCurve.Evaluate(ratio);

				cgroup.alpha = curvevalue;

				yield return null;
			}



			cgroup.alpha = 1.0f;

			if(afteraction != null)
			{
				afteraction();
			}

		}

		private IEnumerator FadeOutCoroutine(Action afterAction)
		{
			CanvasGroup cgroup = GetComponent<CanvasGroup>();

			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			while(Time.time < startTime + m_FadeOutTime)
			{

				ratio = (Time.time - startTime) / m_FadeOutTime;

				curvevalue = m_FadeOutCurve.Evaluate(ratio);

				cgroup.alpha = (1.0f - curvevalue);

				yield return null;
			}

			cgroup.alpha = 0.0f;

			// The callback runs while the object is still active; deactivation follows it.
			if(afterAction != null)
			{
				afterAction();
			}


			gameObject.SetActive(false);
		}

	}
}
