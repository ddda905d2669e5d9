/*
 * Runs the sign-up step that takes a nickname and password, as one page of a parent
 * PageStackManager under a SignUpPageRoot. The phone number and SMS code come in through SetIntent
 * from the previous step. The Next button checks the nickname and then the password, shows a
 * waiting popup, and starts the sign-up request coroutine. When the request replies,
 * OnSignUpResult sets m_NextButtonState, and that state decides what Next and Return do
 * afterwards. Page moves are horizontal slides whose distance comes from the screen aspect ratio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityJsonInterface;
using WebCommu;

namespace StartScene.SignUp
{
    public class FillInfoPage : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        public float m_AnimTime = 0.5f;
        public MessageTable m_MsgTable;
        public InputField m_NickNameInput;
        public InputField m_PasswordInput;
        public InputField m_PasswordConfirmInput;
        public Button m_AgreementButton;
        public Button m_NextButton;
        public Button m_BackButton;
        public Button m_ReturnButton;
        public Text m_Notify;


        private float m_PosY;
        private RectTransform m_RectTrans;
        /// <summary>
        /// m_ScreenWidth begins at 1284 but Start replaces it with the slide distance worked out
        /// from the real screen aspect ratio, scaled to a height of m_ScreenHeight.
        /// </summary>
        private float m_ScreenHeight = 722f;
        private float m_ScreenWidth = 1284f;
        private CanvasGroup m_CanvasGroup;
        private PageStackManager m_ParentPageStack;
        private SignUpPageRoot m_ParentClass;
        /// <summary>
        /// Holds a SIGNUP_BUTTON_STATE as an int. ResetVars sets it back to NONE_INIT, and
        /// OnSignUpResult moves it to LOGIN_AFTER_SIGNUP or BACK_AFTER_SIGNUP.
        /// </summary>
        private int m_NextButtonState = 0;

        private string m_PhoneNumber;
        private string m_SMSCode;

        private string m_NickName;
        private string m_Password;
        public override int GetPageID()
        {
            return (int)SignUpPage.FILL_INFO_VALUE;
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
            // Showing the page clears all three inputs and puts Next back into its first state.
            ResetVars();
            gameObject.SetActive(true);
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
        public override void SetIntent(System.Object obj)
        {
            // Anything that is not a SignupPageIntent, null included, is ignored, and the stored
            // phone and code keep their old values.
            SignupPageIntent Intent = obj as SignupPageIntent;
            if(Intent != null)
            {
                m_PhoneNumber = Intent.m_PhoneNumber;
                m_SMSCode = Intent.m_SMSCode;
                // A SIGNUP_TO_GET return value sends the stack back to the SMS page with an empty
                // phone number. A SIGNUP_SUCCESS_TO_SIGNIN value leaves sign-up for sign-in with
                // the phone number just stored.
                if (Intent.m_PopReturnValue == (int)ReturnValue.SIGNUP_TO_GET)
                {
                    SignupPageIntent newIntent = new SignupPageIntent();
                    newIntent.m_PhoneNumber = string.Empty;
                    m_ParentPageStack.ReplacePage((int)SignUpPage.GET_SMS_VALUE, 0, newIntent);
                }
                else if(Intent.m_PopReturnValue == (int)ReturnValue.SIGNUP_SUCCESS_TO_SIGNIN)
                {
                    Debug.Log(m_PhoneNumber);
                    m_ParentClass.CloseSignUp_SignIn(m_PhoneNumber, string.Empty);
                }
            }
        }
        void Awake()
        {
            m_RectTrans = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_ParentClass = transform.parent.gameObject.GetComponent<SignUpPageRoot>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }
        // Use this for initialization
        void Start()
        {

            // The longer screen side is scaled by 722 over the shorter side and rounded up. For
            // example, 1920x1080, or 1080x1920, gives 1920*722/1080 = 1283.56, which rounds up to
            // 1284.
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
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.onClick.AddListener(OnReturnButtonClick);
            m_AgreementButton.onClick.RemoveAllListeners();
            m_AgreementButton.onClick.AddListener(OnAgreementButtonClick);
        }

        // Update is called once per frame
        void Update()
        {

        }

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            m_CanvasGroup.interactable = false;
            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;
            // The slide-in starts one slide distance to the right, and x = (1 - curve(ratio)) *
            // m_ScreenWidth, so a curve going from 0 to 1 moves the page to 0.
            m_RectTrans.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1 - curvevalue;
                curvevalue *= m_ScreenWidth;
                m_RectTrans.localPosition = new Vector3(curvevalue, m_PosY, 0);
                yield return 0;
            }
            ratio = 1;
            m_RectTrans.localPosition = new Vector3(0, m_PosY, 0);
            m_CanvasGroup.interactable = true;
            if (afterAction != null)
            {
                afterAction();
            }

            // ResetVars runs after afterAction, so the inputs and Next state are cleared every
            // time the page slides in.
            ResetVars();
        }

        private IEnumerator FadeOutCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;
            m_CanvasGroup.interactable = false;
            float ratio = 0;
            float curvevalue = 0;
            m_RectTrans.localPosition = new Vector3(0, m_PosY, 0);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;

                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue *= m_ScreenWidth;

                // The slide-out moves left from 0 to -m_ScreenWidth; the line after the loop fixes
                // the final position because the loop stops short of ratio 1.
                m_RectTrans.localPosition = new Vector3(-curvevalue, m_PosY, 0);
                yield return 0;
            }
            m_RectTrans.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0);

            if (afterAction != null)
            {
                afterAction();
            }

            gameObject.SetActive(false);
        }
        private void FreezeUI()
        {
            // The CanvasGroup is fetched here if Awake has not cached it yet, so focus changes
            // that arrive first still work.
            if(m_CanvasGroup == null)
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
            m_NickNameInput.text = string.Empty;
            m_PasswordInput.text = string.Empty;
            m_PasswordConfirmInput.text = string.Empty;
            // Every visit starts with Next in NONE_INIT, so the first press sends a sign-up
            // request.
            SetNextButtonState(SIGNUP_BUTTON_STATE.NONE_INIT);
        }

        private bool CheckNickName()
        {
            m_NickName = m_NickNameInput.text;
            // Accepts 1 to 31 characters. An empty name or one of 32 or more characters shows
            // message 201.
            if (m_NickName.Length > 0 && m_NickName.Length < 32)
            {
                return true;
            }
            PopupMsg(201);
            // PopupMsg shows the waiting panel and freezes the page. RefreshPopupMsg then switches
            // the panel to state 2 with the message and a callback; OnPopupMsgEnd unfreezes the
            // page when the panel finishes.
            RefreshPopupMsg(2, 201, OnPopupMsgEnd);
            return false;
        }

        private bool CheckPassword()
        {
            m_Password = m_PasswordInput.text;
            // The format check comes first: a result of -1 shows message 203 and -2 shows message
            // 202. Any other result goes on to the confirm check.
            int result = UserInfo.UserInfoManager.CheckPasswordFormat(m_Password);
            if (result == -1)
            {
                PopupMsg(203);
                RefreshPopupMsg(2, 203, OnPopupMsgEnd);
                return false;
            }
            else if (result == -2)
            {
                PopupMsg(202);
                RefreshPopupMsg(2, 202, OnPopupMsgEnd);
                return false;
            }
            // The confirm field is checked only after the format check passes, so only one message
            // is shown per press.
            if (string.Compare(m_Password, m_PasswordConfirmInput.text) != 0)
            {
                PopupMsg(204);
                RefreshPopupMsg(2, 204, OnPopupMsgEnd);
                return false;
            }
            return true;
        }

        private void OnAgreementButtonClick()
        {
            m_ParentPageStack.PushPage((int)SignUpPage.AGREEMENT_VALUE, 0);
        }

        private void SetNextButtonState(SIGNUP_BUTTON_STATE state)
        {
            m_NextButtonState = (int)state;
            if (state == SIGNUP_BUTTON_STATE.NONE_INIT)
            {

            }
            else if (state == SIGNUP_BUTTON_STATE.LOGIN_AFTER_SIGNUP)
            {

            }
        }

        private void OnReturnButtonClick()
        {
            // The phone number is passed to CloseSignUpPage only after a sign-up reply with a
            // positive code.
            if (m_NextButtonState == (int)SIGNUP_BUTTON_STATE.LOGIN_AFTER_SIGNUP)
            {
                m_ParentClass.CloseSignUpPage(m_PhoneNumber);
            }
            else
            {
                m_ParentClass.CloseSignUpPage();
            }
        }
        private void OnNextButtonClick()
        {
            if (m_NextButtonState == (int)SIGNUP_BUTTON_STATE.NONE_INIT)
            {
                // The && short-circuits, so the password is not checked while the nickname fails.
                if(CheckNickName() && CheckPassword())
                {
                    PopupMsg(0);
                    // The page stays frozen under the waiting panel until OnSignUpResult swaps in
                    // a result message whose end callback decides the next step.
                    StartCoroutine(UserSignupClass.UserSignup(m_PhoneNumber,m_Password,m_NickName,m_SMSCode,OnSignUpResult,Toolbox.Instance.m_WebCallHelper,Toolbox.Instance.m_Json));
                }
            }
            else if (m_NextButtonState == (int)SIGNUP_BUTTON_STATE.LOGIN_AFTER_SIGNUP)
            {
                m_ParentClass.CloseSignUpPage(m_PhoneNumber);
            }
            else
            {
                // Reached in BACK_AFTER_SIGNUP. The SMS page is shown again with no intent.
                m_ParentPageStack.ReplacePage((int)SignUpPage.GET_SMS_VALUE, 0);
            }
        }
        private void OnBackButtonClick()
        {
            m_ParentPageStack.ReplacePage((int)SignUpPage.GET_SMS_VALUE, 0);
        }

        private void OnSignUpResult(int code,string Str)
        {
            // Each result shows a message, and the callback passed with it runs when the popup
            // ends. With -4 or any other negative code the page only unfreezes. With 0 the
            // callback returns to the SMS page. With a positive code the callback closes sign-up
            // into sign-in.
            if(code == -4)
            {
                RefreshPopupMsg(2, -4, OnPopupMsgEnd);
            }
            else if(code == 0)
            {
                RefreshPopupMsg(2, 206, OnSignUpRegistedPhoneNum);
                // The state is set at once, before the popup's callback runs, so Next and Return
                // already act on the new state.
                SetNextButtonState(SIGNUP_BUTTON_STATE.BACK_AFTER_SIGNUP);
            }
            else if(code > 0)
            {
                RefreshPopupMsg(2, 205, OnSignUpSuccess);
                SetNextButtonState(SIGNUP_BUTTON_STATE.LOGIN_AFTER_SIGNUP);
            }
            else
            {
                RefreshPopupMsg(2, -1, OnPopupMsgEnd);
            }
        }

        private void OnSignUpSuccess()
        {
            m_ParentClass.CloseSignUp_SignIn(m_PhoneNumber, string.Empty);
        }

        private void OnSignUpRegistedPhoneNum()
        {
            // An empty phone number in the intent clears the phone input on the SMS page.
            SignupPageIntent obj = new SignupPageIntent();
            obj.m_PhoneNumber = string.Empty;
            m_ParentPageStack.ReplacePage((int)SignUpPage.GET_SMS_VALUE, 0, obj);
        }
        private void PopupMsg(int msgID)
        {
            // The waiting panel is fetched through Toolbox.RegisterComponent on every call rather
            // than kept in a field.
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));
            FreezeUI();
        }
        private void RefreshPopupMsg(int state, int msgID, UnityAction action)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(state, m_MsgTable.GetMsg(msgID), 1.2f, action);
        }
        private void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
