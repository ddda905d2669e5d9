/*
 * Drives the settings screen: it crops a background texture to the screen's aspect ratio, fades
 * the whole page in and out along an AnimationCurve, and runs four tab buttons that swap sub-pages
 * on the PageStackManager attached to this same object. Leaving settings goes through the
 * PageStackManager on the scene root instead, either back to the start-button page or, on
 * sign-out, to the welcome page. Awake caches the components that the show, close and fade methods
 * use, and Start wires the listeners and shapes the background. Opening by ShowPage or by fade-in
 * selects tab 0 and pushes the change-name sub-page, and the nickname label is measured and
 * shortened to fit its rect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace StartScene.Setting
{
    public class SettingPageRoot : PageBaseClass
    {
        /// <summary>
        /// RawImage on this same object; Start gives it the crop material and the background
        /// texture.
        /// </summary>
        private RawImage m_BGPanalImg;
         
        /// <summary>
        /// When set, Start sizes the crop through m_CropMaterial's _UVScale vector, so
        /// m_CropMaterial must be assigned as well.
        /// </summary>
        public Texture2D m_BGSourceImg;
        public Material m_CropMaterial;

        /// <summary>
        /// Maps the elapsed fraction of m_AnimTime to alpha on fade-in; the fade-out coroutines use
        /// one minus the value.
        /// </summary>
        public AnimationCurve m_MovingCurve;
         
        /// <summary>
        /// Start indexes entries 0 to 3 directly, so this needs at least four entries. Each array
        /// index is also passed as the sub-page id to ReplacePage.
        /// </summary>
        [SerializeField]
        private SettingPageButtonClass[] m_ButtonInfoGroup;
        
        /// <summary>
        /// Taken from transform.root in Awake; CloseSettingPage and the sign-out path replace the
        /// settings page on it.
        /// </summary>
        private PageStackManager m_ParentPageManager;
        /// <summary>
        /// The stack on this object that holds the sub-page chosen by the tabs.
        /// </summary>
        private PageStackManager m_CurrentPageManager;

        private CanvasGroup m_CanvasGroup;
        
        public Button m_ReturnButton;
        public GameObject m_NavigationButtonGroup;

        public Text m_NickNameText;

        public float m_AnimTime = 0.4f;
        
        /// <summary>
        /// Tab whose sub-page is shown. ResetVars sets it to 0, and OnButtonClick changes it only
        /// when ReplacePage reports success.
        /// </summary>
        private int m_CurrentSubPageID = 0;
        
        private float m_ScreenHeight = 722.0f;
        private float m_ScreenWidth = 1284.0f;

        /// <summary>
        /// Visual data for one tab. SetButtonSelected switches the sprite, local position and size
        /// between the Normal and Selected sets and keeps m_bSelected in step, so OnButtonClick can
        /// ignore a repeat click.
        /// </summary>
        [System.Serializable]
        public class SettingPageButtonClass
        {
            public Texture2D m_NormalTex;
            public Texture2D m_SelectedTex;

            public Image m_Image;
            public Button m_Button;

            public Vector3 m_NormalPos;
            public Vector3 m_SelectedPos;

            public Vector2 m_NormalSize;
            public Vector2 m_SelectedSize;

            public bool m_bSelected;
        }

        public override int GetPageID()
        {
            return PAGE_INDEX.MAIN_START_SCENE_BUTTON_OPTION;
        }

        public override void OnInFocus() 
        {
            GetComponent<CanvasGroup>().interactable = true;
        }
        
        public override void OnLostFocus() 
        {
            GetComponent<CanvasGroup>().interactable = false;
        }
        
        /// <summary>
        /// Opens at once without a fade, empties the child stack, pushes change-name, then
        /// reselects tab 0.
        /// </summary>
        public override void ShowPage() 
        {
            // ShowPage, like ClosePage, can run before Awake has cached the CanvasGroup.
            if(m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }

            m_CanvasGroup.interactable = true;
            m_CanvasGroup.alpha = 1;

            // Clearing first keeps a single sub-page on the child stack after repeated opens.
            GetComponent<PageStackManager>().ClearAllPage();
            GetComponent<PageStackManager>().PushPage((int)MainSettingPageRoot.PAGEID.CHANGENAME, 1);
            
            ResetVars();
            ResetData();
            
            gameObject.SetActive(true);

            m_ShowState = SHOW_STATE_SHOW;
        }
        
        /// <summary>
        /// Closes at once: hides the page, empties the child stack, then deactivates the object.
        /// </summary>
        public override void ClosePage()
        {
            if(m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }

            m_CanvasGroup.interactable = false;
            m_CanvasGroup.alpha = 0;

            GetComponent<PageStackManager>().ClearAllPage();

            gameObject.SetActive(false);

            m_ShowState = SHOW_STATE_HIDE;
        }

        /// <summary>
        /// The object is activated first because Unity cannot start a coroutine on an inactive
        /// GameObject. m_ShowState changes immediately, while the fade is still running.
        /// </summary>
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

        void Awake()
        {
            // Exits from settings go through the root's page stack, not this object's.
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();
            m_CurrentPageManager = GetComponent<PageStackManager>();

            m_CanvasGroup = GetComponent<CanvasGroup>();

            m_BGPanalImg = GetComponent<RawImage>();
        }

        void Start()
        {
            // x and y scale the UVs and z and w stay 0; the default of 1, 1 shows the whole
            // texture.
            Vector4 uvScale = Vector4.zero;
            uvScale.x = 1.0f;
            uvScale.y = 1.0f;
            uvScale.z = 0.0f;
            uvScale.w = 0.0f;
         
            float screen_ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

            if (m_BGSourceImg != null)
            {
                float source_ratio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);

                // A wider source shrinks x only. For example, a 2048x1024 source (ratio 2.0) on a
                // 1920x1080 screen (ratio 1.778) gives x = 1.778 / 2.0 = 0.889 and y = 1. A taller
                // source shrinks y instead.
                if (source_ratio > screen_ratio)
                {
                    uvScale.x = screen_ratio / source_ratio;
                }
                else
                 {
                    uvScale.y = source_ratio / screen_ratio;
                }
                
                m_CropMaterial.SetVector("_UVScale", uvScale);
                m_BGPanalImg.material = m_CropMaterial;
                m_BGPanalImg.texture = m_BGSourceImg;
            }

            // Scales the longer screen side to the fixed reference height. For example, 1920x1080
            // gives ceil(1920 * 722 / 1080) = ceil(1283.56) = 1284, and portrait 1080x1920 gives
            // the same 1284.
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
            
            // Removing before adding leaves exactly one listener per button. Each lambda captures
            // its own literal index.
            m_ButtonInfoGroup[0].m_Button.onClick.RemoveAllListeners();
            m_ButtonInfoGroup[1].m_Button.onClick.RemoveAllListeners();
            m_ButtonInfoGroup[2].m_Button.onClick.RemoveAllListeners();
            m_ButtonInfoGroup[3].m_Button.onClick.RemoveAllListeners();

            m_ReturnButton.onClick.RemoveAllListeners();
            
            m_ButtonInfoGroup[0].m_Button.onClick.AddListener(() =>
            {
                this.OnButtonClick(0);
            });

            m_ButtonInfoGroup[1].m_Button.onClick.AddListener(() =>
            {
                this.OnButtonClick(1);
            });

            m_ButtonInfoGroup[2].m_Button.onClick.AddListener(() =>
            {
                this.OnButtonClick(2);
            });

            m_ButtonInfoGroup[3].m_Button.onClick.AddListener(() =>
            {
                this.OnButtonClick(3);
            });

            m_ReturnButton.onClick.AddListener(CloseSettingPage);

            ResetNickName();
        }

        void Update()
        {
           
        }

        /// <summary>
        /// Resets the tab id and re-measures the nickname label, since the name may have changed
        /// while the page was closed.
        /// </summary>
        void ResetVars()
        {
            m_CurrentSubPageID = 0;
            ResetNickName();
        }

        public void CloseSettingPage()
        {
            // Replaces the settings page itself on the root stack with the start-button page.
            m_ParentPageManager.ReplacePage(PAGE_INDEX.MAIN_START_SCENE_BUTTON, 0);
        }

        public void CloseSettingPage_SignOut()
        {
            // The intent tells the welcome page to use the login page as its start-button target.
            MainPageButtonIntent intentObj = new MainPageButtonIntent();
            intentObj.m_StartButtonPageID = (int)SCENE_STATUS.STATUS_LOGIN_PAGE;

            m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 0, intentObj);
        }

        /// <summary>
        /// Fades alpha in along the curve while input is blocked. Once 40% of m_AnimTime has passed
        /// (0.16 s with the default 0.4), it starts FadeInCoroutine_Sub once, so the change-name
        /// sub-page appears while the fade is still running.
        /// </summary>
        private IEnumerator FadeInCoroutine(Action afteraction)
        {
            ResetVars();
            // The child stack is emptied here and refilled by FadeInCoroutine_Sub.
            m_CurrentPageManager.ClearAllPage();

            m_CanvasGroup.interactable = false;

            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;

            m_CanvasGroup.alpha = 0;

            bool bStartSubPage = false;

            while (Time.time < startTime + m_AnimTime)
            {
                if (Time.time > startTime + (m_AnimTime * 0.4f) && !bStartSubPage)
                {
                    bStartSubPage = true;
                    StartCoroutine(FadeInCoroutine_Sub(afteraction));
                }

                // ratio runs from 0 up to just below 1; with m_AnimTime 0.4, for example, 0.2 s in
                // gives 0.5.
                ratio = (Time.time - startTime) / m_AnimTime;

                curvevalue = m_MovingCurve.Evaluate(ratio);

                m_CanvasGroup.alpha = curvevalue;

                yield return null;
            }

            // If the loop ended before the 40% mark (a long frame, or an m_AnimTime of 0 that
            // skips the loop), the sub-page is started here so it is never missed.
            if (!bStartSubPage)
            {
                bStartSubPage = true;
                StartCoroutine(FadeInCoroutine_Sub(afteraction));
            }

            ratio = 1.0f;

            // The loop stops with ratio still below 1, so alpha is snapped to 1 after the callback
            // has run.
            if (afteraction != null) { afteraction(); }

            m_CanvasGroup.interactable = true;
            m_CanvasGroup.alpha = 1;
        }
        
        /// <summary>
        /// Mirrors the fade-in using one minus the curve value. After the callback it empties the
        /// child stack and deactivates the object, which also stops any coroutine still running on
        /// it.
        /// </summary>
        private IEnumerator FadeOutCoroutine(Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            float startTime = Time.time;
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

            ratio = 1.0f;

            m_CanvasGroup.alpha = 0;

            if (afteraction != null) { afteraction(); }

            m_CurrentPageManager.ClearAllPage();

            gameObject.SetActive(false);
        }

        /// <summary>
        /// A click on the tab that is already selected returns early. SetButtonSelected runs before
        /// the replace, and m_CurrentSubPageID changes only when ReplacePage returns a value above
        /// 0.
        /// </summary>
        private void OnButtonClick(int index)
        {
            if (index < 0 || index >= m_ButtonInfoGroup.Length)
            {
                return;
            }
            
            if (m_ButtonInfoGroup[index].m_bSelected)
            {
                return;
            }

            SetButtonSelected(index);

            if (m_CurrentSubPageID != index)
            {
                if (0 < m_CurrentPageManager.ReplacePage(index, 1))
                {
                    m_CurrentSubPageID = index;
                }
            }
        }

        /// <summary>
        /// An out-of-range index does nothing. Otherwise every entry is rewritten, the chosen one
        /// with its Selected set and all others with Normal, so exactly one stays flagged.
        /// </summary>
        void SetButtonSelected(int index)
        {
            if (index < 0 || index >= m_ButtonInfoGroup.Length)
            {
                return;
            }
            
            for (int i = 0; i < m_ButtonInfoGroup.Length; i++)
            {
                SettingPageButtonClass tempInfo = m_ButtonInfoGroup[i];

                if (i == index)
                {
                    m_ButtonInfoGroup[i].m_bSelected = true;

                    // Each call creates a new sprite covering the whole texture, with a centered
                    // pivot.
                    tempInfo.m_Image.sprite = Sprite.Create(tempInfo.m_SelectedTex,
                        new Rect(0, 0, tempInfo.m_SelectedTex.width, tempInfo.m_SelectedTex.height), new Vector2(0.5f, 0.5f));

                    tempInfo.m_Image.transform.localPosition = tempInfo.m_SelectedPos;
                    tempInfo.m_Image.GetComponent<RectTransform>().sizeDelta = tempInfo.m_SelectedSize;
                }
                else
                {
                    m_ButtonInfoGroup[i].m_bSelected = false;

                    tempInfo.m_Image.sprite = Sprite.Create(tempInfo.m_NormalTex,
                        new Rect(0, 0, tempInfo.m_NormalTex.width, tempInfo.m_NormalTex.height), new Vector2(0.5f, 0.5f));

                    tempInfo.m_Image.transform.localPosition = tempInfo.m_NormalPos;
                    tempInfo.m_Image.GetComponent<RectTransform>().sizeDelta = tempInfo.m_NormalSize;
                }
            }
        }

        void ResetData()
        {
            SetButtonSelected(0);
        }

        /// <summary>
        /// Measures the nickname in the Arial font from Resources at size 30. If it is wider than
        /// the label rect minus 10, the name is cut and "..." is appended, with the ellipsis
        /// counted as three times the advance of '.'.
        /// </summary>
        public void ResetNickName()
        {
            string nickname = Toolbox.Instance.m_UserInfo.NickName;
            float nicknameWidth = m_NickNameText.GetComponent<RectTransform>().sizeDelta.x - 10.0f;
            
            Font tempFont = Resources.Load<Font>("Arial");
            string comStr = ".";
            int comStrSize = 30;
            float comStrAdvance = 0.0f;
            
            CharacterInfo charinfo;

            float[] nicknameAdvance = new float[nickname.Length];

            // RequestCharactersInTexture has to run before GetCharacterInfo so that glyph data
            // exists for that size and style.
            tempFont.RequestCharactersInTexture(comStr, comStrSize, FontStyle.Normal);
            tempFont.GetCharacterInfo(comStr[0], out charinfo, comStrSize);

            comStrAdvance = charinfo.advance;
            comStrAdvance = comStrAdvance * 3;
            
            float nameLength = 0;
            tempFont.RequestCharactersInTexture(nickname, comStrSize, FontStyle.Normal);

            for (int i = 0; i < nickname.Length; i++)
            {
                tempFont.GetCharacterInfo(nickname[i], out charinfo, comStrSize);
                nameLength += charinfo.advance;
                // Stores the running width through character i; for example, advances of 12, 15
                // and 10 give 12, 27 and 37.
                nicknameAdvance[i] = nameLength;
            }

            // An empty nickname gives nameLength 0 and takes the else branch, which sets an empty
            // text.
            if (nameLength > nicknameWidth)
            {
                //cut name
                for (int i = nicknameAdvance.Length - 1; i >= 0; i--)
                {
                    // Scans from the end for the first index whose running width plus the ellipsis
                    // fits, and keeps the first i characters. If no index fits, the label text is
                    // left as it was.
                    if (nicknameAdvance[i] + comStrAdvance <= nicknameWidth)
                    {
                        m_NickNameText.text = nickname.Substring(0, i) + "...";
                        
                        break;
                    }
                }
            }
            else
            {
                m_NickNameText.text = nickname;
            }            
        }

        /// <summary>
        /// Started mid-fade by FadeInCoroutine: selects tab 0 and pushes change-name.
        /// FadeInCoroutine itself calls afteraction, not this method.
        /// </summary>
        private IEnumerator FadeInCoroutine_Sub(Action afteraction)
        {
            ResetData();
            m_CurrentPageManager.PushPage((int)MainSettingPageRoot.PAGEID.CHANGENAME, 0);
            yield return null;
        }

        /// <summary>
        /// Runs the same fade-out sequence as FadeOutCoroutine, but without setting interactable to
        /// false first.
        /// </summary>
        private IEnumerator FadeOutCoroutine_Sub(Action afteraction)
        {
            float startTime = Time.time;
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

            ratio = 1.0f;

            m_CanvasGroup.alpha = 0;

            if (afteraction != null) { afteraction(); }

            m_CurrentPageManager.ClearAllPage();

            gameObject.SetActive(false);
        }
    }
}
