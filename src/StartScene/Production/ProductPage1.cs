/*
 * Main product page. Each frame it copies the selected product node's state into a display widget,
 * forwards that widget's button clicks to the node and shows the node's text. Activation and
 * deletion run as coroutines that push a dialog page and then wait until SetIntent delivers the
 * dialog's result. That result goes into m_ActivatePageStat or m_DeleteProductStat, which are 0
 * when idle, 1 while waiting and 2 or 3 once answered. Download list changes and deletion go to
 * ProductDownloadManager, and closing lets it run OnClosing before ProductPageRoot leaves. Fades
 * match ProductPage0's, with an optional help page pushed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Vuforia;
using StartScene.Menger;
using WebServices;

namespace StartScene.Production
{

	public class ProductPage1 : PageBaseClass, IProductManagerInterf
	{
		private CanvasGroup m_CanvasGroup;
		public Button m_NodeURResumeButton;
		public ProductTreeManager m_ProductTreeManager;
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.5f;
		public Button m_CloseButton;
		public TextContainerClass m_ShowText;
		public ProductDisplayClass m_ProductDisplayClass;
		private PageStackManager m_ParentPageManager;
		private ProductPageRoot m_ParentClass;
		public ProductDownloadManager m_ProductDownloadManager;
		/// <summary>
		/// Node whose state and text are shown; OnChangeProduct sets it and it may be null, in
		/// which case the display gets state -1 and the text is cleared.
		/// </summary>
		private ProductNodeLogicClass m_CurrentProductNode;
		/// <summary>
		/// The node's GetText fills this list; entries 1 and 2 are read, so it must hold at least
		/// three after each call.
		/// </summary>
		private List<string> m_ProductText = new List<string>();
		private RawImage m_BGPanalImg;
		public Texture2D m_BGSourceImg;
		public Material m_CropMaterial;
		private int m_ActivatePageStat = 0;
		private int m_DeleteProductStat = 0;
		/// <summary>
		/// Guards against repeat clicks until the state set on the tree manager has been reset one
		/// frame later.
		/// </summary>
		private bool m_IsUpperRightButtonClickEnable = true;

		public override int GetPageID(){
			return 1;
		}

		public override void OnInFocus ()
		{
			UnFreezeUI ();
		}

		public override void OnLostFocus ()
		{
			FreezeUI ();
		}

		public override void ShowPage(){
			gameObject.SetActive (true);
			ResetVars ();
			GetComponent<CanvasGroup> ().interactable = true;

			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void ClosePage(){
			GetComponent<CanvasGroup> ().interactable = false;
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

		public override void SetIntent(System.Object obj){

			ProductPageIntent intent = obj as ProductPageIntent;
			if (intent != null) {
				if (intent.m_ActionID == 3 || intent.m_ActionID == 2) {
					// 2 and 3 are stored unchanged as the activation result; ActivateProduct waits
					// for exactly these values.
					OnActivatePageReturn (intent.m_ActionID);
				} else if (intent.m_ActionID == (int)eProductPageResult.delete || intent.m_ActionID == (int)eProductPageResult.cancel) {
					OnDeleteConfirmPageReturn (intent.m_ActionID);
				}
			}

		} 

		void Awake(){
			m_CanvasGroup = GetComponent<CanvasGroup> ();
			m_ParentPageManager = transform.parent.gameObject.GetComponent <PageStackManager>();
			m_ParentClass = transform.parent.gameObject.GetComponent<ProductPageRoot> ();
			m_BGPanalImg = GetComponent<RawImage> ();
		}

		void Start ()
		{

			Vector4 scalevec = Vector4.zero;
			scalevec.w = 0f; scalevec.z = 0f; scalevec.y = 1.0f; scalevec.x = 1.0f;
			float screenaspect = System.Convert.ToSingle (Screen.width) / System.Convert.ToSingle (Screen.height);
			if (m_BGSourceImg != null) {
				float imgaspect = System.Convert.ToSingle (m_BGSourceImg.width) / System.Convert.ToSingle (m_BGSourceImg.height);
				if (imgaspect > screenaspect) {
					scalevec.x = (screenaspect / imgaspect);
				}
				else {
					scalevec.y = (imgaspect / screenaspect);
				}
				// Same aspect-ratio crop factors that ProductPage0 computes for its background.
				m_CropMaterial.SetVector ("_UVScale", scalevec);

				m_BGPanalImg.material = m_CropMaterial;
				m_BGPanalImg.texture = m_BGSourceImg;
			}

			// Clearing first leaves OnCloseButton as the only listener on the button.
			m_CloseButton.onClick.RemoveAllListeners ();
			m_CloseButton.onClick.AddListener (OnCloseButton);

			if (m_ProductDisplayClass != null) {
				m_ProductDisplayClass.RegistButtonClickAction (DownOrUpdateButtonCallBack);
			}

			m_IsUpperRightButtonClickEnable = true;
			m_NodeURResumeButton.onClick.RemoveAllListeners ();
			m_NodeURResumeButton.onClick.AddListener (OnUpperRightResumeButtonClick);
		}

		// Update is called once per frame
		void Update ()
		{
			// Runs every frame. Updating and PendingUpdate both map to display state 4,
			// Downloading and PendingDownload to 3, with the second argument true only for the
			// pending ones. Progress is pushed only while actually downloading or updating.
			// NotDownload and NotPurchase share state 0, and any unlisted state gives -1.
			if (m_CurrentProductNode != null) {
				if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.Updating) {
					m_ProductDisplayClass.SetState (4, false);
					m_ProductDisplayClass.SetProgress (m_CurrentProductNode.DownloadProgress);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.Downloading) {
					m_ProductDisplayClass.SetState (3, false);
					m_ProductDisplayClass.SetProgress (m_CurrentProductNode.DownloadProgress);
                }
                else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.PendingDownload) {
                    m_ProductDisplayClass.SetState (3, true);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.PendingUpdate) {
					m_ProductDisplayClass.SetState (4, true);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.NotDownload) {
					m_ProductDisplayClass.SetState (0, false);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.NotPurchase) {
					m_ProductDisplayClass.SetState (0, false);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.HasUpdate) {
					m_ProductDisplayClass.SetState (1, false);
				} else if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.Ready) {
					m_ProductDisplayClass.SetState (2, false);
				} else {
					m_ProductDisplayClass.SetState (-1, false);
				}
			} else {
				m_ProductDisplayClass.SetState (-1, false);
			}
		}

		void ResetVars(){

		}

		void DownOrUpdateButtonCallBack(int clickParam){
			if (m_CurrentProductNode != null) {
				// The click parameter is passed through unchanged; with no node selected the click
				// is dropped.
				m_CurrentProductNode.OnButtonClick (clickParam);
			}
		}

		void OnUpperRightResumeButtonClick(){
			if (!m_IsUpperRightButtonClickEnable) {
				return;
			}
			m_IsUpperRightButtonClickEnable = false;
			// The tree manager holds state 1 for one frame, then LateResumeUpperButtonStat sets it
			// back to 0.
			m_ProductTreeManager.SetNodeUpperRightButtonStat (1);
			StartCoroutine (LateResumeUpperButtonStat ());
		}

		IEnumerator LateResumeUpperButtonStat(){
			yield return null;
			m_ProductTreeManager.SetNodeUpperRightButtonStat (0);
			m_IsUpperRightButtonClickEnable = true;
		}

		void FreezeUI(){

			if (m_CanvasGroup == null) {
				m_CanvasGroup = GetComponent<CanvasGroup> ();
			}

			m_CanvasGroup.interactable = false;
		}

		void UnFreezeUI(){

			if (m_CanvasGroup == null) {
				m_CanvasGroup = GetComponent<CanvasGroup> ();
			}

			m_CanvasGroup.interactable = true;
		}

		void OnCloseButton(){
			FreezeUI ();
			// Input stays frozen while the download manager's OnClosing coroutine runs; the root's
			// CloseProductPage is handed to it as its argument.
			StartCoroutine(m_ProductDownloadManager.OnClosing (m_ParentClass.CloseProductPage));
		}

		IEnumerator FadeInCoroutine(System.Action afterAction){

			m_CanvasGroup.interactable = false;
			ResetVars ();

			float startTime = Time.time;
			float ratio = 0;
			float curvevalue = 0;

			m_CanvasGroup.alpha = 0f; 
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				m_CanvasGroup.alpha = curvevalue;
				yield return 0;
			}

			ratio = 1;
			m_CanvasGroup.alpha = 1.0f;
			m_CanvasGroup.interactable = true;
			if (afterAction != null) {
				afterAction ();
			}

			// Runs after the page is fully visible and the callback has run; a help state of 1
			// pushes page 4 onto the parent stack.
			if (Singleton<Toolbox>.Instance.GetProductHelpState() == 1) {
				m_ParentPageManager.PushPage (4, 1);
			}
		}

		IEnumerator FadeOutCoroutine(System.Action afterAction){

			float startTime = Time.time;
			m_CanvasGroup.interactable = false;
			float ratio = 0;
			float curvevalue = 0;
			m_CanvasGroup.alpha = 1.0f;
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				curvevalue = 1.0f - curvevalue;
				m_CanvasGroup.alpha = curvevalue;
				yield return 0;
			}

			m_CanvasGroup.alpha = 0f;

			if (afterAction != null) {
				afterAction ();
			}

			gameObject.SetActive (false);
		}

        //==================== 产品激活业务 ===========================
        bool IsActivatePageReturn(){
			// Only 2 or 3 count as answered; 0 and 1 keep the WaitUntil in ActivateProduct
			// waiting.
			if (m_ActivatePageStat == 2 
				|| m_ActivatePageStat == 3) {
				return true;
			}
			return false;
		}

        public void DownloadFailedNotice()
        {
            // Both calls fetch the WaitingPanelScript through Toolbox.RegisterComponent, first
            // showing the panel and then setting its intent with the same message.
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel("下载失败！");
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(2, "下载失败！", 2f, null);
        }

		public IEnumerator ActivateProduct(ProductNodeLogicClass node){

			m_ActivatePageStat = 1;

			ProductPageIntent intent = new ProductPageIntent ();
			intent.m_ActionID = 8;
			intent.m_ProductID = node.ProductID;
			// The intent carries action 8 (PRDTAC_ACTIVATE) and the node's product ID. Any push
			// result other than 1 counts as the dialog not opening: the state returns to 0 and
			// nothing waits.
			if (m_ParentPageManager.PushPage (2, 0, intent) != 1) {
				m_ActivatePageStat = 0;
				yield break;
			}

			// SetIntent, called with the dialog's result, ends this wait through
			// OnActivatePageReturn.
			yield return new WaitUntil (IsActivatePageReturn);

			// Only 2 (PRDTAC_ACTIVATE_SUCCESS) refreshes the node and starts a download; 3 just
			// returns to idle.
			if (m_ActivatePageStat == 2) {
				m_ProductDownloadManager.RefreshNodeStat(node);
				// Started as a separate coroutine, so this one finishes and resets the state
				// without waiting for the node to become clickable.
				StartCoroutine (WaitToStartDownloadSelf (node));
			}

			m_ActivatePageStat = 0;
		}

		IEnumerator WaitToStartDownloadSelf(ProductNodeLogicClass node){
			// Polls once per frame. The click is then sent with parameter 0 through
			// DownOrUpdateButtonCallBack, so it reaches whatever node is current when the loop
			// ends.
			while (!node.IsButtonInteractable) {
				yield return null;
			}
			DownOrUpdateButtonCallBack (0);
		}

        //==================== 删除产品业务 ===========================
        bool IsDeleteConfirmPageReturn(){
			if (m_DeleteProductStat == 2
				|| m_DeleteProductStat == 3) {
				return true;
			}
			return false;
		}

		public IEnumerator DeleteProductContent(ProductNodeLogicClass node){

			m_DeleteProductStat = 1;

			ProductPageIntent intent = new ProductPageIntent ();
			intent.m_ActionID = 16;
			intent.m_ProductID = node.ProductID;
            // Same pattern as ActivateProduct, with action 16 and the confirm-delete page; a push
            // result other than 1 aborts.
            if (m_ParentPageManager.PushPage ((int)eProductPageID.eConfirmDelete, 0, intent) != 1) {
				m_DeleteProductStat = 0;
				yield break;
			}

			yield return new WaitUntil (IsDeleteConfirmPageReturn);

			if (m_DeleteProductStat == 2) {
				// The deletion runs on the download manager's own coroutine runner, and this
				// coroutine waits for it before returning to idle.
				yield return m_ProductDownloadManager.StartCoroutine (m_ProductDownloadManager.DeleteContent (node));
			}

			m_DeleteProductStat = 0;
		}

        public void AddDownloadProduct(ProductNodeLogicClass node){
			m_ProductDownloadManager.AddToDownloadList (node);
		}

		public void CancelDownloadProduct(ProductNodeLogicClass node){
			m_ProductDownloadManager.CancleDownloadTask (node);
		}

		public MonoBehaviour GetParent(){ return this; }

		void OnActivatePageReturn(int result){
			m_ActivatePageStat = result;
		}

		void OnDeleteConfirmPageReturn(int result){
			// Stores the result less 10; only stored values of 2 or 3 end the wait in
			// DeleteProductContent, and only 2 leads to deletion.
			m_DeleteProductStat = result - 10;
		}

		public void OnChangeProduct(ProductNodeLogicClass node){
			m_CurrentProductNode = node;
			if (m_CurrentProductNode != null) {
				// GetText refills m_ProductText. The shown text is entry 1, plus entry 2 on a new
				// line when it is non-empty: "A" and "B" show as "A\nB", and "A" and "" show as
				// "A". Both state branches build the text the same way.
				m_CurrentProductNode.GetText (m_ProductText);
				if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.HasUpdate
					|| m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.Updating
					|| m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.PendingUpdate) {
					string showupdateinfo = m_ProductText[1];
					if (!string.IsNullOrEmpty (m_ProductText [2])) {
						showupdateinfo += "\n" + m_ProductText [2];
					}
					m_ShowText.SetText (showupdateinfo);
				} else {
					string showupdateinfo = m_ProductText[1];
					if (!string.IsNullOrEmpty (m_ProductText [2])) {
						showupdateinfo += "\n" + m_ProductText [2];
					}
					m_ShowText.SetText (showupdateinfo);
				}
			} else {
				m_ShowText.SetText (string.Empty);
			}
		}

		public void RefreshNodeText(){
			// Rebuilds the text exactly as OnChangeProduct does, for the node already selected,
			// without changing the selection.
			if (m_CurrentProductNode != null) {
				m_CurrentProductNode.GetText (m_ProductText);
				if (m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.HasUpdate
					|| m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.Updating
					|| m_CurrentProductNode.NodeStat == ProductNodeLogicClass.ProductNodeStat.PendingUpdate) {
					string showupdateinfo = m_ProductText[1];
					if (!string.IsNullOrEmpty (m_ProductText [2])) {
						showupdateinfo += "\n" + m_ProductText [2];
					}
					m_ShowText.SetText (showupdateinfo);
				} else {
					string showupdateinfo = m_ProductText[1];
					if (!string.IsNullOrEmpty (m_ProductText [2])) {
						showupdateinfo += "\n" + m_ProductText [2];
					}
					m_ShowText.SetText (showupdateinfo);
				}
			} else {
				m_ShowText.SetText (string.Empty);
			}
		}
		
	}

}
