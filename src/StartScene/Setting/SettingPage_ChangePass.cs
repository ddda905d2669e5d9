/*
 * Change-password sub-page: it checks three inputs locally, then sends the old and new passwords
 * with the stored phone number through WebCommu.ChangePassClass. Validation failures and server
 * results share one waiting-panel flow: PopupMsg opens the panel and freezes the CanvasGroup,
 * RefreshPopupMsg sets the final text, and OnPopupMsgEnd unfreezes. Each show or fade-in clears
 * the three inputs. A successful change stores the new password in Toolbox's user info, persists
 * it, and clears the fields again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace StartScene.Setting
{
    public class SettingPage_ChangePass : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        private CanvasGroup m_CanvasGroup;
        
        public MessageTable m_MsgTable;
        public float m_AnimTime = 0.5f;

        public InputField m_OldPasswordInput;
        public InputField m_PasswordInput;
        public InputField m_PasswordConfirmInput;
        public Button m_ApplyButton;
        
        public Text m_Notify;
        
        /// <summary>
        /// Copies taken from the inputs by CheckPassword and sent to the server.
        /// </summary>
        string m_OldPassword;
        string m_Password;
        
        private float m_ScreenHeight = 722.0f;
        private float m_ScreenWidth = 1284.0f;
        
        public override int GetPageID()
        {
            return (int)MainSettingPageRoot.PAGEID.CHANGEPASS;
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
        /// Nothing is passed to this page.
        /// </summary>
        public override void SetIntent(System.Object obj)
        {
            
        }

        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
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
        }

        void Update()
        {
           
        }

        /// <summary>
        /// ResetVars runs before the fade, so the fields are empty when the page appears.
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
        /// Empties both stored copies and all three input boxes.
        /// </summary>
        void ResetVars()
        {
            m_OldPassword = string.Empty;
            m_Password = string.Empty;

            m_OldPasswordInput.text = m_OldPassword;
            m_PasswordInput.text = m_Password;
            m_PasswordConfirmInput.text = m_Password;
        }

        /// <summary>
        /// Checks the old password's format, then the new one's, then the confirmation, stopping at
        /// the first failure with its own message. Old -1 shows 402 and old -2 shows 403; new -1
        /// shows 203 and new -2 shows 202; a mismatch shows 204. Any other CheckPasswordFormat
        /// result passes.
        /// </summary>
        bool CheckPassword()
        {
            m_OldPassword = m_OldPasswordInput.text;

            int result = UserInfo.UserInfoManager.CheckPasswordFormat(m_OldPassword);

            if (result == -1)
            {
                PopupMsg(402);
                RefreshPopupMsg(2, 402, OnPopupMsgEnd);
                return false;
            }

            if (result == -2)
            {
                PopupMsg(403);
                RefreshPopupMsg(2, 403, OnPopupMsgEnd);
                return false;
            }

            m_Password = m_PasswordInput.text;

            result = UserInfo.UserInfoManager.CheckPasswordFormat(m_Password);

            if (result == -1)
            {
                PopupMsg(203);
                RefreshPopupMsg(2, 203, OnPopupMsgEnd);
                return false;
            }

            if (result == -2)
            {
                PopupMsg(202);
                RefreshPopupMsg(2, 202, OnPopupMsgEnd);
                return false;
            }

            // String.Compare with two arguments is case-sensitive, so any difference from the new
            // password fails.
            if (String.Compare(m_Password, m_PasswordConfirmInput.text) != 0)
            {
                PopupMsg(204);
                RefreshPopupMsg(2, 204, OnPopupMsgEnd);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invalid input has already shown its popup. Valid input opens the waiting panel with
        /// message 0 until OnChangePassResult updates it.
        /// </summary>
        void OnApplyButtonClick()
        {
            if (CheckPassword())
            {
                PopupMsg(0);
                StartCoroutine(WebCommu.ChangePassClass.ChangeUserPass(
                    Toolbox.Instance.m_UserInfo.PhoneNumber,
                    m_OldPassword,
                    m_Password,
                    OnChangePassResult,
                    Toolbox.Instance.m_WebCallHelper,
                    Toolbox.Instance.m_Json));
            }
        }

        /// <summary>
        /// Here code 0 has its own message, 302; -4 shows -4, -1 shows 301, positive codes show
        /// 404, and other negatives show -1. Every branch passes OnPopupMsgEnd so the UI unfreezes.
        /// </summary>
        void OnChangePassResult(int code, string Str)
        {
            if (code == -4)
            {
                RefreshPopupMsg(2, -4, OnPopupMsgEnd);
            }
            else if (code == -1)
            {
                RefreshPopupMsg(2, 301, OnPopupMsgEnd);
            }
            else if (code == 0)
            {
                RefreshPopupMsg(2, 302, OnPopupMsgEnd);
            }
            else if (code > 0)
            {
                RefreshPopupMsg(2, 404, OnPopupMsgEnd);
                            
                // Stores the new password only after the server reports success, then persists it
                // through UserInfoManager.
                Toolbox.Instance.m_UserInfo.Password= m_Password;

                UserInfo.UserInfoManager.UpdateUserInfo(ref Toolbox.Instance.m_UserInfo);

                m_OldPasswordInput.text = string.Empty;
                m_PasswordInput.text = string.Empty;
                m_PasswordConfirmInput.text = string.Empty;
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

        void RefreshPopupMsg(int state, int msgID, UnityAction action)
        {
            // state and 1.20f are passed to WaitingPanelScript unchanged; action is what ends the
            // frozen state.
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(state, m_MsgTable.GetMsg(msgID), 1.20f, action);
        }

        void OnPopupMsgEnd()
        {
            UnFreezeUI();
        }
    }
}
