/*
 * Runs the first sign-up step: the user enters a phone number, asks for an SMS code, types the
 * code, and moves on to the fill-info page. The send request runs as a coroutine, and its reply
 * decides whether a 60-second countdown starts, using m_LastSendCodeTime and m_LastSendSuccess.
 * Update redraws the send button text from those two fields every frame. SetIntent picks the phone
 * number to prefill and what the back button does. The page slides in and out like the other
 * sign-up pages, and each check failure shows a popup that freezes the page until it ends.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using WebCommu;
using UnityJsonInterface;

namespace StartScene.SignUp
{
    public class GetSMSPage : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        public float m_AnimTime = 0.5f;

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
        /// The length in seconds of the countdown after a successful send. Update, the Next check
        /// and the reset values all count against it.
        /// </summary>
        public float m_CountDownMaxTime = 60;
        private float m_PosY;
        private RectTransform m_RectTrans;
        private float m_ScreenHeight = 722f;
        private float m_ScreenWidth = 1284f;
        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Stops Start from replacing the back-button listener that SetIntent set up when SetIntent
        /// runs before Start.
        /// </summary>
        private bool m_bBackButtonInit = false;

        private string m_PhoneNumber = string.Empty;

        /// <summary>
        /// Holds two Next button positions: x and y for the layout without the back action, z and w
        /// for the layout with it.
        /// </summary>
        public Vector4 m_NextButtonPos;
        public int[] m_SMSBtnMsgID;
        /// <summary>
        /// Set to Time.time only on a successful send. Every other path sets it to
        /// -m_CountDownMaxTime, which puts the countdown in the past from the start.
        /// </summary>
        private float m_LastSendCodeTime = 0f;
        /// <summary>
        /// Next moves on only while this is true. It is cleared on every send attempt, on failed
        /// replies, and when the countdown runs out.
        /// </summary>
        private bool m_LastSendSuccess = false;
        private Text m_SendCodeBtnText;

        private PageStackManager m_ParentPageStack;
        private SignUpPageRoot m_ParentClass;
        public override int GetPageID()
        {
            return (int)SignUpPage.GET_SMS_VALUE;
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
        public override void SetIntent(System.Object obj)
        {
            SignupPageIntent Intent = obj as SignupPageIntent;
            if (Intent != null)
            {
                m_PhoneNumber = Intent.m_PhoneNumber;
                // When the intent asks for a back button, back leaves for sign-in with the phone
                // number and Next moves to the z, w position. Otherwise back acts like close and
                // Next uses the x, y position.
                if (Intent.m_bShowBackButton)
                {
                    m_bBackButtonInit = true;
                    m_BackButton.onClick.RemoveAllListeners();
                    m_BackButton.onClick.AddListener(OnBackButtonClick);
                    Vector3 localpos = m_NextButton.transform.localPosition;
                    localpos.x = m_NextButtonPos.z;
                    localpos.y = m_NextButtonPos.w;
                    m_NextButton.transform.localPosition = localpos;

                }
                else
                {
                    m_BackButton.onClick.RemoveAllListeners();
                    m_BackButton.onClick.AddListener(OnReturnButtonClick);
                    Vector3 localpos = m_NextButton.transform.localPosition;
                    localpos.x = m_NextButtonPos.x;
                    localpos.y = m_NextButtonPos.y;
                    m_NextButton.transform.localPosition = localpos;
                }
            }
            else
            {
                // A null or non-matching intent gets the default layout and an empty phone number.
                Vector3 localpos = m_NextButton.transform.localPosition;
                localpos.x = m_NextButtonPos.x;
                localpos.y = m_NextButtonPos.y;
                m_NextButton.transform.localPosition = localpos;
                m_BackButton.onClick.RemoveAllListeners();
                m_BackButton.onClick.AddListener(OnReturnButtonClick);
                m_PhoneNumber = string.Empty;
            }
            // Written straight away so the prefill shows even when the page is already visible.
            m_PhoneNumInput.text = m_PhoneNumber;
        }
        void Awake()
        {
            // With the send time set one full countdown before zero, Update finds no countdown
            // running at startup.
            m_LastSendCodeTime = -m_CountDownMaxTime;
            m_RectTrans = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_ParentClass = transform.parent.gameObject.GetComponent<SignUpPageRoot>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
            m_SendCodeBtnText = m_SendCodeButton.GetComponentInChildren<Text>();
            
        }
        // Use this for initialization
        void Start()
        {
            if(Screen.width < Screen.height)
            {
                m_ScreenWidth = System.Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = System.Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / System.Convert.ToSingle(Screen.height));
            }
            m_SendCodeButton.onClick.RemoveAllListeners();
            m_SendCodeButton.onClick.AddListener(OnSendButtonClick);
            // The close button always closes sign-up, while the back button's action depends on
            // the intent.
            if (!m_bBackButtonInit)
            {
                m_BackButton.onClick.RemoveAllListeners();
                m_BackButton.onClick.AddListener(OnReturnButtonClick);
            }
            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.AddListener(OnReturnButtonClick);
            m_NextButton.onClick.RemoveAllListeners();
            m_NextButton.onClick.AddListener(OnNextButtonClick);



        }
        void OnDestroy()
        {
            m_bBackButtonInit = false;
        }
        // Update is called once per frame
        void Update()
        {
            // If a send succeeded at t=10, then at t=25.3 leftTime = floor(60 - 15.3) = 44 and the
            // button reads the countdown text with "(44s)". At t=70.5 the result is floor(-0.5) =
            // -1 and the else branch runs.
            int leftTime = Mathf.FloorToInt(m_CountDownMaxTime - (Time.time - m_LastSendCodeTime));

            if (leftTime >= 0)
            {
                m_SendCodeBtnText.text = GetSMSBtnCountDownText(leftTime);
            }
            else
            {
                // When the countdown runs out, the code just sent no longer counts, the button is
                // enabled again, and its label goes back to the plain send text.
                m_LastSendSuccess = false;
                m_SendCodeButton.interactable = true;
                m_SendCodeBtnText.text = m_MsgTable.GetMsg(m_SMSBtnMsgID[(int)SMS_BUTTON_STATE.BEFORE_SEND]);
            }
        }

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            // The SMS input is cleared and the phone input refilled before the slide starts.
            ResetVars();
            m_CanvasGroup.interactable = false;
            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;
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

        private void ResetVars()
        {
            m_SMSCodeInput.text = string.Empty;
            m_PhoneNumInput.text = m_PhoneNumber;
        }

        private void StopCountDownTime()
        {
            m_LastSendCodeTime = -m_CountDownMaxTime;
        }

        private void FreezeUI()
        {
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
        private void OnSendButtonClick()
        {
            m_LastSendSuccess = false;
            if (CheckSendSMSCondition())
            {
                PopupMsg(0);
                // The page stays frozen under the waiting panel until OnSendSMSResult swaps in a
                // result message.
                StartCoroutine(GetSMSCodeClass.GetSMSCode(m_PhoneNumber, false, OnSendSMSResult, Toolbox.Instance.m_WebCallHelper, Toolbox.Instance.m_Json));
            }
        }

        private bool CheckSendSMSCondition()
        {
            // Turns down a new request within 5 seconds of the last successful send, showing
            // message 100.
            if (Time.time - m_LastSendCodeTime < 5f)
            {
                PopupMsg(100);
                RefreshPopupMsg(2, 100, OnPopupMsgEnd);
                return false;
            }

            // The trimmed number is stored before it is checked, and OnNextButtonClick later
            // compares the input against this value.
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

            if (result > 0)
            {
                // Only a positive result starts the countdown and disables the send button; Update
                // enables it again after m_CountDownMaxTime seconds.
                m_LastSendCodeTime = Time.time;
                RefreshPopupMsg(2, 102, OnPopupMsgEnd);
                m_LastSendSuccess = true;
                m_SendCodeButton.interactable = false;
                Debug.Log("SMS code received");
            }
            else if(result == -4)
            {
                RefreshPopupMsg(2, -4, OnPopupMsgEnd);
                m_LastSendSuccess = false;
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
            else if(result == 0)
            {
                // Results 0 and -4 each show their own message; every result that is not positive
                // also cancels the countdown so the user can request again at once.
                RefreshPopupMsg(2, 206, OnPopupMsgEnd);
                m_LastSendSuccess = false;
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
            else
            {
                m_LastSendSuccess = false;
                RefreshPopupMsg(2, 103, OnPopupMsgEnd);
                m_LastSendCodeTime = -m_CountDownMaxTime;
            }
        }

        private string GetSMSBtnCountDownText(int ctTime)
        {
            // Builds the countdown text from the BEFORE_SEND_WITH_COUNTDOWN entry followed by "(N
            // s)" with no space, for example "(44s)".
            StringBuilder sb = new StringBuilder(m_MsgTable.GetMsg(m_SMSBtnMsgID[(int)SMS_BUTTON_STATE.BEFORE_SEND_WITH_COUNTDOWN]));
            sb.Append("(");
            sb.Append(ctTime.ToString());
            sb.Append("s)");
            return sb.ToString();
        }

        private void OnReturnButtonClick()
        {
            Debug.Log("1");
            m_ParentClass.CloseSignUpPage();
        }

        private void OnBackButtonClick()
        {
            Debug.Log("111");
            m_ParentClass.CloseSignUp_SignIn(m_PhoneNumber,string.Empty);
        }


        private void OnNextButtonClick()
        {
            if (!m_LastSendSuccess)
            {
                // Without a usable code, message 106 is shown when no countdown is running and
                // message 104 when one is.
                if (Time.time - m_LastSendCodeTime > m_CountDownMaxTime)
                {
                    PopupMsg(106);
                    RefreshPopupMsg(2, 106, OnPopupMsgEnd);
                    return;
                }
                PopupMsg(104);
                RefreshPopupMsg(2, 104, OnPopupMsgEnd);
                return;
            }
            string tmpPhoneNumber = m_PhoneNumInput.text.Trim();
            // Rejects the step if the phone input is empty or was changed after the code was sent,
            // so the code always goes with the number it was sent to.
            if(string.IsNullOrEmpty(tmpPhoneNumber) || (string.Compare(tmpPhoneNumber,m_PhoneNumber) != 0))
            {
                PopupMsg(107);
                RefreshPopupMsg(2, 107, OnPopupMsgEnd);
                return;
            }

            // The code is trimmed and lower-cased, and only an empty code is refused here.
            string tmpSMSCode = m_SMSCodeInput.text.Trim().ToLower();
            // the server checks the code when the account is made
            if(tmpSMSCode.Length > 0)
            {
                SignupPageIntent obj = new SignupPageIntent();
                obj.m_PhoneNumber = m_PhoneNumber;
                obj.m_SMSCode = tmpSMSCode;
                Debug.Log(m_PhoneNumber.ToString());
                // ReplacePage swaps this page for the fill-info page instead of stacking it, and
                // passes the phone number and code in the intent.
                m_ParentPageStack.ReplacePage((int)SignUpPage.FILL_INFO_VALUE, 0, obj);
            }
            else
            {
                PopupMsg(105);
                RefreshPopupMsg(2, 105, OnPopupMsgEnd);
                return;
            }
        }
        private void PopupMsg(int msgID)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));
            FreezeUI();
        }
        private void RefreshPopupMsg(int state, int msgID, UnityAction action)
        {
            // State 2 switches the panel shown by PopupMsg to the result message, and the action
            // runs when that message ends. Every caller here passes OnPopupMsgEnd, so the page
            // unfreezes at that point.
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(state, m_MsgTable.GetMsg(msgID), 1.2f, action);
        }
        private void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
