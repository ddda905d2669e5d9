// Scene 0, start part: the root canvas with StartSceneClass and the root page stack, the background page (0),
// main menu (1), welcome page (2), start-up spinner (11), the start-up helpers, the toast and the event system.
using ResourceManager;
using StartScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Scene0Start
    {
        // Pages reach the root stack through transform.root: StartCanvas is the one top-level canvas.
        [ScenePart(0, 0)]
        static void Pages()
        {
            GameObject root = Scenes.Root("StartCanvas");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<PageStackManager>();
            root.AddComponent<StartSceneClass>();
            Transform t = root.transform;

            // Start-up helpers, always active: the resource helper (also used by product downloads)
            // and the special users (no phone number, m_AllActivate off).
            GameObject helper = UiKit.Obj("ResourceHelper", t);
            helper.AddComponent<ResourceTaskHelper>();
            helper.AddComponent<ResourceHelperInitializer>();
            PrepackResources prepack = helper.AddComponent<PrepackResources>();
            SpecialUserClass special = UiKit.Obj("SpecialUser", t).AddComponent<SpecialUserClass>();
            special.m_PhoneNums = new string[0];
            special.m_AllActivate = false;

            // 0: background
            MainPageBG bg = UiKit.Page<MainPageBG>("MainPageBG", t);
            bg.gameObject.AddComponent<RawImage>();
            bg.m_BGSourceImg = UiKit.Texture();
            bg.m_CropMaterial = UiKit.Material();

            // 1: main menu; Vector4s hold hidden xy, shown zw
            MainPageButton menu = UiKit.Page<MainPageButton>("MainPageButton", t);
            menu.m_StartRootRT = UiKit.Rect(UiKit.Obj("StartRoot", menu));
            menu.m_StartButton = UiKit.Button("StartButton", menu.m_StartRootRT);
            menu.m_SettingRootRT = UiKit.Place(UiKit.Obj("SettingRoot", menu), 500, -250);
            menu.m_SettingButtonShadow = UiKit.Rect(UiKit.Image("SettingButtonShadow", menu.m_SettingRootRT).gameObject);
            menu.m_SettingButton = UiKit.Button("SettingButton", menu.m_SettingRootRT);
            menu.m_InstructionButton = UiKit.Button("InstructionButton", menu);
            UiKit.Place(menu.m_InstructionButton.gameObject, -500, -250);
            menu.m_StartRootRTScale = new Vector4(0.5f, 0.5f, 1, 1);
            menu.m_StartRootRTPos = new Vector4(0, -400, 0, 0);
            menu.m_SettingRootRTPos = new Vector4(500, -500, 500, -250);
            menu.m_InstructionPos = new Vector4(-500, -500, -500, -250);
            menu.m_FadeCurve = UiKit.Curve();

            // 2: welcome page; each button under its own animated root; Vector4s hold shown xy, hidden zw
            UserLogRootPage welcome = UiKit.Page<UserLogRootPage>("UserLogRootPage", t);
            welcome.gameObject.AddComponent<RawImage>();
            Transform buttons = UiKit.Obj("Buttons", welcome).transform;
            welcome.m_ButtonCanvasGroup = UiKit.Group(buttons.gameObject);
            welcome.m_SignUpButton = UiKit.Button("SignUpButton", UiKit.Obj("SignUpRoot", buttons).transform);
            welcome.m_SignInButton = UiKit.Button("SignInButton", UiKit.Obj("SignInRoot", buttons).transform);
            welcome.m_TrialButton = UiKit.Button("TrialButton", UiKit.Obj("TrialRoot", buttons).transform);
            welcome.m_InstructButton = UiKit.Button("InstructButton", UiKit.Obj("InstructRoot", buttons).transform);
            welcome.m_SignupRootAnimPos = new Vector4(0, 0, 0, -800);
            welcome.m_SigninRootAnimPos = new Vector4(0, -120, 0, -800);
            welcome.m_TrialRootAnimPos = new Vector4(0, -240, 0, -800);
            welcome.m_InstructRootAnimPos = new Vector4(560, -300, 800, -300);
            welcome.m_SignupRootAnimScale = welcome.m_SigninRootAnimScale = new Vector4(1, 1, 0.5f, 0.5f);
            welcome.m_TrialRootAnimScale = welcome.m_InstructRootAnimScale = new Vector4(1, 1, 0.5f, 0.5f);
            welcome.m_FadeCurve = UiKit.Curve();

            // 11: start-up spinner with the start-up tasks
            StartupWaitingPage spinner = UiKit.Page<StartupWaitingPage>("StartupWaitingPage", t);
            spinner.m_MovingCurve = UiKit.Curve();
            spinner.m_AnimRectTrans = UiKit.Rect(UiKit.Image("Spinner", spinner).gameObject);
            StartupTaskClass tasks = spinner.gameObject.AddComponent<StartupTaskClass>();
            tasks.m_ResInfoHelper = helper.GetComponent<ResourceTaskHelper>();
            tasks.m_PrepackAssets = prepack;
            tasks.m_SpecialUser = special;
        }

        // Drawn over every page: the toast; and the scene's event system.
        [ScenePart(0, 1000)]
        static void Overlays()
        {
            GameObject root = Scenes.Root("StartCanvas");
            GameObject toast = UiKit.Obj("NotifyMsg", root.transform);
            UiKit.Group(toast).alpha = 0;
            NotifyMsgManager notify = toast.AddComponent<NotifyMsgManager>();
            notify.m_ChildText = UiKit.Label("NotifyText", toast.transform, "");
            notify.m_FadeCurve = UiKit.Curve();
            root.GetComponent<StartSceneClass>().m_NotifyManager = notify;

            Scenes.Root("EventSystem").AddComponent<EventSystem>();
        }
    }
}
