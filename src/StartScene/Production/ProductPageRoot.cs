/*
 * Container page for the product screens, with its own PageStackManager. Showing it clears that
 * stack and pushes page 0. The animated fade-in slides it down from m_ScreenHeight to y 0 and then
 * sends page 0 an intent with action 1, which starts ProductPage0's loading chain. Fading out
 * slides it back up and deactivates it. CloseProductPage hands control back to the stack on the
 * hierarchy root.
 */
using UnityEngine;
using System.Collections;
using StartScene.Menger;

namespace StartScene.Production
{

	public class ProductPageRoot : PageBaseClass
	{
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.4f;
		/// <summary>
		/// Slide distance in local units; it is also the y position the page holds when it is
		/// hidden.
		/// </summary>
		private float m_ScreenHeight = 722f;
		private float m_PosX;
		private PageStackManager m_ParentPageManager;
		private PageStackManager m_CurrentPageManager;

		public override int GetPageID(){
			return 12;
		}

		public override void OnInFocus ()
		{
		}

		public override void OnLostFocus ()
		{
		}

		public override void ShowPage(){
			GetComponent<PageStackManager> ().ClearAllPage();
			GetComponent<PageStackManager> ().PushPage (0, 1);
			gameObject.SetActive (true);
			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void ClosePage(){
			GetComponent<PageStackManager> ().ClearAllPage();
			gameObject.SetActive (false);
			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void StartFadeIn(System.Action endAction){
			gameObject.SetActive (true);
			StartCoroutine (FadeInCoroutine (endAction));
			m_ShowState = SHOW_STATE_SHOW;
		}	

		public override void StartFadeOut(System.Action endAction){
			StartCoroutine (FadeOutCoroutine (endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}

		void Awake(){
			// Uses the manager on the hierarchy root rather than the direct parent, so
			// CloseProductPage acts on the top-level stack.
			m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager> ();
			m_CurrentPageManager = GetComponent<PageStackManager> ();
		}

		// Use this for initialization
		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}

		#region send_to
		/// <summary>
		/// ProductPage1.OnCloseButton passes this method to the download manager's OnClosing
		/// coroutine.
		/// </summary>
		public void CloseProductPage(){
			// Leaves the product screens by replacing this page with the main menu in the root stack.
			m_ParentPageManager.ReplacePage (PAGE_INDEX.MAIN_START_SCENE_BUTTON, 1);
		}
		#endregion

		#region process
		IEnumerator FadeInCoroutine(System.Action afteraction){


			Debug.Log ("Begin Transit");
			// The stack is reset and page 0 pushed before the slide starts, so the child page is
			// already in place while the container moves in.
			m_CurrentPageManager.ClearAllPage ();
			m_CurrentPageManager.PushPage (0, 1);


			RectTransform recttran = GetComponent<RectTransform> ();

			float startTime = Time.time;
			float ratio = 0;
			float curvevalue = 0;

			recttran.localPosition = new Vector3 (m_PosX, m_ScreenHeight, 0);
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				// y = (1 - curve) * m_ScreenHeight: with the curve at 0.25 the page sits at 541.5,
				// and it reaches 0 when the curve reaches 1.
				curvevalue = 1.0f - curvevalue;
				curvevalue *= m_ScreenHeight;
				recttran.localPosition = new Vector3 (m_PosX, curvevalue, 0);
				yield return null;
			}

			ratio = 1;
			recttran.localPosition = new Vector3 (m_PosX, 0, 0);
			if (afteraction != null) {
				afteraction ();
			}

			ProductPageIntent intent = new ProductPageIntent ();
			intent.m_ActionID = 1;
			// Sent only after the slide and the callback, so ProductPage0's loading chain starts
			// once the page is in place.
			m_CurrentPageManager.SetIntent (0, intent);

		}

		IEnumerator FadeOutCoroutine(System.Action afteraction){

			RectTransform recttran = GetComponent<RectTransform> ();

			float startTime = Time.time;
			float ratio = 0;
			float curvevalue = 0;

			recttran.localPosition = new Vector3 (m_PosX, 0, 0);
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				curvevalue *= m_ScreenHeight;
				recttran.localPosition = new Vector3 (m_PosX, curvevalue, 0);
				yield return 0;
			}

			ratio = 1;
			// Snaps to the hidden position because the last frame inside the loop may stop short
			// of it; the callback runs before the object is deactivated.
			recttran.localPosition = new Vector3 (m_PosX, m_ScreenHeight, 0);
			if (afteraction != null) {
				afteraction ();
			}

			gameObject.SetActive (false);
		}
		#endregion
	}
}
