// Scene 1, interaction part: the first-run AR help (description template 2, three pages) under the AR canvas's
// dispatcher; the first demo card's object gets a phase with the second demo card (its own idle then) and a jump sound
// fired by its clip; `show` tells an object's turn, phase and sound, the info page, the camera and the close-up view.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace Player
{
    public static class Scene1Interaction
    {
        static Scene1Interaction()
        {
            PlayerCommands.Describers.Add(go => go.GetComponent<ARObjScript>() is ARObjScript o && o.m_VisbleGameObj.activeSelf
                ? Pose(o) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<RawImage>() is RawImage r
                && Object.FindObjectOfType<ARInfoPanelManager>() is ARInfoPanelManager i && i.m_ImgPanel == r ? InfoPage(i) : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<VuforiaBehaviour>() != null ? CameraState() : null);
            PlayerCommands.Describers.Add(go => go.GetComponent<CenterCamScript>() is CenterCamScript c ? View(c) : null);
        }

        // The help over the AR view: active from the start with its pages off (its page stack maps them on Awake), shown
        // on the first visit; each page is a full-screen button (page 0 to the next page, the others close).
        [ScenePart(1, 62)]
        static void Help()
        {
            InputManager input = null;
            foreach (GameObject r in EngineHost.GetRootObjects())
            {
                input = input ?? r.GetComponentInChildren<InputManager>(true);
            }
            DescSceneDispatcher dispatcher = input.m_UICanvas.GetComponent<DescSceneDispatcher>();
            GameObject help = UiKit.Obj("DescTempStartUp", input.m_UICanvas.transform);
            UiKit.Group(help).alpha = 0;
            help.AddComponent<PageStackManager>();
            DescTempStartUp.DescSceneInstructionClass c2 = help.AddComponent<DescTempStartUp.DescSceneInstructionClass>();
            c2.m_MovingCurve = UiKit.Curve();
            c2.m_ARManager = input.m_ARObjManagerObj.GetComponent<ARObjManager>();

            GameObject first = UiKit.Obj("HelpPage0", help.transform);
            first.AddComponent<RawImage>();
            first.AddComponent<Button>();
            UiKit.Group(first);
            DescTempStartUp.InstructionPage1 p1 = first.AddComponent<DescTempStartUp.InstructionPage1>();
            p1.m_BGSourceImg = UiKit.Texture(1920, 1080);
            p1.m_CropMaterial = UiKit.Material("Custom/UVCrop");
            p1.m_MovingCurve = UiKit.Curve();
            HelpPage<DescTempStartUp.InstructionPage2>("HelpPage1", help).m_MovingCurve = UiKit.Curve();
            HelpPage<DescTempStartUp.InstructionPage3>("HelpPage2", help).m_MovingCurve = UiKit.Curve();
            foreach (Transform page in help.transform)
            {
                page.gameObject.SetActive(false);
            }

            BaseDescSceneClass[] old = dispatcher.m_DescSceneTemplate;
            dispatcher.m_DescSceneTemplate = new BaseDescSceneClass[old.Length + 1];
            old.CopyTo(dispatcher.m_DescSceneTemplate, 0);
            dispatcher.m_DescSceneTemplate[old.Length] = c2;
        }

        // Apart from the describers, so that they come after the AR part's (this runs when the prefabs are made).
        static class Demo
        {
            // Together with card_demo2 (object 2), or with the special card (id 7), the first demo card's object is in
            // phase 1: it dances instead of idling, and after a tap's clip it dances again. Its jump clip plays a sound
            // through an animation event.
            [PrefabPart]
            static void DemoCombination()
            {
                GameObject model = Resources.Load<GameObject>("mdl_demo1");
                ARObjAnimClass clips = model.GetComponent<ARObjAnimClass>();
                Animation anim = clips.m_AnimObj.GetComponent<Animation>();
                anim.AddClip(new AnimationClip { name = "dance", length = 2f, wrapMode = WrapMode.Loop }, "dance");
                clips.m_TriggerAnimNames = new[] { "wave", "jump", "dance" };
                AnimationClip jump = new AnimationClip { name = "jump", length = 1.5f, wrapMode = WrapMode.Once };
                jump.AddEvent(new AnimationEvent { functionName = "PlayAudio", time = 0.2f, intParameter = 0 });
                anim.AddClip(jump, "jump");
                ObjAnimEventClass sounds = clips.m_AnimObj.AddComponent<ObjAnimEventClass>();
                sounds.m_Audios = new[] { clips.m_AnimObj.AddComponent<AudioSource>() };
                sounds.m_Audios[0].clip = AudioClip.Create("jump sound", 22050, 1, 44100, false);
                sounds.m_AudioLocaleIndexs = new[] { 0 };

                // phase 1 rows: its idle (click id -1) and the two parts, each back to the dance afterwards
                ARObjLogicClass logic = model.GetComponent<ARObjLogicClass>();
                logic.m_Phase = new[] { 0, 0, 1, 1, 1 };
                logic.m_ClickID = new[] { 0, 1, -1, 0, 1 };
                logic.m_ClickAction = new ARObjLogicClass.ClickAction[5];
                logic.m_DestIndex = new[] { 0, 1, 2, 0, 1 };
                logic.m_PostAnimIndex = new[] { -1, -1, -1, 2, 2 };
                logic.m_CurrentStates = new ARObjLogicClass.StateBlock[5];
                for (int i = 0; i < 5; i++)
                {
                    logic.m_CurrentStates[i] = new ARObjLogicClass.StateBlock
                    {
                        m_States = new List<ARObjLogicClass.StateExpression>()
                    };
                }

                ARObjPhaseClass phase = model.AddComponent<ARObjPhaseClass>();
                phase.m_DestPhaseID = new[] { 1, 1 };
                phase.m_TargetSet = new[] { new ARObjPhaseClass.TargetSet { m_Targets = new[]
                {
                    new ARObjPhaseClass.Target { m_ID = 1, m_Type = ARObjPhaseClass.TargetType.NormalTarget },
                    new ARObjPhaseClass.Target { m_ID = 2, m_Type = ARObjPhaseClass.TargetType.NormalTarget },
                } }, new ARObjPhaseClass.TargetSet { m_Targets = new[]
                {
                    new ARObjPhaseClass.Target { m_ID = 1, m_Type = ARObjPhaseClass.TargetType.NormalTarget },
                    new ARObjPhaseClass.Target { m_ID = 7, m_Type = ARObjPhaseClass.TargetType.SPTarget },
                } } };
            }
        }

        static T HelpPage<T>(string name, GameObject help) where T : PageBaseClass
        {
            GameObject go = UiKit.Obj(name, help.transform);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            UiKit.Group(go);
            return go.AddComponent<T>();
        }

        // An object's turn on its card, its phase and the sound its clip plays.
        static string Pose(ARObjScript obj)
        {
            List<string> s = new List<string>();
            float yaw = (float)Get(obj, "m_YRotate");
            if (Mathf.Abs(yaw) >= 0.5f)
            {
                s.Add("turned " + yaw.ToString("0", CultureInfo.InvariantCulture) + "°");
            }
            ARObjPhaseClass phase = obj.GetComponent<ARObjPhaseClass>();
            if (phase != null && phase.GetCurrentPhase() > 0)
            {
                s.Add("phase " + phase.GetCurrentPhase());
            }
            foreach (ObjAnimEventClass sounds in obj.GetComponentsInChildren<ObjAnimEventClass>())
            {
                foreach (AudioSource a in sounds.m_Audios)
                {
                    if (a.isPlaying)
                    {
                        s.Add("sound \"" + a.clip.name + "\"");
                    }
                }
            }
            return s.Count > 0 ? "[" + string.Join(", ", s) + "]" : null;
        }

        // The page the info panel shows: the whole page number of its scroll position, of the object's pages in the
        // locale shown, and the name of that page.
        static string InfoPage(ARInfoPanelManager info)
        {
            ARObjInfoPanel pages = (ARObjInfoPanel)Get(info, "m_CurrentPanel");
            float offset = (float)Get(info, "m_PageOffset");
            Texture page = ((Material)Get(info, "m_CombineMat")).GetTexture(Shader.PropertyToID("_PageTex1"));
            return pages == null ? "[Info page blank]" : string.Format(CultureInfo.InvariantCulture,
                "[Info page {0} of {1}, scrolled to {2:0.00}, \"{3}\"]", Mathf.FloorToInt(offset) + 1, Scene1AR.PageCount(pages), offset, page.name);
        }

        // The device camera in use, and whether the AR camera's focus routine runs.
        static string CameraState()
        {
            object dir = Get(CameraDevice.Instance, "m_Direction");
            string name = dir.Equals(CameraDevice.CameraDirection.CAMERA_FRONT) ? "Front camera"
                : dir.Equals(CameraDevice.CameraDirection.CAMERA_BACK) ? "Back camera" : "Camera";
            return "[" + name + (Object.FindObjectOfType<ARObjManager>() is ARObjManager m && !(bool)Get(m, "m_bSetCamFocusMode") ? ", focusing]" : "]");
        }

        // Where the close-up camera looks from (pan and tilt in radians, distance) and its sideways shift in pixels.
        static string View(CenterCamScript cam)
        {
            Vector3 v = (Vector3)Get(cam, "m_ViewVar");
            Vector2 shift = (Vector2)Get(cam, "m_pointerDownDis");
            return string.Format(CultureInfo.InvariantCulture, "[pan {0:0.00} tilt {1:0.00} distance {2:0.0} shift {3:0},{4:0}]",
                v.x, v.y, v.z, shift.x, shift.y);
        }

        static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
