/*
 * Change-name sub-page of the settings screen: it shows the stored phone number and nickname,
 * checks the new name's length, and sends it through WebCommu.ChangeNickNameClass. On success it
 * stores and persists the name and refreshes the parent SettingPageRoot's label. PopupMsg opens a
 * waiting panel and freezes this page's CanvasGroup; RefreshPopupMsg then sets the final text with
 * OnPopupMsgEnd as the callback that unfreezes it. Sign-out pushes a confirm page on the parent's
 * stack, and its answer comes back through SetIntent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using UnityJsonInterface;

namespace StartScene.Setting
{
    public class SettingPage_ChangeName : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        private CanvasGroup m_CanvasGroup;
        
        /// <summary>
        /// Awake reads both from the direct parent, so this page must be a child of the
        /// SettingPageRoot object.
        /// </summary>
        private SettingPageRoot m_ParentClass;
        private PageStackManager m_ParentPageStack;
        
        /// <summary>
        /// Supplies every popup text by numeric id.
        /// </summary>
        public MessageTable m_MsgTable;
        public float m_AnimTime = 0.5f;

        public Text m_PhoneNumberText;
        public InputField m_NickNameInput;
        public Button m_ApplyButton;
        public Button m_SignoutButton;

        public Text m_Notify;
        
        /// <summary>
        /// Last nickname taken from the input or returned by the server.
        /// </summary>
        string m_NickName;
        
        private float m_ScreenHeight = 722.0f;
        private float m_ScreenWidth = 1284.0f;
        
        public override int GetPageID()
        {
            return (int)MainSettingPageRoot.PAGEID.CHANGENAME;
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
            this.gameObject.SetActive(true);
            ResetVars();
            this.GetComponent<CanvasGroup>().interactable = true;
            // an earlier fade-out (another tab chosen) left the alpha at 0
            this.GetComponent<CanvasGroup>().alpha = 1;
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            this.GetComponent<CanvasGroup>().interactable = false;
            this.gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void StartFadeIn(Action endAction)
        {
            this.gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(Action endAction)
        {
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }
        
        /// <summary>
        /// obj must be a SettingPageIntent, since a failed cast leaves intentObj null. Only a value
        /// of 10 acts: it clears the new-user flag and the user info, then leaves settings through
        /// the parent's sign-out path.
        /// </summary>
        public override void SetIntent(System.Object obj)
        {
            SettingPageIntent intentObj = obj as SettingPageIntent;

            if(intentObj.m_PopReturnValue == 10)
            {
                Toolbox.Instance.m_NewUser = 0;
                Toolbox.Instance.ResetUserInfo();
                m_ParentClass.CloseSettingPage_SignOut();
            }
        }

        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();

            m_ParentClass = transform.parent.gameObject.GetComponent<SettingPageRoot>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start()
        {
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

            m_ApplyButton.onClick.RemoveAllListeners();
            m_ApplyButton.onClick.AddListener(OnApplyButtonClick);

            m_SignoutButton.onClick.RemoveAllListeners();
            m_SignoutButton.onClick.AddListener(OnSignoutButtonClick);
        }

        void Update()
        {
           
        }

        /// <summary>
        /// Refreshes the fields from Toolbox before the fade, which discards unsent edits. Input
        /// stays blocked until alpha is snapped to 1, then the callback runs.
        /// </summary>
        private IEnumerator FadeInCoroutine(Action afterAction)
        {
            m_CanvasGroup.interactable = false;

            ResetVars();

            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;

            m_CanvasGroup.alpha = 0;

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;

                curvevalue = m_MovingCurve.Evaluate(ratio);

                m_CanvasGroup.alpha = curvevalue;

                yield return 0;
            }

            ratio = 1.0f;
            m_CanvasGroup.alpha = 1;
            m_CanvasGroup.interactable = true;

            if (afterAction != null) { afterAction(); }
        }
        

        /// <summary>
        /// The callback runs while the object is still active; deactivation comes last.
        /// </summary>
        private IEnumerator FadeOutCoroutine(Action afterAction)
        {
            float startTime = Time.time;

            m_CanvasGroup.interactable = false;

            float ratio = 0;
            float curvevalue = 0;

            m_CanvasGroup.alpha = 1;

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;

                curvevalue = m_MovingCurve.Evaluate(ratio);

                curvevalue = 1.0f - curvevalue;

                m_CanvasGroup.alpha = curvevalue;

                yield return 0;
            }

            m_CanvasGroup.alpha = 0;
            if (afterAction != null) { afterAction(); }
            this.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Falls back to GetComponent when the cached CanvasGroup is not set yet; UnFreezeUI does
        /// the same.
        /// </summary>
        void FreezeUI()
        {
            if (m_CanvasGroup == null)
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

        /// <summary>
        /// Reloads the displayed values from the shared user info in Toolbox.
        /// </summary>
        void ResetVars()
        {
            m_PhoneNumberText.text = Toolbox.Instance.m_UserInfo.PhoneNumber;
            m_NickName = Toolbox.Instance.m_UserInfo.NickName;
            m_NickNameInput.text = m_NickName;
        }

        void OnSignoutButtonClick()
        {
            // Pushes the confirm page onto the settings child stack; a result of 10 from it arrives
            // back through SetIntent.
            m_ParentPageStack.PushPage((int)MainSettingPageRoot.PAGEID.CONFIRM, 0);
        }

        /// <summary>
        /// Invalid input has already shown its own popup inside CheckNickName. Valid input opens
        /// the waiting panel with message 0, and the UI stays frozen until OnChangeNameResult
        /// updates the panel.
        /// </summary>
        void OnApplyButtonClick()
        {
            if (CheckNickName())
            {
                PopupMsg(0);
                StartCoroutine(WebCommu.ChangeNickNameClass.ChangeNickName(
                    Toolbox.Instance.m_UserInfo.PhoneNumber,
                    m_NickName,
                    OnChangeNameResult,
                    Toolbox.Instance.m_WebCallHelper,
                    Toolbox.Instance.m_Json));
            }
        }

        /// <summary>
        /// Accepts 1 to 31 UTF-16 characters; for example, an empty box or a 32-character name
        /// shows message 201.
        /// </summary>
        bool CheckNickName()
        {
            m_NickName = m_NickNameInput.text;

            if (m_NickName.Length > 0 && m_NickName.Length < 32)
            {

            }
            else
            {
                // PopupMsg opens the panel and freezes the UI; the RefreshPopupMsg call straight
                // after replaces the text and sets OnPopupMsgEnd to unfreeze it.
                PopupMsg(201);
                RefreshPopupMsg(2, 201, OnPopupMsgEnd);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the server code to a message: -4 shows -4, -1 shows 301, any positive code shows
        /// 401, and everything else (0 and other negatives) shows -1. Every branch passes
        /// OnPopupMsgEnd, so the UI always unfreezes.
        /// </summary>
        void OnChangeNameResult(int code, string Str)
        {
            if (code == -4)
            {
                RefreshPopupMsg(2, -4, OnPopupMsgEnd);
            }
            else if (code == -1)
            {
                RefreshPopupMsg(2, 301, OnPopupMsgEnd);
            }
            else if (code > 0)
            {
                RefreshPopupMsg(2, 401, OnPopupMsgEnd);
                            
                // The server's returned name, not the typed one, is what gets stored, persisted
                // and shown on the parent's label.
                m_NickName = Str;
                Toolbox.Instance.m_UserInfo.NickName = m_NickName;

                m_NickNameInput.text = m_NickName;

                UserInfo.UserInfoManager.UpdateUserInfo(ref Toolbox.Instance.m_UserInfo);
                m_ParentClass.ResetNickName();
            }
            else
            {
                RefreshPopupMsg(2, -1, OnPopupMsgEnd);
            }
        }
        
        void PopupMsg(int msgID)
        {
            // Opens the waiting panel and freezes this page until a later RefreshPopupMsg callback
            // unfreezes it.
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel(m_MsgTable.GetMsg(msgID));
            FreezeUI();
        }

        /// <summary>
        /// state and 1.20f are passed to WaitingPanelScript unchanged; action is what ends the
        /// frozen state.
        /// </summary>
        void RefreshPopupMsg(int state, int msgID, UnityAction action)
        {
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(state, m_MsgTable.GetMsg(msgID), 1.20f, action);
        }

        void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
