// Scene 1, AR part: the AR camera (Vuforia) with ARObjManager and its helpers, the video camera, the close-up view
// with its camera, and the AR canvas with InputManager, the side button columns (ARUIManager), the info panel, the
// locale panel and the close-up's close button. Other parts add the share screen, the toast and the descriptions.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

namespace Player
{
    public static class Scene1AR
    {
        // `show` tells what the AR view shows: each object on a card or in the close-up with its playing clip,
        // narration and info pages, the intro particle, the close-up camera, and controls parked off the screen.
        static Scene1AR()
        {
            PlayerCommands.Describers.Add(go => go.GetComponent<ARObjScript>() is ARObjScript o && o.m_VisbleGameObj.activeSelf ? ARObject(o) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<ARIntroParticleScript>() != null ? "[Intro particle]" : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<CenterCamScript>() != null ? "[Close-up camera]" : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<Selectable>() != null && SceneManager.GetActiveScene().buildIndex == 1 && OffScreen(go.transform) ? "(off screen)" : null);
        }

        [ScenePart(1, 0)]
        static void Build()
        {
            // The AR camera looks at the cards, which Vuforia's trackables put at the origin.
            GameObject arCamera = Scenes.Root("ARCamera");
            arCamera.AddComponent<VuforiaBehaviour>();
            arCamera.transform.position = new Vector3(0, 30, -30);
            arCamera.transform.LookAt(Vector3.zero, Vector3.up);
            Camera cam = Child("Camera", arCamera).AddComponent<Camera>();
            GameObject managerObj = Child("ARObjManager", arCamera);
            Camera videoCam = Scenes.Root("VideoCamera").AddComponent<Camera>();

            // The close-up view, away from the cards: the root the object moves to and the orbit camera, off until used.
            GameObject centerView = Scenes.Root("CenterView");
            centerView.transform.position = new Vector3(1000, 0, 0);
            GameObject centerRoot = Child("CenterObjRoot", centerView);
            GameObject centerCamObj = Child("CenterCamera", centerView);
            Camera centerCam = centerCamObj.AddComponent<Camera>();
            CenterCamScript orbit = centerCamObj.AddComponent<CenterCamScript>();
            orbit.m_CenterModelRoot = centerRoot;
            centerCamObj.SetActive(false);

            // The AR canvas: InputManager and the side columns' manager on it, the description dispatcher's templates
            // come from another part; ARUI is what a photo hides.
            GameObject canvas = Scenes.Root("Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            UiKit.Group(canvas);
            canvas.AddComponent<DescSceneDispatcher>().m_DescSceneTemplate = new BaseDescSceneClass[0];
            GameObject arUI = UiKit.Obj("ARUI", canvas.transform);
            CanvasGroup left = UiKit.Group(UiKit.Obj("LeftPanel", arUI.transform));
            CanvasGroup right = UiKit.Group(UiKit.Obj("RightPanel", arUI.transform));
            UiKit.Place(left.gameObject, -580, 0);
            UiKit.Place(right.gameObject, 580, 0);
            InputManager input = canvas.AddComponent<InputManager>();
            input.m_ARObjManagerObj = managerObj;
            input.m_UICanvas = canvas;
            input.m_arCanvasGroup = UiKit.Group(arUI);
            input.m_ARButtonGroups = new[] { left, right };
            input.m_UseTouch = true;
            input.m_ReturnButton = Button("ReturnButton", left, 0, 300);
            input.m_TakePhotoButton = Button("TakePhotoButton", left, 0, 100);
            input.m_ChangeCamButton = Button("ChangeCamButton", left, 0, -100);
            input.m_AITalkButton = Button("AITalkButton", left, 0, -300);
            input.m_ReplayVoiceButton = Button("ReplayVoiceButton", right, 0, 100);
            input.m_ChangeLocaleButton = Button("ChangeLocaleButton", right, 0, -100);
            GameObject hideRoot = UiKit.Obj("HideRoot", arUI.transform);
            input.m_HideButton = Button("HideButton", hideRoot.transform, 0, 0);
            input.m_ResetCamFocusModeLBtutton = Button("FocusLButton", arUI.transform, -450, -250);
            input.m_ResetCamFocusModeRBtutton = Button("FocusRButton", arUI.transform, 450, -250);
            // the info button moves with the info panel, at its right edge
            input.m_ShowInfoButton = Button("ShowInfoButton", arUI.transform, -400, 0);

            // The side columns stand at the screen's edges and slide 200 outward, off the screen, after 5 s idle; the
            // hide button's holder slides up from below the screen.
            ARUIManager sides = canvas.AddComponent<ARUIManager>();
            sides.m_animClip = UiKit.Curve();
            sides.m_leftTrans = left.transform;
            sides.m_rightTrans = right.transform;
            sides.m_hideTrans = UiKit.Group(hideRoot).transform;
            sides.m_ltStartPos = new Vector2(-580, 0);
            sides.m_ltEndPos = new Vector2(-780, 0);
            sides.m_rtStartPos = new Vector2(580, 0);
            sides.m_rtEndPos = new Vector2(780, 0);
            sides.m_htStartPos = new Vector2(0, -320);
            sides.m_htEndPos = new Vector2(0, -520);

            // The close-up's close button, shown at the top right while the close-up is on.
            CenterObjCloseButton close = Button("CenterCloseButton", arUI.transform, 560, 300).gameObject.AddComponent<CenterObjCloseButton>();
            orbit.m_CenterObjCloseButton = close;

            // ARObjManager and the components it looks up on its own object.
            managerObj.AddComponent<WindowTouchEventProcessor>();
            managerObj.AddComponent<ARObjTouchProcessor>();
            managerObj.AddComponent<CommentaryManager>();
            managerObj.AddComponent<ARDataSetManager>();
            ARObjPool pool = managerObj.AddComponent<ARObjPool>();
            pool.PrefabsForID = new GameObject[0];
            // objects loading in the background wait here, unseen, until their card shows them
            pool.m_BackupRoot = Child("BackupRoot", managerObj);
            pool.m_BackupRoot.SetActive(false);
            managerObj.AddComponent<ARIntroParticleManager>().m_ParticlePrefab = new[] { ARPrefabs.IntroParticle };
            InfoPanel(managerObj.AddComponent<ARInfoPanelManager>(), arUI, input.m_ShowInfoButton);
            ARObjManager manager = managerObj.AddComponent<ARObjManager>();
            manager.m_MaxNormalShowTargetNum = 2;
            manager.m_ARCam = cam;
            manager.m_VideoCam = videoCam;
            manager.m_CenterCam = centerCam;
            manager.m_CenterObjRoot = centerRoot;
            manager.m_LocalePanelScript = LocalePanel(arUI, manager, input.m_ChangeLocaleButton);

            Scenes.Root("EventSystem").AddComponent<EventSystem>();
        }

        // The share screen and the toast come from the share part: InputManager and ARObjManager are given them here.
        [ScenePart(1, 90)]
        static void Link()
        {
            InputManager input = null;
            ShareMomentsManager share = null;
            NotifyMsgManager notify = null;
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                input = input ?? root.GetComponentInChildren<InputManager>(true);
                share = share ?? root.GetComponentInChildren<ShareMomentsManager>(true);
                notify = notify ?? root.GetComponentInChildren<NotifyMsgManager>(true);
            }
            input.m_ShareMomentsManager = input.m_ShareMomentsManager ?? share;
            ARObjManager manager = input.m_ARObjManagerObj.GetComponent<ARObjManager>();
            manager.m_NotifyManager = manager.m_NotifyManager ?? notify;
        }

        // The info panel slides in from the left (hidden -1000, middle -700, shown -350) with the info button 300 to its
        // right; it blocks touches on itself only.
        static void InfoPanel(ARInfoPanelManager info, GameObject arUI, Button infoButton)
        {
            info.m_InfoBg = UiKit.Obj("InfoBg", arUI.transform);
            UiKit.Group(info.m_InfoBg);
            UiKit.Place(info.m_InfoBg, -1000, 0);
            UiKit.Rect(info.m_InfoBg).sizeDelta = new Vector2(480, 560);
            info.m_InfoTitleImg = UiKit.Image("InfoTitle", info.m_InfoBg.transform);
            info.m_ImgPanel = UiKit.RawImage("InfoPage", info.m_InfoBg.transform);
            info.m_ImgPanel.rectTransform.sizeDelta = new Vector2(480, 560);
            info.m_FrameTex = UiKit.Texture(480, 560);
            info.m_InnerMask = UiKit.Texture(480, 560);
            info.m_BlankTex = UiKit.Texture(480, 560);
            info.m_CombineMat = UiKit.Material("Custom/CombinePage");
            info.m_MoveBtn = infoButton;
            info.m_DisOfBtnAndPanel = new Vector2(300, 0);
            info.m_MiddlePos = new Vector2(-700, 0);
            info.m_ShowPos = new Vector2(-350, 0);
            info.m_FadeTimeFirst = 0.2f;
            info.m_FadeTime = 0.3f;
            info.m_FadeCurveFirst = UiKit.Curve();
            info.m_MovingCurve = UiKit.Curve();
            info.m_AutoClose = true;
            info.m_InterruptTouch = false;
        }

        // The language panel on the right: a toggle Btn_i per locale (the four sprite sets) in one group, opened by the
        // locale button.
        static LocalePanelScript LocalePanel(GameObject arUI, ARObjManager manager, Button localeButton)
        {
            GameObject go = UiKit.Obj("LocalePanel", arUI.transform);
            LocalePanelScript panel = go.AddComponent<LocalePanelScript>();
            ToggleGroup group = go.AddComponent<ToggleGroup>();
            Sprite[] sprites = new Sprite[4];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = UiKit.Sprite();
                Toggle t = UiKit.Toggle("Btn_" + i, go.transform, i == 0);
                t.group = group;
                t.gameObject.AddComponent<Image>();
                t.gameObject.AddComponent<LocaleToggleScript>().m_LocaleIndex = i;
            }
            panel.m_LocaleBtnSprite = panel.m_LocaleCNSprite = panel.m_LocaleHskSprite = sprites;
            panel.m_LocaleKekzSprite = panel.m_LocaleWwezSprite = sprites;
            panel.m_LocaleBtn = localeButton;
            panel.m_ARManager = manager;
            panel.m_ShowPos = new Vector2(400, 0);
            panel.m_HidePos = new Vector2(900, 0);
            panel.m_FadeTime = 0.3f;
            panel.m_MovingCurve = UiKit.Curve();
            panel.m_InterruptTouch = false;
            return panel;
        }

        static Button Button(string name, Component parent, float x, float y)
        {
            Button b = UiKit.Button(name, parent);
            UiKit.Place(b.gameObject, x, y);
            return b;
        }

        static GameObject Child(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // Beyond the 1280 x 720 canvas: the sum of local positions up to the canvas.
        static bool OffScreen(Transform t)
        {
            Vector3 p = Vector3.zero;
            for (; t != null && t.GetComponent<Canvas>() == null; t = t.parent)
            {
                p += t.localPosition;
            }
            return Mathf.Abs(p.x) > 640 || Mathf.Abs(p.y) > 360;
        }

        static string ARObject(ARObjScript obj)
        {
            string s = "[AR object";
            foreach (Animation anim in obj.GetComponentsInChildren<Animation>())
            {
                foreach (AnimationState state in anim)
                {
                    s += state.enabled ? ", playing \"" + state.name + "\"" : "";
                }
            }
            ARObjCommentaryClass voice = obj.GetComponent<ARObjCommentaryClass>();
            foreach (AudioSource a in voice != null ? voice.m_CommAudios : new AudioSource[0])
            {
                s += a.isPlaying ? ", narration \"" + a.clip.name + "\"" : "";
            }
            ARObjInfoPanel pages = obj.GetComponent<ARObjInfoPanel>();
            ARInfoPanelManager info = Object.FindObjectOfType<ARInfoPanelManager>();
            int count = pages != null ? PageCount(pages) : 0;
            s += pages != null && info != null && info.CurrentPanelID() == pages.m_ID ? ", info panel " + count + (count == 1 ? " page" : " pages") : "";
            return s + "]";
        }

        // The object's info pages in the locale in use, or in locale 0 when it has none in that one.
        public static int PageCount(ARObjInfoPanel pages)
        {
            int locale = System.Array.IndexOf(pages.m_LocaleIndex, Toolbox.Instance.GetLocale()) >= 0 ? Toolbox.Instance.GetLocale() : 0;
            return System.Array.FindAll(pages.m_LocaleIndex, l => l == locale).Length;
        }
    }
}
