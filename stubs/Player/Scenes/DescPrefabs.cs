// Prefabs of the description overlays: the topic button of template 1, and the description data of the demo
// card's object for template 1 (three topics, a model each) and template 3 (two buttons opening paged panels);
// and the video screen and description parts of the second demo card's model.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class DescPrefabs
    {
        // The AR object id both descriptions are keyed by: ARObjDummy.m_ID of the demo card tar_demo2.
        public const int DemoObjID = 2;

        public static GameObject TopicButton, Desc1Demo, Desc3Demo;

        [PrefabPart]
        static void Register()
        {
            TopicButton = EngineHost.CreatePrefab("DescTopicButton");
            TopicButton.AddComponent<RectTransform>();
            TopicButton.AddComponent<Image>();
            TopicButton.AddComponent<Button>();
            TopicButton.AddComponent<DescTemp1.DescButtonClass>();
            TopicButton.AddComponent<NamedByLabel>();
            UiKit.Label("Text", TopicButton.transform, "");

            // Template 1: topic i shows model m_TopicObjects[m_TopicObjIndex[i]].
            Desc1Demo = EngineHost.CreatePrefab("Desc1Demo");
            DescTemp1.DescInfoScript info = Desc1Demo.AddComponent<DescTemp1.DescInfoScript>();
            info.m_ParentID = DemoObjID;
            info.m_TopicName = new[] { "整体", "细节", "内部" };
            info.m_TopicObjIndex = new[] { 0, 1, 2 };
            info.m_TopicObjects = new[] { Model("DemoWhole"), Model("DemoDetail"), Model("DemoInside") };

            // Template 3: backdrop, a button a panel, the model in front of the fixed camera.
            Desc3Demo = EngineHost.CreatePrefab("Desc3Demo");
            DescTemp3.DescObjScript obj = Desc3Demo.AddComponent<DescTemp3.DescObjScript>();
            obj.m_ID = DemoObjID;
            obj.m_BGTexture = UiKit.Texture();
            obj.m_Buttons = new[] { PanelButton(0, "介绍", -200), PanelButton(1, "图集", 200) };
            obj.m_DescPanels = new[] { Panel(0, 3), Panel(1, 2) };
            obj.m_3DGameObj = Model("DemoModel");

            // runs after ARPrefabs.Register (parts run in class name order), which made the model
            GameObject model = Resources.Load<GameObject>("mdl_demo2");
            if (model != null)
            {
                AddVideoAndDescParts(model);
            }
        }

        // The model's clips go to a sub animation beside a video one, under a combined animation: group 0 idle,
        // group i+1 trigger clip i, then the video groups. New parts: PlayButton plays the video clips (the model's
        // video ids) on the Screen quad above the body in order, RepeatButton round and round, RandomButton at
        // random; Book opens description 1, Board description 3.
        static void AddVideoAndDescParts(GameObject model)
        {
            ARObjAnimClass clips = model.GetComponent<ARObjAnimClass>();
            GameObject visible = clips.m_AnimObj;
            ARObjSubAnimClass clipSub = visible.AddComponent<ARObjSubAnimClass>();
            clipSub.m_AnimObject = visible;
            clipSub.m_AnimName = new[] { clips.m_IdleAnimName }.Concat(clips.m_TriggerAnimNames).ToArray();
            clipSub.m_AnimTimeOverride = new float[clipSub.m_AnimName.Length];
            int triggers = clips.m_TriggerAnimNames.Length;
            UnityEngine.Object.DestroyImmediate(clips);

            GameObject screen = Box("Screen", visible, new Vector3(0, 6, 0), new Vector3(4, 2.25f, 1));
            Material mat = UiKit.Material("Custom/VideoColor");
            mat.SetColor("_MainColor", Color.white);
            screen.GetComponent<MeshRenderer>().sharedMaterial = mat;
            GameObject screenBG = new GameObject("ScreenBG");
            screenBG.transform.SetParent(visible.transform, false);
            screenBG.AddComponent<MeshRenderer>();
            VideoSetRTClass quad = screen.AddComponent<VideoSetRTClass>();
            UiKit.Set(quad, "m_VideoBGTrans", screenBG.transform);
            ARObjVideoAnimClass video = screen.AddComponent<ARObjVideoAnimClass>();
            video.m_VideoControllerManagerObjName = "VideoControllerManager";
            video.m_DisplayClass = quad;
            video.m_Videos = new System.Collections.Generic.List<VideoAnimClass>
            {
                new VideoAnimClass { FileName = "vid_demo1", SkipTime = 0.25f }, new VideoAnimClass { FileName = "vid_demo2", SkipTime = 0.25f }
            };
            video.m_VideoGroups = new[]
            {
                new VideoAnimGroup { m_Videos = new[] { 0, 1 } },
                new VideoAnimGroup { m_PlayOrder = VideoPlayOrder.Repeat, m_Videos = new[] { 0, 1 } },
                new VideoAnimGroup { m_PlayOrder = VideoPlayOrder.Random, m_Videos = new[] { 0, 1 } }
            };
            screen.AddComponent<EditVideoColorClass>();
            UiKit.Set(model.AddComponent<ARObjDisplayClass>(), "m_DisplayClassGroup", new BaseSetRTClass[] { quad });

            ARObjCombineAnimClass combine = model.AddComponent<ARObjCombineAnimClass>();
            combine.m_ARObjAnimSubClass = new ARObjSubAnimBaseClass[] { clipSub, video };
            combine.m_AnimGroups = new ARObjSubAnimGrouop[triggers + 4];
            for (int i = 0; i <= triggers; i++)
            {
                combine.m_AnimGroups[i] = new ARObjSubAnimGrouop { m_SubAnimPairs = new[] { new ARObjSubAnimPair { m_SubAnimObjIndex = 0, m_AnimIndex = i } } };
            }
            for (int i = 0; i < 3; i++)
            {
                combine.m_AnimGroups[triggers + 1 + i] = new ARObjSubAnimGrouop { m_SubAnimPairs = new[] { new ARObjSubAnimPair { m_SubAnimObjIndex = 1, m_AnimIndex = i } } };
            }
            combine.m_DefaultIdleAnimGroup = 0;

            // clicks: the model's parts play their clip groups; PlayButton, Book, Board, RepeatButton and RandomButton
            // are the next part ids
            ARObjScript obj = model.GetComponent<ARObjScript>();
            int n = obj.m_ColliderObjs.Length;
            obj.m_ColliderObjs = obj.m_ColliderObjs.Concat(new[] { Part("PlayButton", visible, new Vector3(4, 6, 0), new Vector3(1.5f, 1.5f, 1.5f)), Part("Book", visible, new Vector3(7, 2, 0), new Vector3(3, 3, 3)),
                Part("Board", visible, new Vector3(-7, 2, 0), new Vector3(3, 3, 3)), Part("RepeatButton", visible, new Vector3(-4, 6, 0), new Vector3(1.5f, 1.5f, 1.5f)),
                Part("RandomButton", visible, new Vector3(0, 8.5f, 0), new Vector3(1.5f, 1.5f, 1.5f)) }).ToArray();
            ARObjLogicClass logic = model.GetComponent<ARObjLogicClass>();
            logic.m_DestIndex = logic.m_DestIndex.Select(d => d + 1).Concat(new[] { triggers + 1, 1, 3, triggers + 2, triggers + 3 }).ToArray();
            logic.m_ClickAction = logic.m_ClickAction.Concat(new[] { ARObjLogicClass.ClickAction.PlayTriggerAnim,
                ARObjLogicClass.ClickAction.SwitchScene, ARObjLogicClass.ClickAction.SwitchScene, ARObjLogicClass.ClickAction.PlayTriggerAnim,
                ARObjLogicClass.ClickAction.PlayTriggerAnim }).ToArray();
            logic.m_ClickID = logic.m_ClickID.Concat(Enumerable.Range(n, 5)).ToArray();
            logic.m_Phase = logic.m_Phase.Concat(new int[5]).ToArray();
            logic.m_PostAnimIndex = logic.m_PostAnimIndex.Concat(new[] { -1, -1, -1, -1, -1 }).ToArray();
            logic.m_CurrentStates = logic.m_CurrentStates.Concat(Enumerable.Range(0, 5).Select(i => new ARObjLogicClass.StateBlock
                { m_States = new System.Collections.Generic.List<ARObjLogicClass.StateExpression>() })).ToArray();
        }

        // A unit box scaled to size; a part also takes taps.
        static GameObject Box(string name, GameObject parent, Vector3 pos, Vector3 size)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = pos;
            go.transform.localScale = size;
            go.AddComponent<MeshRenderer>();
            return go;
        }

        static GameObject Part(string name, GameObject parent, Vector3 pos, Vector3 size)
        {
            GameObject go = Box(name, parent, pos, size);
            go.AddComponent<BoxCollider>();
            return go;
        }

        static GameObject Model(string name)
        {
            GameObject go = EngineHost.CreatePrefab(name);
            go.AddComponent<MeshRenderer>().sharedMaterial = UiKit.Material("Standard");
            return go;
        }

        static GameObject PanelButton(int id, string label, float x)
        {
            GameObject go = EngineHost.CreatePrefab("PanelButton" + id);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            UiKit.Label("Text", go.transform, label);
            DescTemp3.DescButtonScript b = go.AddComponent<DescTemp3.DescButtonScript>();
            b.m_ButtonID = id;
            b.m_PosX = x;
            b.m_PosY = -280;
            return go;
        }

        // A framed panel of pages that slides in from the left; its buttons are named after it.
        static GameObject Panel(int id, int pages)
        {
            GameObject go = EngineHost.CreatePrefab("DescPanel" + id);
            go.AddComponent<RectTransform>();
            go.AddComponent<CanvasGroup>();
            DescTemp3.DescPanelScript p = go.AddComponent<DescTemp3.DescPanelScript>();
            p.m_ID = id;
            p.m_MovingCurve = UiKit.Curve();
            p.m_HidePos = new Vector2(-1280, 0);
            p.m_VisPos = Vector2.zero;
            p.m_FadeTime = 0.5f;
            p.m_DispPanel = UiKit.RawImage("Page", go.transform);
            p.m_CloseButton = UiKit.Button("Panel" + id + "Close", go.transform);
            p.m_NextPageButton = UiKit.Button("Panel" + id + "Next", go.transform);
            p.m_PrevPageButton = UiKit.Button("Panel" + id + "Prev", go.transform);
            p.m_CombinePageShader = Shader.Find("Custom/CombinePage");
            p.m_FrameTexture = UiKit.Texture(800, 600);
            p.m_FrameAlphaTexture = UiKit.Texture(800, 600);
            p.m_Pages = new Texture2D[pages];
            for (int i = 0; i < pages; i++)
            {
                p.m_Pages[i] = UiKit.Texture(800, 600);
            }
            p.m_RTSizeX = 800;
            p.m_RTSizeY = 600;
            return go;
        }
    }

    // Names a made button after its label, so that `click` can tell the topic buttons apart.
    public class NamedByLabel : MonoBehaviour
    {
        void Start()
        {
            name = GetComponentInChildren<Text>().text;
        }
    }
}
