// Scene 0, guide part: the instruction guide (root page 3) with its own stack - first page (0), pattern page (1),
// pages 2 to 5 -, the intro movie page (7), the about panel (14) and the main menu's about button.
using StartScene;
using StartScene.Instruction;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scene0Guide
    {
        // `show` gives the movie player's state, position and length.
        static Scene0Guide()
        {
            PlayerCommands.Describers.Add(go => go.GetComponent<VideoPlaybackScript_Alt>() is VideoPlaybackScript_Alt v && v.VideoPlayer != null
                ? "[Movie] " + v.VideoPlayer.GetStatus() + " " + v.VideoPlayer.GetCurrentPosition().ToString("0.0") + "/" + v.VideoPlayer.GetLength().ToString("0.0") + " s" : null);
        }

        [ScenePart(0, 30)]
        static void Pages()
        {
            Transform root = Scenes.Root("StartCanvas").transform;

            // 3: the guide, its pages on its own stack (filled from the child pages)
            InstructionPageRoot guide = UiKit.Page<InstructionPageRoot>("InstructionPageRoot", root);
            guide.gameObject.AddComponent<PageStackManager>();
            guide.m_MovingCurve = UiKit.Curve();

            // 0: close, web link and one thumbnail button a pattern
            InstructionPage1 first = UiKit.Page<InstructionPage1>("InstructionPage1", guide);
            Backdrop(first);
            first.m_CloseButton = UiKit.Button("CloseButton", first, "关闭");
            first.m_URLButton = UiKit.Button("URLButton", first, "官方网站");
            first.m_URLStr = "http://127.0.0.1/";
            first.m_CloseButtonPosGroup = new Vector4(560, 320, 600, 320);
            first.m_MovingCurve = UiKit.Curve();
            Texture2D[] patterns = { Pattern("pattern_1"), Pattern("pattern_2") };
            for (int i = 0; i < patterns.Length; i++)
            {
                UiKit.Button("PatternButton" + (i + 1), first, "图案" + (i + 1)).gameObject.AddComponent<InstructionPatternButtonScript>().m_Index = i;
            }

            // 1: one pattern large, with its save button; the page itself is a close button too
            InstructionPatternPage pattern = UiKit.Page<InstructionPatternPage>("InstructionPatternPage", guide);
            pattern.gameObject.AddComponent<Image>();
            pattern.gameObject.AddComponent<Button>();
            pattern.m_ShowTexs = patterns;
            pattern.m_ChildImgShow = UiKit.RawImage("PatternImage", pattern);
            pattern.m_DownloadButton = UiKit.Button("DownloadButton", pattern, "保存图案");
            pattern.m_CloseButton = UiKit.Button("PatternCloseButton", pattern, "关闭");
            pattern.m_DownloadButtonPosGroup = new Vector4(0, -300, 0, -300);
            pattern.m_MovingCurve = UiKit.Curve();

            // 2 to 5: tutorial pages with previous, next (not on the last) and close
            Tutorial<InstructionPage2>(guide, true);
            Tutorial<InstructionPage3>(guide, true);
            Tutorial<InstructionPage4>(guide, true);
            Tutorial<InstructionPage5>(guide, false);

            // 7: the intro movie, played from StreamingAssets onto a render texture
            IntroMoviePage movie = UiKit.Page<IntroMoviePage>("IntroMoviePage", root);
            movie.gameObject.AddComponent<RawImage>();
            movie.gameObject.AddComponent<VideoPlaybackScript_Alt>();
            movie.m_IdleTexture = UiKit.Texture();
            movie.m_MovieGenMat = UiKit.Material();
            movie.m_MovieShowMat = UiKit.Material();
            movie.m_RT = new RenderTexture(1280, 720, 0);
            movie.m_MovieName = "IntroMovie.mp4";
            movie.m_FadeOutCurve = UiKit.Curve();

            // 14: the about panel, opened from the main menu
            AboutPanel about = UiKit.Page<AboutPanel>("AboutPanel", root);
            Backdrop(about);
            UiKit.Label("AboutText", about, "关于");
            about.m_CloseButton = UiKit.Button("AboutCloseButton", about, "关闭");
            about.m_FadeOutCurve = UiKit.Curve();
            MainPageButton menu = root.GetComponentInChildren<MainPageButton>(true);
            menu.m_AboutButton = UiKit.Button("AboutButton", menu, "关于");
        }

        static void Tutorial<T>(Component guide, bool next) where T : PageBaseClass
        {
            T page = UiKit.Page<T>(typeof(T).Name, guide);
            Backdrop(page);
            UiKit.Set(page, "m_MovingCurve", UiKit.Curve());
            if (next)
            {
                UiKit.Set(page, "m_NextPageButton", UiKit.Button("NextButton", page, "下一页"));
            }
            UiKit.Set(page, "m_PrevPageButton", UiKit.Button("PrevButton", page, "上一页"));
            UiKit.Set(page, "m_CloseButton", UiKit.Button("CloseButton", page, "关闭"));
        }

        // A full-screen background cropped from a blank picture.
        static void Backdrop(Component page)
        {
            page.gameObject.AddComponent<RawImage>();
            UiKit.Set(page, "m_BGSourceImg", UiKit.Texture());
            UiKit.Set(page, "m_CropMaterial", UiKit.Material());
        }

        static Texture2D Pattern(string name)
        {
            Texture2D tex = UiKit.Texture(512, 512);
            tex.name = name;
            return tex;
        }
    }
}
