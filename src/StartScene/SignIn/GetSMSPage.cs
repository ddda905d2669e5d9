/*
 * Drives the phone-verification step of the sign-in flow: the user enters a phone number, requests
 * an SMS code through WebCommu.GetSMSCodeClass, and then enters the code to move on to the
 * change-password page. A send attempt is first validated locally, then shows a waiting panel and
 * freezes the page. The server callback then updates the panel, the cooldown timestamp and the
 * success flag. Update turns that timestamp into a per-frame countdown on the send button and
 * clears the success flag once it runs out, so Next only proceeds while a recent send succeeded.
 * The PageBaseClass callbacks show, hide, slide and freeze the page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace StartScene.SignIn
{
    public class GetSMSPage : PageBaseClass
    {
        public float m_AnimTime = 0.5f;
        public AnimationCurve m_MovingCurve;

        /// <summary>
        /// Design-space size of the canvas. Start overwrites m_ScreenWidth with the width that
        /// matches the device aspect ratio at this height, and the slide animations travel that
        /// distance.
        /// </summary>
        private float m_ScreenHeight = 722.0f;
        private float m_ScreenWidth = 1284.0f;

        private float m_PosY;
        private RectTransform m_RectTrans;
        private CanvasGroup m_CanvasGroup;

        public MessageTable m_MsgTable;

        public InputField m_PhoneNumInput;
        public InputField m_SMSCodeInput;
        public Button m_SendCodeButton;
        public Button m_NextButton;
        public Button m_BackButton;
        public Button m_CloseButton;
        public Text m_SMSSendNotify;
        public Text m_VerifyNotify;

        /// <summary>
        /// Index 0 is the idle send-button text and index 1 the countdown prefix, both looked up in
        /// m_MsgTable, so the array needs at least two entries.
        /// </summary>
        public int[] m_SMSBtnMsgID;

        /// <summary>
        /// Number the last send request was made for, taken from the trimmed input in
        /// CheckSendSMSCondition or from an intent; OnNextButtonClick requires the input to still
        /// match it.
        /// </summary>
        private string m_PhoneNumber = string.Empty;
        /// <summary>
        /// Time.time of the last successful send. Awake and every failed result set it to
        /// -m_CountDownMaxTime so the countdown is already over.
        /// </summary>
        private float m_LastSendCodeTime;
        public float m_CountDownMaxTime = 60.0f;

        /// <summary>
        /// True from a successful send until Update sees the countdown expire; OnNextButtonClick
        /// refuses to continue while it is false.
        /// </summary>
        private bool m_LastSendSuccess;

        private Text m_SendCodeBtnText;

        private PageStackManager m_ParentPageStack;

        #region inherited

        /// <summary>
        /// This page answers to id 1 in the sign-in root's nested stack, the same literal
        /// SigninPage passes to ReplacePage from its forgot-password button, and the value of
        /// SigninMessage.SIGNUP.
        /// </summary>
        public override int GetPageID()
        {
            return 1;
        }
        public override void OnInFocus()
        {
            UnFreezeUI();
        }
        public override void OnLostFocus()
        {
            FreezeUI();
        }
        public override void ShowPage()
        {
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            ResetVars();
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;

        }
        public override void StartFadeOut(System.Action endAction)
        {
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;

        }

        /// <summary>
        /// Any object that is not a SigninPageIntent, including null, clears the stored number.
        /// </summary>
        public override void SetIntent(object obj)
        {
            SigninPageIntent T_intent = obj as SigninPageIntent;
            if (T_intent != null)
            {
                m_PhoneNumber = T_intent.m_PhoneNumber;
            }
            else
            {
                m_PhoneNumber = string.Empty;
            }
            m_PhoneNumInput.text = m_PhoneNumber;
        }

        #endregion

        #region MonoBehaviour

        void Awake()
        {
            // Puts the last send a full countdown in the past, so Update finds negative seconds
            // left and shows the idle text as soon as Time.time is above zero.
            m_LastSendCodeTime = -m_CountDownMaxTime;
            m_RectTrans = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // The page must be a direct child of the object holding the nested PageStackManager,
            // since Back and Next navigate through it.
            m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();
            m_SendCodeBtnText = m_SendCodeButton.GetComponentInChildren<Text>();
        }

        void Start()
        {
            if (Screen.width < Screen.height)
            {
                // Width in canvas units is the long-to-short side ratio times 722, rounded up:
                // 1920x1080 gives 1920*722/1080 = 1283.6, so 1284, and a portrait 1080x1920 screen
                // gives the same.
                m_ScreenWidth = System.Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = System.Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.height));
            }

            // Removing runtime listeners first means each button calls only the handler added
            // here, apart from any persistent listeners set in the Inspector.
            m_SendCodeButton.onClick.RemoveAllListeners();
            m_SendCodeButton.onClick.AddListener(OnSendButtonClick);

            m_BackButton.onClick.RemoveAllListeners();
            m_BackButton.onClick.AddListener(OnBackButtonClick);

            m_NextButton.onClick.RemoveAllListeners();
            m_NextButton.onClick.AddListener(OnNextButtonClick);

            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.AddListener(OnCloseButtonClick);
        }

        void Update()
        {
            // Whole seconds left in the resend countdown: sent at t=100 with a 60 s limit, at
            // t=115.3 this is floor(44.7) = 44 and the button shows the prefix with (44s); at
            // t=160.5 it is -1 and the else branch runs.
            int T_Sec = Mathf.FloorToInt(m_CountDownMaxTime - (Time.time - m_LastSendCodeTime));
            if (T_Sec >= 0)
            {
                m_SendCodeBtnText.text = GetSMSBtnCountDownText(T_Sec);
            }
            else
            {
                // Runs on every frame after expiry, so a code sent more than m_CountDownMaxTime
                // ago no longer lets Next proceed and the user has to send again.
                m_LastSendSuccess = false;
                m_SendCodeButton.interactable = true;
                m_SendCodeBtnText.text = m_MsgTable.GetMsg(m_SMSBtnMsgID[0]);
            }
        }

        #endregion

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            ResetVars();
            m_CanvasGroup.interactable = false;

            float startTime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            // Starts one screen width to the right and moves to x = (1 - curve(ratio)) * width; if
            // the curve returns 0.25 with a width of 1284, x is 963.
            m_RectTrans.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0.0f);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1.0f - curvevalue;
                curvevalue *= m_ScreenWidth;
                m_RectTrans.localPosition = new Vector3(curvevalue, m_PosY, 0.0f);
                yield return 0;
            }

            ratio = 1.0f;
            // Snaps to the final position, since the last frame inside the loop has a ratio below
            // 1.
            m_RectTrans.localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            m_CanvasGroup.interactable = true;

            if (afterAction != null)
                afterAction.Invoke();
        }

        /// <summary>
        /// Slides the page left off screen by curve(ratio) * width, with input blocked, then runs
        /// afterAction before deactivating the object.
        /// </summary>
        private IEnumerator FadeOutCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;

            m_CanvasGroup.interactable = false;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            m_RectTrans.localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue *= m_ScreenWidth;
                m_RectTrans.localPosition = new Vector3(-curvevalue, m_PosY, 0.0f);
                yield return 0;
            }

            m_RectTrans.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0.0f);
            if (afterAction != null)
                afterAction.Invoke();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the code field and restores the phone field from m_PhoneNumber, which SetIntent
        /// may just have set.
        /// </summary>
        private void ResetVars()
        {
            m_SMSCodeInput.text = string.Empty;
            m_PhoneNumInput.text = m_PhoneNumber;
        }

        private void FreezeUI()
        {
            if (m_CanvasGroup == null)
                m_CanvasGroup = GetComponent<CanvasGroup>();
            m_CanvasGroup.interactable = false;
        }

        private void UnFreezeUI()
        {
            if (m_CanvasGroup == null)
                m_CanvasGroup = GetComponent<CanvasGroup>();
            m_CanvasGroup.interactable = true;
        }

        private void OnSendButtonClick()
        {
            // Cleared before validation, so any click cancels an earlier success until the new
            // request's result arrives.
            m_LastSendSuccess = false;
            if (CheckSendSMSCondition())
            {
                // Shows the waiting panel and freezes the page; OnSendSMSResult later switches the
                // panel to a result message whose end action unfreezes it.
                PopupMsg(0);
                StartCoroutine(
                    WebCommu.GetSMSCodeClass.GetSMSCode(
                        m_PhoneNumber, true,
                        OnSendSMSResult, Singleton<Toolbox>.Instance.m_WebCallHelper,
                        Singleton<Toolbox>.Instance.m_Json));
            }
        }

        private bool CheckSendSMSCondition()
        {
            // Rejects a send within 5 seconds of the last successful one; failed sends reset that
            // time, so they never hit this check.
            if (Time.time - m_LastSendCodeTime < 5.0f)
            {
                PopupMsg(100);
                RefreshPopupMsg(2, 100, OnPopupMsgEnd);
                return false;
            }

            // The number is captured here, so m_PhoneNumber is the number the code was requested
            // for.
            m_PhoneNumber = m_PhoneNumInput.text.Trim();
            if (!UserInfo.UserInfoManager.CheckPhoneNumberValid(m_PhoneNumber))
            {
                PopupMsg(101);
                RefreshPopupMsg(2, 101, OnPopupMsgEnd);
                return false;
            }
            return true;
        }

        private void OnSendSMSResult(int result, string Str)
        {
            // Only a positive result counts as success and starts the countdown. Results -4 and -1
            // show messages -4 and 301, and any other result, including 0, shows message 103 with
            // panel state 1.
            if (result > 0)
            {
                m_LastSendCodeTime = Time.time;

                RefreshPopupMsg(2, 102, OnPopupMsgEnd);
                m_LastSendSuccess = true;

                // Update re-enables the button once the countdown expires.
                m_SendCodeButton.interactable = false;
                Debug.Log("SMS code sent");
            }
            else if(result == -4)
            {
                RefreshPopupMsg(2, -4, OnPopupMsgEnd);
                m_LastSendSuccess = false;
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
            else if (result == -1)
            {
                RefreshPopupMsg(2, 301, OnPopupMsgEnd);
                m_LastSendSuccess = false;
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
            else
            {
                m_LastSendSuccess = false;
                RefreshPopupMsg(1, 103, OnPopupMsgEnd);
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
        }

        private string GetSMSBtnCountDownText(int ctTime)
        {
            // Builds the prefix text followed by the seconds in brackets, for example (44s) for
            // ctTime 44.
            StringBuilder T_StrBuild = new StringBuilder(m_MsgTable.GetMsg(m_SMSBtnMsgID[1]));
            T_StrBuild.Append("(");
            T_StrBuild.Append(ctTime.ToString());
            T_StrBuild.Append("s)");
            return T_StrBuild.ToString();
        }

        private void OnBackButtonClick()
        {
            // Replaces this page with the SIGNINPAGE sub-page in the nested stack.
            m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.SIGNINPAGE, 0);
        }

        private void OnCloseButtonClick()
        {
            // Asks the root to leave the sign-in flow through its failure path.
            transform.parent.GetComponent<SignInPageRoot>().Close_Failed();
        }

        private void PopupMsg(int msgID)
        {
            // Shows the message through the WaitingPanelScript got from Toolbox.RegisterComponent
            // and blocks input until a RefreshPopupMsg end action unfreezes the page.
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));
            FreezeUI();
        }

        private void RefreshPopupMsg(int state, int msgID, UnityEngine.Events.UnityAction action)
        {
            // Passes a state, the looked-up message, a time of 1.2 and the action to run when the
            // panel ends; every caller in this class passes OnPopupMsgEnd.
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(
                state, m_MsgTable.GetMsg(msgID), 1.2f, action);
        }

        private void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }

        private void OnNextButtonClick()
        {
            // Without a live successful send, message 106 is chosen when more than the countdown
            // has passed since the last success, which is always so after a failed send resets the
            // time; otherwise 104.
            if (!m_LastSendSuccess)
            {
                if (Time.time - m_LastSendCodeTime > m_CountDownMaxTime)
                {
                    PopupMsg(106);
                    RefreshPopupMsg(2, 106, OnPopupMsgEnd);
                    return;
                }
                else
                {
                    PopupMsg(104);
                    RefreshPopupMsg(2, 104, OnPopupMsgEnd);
                    return;
                }
            }

            string T_PhoneNumber = m_PhoneNumInput.text.Trim();
            // Stops a user who edited the number after sending from continuing with a code that
            // was sent to a different number.
            if (string.IsNullOrEmpty(T_PhoneNumber) || string.Compare(T_PhoneNumber, m_PhoneNumber) != 0)
            {
                PopupMsg(107);
                RefreshPopupMsg(2, 107, OnPopupMsgEnd);
                return;
            }

            // The code is only trimmed, lowercased and checked for being non-empty here, then
            // handed to the change-password page in the intent.
            string T_SMScode = m_SMSCodeInput.text.Trim().ToLower();
            // the server checks the code when the password is reset
            if (T_SMScode.Length > 0)
            {
                SigninPageIntent T_intent = new SigninPageIntent();
                T_intent.m_PhoneNumber = m_PhoneNumber;
                T_intent.m_SMSCode = T_SMScode;
                m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.CHANGEPASSWORD, 0, T_intent);
            }
            else
            {
                PopupMsg(105);
                RefreshPopupMsg(2, 105, OnPopupMsgEnd);
                return;
            }
        }
    }
}
