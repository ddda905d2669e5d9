// Resources prefabs that the start loads by name: the waiting panel and the three scene-transition canvases.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class StartPrefabs
    {
        [PrefabPart]
        static void Register()
        {
            // Instantiated without a parent, so it carries its own canvas; the button covers the panel.
            GameObject panel = UiKit.Prefab("WaitingPanelPrefab");
            panel.AddComponent<Canvas>();
            UiKit.Group(panel);
            WaitingPanelClass waiting = panel.AddComponent<WaitingPanelClass>();
            waiting.m_MovingCurve = UiKit.Curve();
            waiting.m_Button = UiKit.Button("PanelButton", panel.transform);
            waiting.m_Text = UiKit.Label("PanelText", panel.transform, "");

            Transit("TransitCanvas");
            Transit("TransitCanvas_trial");
            Transit("TransitCanvasAI");
        }

        // A cover that slides over the screen, with a spinner that moves with it.
        static void Transit(string name)
        {
            GameObject canvas = UiKit.Prefab(name);
            canvas.AddComponent<Canvas>();
            SceneTransitObjScript transit = canvas.AddComponent<SceneTransitObjScript>();
            transit.m_BGPanelImg = UiKit.RawImage("BG", canvas.transform);
            transit.m_AnimPanelImg = UiKit.RawImage("Spinner", transit.m_BGPanelImg.transform);
            transit.m_BGSourceImg = UiKit.Texture();
            transit.m_CropMaterial = UiKit.Material();
            transit.m_MovingCurve = UiKit.Curve();
            transit.m_AnimTime = 0.5f;
        }
    }
}
