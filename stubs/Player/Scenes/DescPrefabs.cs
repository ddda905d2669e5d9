// Prefabs of the description overlays: the topic button of template 1, and the description data of the demo
// card's object for template 1 (three topics, a model each) and template 3 (two buttons opening paged panels).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class DescPrefabs
    {
        // The AR object id both descriptions are keyed by: ARObjDummy.m_ID of the demo card tar_demo1.
        public const int DemoObjID = 1;

        public static GameObject TopicButton, Desc1Demo, Desc3Demo;

        [PrefabPart]
        static void Register()
        {
            TopicButton = EngineHost.CreatePrefab("DescTopicButton");
            TopicButton.AddComponent<RectTransform>();
            TopicButton.AddComponent<Image>();
            TopicButton.AddComponent<Button>();
            TopicButton.AddComponent<DescTemp1.DescButtonClass>();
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
}
