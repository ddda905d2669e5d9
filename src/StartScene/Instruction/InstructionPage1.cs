/*
 * First instruction page inside a page stack. A left swipe while it has focus replaces it with
 * page 2, tapping a pattern image pushes the pattern page with that id, the close button asks
 * InstructionPageRoot to close the instructions, and another button opens m_URLStr. Start fits the
 * background to the screen aspect and places the close button by interpolating between two
 * positions by aspect ratio. Fades change CanvasGroup alpha along m_MovingCurve over m_AnimTime,
 * and input stays disabled until the fade-in ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

namespace StartScene.Instruction
{
	public class InstructionPage1 : PageBaseClass {

		public Button m_CloseButton;
		public Button m_URLButton;
		public string m_URLStr;

		/// <summary>
		/// x,y is the close button position on a 4:3 screen and z,w the position on 16:9;
		/// CaculateCloseButtonPos blends between them.
		/// </summary>
		public Vector4 m_CloseButtonPosGroup; // p1 & p2, l1 & l2.

		private InstructionPageRoot m_ParentClass;
		private PageStackManager m_ParentPageStack;

		public Texture2D m_BGSourceImg;
		public Material m_CropMaterial;
		private RawImage m_BGPanalImg;

		private CanvasGroup m_CanvasGroup;
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.4f;
		private float m_PosY;



		/// <summary>
		/// Reference height; Start replaces m_ScreenWidth with the screen's long side scaled to
		/// this height.
		/// </summary>
		private float m_ScreenHeight = 722.0f;
		private float m_ScreenWidth = 1284.0f;

		public override int GetPageID() {
			return (int)InstructionPageID.InstructionPageIDElement1;
		}

		public override void OnInFocus() {

			GetComponent<CanvasGroup>().interactable = true;
		}

		public override void OnLostFocus() {
			GetComponent<CanvasGroup>().interactable = false;
		}

		public override void ShowPage() {
			gameObject.SetActive(true);
			GetComponent<CanvasGroup>().interactable = true;
			GetComponent<RectTransform>().localPosition = new Vector3(0.0f, m_PosY, 0.0f);
			m_ShowState = SHOW_STATE_SHOW;
		}
		public override void ClosePage() 
		{
			// if initially hidden, then just hide
			gameObject.SetActive(false);
			GetComponent<CanvasGroup>().interactable = false;
			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void StartFadeIn(Action endAction)
		{
			gameObject.SetActive(true);
			StartCoroutine(FadeInCoroutine(endAction));
			m_ShowState = SHOW_STATE_SHOW;
		}
		public override void StartFadeOut(Action endAction)
		{
			StartCoroutine(FadeOutCoroutine(endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}

		void Awake()
		{
			m_CanvasGroup = GetComponent<CanvasGroup>();
			m_ParentClass = transform.parent.gameObject.GetComponent<InstructionPageRoot>();
			// Both components are read from the same parent object, so it must carry both
			// InstructionPageRoot and PageStackManager.
			m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
		}

		void Start () {

			// cal screen width
			if(Screen.width < Screen.height)
			{
				m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
				m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
			}
			else
			{
				m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
				m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
			}


			// 绑定
			m_CloseButton.onClick.RemoveAllListeners();
			m_CloseButton.onClick.AddListener(OnCloseButton);

			m_URLButton.onClick.RemoveAllListeners();
			m_URLButton.onClick.AddListener(OnURLButton);

			// background
			m_BGPanalImg = GetComponent<RawImage>();

			// cal the sprite trans & crop parameters
			Vector4 cropUV = Vector4.zero;
			cropUV.w = 0.0f;
			cropUV.z = 0.0f;
			cropUV.y = 1.0f;
			cropUV.x = 1.0f;
			float screen_ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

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


			CaculateCloseButtonPos();
		}

		void Update () {
			// A left swipe goes on to page 2, as on the later pages; only while this page has focus.
			if (m_CanvasGroup.interactable && Toolbox.RegisterComponent<TouchManager>().GetMoveDirection() == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDLeft)
			{
				OnNextPageButtonClick();
			}
		}

		private void OnCloseButton()
		{
			m_ParentClass.CloseInstuctionPage();
		}


		private void OnURLButton()
		{
			Application.OpenURL(m_URLStr);
		}


		public void OnSubImgClick(int id)
		{

			// The tapped pattern id travels to the pushed pattern page inside the intent.
			InstructionPageIntent pageinfo = new InstructionPageIntent();
			pageinfo.m_PatternID = id;


			// push page
			m_ParentPageStack.PushPage((int)InstructionPageID.InstructionPageIDPattern, 0, pageinfo);

		}

		private void OnNextPageButtonClick()
		{
			InstructionPageIntent pageinfo = new InstructionPageIntent();
			// Fade-in direction 1 rides in the intent; the second argument is 1 here but 0 for the
			// pattern push in OnSubImgClick.
			pageinfo.m_FadeInDirection = 1;

			// push page
			m_ParentPageStack.ReplacePage((int)InstructionPageID.InstructionPageIDElement2, 1, pageinfo);
		}


		private void CaculateCloseButtonPos()
		{
			float screen_ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

			// Maps 4:3 to 0 and 16:9 to 1, and Mathf.Lerp clamps anything outside that range.
			// Example: a 3:2 screen (1.5) gives (1.5 - 1.3333) / 0.4444 = 0.375, so the button
			// sits 37.5% of the way from x,y to z,w.
			float ratio = ( screen_ratio - 1.3333334f ) / ( 1.7777778f - 1.3333334f );

			float x_value	= Mathf.Lerp(m_CloseButtonPosGroup.x, m_CloseButtonPosGroup.z, ratio);
			float y_value	= Mathf.Lerp(m_CloseButtonPosGroup.y, m_CloseButtonPosGroup.w, ratio);

			m_CloseButton.GetComponent<RectTransform>().localPosition = new Vector3(x_value, y_value, 0.0f);
		}

		private IEnumerator FadeInCoroutine(Action afterAction)
		{
			m_CanvasGroup.interactable = false;
			m_CanvasGroup.alpha = 0.0f;

			float startTime = Time.time;
			float ratio = 0.0f;
			float curvevalue = 0.0f;

			// A zero m_AnimTime skips the loop, so alpha and input jump straight to their end
			// values.
			while(Time.time < startTime + m_AnimTime)
			{
				ratio = (Time.time - startTime) / m_AnimTime;

				curvevalue = m_MovingCurve.Evaluate(ratio);

				m_CanvasGroup.alpha = curvevalue;

				yield return 0;
			}

			ratio = 1.0f;
			m_CanvasGroup.interactable = true;
			m_CanvasGroup.alpha = 1.0f;


			if(afterAction != null)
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

			while(Time.time < startTime + m_AnimTime)
			{
				ratio = (Time.time - startTime) / m_AnimTime;

				// Runs the curve backwards in time instead of subtracting it from 1, so alpha
				// starts at curve(1) and ends near curve(0) before being forced to 0.
				curvevalue = m_MovingCurve.Evaluate(1.0f - ratio);

				m_CanvasGroup.alpha = curvevalue;

				yield return 0;
			}

			m_CanvasGroup.alpha = 0.0f;

			if(afterAction != null)
			{
				afterAction();
			}

			// Deactivation comes after the callback, so the callback still sees the page active.
			gameObject.SetActive(false);
		}
}

}
