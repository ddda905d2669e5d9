/*
 * Shows a captured photo with share and save buttons and sends it through ShareSDK. Awake looks up
 * the child canvas groups and buttons, lays the buttons out and hooks up ShareSDK's result
 * handlers. Init stores the caller's start, close and share-result callbacks. SetMode moves the
 * screen through its stages: 0 hides everything, 1 shows the logo, 2 plays a splash flash, sets
 * the background photo and then reveals the buttons, and any other mode only records the image
 * file path used for sharing and saving. Each share button builds image content from that path and
 * records the target platform. The share handler maps the SDK's answer back to the caller as a
 * platform index and a success flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using cn.sharesdk.unity3d;

public class ShareMomentsManager : MonoBehaviour {
    //半屏幕的UI组件的最左最右边的偏移量百分比
    public Vector4 m_buttonsInfo;
    public RectTransform m_splashScreenRT;
    /// <summary>
    /// Sampled with time normalised to 0..1 over m_splashTime to give the splash overlay's alpha.
    /// </summary>
    public AnimationCurve m_splashCurve;
    public float m_splashTime = .5f;


    // UI变量
    // 分享UI
    private CanvasGroup m_logoCanvasGroup;
    private CanvasGroup m_eleCanvasGroup;
    private Button m_closeBtn;
    private Button m_shareWeiboBtn;
    private Button m_shareFriendsBtn;
    private Button m_shareMomentsBtn;
    private Button m_saveLocalBtn;

    private Image m_bgImg;
    private RawImage m_bgRawImage;
    private Material m_bgMat;

    /// <summary>
    /// Path of the saved photo. It stays empty until SetMode is called with a mode other than 0, 1
    /// or 2, and mode 0 clears it again.
    /// </summary>
    private string m_filePath = String.Empty;

    /// <summary>
    /// Invoked every time SetMode 2 sets the background image.
    /// </summary>
    private System.Action m_startShareAction;
    private System.Action m_closeAction;

    //ShareSDK组件
    private ShareSDK m_shareSDK;

    //分享发送回调
    private System.Action<int, bool> m_shareCallback;
    //处理过的ShareSDK枚举类型
    private PlatformType m_curPlatformType = PlatformType.WeChat;

    /// <summary>
    /// True only while SplashCoroutine is running.
    /// </summary>
    private bool m_bSplash = false;
    private void Awake() {
        // Children are found by fixed paths under this object, so the hierarchy must contain Logo,
        // Elements and Elements/BG with these names.
        m_logoCanvasGroup = transform.Find("Logo").GetComponent<CanvasGroup>();
        if (m_logoCanvasGroup == null) {
            Debug.LogError("Logo Canvas not exist!");
        }
        m_eleCanvasGroup = transform.Find("Elements").GetComponent<CanvasGroup>();
        if (m_eleCanvasGroup == null) {
            Debug.LogError("Elements Canvas not exist!");
        }
        m_bgImg = transform.Find("Elements/BG").GetComponent<Image>();

        ResetButtonInfos();

        //获取分享SDK组件
        m_shareSDK = GetComponent<ShareSDK>();
        // All five ShareSDK result events are routed here. Only the share result reaches the
        // caller; the others are just printed.
        m_shareSDK.authHandler = new ShareSDK.EventHandler(AuthResultCallBack);
        m_shareSDK.shareHandler = new ShareSDK.EventHandler(ShareResultCallBack);
        m_shareSDK.showUserHandler = new ShareSDK.EventHandler(GetUserInfoResultCallBack);
        m_shareSDK.getFriendsHandler = new ShareSDK.EventHandler(GetFriendsResultCallBack);
        m_shareSDK.followFriendHandler = new ShareSDK.EventHandler(FollowFriendResultHandler);
    }

    void Start() {
        // The screen starts fully hidden and click-through, with no file path.
        SetMode(0, null, null);
    }

    // Update is called once per frame
    void Update() {
    }

    //初始化时调用
    public void Init(System.Action startShareAction, System.Action closeAction, System.Action<int, bool> shareCallback) {
        m_startShareAction = startShareAction;
        m_closeAction = closeAction;
        m_shareCallback = shareCallback;
    }

    public enum eScreenShareMode { EDITING = 1, SETTING_IMG = 2, SHARING = 3 }

    public void SetMode(eScreenShareMode mode, Texture2D tex, string fpath) {
        SetMode((int)mode, tex, fpath);
    }

    public void SetMode(int mode, Texture2D tex, string fpath) {
        if (mode == 0) {
            m_logoCanvasGroup.alpha = 0;
            m_logoCanvasGroup.interactable = false;
            m_logoCanvasGroup.blocksRaycasts = false;

            m_eleCanvasGroup.alpha = 0;
            m_eleCanvasGroup.interactable = false;
            m_eleCanvasGroup.blocksRaycasts = false;

            // The splash overlay is made transparent and click-through, but its object is not
            // deactivated here.
            m_splashScreenRT.GetComponent<CanvasGroup>().alpha = 0;
            m_splashScreenRT.GetComponent<CanvasGroup>().blocksRaycasts = false;

            m_filePath = String.Empty;
        }
        else if (mode == 1) {
            m_logoCanvasGroup.alpha = 1;
            m_logoCanvasGroup.interactable = true;
            // In mode 1 the invisible Elements group still blocks raycasts. Taps on the screen are
            // caught there while its buttons stay hidden and non-interactive.
            m_logoCanvasGroup.blocksRaycasts = false;

            m_eleCanvasGroup.alpha = 0;
            m_eleCanvasGroup.interactable = false;
            m_eleCanvasGroup.blocksRaycasts = true;
        }
        else if (mode == 2) {
            // A coroutine runs synchronously up to its first yield, so the splash is already
            // opaque before the background is swapped. The buttons appear only when the splash
            // ends.
            StartCoroutine(SplashCoroutine());
            SetBGImage(tex);

            m_logoCanvasGroup.alpha = 0;
            m_logoCanvasGroup.interactable = false;
            m_logoCanvasGroup.blocksRaycasts = false;
        }
        else {
            // Any mode other than 0, 1 or 2 is how the caller supplies the photo file; tex is
            // ignored here.
            m_filePath = fpath;
        }
    }

    public void StartShare(System.Action takePhotoAction) {

    }

    /// <summary>
    /// Hides the screen and destroys the background texture and sprite before notifying the caller.
    /// </summary>
    private void OnCloseBtnClick() {
        SetMode(0, null, null);
        ClearImage();
        if (m_closeAction != null) {
            m_closeAction();
        }
    }

    private void OnShareWeiboBtnClick() {
        ShareToWebo(3);
    }

    private void OnShareFriendBtnClick() {
        ShareToFriend(1);
    }

    private void OnShareMomentsBtnClick() {
        ShareToMoments(2);
    }

    private void OnSaveLocalBtnClick() {
        // Saves whatever path SetMode last stored. After mode 0 that path is empty.
        ScreenshotManager.SaveToDCIM(m_filePath);
    }

    private void SetBGImage(Texture2D tex) {
        if (tex != null) {
            // The sprite covers the whole texture with a centred pivot. It references the caller's
            // texture, which ClearImage later destroys.
            m_bgImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
        // The start-share callback runs even when tex is null.
        if (m_startShareAction != null) {
            m_startShareAction();
        }
    }

    private void ClearImage() {
        if (m_bgImg != null && m_bgImg.sprite != null) {
            // This destroys the Texture2D passed to SetMode, so the caller must not use it after
            // the screen closes.
            DestroyImmediate(m_bgImg.sprite.texture);
            DestroyImmediate(m_bgImg.sprite);
            m_bgImg.sprite = null;
        }
    }

    private void ResetButtonInfos() {
        m_closeBtn = transform.Find("Elements/CloseRoot/ClostBtn").GetComponent<Button>();
        m_closeBtn.onClick.AddListener(OnCloseBtnClick);
        m_shareWeiboBtn = transform.Find("Elements/BottomBG/ShareWeibo").GetComponent<Button>();
        m_shareWeiboBtn.onClick.AddListener(OnShareWeiboBtnClick);
        m_shareFriendsBtn = transform.Find("Elements/BottomBG/ShareFriend").GetComponent<Button>();
        m_shareFriendsBtn.onClick.AddListener(OnShareFriendBtnClick);
        m_shareMomentsBtn = transform.Find("Elements/BottomBG/ShareMoments").GetComponent<Button>();
        m_shareMomentsBtn.onClick.AddListener(OnShareMomentsBtnClick);
        m_saveLocalBtn = transform.Find("Elements/BottomBG/SaveDCIM").GetComponent<Button>();
        m_saveLocalBtn.onClick.AddListener(OnSaveLocalBtnClick);

        // Minimum and maximum anchors are set equal, so each button is pinned to a point rather
        // than stretched. With x = 0.2 and y = 0.2, the four buttons anchor at 0.2, 0.4, 0.6 and
        // 0.8 of the width. Without Weibo, z = 0.25 and w = 0.25 place the remaining three at
        // 0.25, 0.5 and 0.75.
        if (Singleton<Toolbox>.Instance.m_bShowSinaWebo) {
            m_shareWeiboBtn.gameObject.SetActive(true);
            m_shareWeiboBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.x, 0.5f);
            m_shareWeiboBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.x, 0.5f);
            m_shareFriendsBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y, 0.5f);
            m_shareFriendsBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y, 0.5f);
            m_shareMomentsBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y * 2, 0.5f);
            m_shareMomentsBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y * 2, 0.5f);
            m_saveLocalBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y * 3, 0.5f);
            m_saveLocalBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.x + m_buttonsInfo.y * 3, 0.5f);
        } else {
            m_shareWeiboBtn.gameObject.SetActive(false);
            m_shareFriendsBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.z, 0.5f);
            m_shareFriendsBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.z, 0.5f);
            m_shareMomentsBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.z + m_buttonsInfo.w, 0.5f);
            m_shareMomentsBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.z + m_buttonsInfo.w, 0.5f);
            m_saveLocalBtn.GetComponent<RectTransform>().anchorMin = new Vector2(m_buttonsInfo.z + m_buttonsInfo.w * 2, 0.5f);
            m_saveLocalBtn.GetComponent<RectTransform>().anchorMax = new Vector2(m_buttonsInfo.z + m_buttonsInfo.w * 2, 0.5f);
        }
    }

    IEnumerator SplashCoroutine() {
        // Alpha follows the curve for m_splashTime seconds. With 0.5 s, a frame 0.25 s in samples
        // the curve at 0.5. Afterwards alpha is forced to 0, so the final state does not depend on
        // the curve's end value, and only then do the buttons become visible and clickable.
        float startTime = Time.time;
        float curveValue = 0;
        float ratio = 0;

        CanvasGroup cg = m_splashScreenRT.GetComponent<CanvasGroup>();
        cg.gameObject.SetActive(true);
        cg.alpha = 1;
        m_bSplash = true;
        while ((Time.time - startTime) < m_splashTime) {
            ratio = (Time.time - startTime) / m_splashTime;
            curveValue = m_splashCurve.Evaluate(ratio);
            cg.alpha = curveValue;

            yield return null;
        }
        cg.alpha = 0;
        cg.gameObject.SetActive(false);
        m_bSplash = false;

        m_eleCanvasGroup.alpha = 1;
        m_eleCanvasGroup.interactable = true;
        m_eleCanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// 分享到微博
    /// </summary>
    /// <param name="reqID"></param>
    private void ShareToWebo(int reqID) {
        ShareContent content = new ShareContent();
        content.SetTitle("天才联盟AR！");
        content.SetText("天才联盟AR");
        // If the photo file is missing, the caller is told at once with this platform's index and
        // false, and ShareSDK is not called.
        if(File.Exists(m_filePath)) {
            content.SetImagePath(m_filePath);
        }
        else {
            if (m_shareCallback != null) {
                m_shareCallback(0, false);
            }
            return;
        }
        content.SetShareType(ContentType.Image);
        // Recorded so the share result handler knows which platform answered. The handler maps it
        // to 0 for Weibo, 1 for WeChat and 2 for Moments.
        m_curPlatformType = PlatformType.SinaWeibo;
        m_shareSDK.ShareContent(PlatformType.SinaWeibo, content);
    }

    /// <summary>
    /// 分享到朋友
    /// </summary>
    /// <param name="reqID"></param>
    private void ShareToFriend(int reqID) {
        ShareContent content = new ShareContent();
        content.SetTitle("天才联盟AR！");
        content.SetText("天才联盟AR");
        if (File.Exists(m_filePath)) {
            content.SetImagePath(m_filePath);
        } else {
            if (m_shareCallback != null) {
                m_shareCallback(1, false);
            }
            return;
        }
        content.SetShareType(ContentType.Image);
        m_curPlatformType = PlatformType.WeChat;
        m_shareSDK.ShareContent(PlatformType.WeChat, content);
    }

    /// <summary>
    /// 分享到朋友圈
    /// </summary>
    /// <param name="reqID"></param>
    private void ShareToMoments(int reqID) {
        ShareContent content = new ShareContent();
        content.SetTitle("天才联盟AR！");
        content.SetText("天才联盟AR");
        if (File.Exists(m_filePath)) {
            content.SetImagePath(m_filePath);
        } else {
            if (m_shareCallback != null) {
                m_shareCallback(2, false);
            }
            return;
        }
        content.SetShareType(ContentType.Image);
        m_curPlatformType = PlatformType.WeChatMoments;
        m_shareSDK.ShareContent(PlatformType.WeChatMoments, content);
    }

    /// <summary>
    /// 获取朋友列表
    /// </summary>
    /// <param name="reqID"></param>
    private void GetFriendsList(int reqID) {
        m_shareSDK.GetFriendList(PlatformType.WeChat, 15, 0);
    }

    /// <summary>
    /// 授权从指定平台授权（已微信为例）
    /// </summary>
    /// <param name="reqID"></param>
    private void Authorize(int reqID) {
        m_shareSDK.Authorize(PlatformType.WeChat);
    }

    private void GetUserInfo(int reqID) {
        m_shareSDK.GetUserInfo(PlatformType.WeChat);
    }

    /// <summary>
    /// 显示分享菜单
    /// </summary>
    /// <param name="reqID"></param>
    private void ShowShareMenu(int reqID) {
        ShareContent content = new ShareContent();
        content.SetText("天才联盟");           //通用
        // Uses a remote image address when no local file exists. Its result arrives through the
        // same share handler, which reports it against the platform chosen by the last share
        // button.
        if(File.Exists(m_filePath)) {
            content.SetImagePath(m_filePath);
        }
        else {
            content.SetImageUrl("http://www.arstudio.example/cards/images/qie.png");
        }
        content.SetTitle("qi'e");             //平台：微信 易信 QQ Qzone 微博
        content.SetTitleUrl("http://www.arstudio.example");   //平台：微信 易信
        content.SetSite("arstudio");          //平台：QQ Qzone
        content.SetSiteUrl("http://www.arstudio.example");    //平台：QQ Qzone
        content.SetUrl("http://www.arstudio.example");        //平台：微信 易信 QQ
        content.SetComment("test description");            //平台：QQ Qzone
        content.SetMusicUrl("http://mp3.mwap8.com/destdir/Music/2009/20090601/ZuiXuanMinZuFeng20090601119.mp3"); //平台：易信

        content.SetShareType(ContentType.Image);
        m_shareSDK.ShowPlatformList(null, content, 50, 50);
    }

    #region ShareSDK State Check
    private void AuthResultCallBack(int reqID, ResponseState state, PlatformType type, Hashtable result) {
        if (state == ResponseState.Success) {
            print("authorize success !Platform :" + type);
        }
        else if (state == ResponseState.Fail) {
            // Fail results are read for stack and msg entries. A missing key prints as empty,
            // because the Hashtable indexer returns null.
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel) {
            print("cancel !");
        }
    }

    private void ShareResultCallBack(int reqID, ResponseState state, PlatformType type, Hashtable result) {
        // The reported index comes from m_curPlatformType, not from the type argument. That field
        // starts as WeChat, so 1 is reported if no share button has been pressed yet.
        int curShareType = -1;
        if(m_curPlatformType == PlatformType.SinaWeibo) {
            curShareType = 0;
        }
        else if(m_curPlatformType == PlatformType.WeChat) {
            curShareType = 1;
        }
        else if(m_curPlatformType == PlatformType.WeChatMoments) {
            curShareType = 2;
        }
        else {
            curShareType = -1;
        }

        // Success reports true, while fail and cancel both report false. Any other state leaves
        // the callback uncalled.
        if (state == ResponseState.Success) {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
            if(m_shareCallback != null) {
                m_shareCallback(curShareType, true);
            }
        }
        else if (state == ResponseState.Fail) {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            if (m_shareCallback != null) {
                m_shareCallback(curShareType, false);
            }
        }
        else if (state == ResponseState.Cancel) {
            print("cancel !");
            if (m_shareCallback != null) {
                m_shareCallback(curShareType, false);
            }
        }
    }

    private void GetUserInfoResultCallBack(int reqID, ResponseState state, PlatformType type, Hashtable result) {
        if (state == ResponseState.Success) {
            print("get user info result :");
            print(MiniJSON.jsonEncode(result));
            print("Get userInfo success !Platform :" + type);
        }
        else if (state == ResponseState.Fail) {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel) {
            print("cancel !");
        }
    }

    private void GetFriendsResultCallBack(int reqID, ResponseState state, PlatformType type, Hashtable result) {
        if (state == ResponseState.Success) {
            print("get friend list result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail) {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel) {
            print("cancel !");
        }
    }

    private void FollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result) {
        if (state == ResponseState.Success) {
            print("Follow friend successfully !");
        }
        else if (state == ResponseState.Fail) {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel) {
            print("cancel !");
        }
    }
    #endregion
}
