/*
 * Sizes and places a video quad, either on a recognised target or in front of a camera as if full
 * screen. In card mode (root type 0 and not full screen) it keeps the quad's original position and
 * rotation and only rescales it to the video's aspect ratio. In every other mode each LateUpdate
 * puts the quad, plus a background quad slightly behind it, on the camera axis. It fits the video
 * inside the visible crop plane and applies the drag offset and zoom factor stored by
 * UpdateTransform. Init or ChangeRoot must run first: InitData captures the original transform,
 * and ResetPanelData computes the crop-plane sizes that the full-screen layout and dragging read.
 */
using UnityEngine;

public class VideoSetRTClass : BaseSetRTClass
{
    /// <summary>
    /// 视频素材匹配AR模式
    /// </summary>
    enum VideoMatchMode
    {
        /// <summary>
        /// 以宽度优先来匹配素材的宽高比
        /// </summary>
        Width,
        /// <summary>
        /// 以高度优先来匹配素材的宽高比
        /// </summary>
        Height,
        /// <summary>
        /// 以宽和高优先来匹配素材的宽高比，可能会出现拉伸的情况
        /// </summary>
        WidthAndHeight
    }

    /// <summary>
    /// Only consulted in card mode, to decide which axis of the original scale is kept.
    /// </summary>
    [SerializeField]
    VideoMatchMode m_VideoMatchMode;
    /// <summary>
    /// x and y bound the horizontal offset and z and w the vertical one, as fractions of the plane
    /// size; with the zero default every drag clamps to zero, so nothing moves.
    /// </summary>
    [SerializeField]
    private Vector4 m_MoveRange = Vector4.zero;
    //是否全屏模式
    [SerializeField]
    private bool m_bFullScreen = false;
    //全屏模式下视频背景
    [SerializeField]
    private Transform m_VideoBGTrans;

    //透视/正交相机
    private Camera m_camera;
    //相机截平面大小
    private Vector2 m_CamCropPlaneSize;
    //视频背景大小
    private Vector2 m_VideoBGSize;
    //video 的宽高比
    private float m_VideoAsp;
    //presentation panel模型的宽高比
    private float m_PanelAsp = 1.0F;
    //视频截平面的距离（透视）
    private float m_VideoPlaneDistance = 1.0F;
    //视频背景截平面的距离
    private float m_VideoBGDistance = 1.1F;
    //初始化标记
    private bool m_bInitialized = false;
    //当前根节点类型，AR识别panel、透视相机全屏panel、正交相机全屏panel
    private int m_CurentRootType;
    //原始的rotation
    private Vector3 m_OriginRotation = Vector3.zero;
    //原始的scale
    private Vector3 m_OriginScale = Vector3.zero;
    //原始的localPosition
    private Vector3 m_OriginPos = Vector3.zero;
    //video截平面的偏移量，模拟拖拽效果
    private Vector3 m_PanelOffset = Vector3.zero;
    //视频背景截平面偏移量，模拟拖拽效果
    private Vector3 m_BGOffset = Vector3.zero;
    //scale比例
    private float m_ScaleValue = 1.0F;
    //是否采用alpha通道，如果使用，则不显示视频背景
    private bool m_bUseAlpha = false;

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Layout is recomputed every frame from the stored fields, so changes from SetTexture or
    /// UpdateTransform show up here rather than when those methods are called.
    /// </summary>
    void LateUpdate()
    {
        if (!m_bInitialized)
            return;
        UpdatePanelInfo();
    }

    /// <summary>
    /// InitData must come first, so the original transform is captured before ResetPanelData reads
    /// the scale.
    /// </summary>
    public override void Init()
    {
        InitData();
        ResetPanelData();
    }

    public override void DeInit()
    {
    }

    /// <summary>
    /// m_Renderer is assigned in InitData, so before Init this call does nothing; the new aspect
    /// only shows from the next LateUpdate, and the alpha flag only affects the background at the
    /// next ResetPanelData.
    /// </summary>
    public override void SetTexture(Texture tex, float asp, bool useAlpha)
    {
        if (null != m_Renderer)
        {
            m_Renderer.sharedMaterial.mainTexture = tex;
            m_VideoAsp = asp;
            m_bUseAlpha = useAlpha;
        }
    }

    /// <summary>
    /// InitData captures the original transform only on its first run, so later calls just switch
    /// camera and mode and recompute the plane sizes. It runs before the new mode is set, so its
    /// first run cannot put the mode back to card.
    /// </summary>
    public override void ChangeRoot(int type, Camera camera)
    {
        InitData();
        m_camera = camera;
        m_CurentRootType = type;
        ResetPanelData();
    }

    /// <summary>
    /// The offset is the total drag in screen pixels, not a per-frame delta, because HandleTransit
    /// replaces the stored offsets; a scale of zero or less keeps the previous zoom.
    /// </summary>
    public override void UpdateTransform(Vector3 offset, float scaleValue)
    {
        //只在全屏或非AR类型下更新
        if (0 == m_CurentRootType && !m_bFullScreen)
        {
            return;
        }
        // A zero offset leaves the previous drag position in place.
        if (Vector3.zero != offset)
        {
            HandleTransit(offset);
        }
        if (scaleValue > 0.0F)
        {
            m_ScaleValue = scaleValue;
        }
    }
    /// <summary>
    /// 更新Panel信息
    /// </summary>
    void UpdatePanelInfo()
    {
        if (0 == m_CurentRootType && !m_bFullScreen)
        {
            UpdateInfoOnCard();//Panel在Target上
        }
        else
        {
            UpdateInfoFullScreen();//全屏模式
        }
    }

    //只考虑在Card模式地更新信息
    void UpdateInfoOnCard()
    {
        // Starting from the original scale on every frame stops repeated rescaling from
        // compounding.
        Vector3 pp = m_OriginScale;

        if (VideoMatchMode.Width == this.m_VideoMatchMode)
        {
            // Example: original scale (2, 2, 1) and aspect 16/9 give y = 2 / 1.78 = 1.125, so the
            // width stays at 2.
            pp.y = pp.x / this.m_VideoAsp;
        }
        else if (VideoMatchMode.Height == this.m_VideoMatchMode)
        {
            pp.x = pp.y * this.m_VideoAsp;
        }
        else
        {
            // After the first frame m_PanelAsp equals m_VideoAsp, so this comparison is false and
            // the height is kept.
            if (this.m_VideoAsp > m_PanelAsp)
            {
                pp.y = pp.x / this.m_VideoAsp;
            }
            else
            {
                pp.x = pp.y * this.m_VideoAsp;
            }
        }

        this.transform.localScale = pp;

        // update mPanelAsp
        this.m_PanelAsp = this.m_VideoAsp;
        this.transform.localPosition = this.m_OriginPos;
        this.transform.localRotation = Quaternion.Euler(this.m_OriginRotation);
    }

    //模拟全屏更新信息
    void UpdateInfoFullScreen()
    {
        if (null == m_camera)
        {
            return;
        }
        Vector3 pp = m_OriginScale;
        //使用SetRT坐标系来模拟
        transform.position = m_camera.transform.position + m_camera.transform.forward * m_VideoPlaneDistance;
        transform.position += m_PanelOffset.x * m_camera.transform.right + m_PanelOffset.y * m_camera.transform.up;
        // The background sits farther away (1.1 against 1.0), so the video quad is nearer the
        // camera.
        m_VideoBGTrans.position = m_camera.transform.position + m_camera.transform.forward * m_VideoBGDistance;
        m_VideoBGTrans.position += m_BGOffset.x * m_camera.transform.right + m_BGOffset.y * m_camera.transform.up;
        transform.rotation = m_camera.transform.rotation;
        m_VideoBGTrans.rotation = m_camera.transform.rotation;

        pp = this.transform.lossyScale;

        // Example: a 60° vertical field of view gives a plane 1.155 high and 2.05 wide on a 16:9
        // screen; a 4:3 video has 1.78 > 1.33, so the height fills: y = 1.155, x = 1.54.
        var camAsp = m_CamCropPlaneSize.x / m_CamCropPlaneSize.y;

        if (camAsp > m_VideoAsp)
        {
            pp.y = m_CamCropPlaneSize.y;
            pp.x = pp.y * m_VideoAsp;
        }
        else
        {
            pp.x = m_CamCropPlaneSize.x;
            pp.y = pp.x / m_VideoAsp;
        }

        // Dividing by the parent's world scale makes the quad's world size equal the computed size
        // whatever the parent's scale; the zoom factor is applied after that.
        Vector3 parentLossyScale = this.transform.parent.lossyScale;

        this.transform.localScale = new Vector3(pp.x / parentLossyScale.x, pp.y / parentLossyScale.y, 1.0F);
        this.transform.localScale *= m_ScaleValue;
        // update mPanelAsp
        this.m_PanelAsp = this.m_VideoAsp;

        // The background fills its whole crop plane, whatever the video's aspect.
        pp = new Vector3(m_VideoBGSize.x, m_VideoBGSize.y, 1.0F);
        m_VideoBGTrans.localScale = new Vector3(pp.x / parentLossyScale.x, pp.y / parentLossyScale.y, 1.0F);
        m_VideoBGTrans.localScale *= m_ScaleValue;
    }

    void ResetPanelData()
    {
        // The aspect is taken from the current scale, which in card mode is what WidthAndHeight
        // matching compares against.
        m_PanelAsp = this.transform.localScale.x / this.transform.localScale.y;

        //是否需要激活视频背景图片，在非全屏模式或使用视频Alpha通道的情况下不显示
        bool bDisableBG = false;
        // The background is hidden in card mode and also for videos with an alpha channel.
        if (0 == m_CurentRootType && !m_bFullScreen)
        {
            bDisableBG = true;
        }
        if (bDisableBG || m_bUseAlpha)
        {
            m_VideoBGTrans.gameObject.SetActive(false);
        }
        else
        {
            m_VideoBGTrans.gameObject.SetActive(true);
        }

        // Without a camera the crop-plane sizes keep their previous values; the full-screen update
        // also returns early in that case.
        if (null == this.m_camera)
        {
            return;
        }

        // Returning to card mode restores the original transform and clears drag and zoom, so a
        // later full-screen session starts centred at scale 1.
        if (bDisableBG)
        {
            //恢复位置和大小和旋转
            this.transform.localRotation = Quaternion.Euler(this.m_OriginRotation);
            this.transform.localScale = this.m_OriginScale;
            this.transform.localPosition = this.m_OriginPos;

            m_PanelOffset = Vector3.zero;
            m_BGOffset = Vector3.zero;
            m_ScaleValue = 1.0F;
        }
        else
        {
            if (m_camera.orthographic)
            {
                // An orthographic view is 2 × orthographicSize high at any distance, so the
                // background gets the same size as the video plane; the width follows the screen's
                // aspect.
                m_CamCropPlaneSize.y = 2.0f * m_camera.orthographicSize;
                m_CamCropPlaneSize.x = m_CamCropPlaneSize.y * Screen.width / Screen.height;
                m_VideoBGSize = m_CamCropPlaneSize;
            }
            else
            {
                // fieldOfView is the vertical angle in degrees; it is converted to radians and
                // halved.
                float camFovDegree = m_camera.fieldOfView;
                float halfFovRadian = camFovDegree * Mathf.Deg2Rad * 0.5f;

                // The visible height at distance d is 2 · d · tan(fov/2); with 60° and d = 1 this
                // gives 1.155.
                m_CamCropPlaneSize.y = 2.0f * m_VideoPlaneDistance * Mathf.Tan(halfFovRadian);
                m_CamCropPlaneSize.x = m_CamCropPlaneSize.y * Screen.width / Screen.height;

                //Set the range of video background board
                m_VideoBGSize.y = 2.0F * m_VideoBGDistance * Mathf.Tan(halfFovRadian);
                m_VideoBGSize.x = m_VideoBGSize.y * Screen.width / Screen.height;
            }
        }
    }

    /// <summary>
    /// initialize some data
    /// </summary>
    void InitData()
    {
        // The guard keeps the first captured transform as the origin, so a later ChangeRoot
        // doesn't record a full-screen placement as the card placement.
        if (!m_bInitialized)
        {
            m_OriginRotation = this.transform.localRotation.eulerAngles;
            m_OriginScale = this.transform.localScale;
            m_OriginPos = this.transform.localPosition;

            m_PanelOffset = Vector3.zero;
            m_BGOffset = Vector3.zero;
            m_ScaleValue = 1.0F;

            // Until SetTexture supplies an aspect, the quad's own original proportions are used.
            m_VideoAsp = this.m_OriginScale.x / this.m_OriginScale.y;

            m_CurentRootType = 0;

            m_Renderer = GetComponent<Renderer>();
            m_bInitialized = true;
        }
    }

    /// <summary>
    /// 处理拖拽操作
    /// </summary>
    /// <param name="offset"></param>
    void HandleTransit(Vector3 offset)
    {
        // Pixels become plane units through the plane-width-to-screen-width ratio: with a plane
        // 2.05 wide on a 1920-pixel screen, a 960-pixel drag gives 1.025, and a range of (-0.5,
        // 0.5) then clamps to ±1.025.
        Vector3 moveOffset = Vector3.zero;

        //模拟整个屏幕空间的偏移量，沿着媒体平面
        //在ColseRTCamera条件下，Video的大小为整个屏幕，所以offset即为个数
        moveOffset.x = offset.x * m_CamCropPlaneSize.x / Screen.width;
        moveOffset.y = offset.y * m_CamCropPlaneSize.y / Screen.height;

        moveOffset.x = Mathf.Clamp(moveOffset.x, m_CamCropPlaneSize.x * m_MoveRange.x, m_CamCropPlaneSize.x * m_MoveRange.y);
        moveOffset.y = Mathf.Clamp(moveOffset.y, m_CamCropPlaneSize.y * m_MoveRange.z, m_CamCropPlaneSize.y * m_MoveRange.w);

        // The offset replaces the stored one rather than adding to it.
        m_PanelOffset = moveOffset;

        //Handle Background
        moveOffset = Vector3.zero;
        // The background moves by the same fraction of its own larger plane, so on screen both
        // quads shift by the same amount despite their different distances.
        moveOffset.x = offset.x * m_VideoBGSize.x / Screen.width;
        moveOffset.y = offset.y * m_VideoBGSize.y / Screen.height;

        moveOffset.x = Mathf.Clamp(moveOffset.x, m_VideoBGSize.x * m_MoveRange.x, m_VideoBGSize.x * m_MoveRange.y);
        moveOffset.y = Mathf.Clamp(moveOffset.y, m_VideoBGSize.y * m_MoveRange.z, m_VideoBGSize.y * m_MoveRange.w);

        m_BGOffset = moveOffset;
    }
}
