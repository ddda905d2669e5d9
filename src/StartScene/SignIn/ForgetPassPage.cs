/*
 * Runs the reset-password step of the sign-in flow. It receives the phone number and SMS code
 * through SetIntent, checks the new password typed twice, and sends all three to a web reset call.
 * m_NextButtonState records progress: 0 before a successful reset and 1 after, and
 * OnNextButtonClick branches on it. PopupMsg shows a panel and freezes input, and each follow-up
 * callback unfreezes it. Navigation replaces this page through the parent PageStackManager, and
 * the page slides in from the right and out to the left.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.Events;
using VersionInfo;
using ResourceManagement;
using activationInfo;
using CustomUI;
using StartScene.Setting;

namespace StartScene.SignIn
{
    public class ForgetPassPage : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        private float m_PosY;
        private RectTransform m_RectTrans;
        public float m_AnimTime = 0.5f;
        private CanvasGroup m_CanvasGroup;
        private PageStackManager m_ParentPageStack;

        public MessageTable m_MsgTable;
        public Text m_PhoneNumberText;
        public InputField m_PasswordInput;
        public InputField m_PasswordConfirmInput;
        public Button m_NextButton;
        public Button m_BackButton;
        public Button m_CloseButton;
        public Text m_Notify;

        /// <summary>
        /// Reference height; Start turns m_ScreenWidth into the slide distance used by both fade
        /// coroutines.
        /// </summary>
        private float m_ScreenHeight = 722;
        private float m_ScreenWidth = 1284;

        private int m_NextButtonState = 0;
        /// <summary>
        /// Phone number and SMS code come from SetIntent and are sent with the password to the
        /// reset call.
        /// </summary>
        private string m_PhoneNumber;
        private string m_SMSCode;
        private string m_Password;

        public override int GetPageID()
        {
            return (int)SignInPageRoot.SigninMessage.CHANGEPASSWORD;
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
            ResetVars();
            GetComponent<CanvasGroup>().interactable = true;
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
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

        public override void SetIntent(System.Object obj)
        {
            // Any other intent type, or null, clears the phone number but leaves m_SMSCode as it
            // was.
            SigninPageIntent pageIntent = obj as SigninPageIntent;
            if (pageIntent != null)
            {
                m_PhoneNumber = pageIntent.m_PhoneNumber;
                m_SMSCode = pageIntent.m_SMSCode;
                Debug.Log("GetPhone:" + m_PhoneNumber);

                //不是启动imtent时，发送phonenumber给signinpage
                if(pageIntent.m_PopReturnValue > 0)
                {
                    // A positive m_PopReturnValue makes the page immediately replace itself with
                    // the sign-in page, handing over the phone number with an empty password.
                    SigninPageIntent intent = new SigninPageIntent();
                    intent.m_Password = string.Empty;
                    intent.m_PhoneNumber = m_PhoneNumber;
                    Debug.Log("SendPhone:" + m_PhoneNumber);
                    m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.SIGNINPAGE, 0, intent);
                }
            }
            else
            {
                Debug.Log("Reset Phone");
                m_PhoneNumber = string.Empty;
            }
            // The label shows the phone number in every case, and is empty after a reset.
            m_PhoneNumberText.text = m_PhoneNumber;
        }

        private void Awake()
        {
            m_RectTrans = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Requires the PageStackManager on the direct parent; every navigation here goes
            // through it.
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        // Use this for initialization
        void Start()
        {
            // Slide distance is the long screen side scaled to the 722 reference height and
            // rounded up; 1920x1080 gives ceil(1283.56) = 1284 units.
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
            }

            // Clears runtime listeners before adding this page's handler, so it is registered
            // once.
            m_NextButton.onClick.RemoveAllListeners();
            m_NextButton.onClick.AddListener(OnNextButtonClick);

            m_BackButton.onClick.RemoveAllListeners();
            m_BackButton.onClick.AddListener(OnBackButtonClick);

            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.AddListener(OnCloseButtonClick);
        }

        // Update is called once per frame
        void Update()
        {
        }

        private IEnumerator FadeInCoroutine(Action afterAction)
        {
            m_CanvasGroup.interactable = false;
            ResetVars();

            float startTime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            // Starts one screen width to the right; x = (1 - curve) * width, so a curve value of
            // 0.25 with width 1284 puts the page at 963, reaching 0 at the end.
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
            // Snaps to the exact resting place, since the last frame may not reach ratio 1.
            m_RectTrans.localPosition = new Vector3(0.0f, m_PosY, 0.0f);

            m_CanvasGroup.interactable = true;

            if (afterAction != null)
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
            m_RectTrans.localPosition = new Vector3(0f, m_PosY, 0.0f);

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                // Moves left by curve * width, ending at -m_ScreenWidth, so the page leaves on the
                // side opposite to where it entered.
                curvevalue = m_MovingCurve.Evaluate(ratio) * m_ScreenWidth;

                m_RectTrans.localPosition = new Vector3(-curvevalue, m_PosY, 0.0f);

                yield return 0;
            }

            m_RectTrans.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0.0f);

            if (afterAction != null)
            {
                afterAction();
            }
            // Deactivated only after the callback has run.
            gameObject.SetActive(false);
        }

        private void FreezeUI()
        {
            // Fetched lazily because focus changes can arrive before Awake has cached the group,
            // for example while the page has never been active.
            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }
            m_CanvasGroup.interactable = false;
        }

        private void UnFreezeUI()
        {
            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }
            m_CanvasGroup.interactable = true;
        }

        private void ResetVars()
        {
            m_Password = string.Empty;

            m_PasswordInput.text = m_Password;
            m_PasswordConfirmInput.text = m_Password;

            SetNextButtonState(0);
        }

        /// <summary>
        /// Only records the state for OnNextButtonClick; ResetVars sets 0 and a successful reset
        /// sets 1.
        /// </summary>
        private void SetNextButtonState( int state )
        {
            m_NextButtonState = state;

            if (m_NextButtonState == 0)
            {
            }
            else if (m_NextButtonState == 1)
            {

            }
        }

        /// <summary>
        /// Reads the password input and reports the first failing rule: too short, too long, then
        /// mismatch with the confirmation field. Each failure shows the waiting panel with the
        /// message, switches it to the Depress state and leaves OnPopupMsgEnd to unfreeze the page;
        /// true means all checks passed.
        /// </summary>
        private bool CheckPassword()
        {
            m_Password = m_PasswordInput.text;
            int status = UserInfo.UserInfoManager.CheckPasswordFormat(m_Password);
            if (status == UserInfo.UserInfoManager.PASSWORD_STATUS_BELOW_LIMIT)
            {
                PopupMsg(203);
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, 203,
                    OnPopupMsgEnd);
                return false;
            }

            if (status == UserInfo.UserInfoManager.PASSWORD_STATUS_OVER_LIMIT)
            {
                PopupMsg((int)SignInPageRoot.MessageList.PASSWORD_OVER_LIMIT);
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.PASSWORD_OVER_LIMIT,
                    OnPopupMsgEnd);
                return false;
            }

            if (string.Compare(m_Password, m_PasswordConfirmInput.text) != 0)
            {
                PopupMsg((int)SignInPageRoot.MessageList.PASSWORD_NOT_SAME);
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.PASSWORD_NOT_SAME,
                    OnPopupMsgEnd);
                return false;
            }

            return true;
        }

        private void OnNextButtonClick()
        {
            // Before success: validate, show the waiting message and start the web reset; its
            // outcome arrives in OnResetPassResult.
            if (m_NextButtonState == 0)
            {
                if (CheckPassword() == true)
                {
                    PopupMsg((int)SignInPageRoot.MessageList.WAITING);

                    StartCoroutine(WebCommu.ResetPassClass.ResetUserPass(m_PhoneNumber, m_Password, m_SMSCode,
                        OnResetPassResult, Singleton<Toolbox>.Instance.m_WebCallHelper, Singleton<Toolbox>.Instance.m_Json));
                }
            }
            else if (m_NextButtonState == 1)
            {
                // After success: go to sign-in carrying the phone number and the new password.
                SigninPageIntent pageIntent = new SigninPageIntent();
                pageIntent.m_Password = m_Password;
                pageIntent.m_PhoneNumber = m_PhoneNumber;
                m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.SIGNINPAGE, 0, pageIntent);
            }
        }

        private void OnResetPassResult(int code, string Str)
        {
            // Result codes: -4 and -1 get their own messages, any positive code is success, and
            // everything else, including 0 or -2, gets the generic failure message; for example,
            // code 3 sets state 1 and hands OnResetPassSuccess to the panel.
            if (code == -4)
            {
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.NOT_RESPONSE,
                    OnPopupMsgEnd);
            }
            else if (code == -1)
            {
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.RESET_PASS_FAILED,
                    OnPopupMsgEnd);
            }
            //找回密码成功
            else if (code > 0)
            {
                SetNextButtonState(1);
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.RESET_PASS_SUCCESS,
                    OnResetPassSuccess);
            }
            else
            {
                RefreshPopupMsg((int)PopupMsgScript.STATE.Depress, (int)SignInPageRoot.MessageList.FAILED,
                    OnPopupMsgEnd);
            }
        }

        private void OnResetPassSuccess()
        {
            //进入signin界面
            SigninPageIntent pageIntent = new SigninPageIntent();
            // This path passes an empty password, unlike the state-1 button path, which passes the
            // new one.
            pageIntent.m_Password = string.Empty;
            pageIntent.m_PhoneNumber = m_PhoneNumber;
            Debug.Log("SendPhone:" + m_PhoneNumber);
            m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.SIGNINPAGE, 0, pageIntent);

            UnFreezeUI();
        }

        private void OnBackButtonClick()
        {
            // Goes back by replacing this page with the sign-up page, with no intent.
            m_ParentPageStack.ReplacePage((int)SignInPageRoot.SigninMessage.SIGNUP, 0);
        }

        private void OnCloseButtonClick()
        {
            // Closing calls Close_Failed on the SignInPageRoot of the parent.
            transform.parent.GetComponent<SignInPageRoot>().Close_Failed();
        }

        private void PopupMsg(int msgID)
        {
            // Shows the message text from m_MsgTable on the waiting panel and freezes this page so
            // no further clicks land while it is up.
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));

            FreezeUI();
        }

        private void RefreshPopupMsg(int state, int msgID, UnityAction action)
        {
            // Updates the already shown panel with a new state and message, passing 1.2f and the
            // follow-up action unchanged.
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(state, m_MsgTable.GetMsg(msgID), 1.2f, action);
        }

        private void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
