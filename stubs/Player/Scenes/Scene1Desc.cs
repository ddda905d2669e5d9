// Scene 1, description and video part: the description templates 1 (3D model with topic buttons) and 3 (slide-in
// panels) under the dispatcher on InputManager's UI canvas, their cameras, the video players the objects' video
// parts borrow, the video camera that follows the AR camera, and the video colour tuner's controls.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VideoControl;

namespace Player
{
    public static class Scene1Desc
    {
        // `show` tells where a description backdrop is, what the 3D window shows and from where, a panel's page,
        // the clip a video player was given and what a video quad shows.
        static Scene1Desc()
        {
            PlayerCommands.Describers.Add(go => go.GetComponent<DescTemp1.DescBGScript>() is DescTemp1.DescBGScript b ? Backdrop(b.m_BGPanel)
                : go.GetComponent<DescTemp3.DescBGScript>() is DescTemp3.DescBGScript b3 ? Backdrop(b3.m_BGPanel) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<Desc3DImageScript>() != null ? View(go) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<DescTemp3.DescPanelScript>() is DescTemp3.DescPanelScript p
                ? "[Panel page " + ((int)Get(p, "m_CurrentPage") + 1) + "/" + p.m_Pages.Length + "]" : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<VideoPlayerControlClass>() is VideoPlayerControlClass v ? Video(v) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<VideoSetRTClass>() is VideoSetRTClass q && q.GetComponent<Renderer>().sharedMaterial is Material m
                ? "[Video quad " + (m.mainTexture is RenderTexture ? "movie" : m.mainTexture != null ? "idle picture" : "blank")
                + ((int)Get(q, "m_CurentRootType") == 0 && !(bool)Get(q, "m_bFullScreen") ? ", on the card]" : ", full screen]") : null);
        }

        [ScenePart(1, 60)]
        static void Templates()
        {
            InputManager input = null;
            foreach (GameObject r in EngineHost.GetRootObjects())
            {
                input = input ?? r.GetComponentInChildren<InputManager>(true);
            }
            GameObject ui = input.m_UICanvas;
            DescSceneDispatcher dispatcher = ui.GetComponent<DescSceneDispatcher>();
            if (dispatcher == null)
            {
                dispatcher = ui.AddComponent<DescSceneDispatcher>();
            }
            // the models and cameras of the descriptions, away from the cards
            GameObject view = Scenes.Root("DescView");
            view.transform.position = new Vector3(0, -1000, 0);

            // Template 1: backdrop from above, topic list from the left (home x -500), 3D window on the right
            GameObject t1 = UiKit.Obj("DescTemp1", ui.transform);
            UiKit.Group(t1);
            DescTemp1.DescBGScript bg1 = t1.AddComponent<DescTemp1.DescBGScript>();
            bg1.m_MovingCurve = UiKit.Curve();
            bg1.m_AnimTime = 0.5f;
            bg1.m_BGPanel = UiKit.RawImage("Desc1BG", t1.transform).gameObject;
            bg1.m_SidePanel = UiKit.Obj("SidePanel", t1.transform);
            UiKit.Place(bg1.m_SidePanel, -500, 0);
            DescTemp1.DescSidePanelScript side = bg1.m_SidePanel.AddComponent<DescTemp1.DescSidePanelScript>();
            GameObject mask = UiKit.Obj("ButtonMask", side);
            mask.AddComponent<ScrollRect>();
            side.m_ButtonPanelObj = UiKit.Obj("Buttons", mask.transform);
            side.m_DescButtonPrefab = DescPrefabs.TopicButton;
            side.m_DescCanvasObj = t1;
            side.m_FadeCurve = UiKit.Curve();
            side.m_FadeTime = 0.3f;
            side.m_ButtonFadeOffsetTime = 0.1f;
            t1.AddComponent<DescTemp1.DescPrefabManager>().m_DescPrefabs = new[] { DescPrefabs.Desc1Demo };
            DescTemp1.DescCanvasScript c1 = t1.AddComponent<DescTemp1.DescCanvasScript>();
            c1.m_CloseBut = UiKit.Button("Desc1Close", bg1.m_BGPanel.transform, "关闭");
            UiKit.Place(c1.m_CloseBut.gameObject, 440, 320);
            // the window: 960 x 600 pixels from (300, 60), vertical offsets symmetric (the touch rect is taken from them)
            RawImage window = UiKit.RawImage("Desc3DImage", t1.transform);
            window.rectTransform.anchorMin = Vector2.zero;
            window.rectTransform.anchorMax = Vector2.one;
            window.rectTransform.offsetMin = new Vector2(300, 60);
            window.rectTransform.offsetMax = new Vector2(-20, -60);
            Desc3DImageScript image = window.gameObject.AddComponent<Desc3DImageScript>();
            image.m_MovingCurve = UiKit.Curve();
            image.m_AnimTime = 0.3f;
            window.gameObject.SetActive(false);
            c1.m_Desc3DImage = window.gameObject;
            GameObject modelRoot = new GameObject("DescModelRoot");
            modelRoot.transform.SetParent(view.transform, false);
            GameObject cam1 = new GameObject("Desc3DCamera");
            cam1.transform.SetParent(view.transform, false);
            cam1.AddComponent<Camera>();
            cam1.AddComponent<WindowTouchEventProcessor>();
            DescCameraScript orbit = cam1.AddComponent<DescCameraScript>();
            orbit.m_DescModelRoot = modelRoot;
            // a full-width drag turns half a turn, a full-height one tilts 2 radians (as the close-up camera)
            orbit.m_PanModifyVars = new Vector3(3.14f, 0, 1);
            orbit.m_TiltModifyVars = new Vector3(2, 0, 1);
            cam1.SetActive(false);
            c1.m_Desc3DCameraObj = cam1;

            // Template 3: backdrop from above showing what its two cameras draw, the panel buttons and the panels
            GameObject t3 = UiKit.Obj("DescTemp3", ui.transform);
            DescTemp3.DescBGScript bg3 = t3.AddComponent<DescTemp3.DescBGScript>();
            bg3.m_MovingCurve = UiKit.Curve();
            bg3.m_AnimTime = 0.5f;
            bg3.m_BGPanel = UiKit.RawImage("Desc3BG", t3.transform).gameObject;
            DescTemp3.DescShowManager show = t3.AddComponent<DescTemp3.DescShowManager>();
            show.m_ButtonGroup = UiKit.Obj("PanelButtons", bg3.m_BGPanel.transform);
            UiKit.Group(show.m_ButtonGroup).alpha = 0;
            show.m_DescButtonGroup = show.m_ButtonGroup.AddComponent<DescTemp3.DescButtonGroupScript>();
            show.m_DescButtonGroup.m_FadeCurve = UiKit.Curve();
            show.m_ParentObj = UiKit.Obj("Panels", bg3.m_BGPanel.transform);
            t3.AddComponent<DescTemp3.DescPrefabManager>().m_DescPrefabs = new[] { DescPrefabs.Desc3Demo };
            DescTemp3.DescScene3Class c3 = t3.AddComponent<DescTemp3.DescScene3Class>();
            c3.m_CloseBut = UiKit.Button("Desc3Close", bg3.m_BGPanel.transform, "关闭");
            UiKit.Place(c3.m_CloseBut.gameObject, 580, 320);
            c3.m_ARManager = input.m_ARObjManagerObj.GetComponent<ARObjManager>();
            c3.m_DescRT = new RenderTexture(1280, 720, 24);
            GameObject bgCam = new GameObject("Desc3BGCamera");
            bgCam.transform.SetParent(view.transform, false);
            bgCam.transform.localPosition = new Vector3(100, 0, 0);
            bgCam.AddComponent<Camera>().targetTexture = c3.m_DescRT;
            GameObject plane = new GameObject("Desc3BGPlane");
            plane.transform.SetParent(bgCam.transform, false);
            plane.transform.localPosition = new Vector3(0, 0, 10);
            plane.AddComponent<MeshRenderer>().sharedMaterial = UiKit.Material("Unlit/Texture");
            show.m_BGCam = bgCam.AddComponent<DescTemp3.FixedBGCameraScript>();
            show.m_BGCam.m_BGPlane = plane;
            GameObject modelCam = new GameObject("Desc3ModelCamera");
            modelCam.transform.SetParent(view.transform, false);
            modelCam.transform.localPosition = new Vector3(100, 0, 0);
            Camera mc = modelCam.AddComponent<Camera>();
            mc.targetTexture = c3.m_DescRT;
            mc.clearFlags = CameraClearFlags.Depth;
            show.m_3DCam = modelCam.AddComponent<DescTemp3.Fixed3DCameraScript>();
            bgCam.SetActive(false);
            modelCam.SetActive(false);

            BaseDescSceneClass[] old = dispatcher.m_DescSceneTemplate ?? new BaseDescSceneClass[0];
            dispatcher.m_DescSceneTemplate = new BaseDescSceneClass[old.Length + 2];
            old.CopyTo(dispatcher.m_DescSceneTemplate, 0);
            dispatcher.m_DescSceneTemplate[old.Length] = c1;
            dispatcher.m_DescSceneTemplate[old.Length + 1] = c3;
        }

        [ScenePart(1, 61)]
        static void Video()
        {
            // the players the objects' video parts borrow, found by this name
            GameObject players = Scenes.Root("VideoControllerManager");
            VideoPlayerControlManager manager = players.AddComponent<VideoPlayerControlManager>();
            manager.m_Controls = new[] { VideoPlayer("VideoPlayer0", players), VideoPlayer("VideoPlayer1", players) };
            // the second player has no idle picture at start: one given later is fitted to its own 2:1 size
            manager.m_Controls[1].m_IdleTex = null;
            manager.m_Controls[1].m_CustomIdleSizeMode = VideoPlayerControlClass.CustomIdleTextureSizeMode.CustomSizeCrop;
            manager.m_Controls[1].m_IdleSizeX = 512;
            manager.m_Controls[1].m_IdleSizeY = 256;

            // the camera that draws full-screen video follows the AR camera
            ARObjManager ar = null;
            foreach (GameObject r in EngineHost.GetRootObjects())
            {
                ar = ar ?? r.GetComponentInChildren<ARObjManager>(true);
            }
            if (ar.m_VideoCam != null && ar.m_ARCam != null)
            {
                UiKit.Set(ar.m_VideoCam.gameObject.AddComponent<FullScreenVideoCam>(), "m_ARCamera", ar.m_ARCam);
            }

            // the video colour tuner's controls (EditVideoColorClass shows them while a video quad carrying it is on)
            GameObject edit = UiKit.Obj("Edit", Scenes.Root("Canvas").transform);
            foreach (string name in new[] { "RInBtn", "RDeBtn", "GInBtn", "GDeBtn", "BInBtn", "BDeBtn" })
            {
                UiKit.Button(name, edit.transform, name.Substring(0, 1) + (name[1] == 'I' ? "+" : "-")).gameObject.SetActive(false);
            }
            foreach (string name in new[] { "RText", "GText", "BText" })
            {
                UiKit.Label(name, edit.transform, "").gameObject.SetActive(false);
            }
        }

        static VideoPlayerControlClass VideoPlayer(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<VideoPlaybackScript_Alt>();
            VideoPlayerControlClass c = go.AddComponent<VideoPlayerControlClass>();
            c.m_MovieBlitShader = Shader.Find("Custom/MovieBlit");
            c.m_MovieBlitShader_Alpha = Shader.Find("Custom/MovieBlitAlpha");
            c.m_IdleBlitShader = Shader.Find("Custom/IdleBlit");
            c.m_IdleTex = UiKit.Texture(640, 360);
            return c;
        }

        static string Backdrop(GameObject bg)
        {
            float y = bg.transform.localPosition.y;
            return y >= 720 ? "[Backdrop off screen]" : y <= 0 ? "[Backdrop on screen]" : "[Backdrop sliding]";
        }

        // The shown model and the camera's orbit around it: yaw and tilt in radians, distance.
        static string View(GameObject window)
        {
            DescCameraScript cam = window.GetComponentInParent<DescTemp1.DescCanvasScript>().m_Desc3DCameraObj.GetComponent<DescCameraScript>();
            string model = "none";
            foreach (Transform child in cam.m_DescModelRoot.transform)
            {
                model = child.gameObject.activeSelf ? child.name : model;
            }
            Vector3 d = cam.transform.position - cam.m_DescModelRoot.transform.position;
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[3D view \"{0}\" yaw {1:0.00} tilt {2:0.00} distance {3:0.00}]",
                model, Math.Atan2(d.z, d.x), Math.Asin(d.y / d.magnitude), d.magnitude);
        }

        // The clip a player was last given (its state shows as [Movie]).
        static string Video(VideoPlayerControlClass v)
        {
            string file = (string)Get(v, "m_LoadFileName");
            return file != null ? "[Video \"" + System.IO.Path.GetFileName(file) + "\"]" : null;
        }

        static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
