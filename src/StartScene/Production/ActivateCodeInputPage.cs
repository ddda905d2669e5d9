/*
 * Lets the user enter an activation code for one product and sends it to the activation web
 * service. SetIntent takes the product ID from an activate intent. The activate button trims the
 * code, shows a waiting panel and starts WebCommu.ActivationClass.ProductActivate, whose callback
 * OnActivateResult maps the result to a message and, on success, stores the returned activation
 * info through Toolbox and saves it. Success pops the page with an activate-success intent for
 * that product, and cancel pops it with a none intent; the CanvasGroup fades alpha in and out and
 * is frozen while a request or message is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace StartScene.Production {
    public class ActivateCodeInputPage : PageBaseClass {

        private CanvasGroup m_CanvasGroup;

        public AnimationCurve m_MovingCurve;

        public float m_AnimTime = 0.5f;

        public Button m_ActivateButton;

        public Button m_CancelButton;

        public Button m_ActivateHelpButton;

        public InputField m_ActivateCodeInput;

        public MessageTable m_MsgTable;

        private PageStackManager m_ParentPageManager;

        /// <summary>
        /// -1 means no product; OnActivateButton does nothing until an activate intent sets it.
        /// </summary>
        private int m_ProductID = -1;

        /// <summary>
        /// Kept from the button press so the success path can fill in the code when the reply lacks
        /// it.
        /// </summary>
        private string m_ActCode = string.Empty;
        //------------------------
        // func
        //------------------------
        public override int GetPageID() {
            return PAGE_INDEX.ACTIVATE_CODE_INPUT;
        }

        public override void OnInFocus() {
            UnFreezeUI();
        }

        public override void OnLostFocus() {
            FreezeUI();
        }

        public override void ShowPage() {
            gameObject.SetActive(true);
            ResetVars();
            GetComponent<CanvasGroup>().interactable = true;
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void ClosePage() {

            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction) {
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void StartFadeOut(System.Action endAction) {

            StartCoroutine(FadeOutCoroutine(endAction));


            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void SetIntent(System.Object obj) {
            ProductPageIntent objIntent = obj as ProductPageIntent;

            // Reset on each intent, so an intent with another action or type clears any earlier
            // product.
            m_ProductID = -1;
            if (objIntent != null)
            {
                if(objIntent.m_ActionID == ProductPageIntent.PRDTAC_ACTIVATE)
                {
                    m_ProductID = objIntent.m_ProductID;
                }
            }
        }

        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Uses the parent's PageStackManager, not the root's as the start-menu pages do, so
            // pushes and pops act on that stack.
            m_ParentPageManager = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start() {

            m_ActivateButton.onClick.RemoveAllListeners();
            m_ActivateButton.onClick.AddListener(OnActivateButton);

            m_ActivateHelpButton.onClick.RemoveAllListeners();
            m_ActivateHelpButton.onClick.AddListener(OnActiveteHelpButton);

            m_CancelButton.onClick.RemoveAllListeners();
            m_CancelButton.onClick.AddListener(OnCancelButton);
        }

        void Update() {
        }

        void ResetVars()
        {
            m_ActivateCodeInput.text = string.Empty;
        }

        void FreezeUI()
        {
            // Fetched lazily in case focus changes arrive before Awake has cached the group.
            if(m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }

            m_CanvasGroup.interactable = false;
        }

        void UnFreezeUI()
        {
            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }

            m_CanvasGroup.interactable = true;
        }

        void OnActivateButton()
        {
            // Without a product, the press is ignored and no message is shown.
            if (m_ProductID < 0)
                return;

            m_ActCode = m_ActivateCodeInput.text.Trim();

            // An empty or whitespace-only code sends nothing: the panel is shown and then switched
            // to message 502, and the UI is not frozen.
            if(!string.IsNullOrEmpty(m_ActCode))
            {
                Toolbox.RegisterComponent <WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(0), 0.0f);
                // The UI stays frozen until OnActivateSuccess or OnActivateFailed unfreezes it.
                FreezeUI();

                // Passes the stored user phone number, this device's UUID, the product, the
                // trimmed code and the result callback, plus Toolbox's web helper and JSON
                // objects.
                StartCoroutine(WebCommu.ActivationClass.ProductActivate(Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber,
                    ActivateInfo.ActivateInfoManager.GetDeviceUUID(),
                    m_ProductID,
                    m_ActCode,
                    OnActivateResult,
                    Singleton<Toolbox>.Instance.m_WebCallHelper,
                    Singleton<Toolbox>.Instance.m_Json));
            }
            else
            {
                Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(0), 0.0f);
                RefreshWaitingPanel(2, 502, OnActivateFailed);
            }
        }

        void OnActiveteHelpButton()
        {
            m_ParentPageManager.PushPage(PAGE_INDEX.INSTRUCTIONS);
        }

        void OnCancelButton()
        {
            ProductPageIntent intent = new ProductPageIntent();
            intent.m_ActionID = ProductPageIntent.PRDTAC_NONE;

            m_ParentPageManager.PopPage(intent);
        }

        void OnActivateResult(int result, string Str)
        {
            // Known error codes are matched before the success test, so they are handled as
            // failures whatever their sign.
            if (result == WebCommu.ActivationClass.ERR_DEVICE_NOT_FOUND)
            {
                RefreshWaitingPanel(2, WebCommu.ActivationClass.ERR_DEVICE_NOT_FOUND, OnActivateFailed);
            }
            else if (result == WebCommu.ActivationClass.ERR_USER_NOT_FOUND)
            {
                RefreshWaitingPanel(2, 301, OnActivateFailed);
            }
            else if (result == WebCommu.ActivationClass.ERR_ACTIVATE_CODE_NOT_VAILD)
            {
                RefreshWaitingPanel(2, 503, OnActivateFailed);
            }
            else if (result == WebCommu.ActivationClass.ACTIVATE_ALREADY_ACTIVATE)
            {
                RefreshWaitingPanel(2, 504, OnActivateFailed);
            }
            else if (result > 0) //on success 
            {
                // Any other positive result counts as success; the success message is queued
                // before the reply is parsed and stored.
                RefreshWaitingPanel(2, 505, OnActivateSuccess);
                WebCommu.ProductActivateInfo info = null;

                try
                {
                    // If Str is not valid JSON, the catch builds the info locally; a null result
                    // also ends up there, because reading info.m_PID throws.
                    info = Newtonsoft.Json.JsonConvert.DeserializeObject<WebCommu.ProductActivateInfo>(Str);

                    // A negative m_PID is taken as an incomplete reply and refilled from the local
                    // product, phone number and code, with type and value 0.
                    if(info.m_PID < 0)
                    {
                        info.m_PID = m_ProductID;
                        info.m_PhoneNum = Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber;
                        info.m_Code = m_ActCode;
                        info.m_ActType = 0;
                        info.m_ActValue = 0;
                    }
                }
                catch
                {
                    info = new WebCommu.ProductActivateInfo();
                    info.m_PID = m_ProductID;
                    info.m_PhoneNum = Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber;
                    info.m_Code = m_ActCode;
                    info.m_ActType = 0;
                    info.m_ActValue = 0;
                }

                // The info is stored under this device's UUID first and then written out by
                // SaveActivateInfo.
                Singleton<Toolbox>.Instance.m_ActivateInfo.UpdateActivateInfo
                    (ActivateInfo.ActivateInfoManager.GetDeviceUUID(), info, Singleton<Toolbox>.Instance.m_Json);

                Singleton<Toolbox>.Instance.SaveActivateInfo();

            }
            else
            {
                // Zero, negative or unmatched codes fall back to message -1.
                RefreshWaitingPanel(2, -1, OnActivateFailed);
            }
        }

        /// <summary>
        /// OnActivateSuccess and OnActivateFailed are reached only through the action passed here
        /// to the waiting panel, together with the message text from m_MsgTable and 2.0f.
        /// </summary>
        void RefreshWaitingPanel(int panelstat, int msgID, UnityEngine.Events.UnityAction action)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(panelstat, m_MsgTable.GetMsg(msgID), 2.0f,action);
        }
     
        void OnActivateSuccess()
        {
            UnFreezeUI();

            ProductPageIntent intent = new ProductPageIntent();
            intent.m_ActionID = ProductPageIntent.PRDTAC_ACTIVATE_SUCCESS;
            intent.m_ProductID = m_ProductID;

            // The pop hands PRDTAC_ACTIVATE_SUCCESS and the product ID to the stack.
            m_ParentPageManager.PopPage(intent);
        }

        void OnActivateFailed()
        {
            // On failure the page stays open and the typed code is kept, so the user can retry.
            UnFreezeUI();
        }

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            m_CanvasGroup.interactable = false;

            // Clears any code left from an earlier visit.
            ResetVars();

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            m_CanvasGroup.alpha = 0.0f;

            // ratio goes from 0 toward 1 over m_AnimTime and alpha follows m_MovingCurve directly,
            // then is forced to 1 at the end; yield return 0 waits one frame, like yield return
            // null.
            while (Time.time < starttime + m_AnimTime)
            {
                ratio = (Time.time - starttime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);

                m_CanvasGroup.alpha = curvevalue;

                yield return 0;
            }

            ratio = 1.0f;
            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;

            if (afterAction != null)
                afterAction();
        }

        private IEnumerator FadeOutCoroutine(System.Action afterAction)
        {
            float starttime = Time.time;
            m_CanvasGroup.interactable = false;

            float ratio = 0.0f;
            float curvevalue = 0.0f;

            m_CanvasGroup.alpha = 1.0f;

            while (Time.time < starttime + m_AnimTime)
            {
                ratio = (Time.time - starttime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                // The same curve runs in reverse for the fade-out.
                curvevalue = 1.0f - curvevalue;
                m_CanvasGroup.alpha = curvevalue;

                yield return 0;
            }

            m_CanvasGroup.alpha = 0.0f;

            if (afterAction != null)
                afterAction();
            
            // Interactable stays false after the fade-out; ShowPage or FadeInCoroutine sets it
            // back.
            gameObject.SetActive(false);
        }
    }

}
