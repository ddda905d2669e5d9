// Scene 1, share part: the photo share screen (ShareMomentsManager with the ShareSDK on its object), drawn over the
// AR canvas, and the toast that ARObjManager's notices use, outside the AR canvas so it shows while that is hidden.
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scene1Share
    {
        // `show` says when the share screen's background holds the photo, with its size.
        static Scene1Share()
        {
            PlayerCommands.Describers.Add(go => go.name == "BG" && go.GetComponent<Image>() is Image i && i.sprite != null
                && go.GetComponentInParent<ShareMomentsManager>() != null ? "[Photo " + i.sprite.texture.width + "x" + i.sprite.texture.height + "]" : null);
        }

        [ScenePart(1, 50)]
        static void ShareScreen()
        {
            GameObject root = Scenes.Root("ShareCanvas");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            root.AddComponent<ShareSDK>();
            Transform t = root.transform;

            // Logo: the overlay put into the capture; Elements: the photo with close, three share and save buttons
            UiKit.Group(UiKit.Image("Logo", t).gameObject);
            GameObject elements = UiKit.Obj("Elements", t);
            UiKit.Group(elements);
            UiKit.Image("BG", elements.transform);
            UiKit.Button("ClostBtn", UiKit.Obj("CloseRoot", elements.transform).transform);
            Transform bottom = UiKit.Image("BottomBG", elements.transform).transform;
            foreach (string name in new[] { "ShareWeibo", "ShareFriend", "ShareMoments", "SaveDCIM" })
            {
                UiKit.Button(name, bottom);
            }

            // Splash: a white flash that fades out over the new photo
            GameObject splash = UiKit.Image("Splash", t).gameObject;
            UiKit.Group(splash);
            ShareMomentsManager share = root.AddComponent<ShareMomentsManager>();
            share.m_splashScreenRT = UiKit.Rect(splash);
            share.m_splashCurve = AnimationCurve.Linear(0, 1, 1, 0);
            // buttons at 0.2 of the width apart from 0.2, or 0.25 apart from 0.25 without Weibo
            share.m_buttonsInfo = new Vector4(0.2f, 0.2f, 0.25f, 0.25f);

            // the toast with its own canvas (Scene1AR.Link gives both to InputManager and ARObjManager)
            GameObject toastCanvas = Scenes.Root("NotifyCanvas");
            toastCanvas.AddComponent<Canvas>();
            GameObject toast = UiKit.Obj("NotifyMsg", toastCanvas.transform);
            UiKit.Group(toast).alpha = 0;
            NotifyMsgManager notify = toast.AddComponent<NotifyMsgManager>();
            notify.m_ChildText = UiKit.Label("NotifyText", toast.transform, "");
            notify.m_FadeCurve = UiKit.Curve();
        }
    }
}
