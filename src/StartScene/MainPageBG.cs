/*
 * Shows a full-screen background image cropped to the screen's aspect ratio and routes intents
 * from the start menu. Start computes a UV scale from the source image and screen ratios and gives
 * it to m_CropMaterial. SetIntent either starts a scene transition or opens the start menu,
 * sign-up or sign-in page through the parent PageStackManager found in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace StartScene {
    public class MainPageBG : PageBaseClass {

        private RawImage m_BGPanalImg;
        public Texture2D m_BGSourceImg;
        public Material m_CropMaterial;

        private PageStackManager m_ParentPageManager;

        //------------------------
        // func
        //------------------------
        public override int GetPageID() {
            return PAGE_INDEX.MAIN_START_SCENE_BG;
        }

        public override void OnInFocus() {
        }

        public override void OnLostFocus() {
        }

        public override void ShowPage() {
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void ClosePage() {

            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction) {
            gameObject.SetActive(true);

            if (endAction != null)
                endAction();

            m_ShowState = SHOW_STATE_SHOW;
        }
        /// <summary>
        /// Unlike the movie page, this hides at once and runs the callback immediately.
        /// </summary>
        public override void StartFadeOut(System.Action endAction) {

            gameObject.SetActive(false);
            if (endAction != null)
                endAction();

            m_ShowState = SHOW_STATE_HIDE;
        }
        /// <summary>
        /// Intents of other types are ignored.
        /// </summary>
        public override void SetIntent(System.Object obj) {
             MainPageButtonIntent objIntent = obj as MainPageButtonIntent;
    
             if(objIntent != null)
             {
                // The intent constructor sets m_TransitState to -1, so only intents that set it
                // above 0, such as the one MainPageButton.OnStartButClick builds, start a
                // transition; the page IDs below are then not checked.
                if(objIntent.m_TransitState > 0)
                {
                    Toolbox.RegisterComponent<SceneTransitScript>().StartTransitToScene(objIntent.m_TransitState);
                    return;    
                }

                 Debug.Log(("PhoneNumber:" + objIntent.m_PhoneNumber));
                 // Any other page ID does nothing.
                 if (objIntent.m_StartButtonPageID == PAGE_INDEX.MAIN_START_SCENE_BUTTON) //start
                 {
                     m_ParentPageManager.ReplacePage(objIntent.m_StartButtonPageID);
                 }
                 else if (objIntent.m_StartButtonPageID == PAGE_INDEX.SIGN_UP)
                 {
                     // Sign-up is pushed over this page with its back button shown.
                     StartScene.SignUp.SignupPageIntent intent = new StartScene.SignUp.SignupPageIntent();
                     intent.m_bShowBackButton = true;
                     m_ParentPageManager.PushPage(objIntent.m_StartButtonPageID, 0, intent);
                 }
                 else if (objIntent.m_StartButtonPageID == PAGE_INDEX.SIGN_IN)
                 {
                     StartScene.SignIn.SigninPageIntent intent = new StartScene.SignIn.SigninPageIntent();
                     intent.m_PhoneNumber = objIntent.m_PhoneNumber;
                     // Only the phone number is carried to sign-in; the password field starts
                     // empty.
                     intent.m_Password = string.Empty;
                     m_ParentPageManager.PushPage(objIntent.m_StartButtonPageID, 0, intent);
                 }
    
             }
        }

        void Awake()
        {
            // Both are looked up in Awake so they are ready before Start and before any SetIntent.
            m_BGPanalImg = GetComponent<RawImage>();
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();
        }

        void Start() {
            
            
            Vector4 uvscale = Vector4.zero;
            uvscale.w = 0.0f;
            uvscale.z = 0.0f;

            uvscale.y = 1.0f;
            uvscale.x = 1.0f;

            float screenratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

            // Without a source image, the RawImage keeps its own material and texture.
            if(m_BGSourceImg != null)
            {
                float sourceratio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);

                // Only one axis is scaled below 1. Example: a 1920x1080 image (1.78) on a
                // 1080x1920 screen (0.5625) gives x = 0.5625 / 1.78 ≈ 0.32 and y = 1; an image
                // narrower than the screen gives y < 1 instead.
                if(sourceratio > screenratio)
                {
                    uvscale.x = screenratio / sourceratio;
                }
                else
                {
                    uvscale.y = sourceratio / screenratio;
                }

                m_CropMaterial.SetVector("_UVScale", uvscale);
                m_BGPanalImg.material = m_CropMaterial;
                m_BGPanalImg.texture = m_BGSourceImg;
            }
        }

        void Update() {
             
        }
    }

}
