/*
 * Implements the phone-and-password sign-in form inside the sign-in root's nested stack. Next
 * validates both fields locally, shows a waiting panel and calls
 * WebCommu.UserSigninClass.UserSignin. OnSigninResult maps the returned code to a message and, on
 * success, stores the credentials and returned nickname in the shared Toolbox user info and closes
 * the flow through the root. m_NextButtonState records whether sign-in has succeeded, and Next,
 * Back and the forgot-password button act differently once it is 1. The page shows, slides and
 * freezes itself in the same way as GetSMSPage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace StartScene.SignIn
{
    public class SigninPage : PageBaseClass
    {
        public float m_AnimTime = 0.5f;
        public AnimationCurve m_MovingCurve;

        /// <summary>
        /// Start replaces this width with the aspect ratio times the 722 height, rounded up, and
        /// the slides travel that distance.
        /// </summary>
        private float m_ScreenHeight = 722.0f;
        private float m_ScreenWidth = 1284.0f;

        private float m_PosY;
        private RectTransform m_RectTrans;
        private CanvasGroup m_CanvasGroup;
        private PageStackManager m_ParentPageStack;
        private SignInPageRoot m_ParentClass;

        /// <summary>
        /// 0 until a sign-in succeeds, then 1; ResetVars sets it back to 0 on every show or
        /// fade-in.
        /// </summary>
        private int m_NextButtonState;

        /// <summary>
        /// These hold the last values captured by CheckPhoneNumber and CheckPassword or set from an
        /// intent, not the live input text.
        /// </summary>
        private string m_PhoneNumber;
        private string m_Password;

        public MessageTable m_MsgTable;

        public InputField m_PhoneNumInput;
        public InputField m_PasswordInput;
        public Button m_NextButton;
        public Button m_BackButton;
        public Button m_ForgetPassButton;
        public Button m_SignupButton;
        public Text m_Notify;

        #region inherited

        public override int GetPageID()
        {
            return (int)SignInPageRoot.SigninMessage.SIGNINPAGE;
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

        public override void SetIntent(object obj)
        {
            SigninPageIntent T_intent = obj as SigninPageIntent;
            if (T_intent != null)
            {
                m_PhoneNumber = T_intent.m_PhoneNumber;
                m_Password = T_intent.m_Password;

                // A positive pop value in the returned intent closes the whole sign-in flow as a
                // success at once; this relies on Awake having already set m_ParentClass.
                if (T_intent.m_PopReturnValue > 0)
                {
                    m_ParentClass.Close_Sucess();
                }
            }
            else
            {
                m_PhoneNumber = string.Empty;
                m_Password = string.Empty;
            }

            // A null intent empties both fields; a non-null one copies its fields as they are.
            m_PhoneNumInput.text = m_PhoneNumber;
            m_PasswordInput.text = m_Password;
        }

        #endregion

        #region monobehaviour

        void Awake()
        {
            m_RectTrans = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // The root class and the nested stack are both expected on the direct parent object.
            m_ParentClass = this.transform.parent.gameObject.GetComponent<SignInPageRoot>();
            m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start()
        {
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = System.Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = System.Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.height));
            }

            m_NextButton.onClick.RemoveAllListeners();
            m_NextButton.onClick.AddListener(OnNextButtonClick);

            m_BackButton.onClick.RemoveAllListeners();
            m_BackButton.onClick.AddListener(OnBackButtonClick);

            m_ForgetPassButton.onClick.RemoveAllListeners();
            m_ForgetPassButton.onClick.AddListener(OnForgetPassButtonClick);

            m_SignupButton.onClick.RemoveAllListeners();
            m_SignupButton.onClick.AddListener(OnSignUpButtonClick);
        }

        void Update()
        {
        }

        #endregion

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            // Input stays blocked during the slide from one width to the right to x = 0 and is
            // re-enabled when it ends.
            m_CanvasGroup.interactable = false;

            ResetVars();

            float startTime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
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
            m_RectTrans.localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            m_CanvasGroup.interactable = true;

            if (afterAction != null)
                afterAction.Invoke();
        }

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

        private void ResetVars()
        {
            SetNextButtonState(0);
            m_Notify.text = string.Empty;
        }

        private void SetNextButtonState(int state)
        {
            m_NextButtonState = state;
        }

        private bool CheckPhoneNumber()
        {
            m_PhoneNumber = m_PhoneNumInput.text.Trim();
            if (!UserInfo.UserInfoManager.CheckPhoneNumberValid(m_PhoneNumber))
            {
                PopupMsg(101);
                RefreshPopupMsg(2, 1.2f, 101, OnPopupMsgEnd);
                return false;
            }
            return true;
        }

        private bool CheckPassword()
        {
            int T_PasswordCheckResult = 0;
            // Unlike the phone number, the password is not trimmed, so surrounding spaces reach
            // both the format check and the request.
            m_Password = m_PasswordInput.text;
            T_PasswordCheckResult = UserInfo.UserInfoManager.CheckPasswordFormat(m_Password);
            // Only a result of -1 blocks sign-in; any other value from CheckPasswordFormat lets it
            // proceed.
            if (T_PasswordCheckResult == -1)
            {
                PopupMsg(203);
                RefreshPopupMsg(2, 1.2f, 203, OnPopupMsgEnd);
                return false;
            }
            return true;
        }

        private void OnNextButtonClick()
        {
            // In state 0 the && checks the password only after the number passes, so at most one
            // error message appears per click.
            if (m_NextButtonState == 0)
            {
                if (CheckPhoneNumber() && CheckPassword())
                {
                    PopupMsg(0);
                    // The waiting panel stays up and the page stays frozen until OnSigninResult
                    // refreshes the panel with an end action.
                    StartCoroutine(WebCommu.UserSigninClass.UserSignin(m_PhoneNumber, m_Password, OnSigninResult,
                        Singleton<Toolbox>.Instance.m_WebCallHelper, Singleton<Toolbox>.Instance.m_Json));
                }
            }
            else // sign in success
            {
                m_ParentClass.Close_Sucess();
            }
        }

        private void OnSigninResult(int code, string Str)
        {
            // Code -4 shows message -4, -1 shows 301, 0 shows 302, a positive code is success, and
            // any other negative code shows message -1; every non-success path unfreezes through
            // OnPopupMsgEnd.
            if (code == -4)
            {
                RefreshPopupMsg(2, 1.2f, -4, OnPopupMsgEnd);
            }
            else if (code == -1)
            {
                RefreshPopupMsg(2, 1.2f, 301, OnPopupMsgEnd);
            }
            else if (code == 0)
            {
                RefreshPopupMsg(2, 1.2f, 302, OnPopupMsgEnd);
            }
            else if (code > 0)
            {
                // Success uses a panel time of 1 and ends in OnSignUpSuccess, which closes the
                // flow. The state becomes 1 at once, so the buttons already act as signed in while
                // the panel is showing.
                RefreshPopupMsg(2, 1f, 303, OnSignUpSuccess);
                SetNextButtonState(1);
                Singleton<Toolbox>.Instance.m_UserInfo.Password = m_Password;
                Singleton<Toolbox>.Instance.m_UserInfo.PhoneNumber = m_PhoneNumber;
                // The response string is stored as the nickname, and UpdateUserInfo receives the
                // shared user info by ref.
                Singleton<Toolbox>.Instance.m_UserInfo.NickName = Str;
                UserInfo.UserInfoManager.UpdateUserInfo(ref Singleton<Toolbox>.Instance.m_UserInfo);
            }
            else
            {
                RefreshPopupMsg(2, 1.2f, -1, OnPopupMsgEnd);
            }
        }

        private void OnSignUpSuccess()
        {
            m_ParentClass.Close_Sucess();
            UnFreezeUI();
        }

        private void OnSignUpButtonClick()
        {
            m_ParentClass.Close_SignUp();
        }

        private void OnBackButtonClick()
        {
            // Before a successful sign-in Back leaves through the failure path; afterwards it
            // finishes as a success.
            if (m_NextButtonState == 0)
            {
                m_ParentClass.Close_Failed();
            }
            else
            {
                m_ParentClass.Close_Sucess();
            }
        }

        private void OnForgetPassButtonClick()
        {
            // Does nothing after sign-in succeeds. It passes m_PhoneNumber, the last validated or
            // intent value rather than the current input, and replaces this page with id 1, the
            // SMS page.
            if (m_NextButtonState == 0)
            {
                SigninPageIntent T_intent = new SigninPageIntent();
                T_intent.m_PhoneNumber = m_PhoneNumber;
                T_intent.m_Password = string.Empty;
                m_ParentPageStack.ReplacePage(1, 0, T_intent);
            }
        }

        private void PopupMsg(int msgID)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));
            FreezeUI();
        }

        /// <summary>
        /// Same as GetSMSPage's version, except that the panel time is a parameter.
        /// </summary>
        private void RefreshPopupMsg(int state, float time, int msgID, UnityEngine.Events.UnityAction action)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(
                state, m_MsgTable.GetMsg(msgID), time, action);
        }

        private void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
