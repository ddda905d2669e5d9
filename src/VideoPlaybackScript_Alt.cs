/*
 * Plays a movie onto a texture through VideoPlayerHelper. Update moves the player through one
 * stage per frame: it initialises the player, then loads the movie once SetMovieName has given a
 * path, then prepares it by building the texture and reporting ReadyToPlay with the video's size
 * and length. Callers then use StartPlayMovie, PausePlayMovie, Seek and StopPlayMovie, and call
 * GetMovieTexture each frame to poll the player and get the texture to draw. m_PausePos is the
 * point where the next StartPlayMovie resumes. An app pause shuts the player down, and Update
 * later rebuilds it and seeks back to the saved position.
 */
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

public class VideoPlaybackScript_Alt : MonoBehaviour
{
    /// <summary>
    /// Update reads this path. While it is null or empty the load step waits, and UnloadMovie sets
    /// it back to null.
    /// </summary>
    private string m_path;

    /// <summary>
    /// Only used on OpenGL renderers: true makes the video texture RGBA32 and false makes it
    /// RGB565.
    /// </summary>
    public bool m_TrueColor = false;

    // VideoPlayerHelper是一个辅助类，为视频加载和播放提供接口。
    private VideoPlayerHelper mVideoPlayer = null;

    // 存储准备状态
    private bool mIsInited = false;
    /// <summary>
    /// Set once Update has built the texture and fired ReadyToPlay. StartPlayMovie, Seek and
    /// GetMovieTexture do nothing until this flag and mIsInited are both true.
    /// </summary>
    private bool mIsPrepared = false;
    /// <summary>
    /// Holds the value of the last OnApplicationPause call. While it is true, GetMovieTexture
    /// returns null without touching the player.
    /// </summary>
    private bool mAppPaused = false;

    //  是否已加载视频
    private bool mIsLoadOK = false;

    // 用于呈现视频的纹理。
    private Texture2D mVideoTexture = null;

    // 保存视频首帧的纹理。
    [SerializeField][HideInInspector]
    private Texture mKeyframeTexture = null;

    // VideoPlayerHelper.SeekTo()中的位置。
    private float mSeekPosition = 0.0f;
    // 视频是否支持纹理播放。
    bool isPlayableOnTexture = false;
    // 视频高度
    [HideInInspector]
    public int m_VideoHeight = 0;
    // 视频宽度 
    [HideInInspector]
    public int m_VideoWidth = 0;
    // 视频长度
    [HideInInspector]
    public float m_VideoLength = 0.0f;
    // 视频加载结果回调
    UnityAction<VideoPlayStat, int, int, float> m_LoadFinishAction = null;
    // 暂停位置
    private float m_PausePos = 0;


    // VideoPlayerHelper.MediaState。
    private VideoPlayerHelper.MediaType mMediaType = VideoPlayerHelper.MediaType.ON_TEXTURE;
    /// <summary>
    /// Last state seen by GetMovieTexture, the prepare step or the pause handler. GetMovieTexture
    /// compares each newly polled state against it to spot changes.
    /// </summary>
    private VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;

    public VideoPlayerHelper VideoPlayer
    {
        get
        {
            return mVideoPlayer;
        }
    }

    public VideoPlayerHelper.MediaState CurrentState
    {
        get
        {
            return mCurrentState;
        }
    }

    public VideoPlayerHelper.MediaType MediaType
    {
        get
        {
            return mMediaType;
        }

        set
        {
            mMediaType = value;
        }
    }

    public Texture KeyframeTexture
    {
        get
        {
            return mKeyframeTexture;
        }

        set
        {
            mKeyframeTexture = value;
        }
    }

    // 外部调用接口：
    public void SetMovieName(string filepath)
    {
        // A new path only takes effect in Update while mIsLoadOK is false, which means before the
        // first load or after UnloadMovie.
        m_path = filepath;
        // Drops any callback left from an earlier call, so it is not invoked for this movie.
        m_LoadFinishAction = null;

        // The resume position goes back to zero, so the next StartPlayMovie plays from the start.
        m_PausePos = 0.0f;
    }

    public void SetMovieName(string filepath, UnityAction<VideoPlayStat, int, int, float> loadResultCB)
    {
        m_path = filepath;
        m_LoadFinishAction = loadResultCB;

        m_PausePos = 0.0f;
    }

    public void UnloadMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Unload();
            // mIsInited stays true, so Update goes straight to the load step and loads whatever
            // path SetMovieName sets next, from its start.
            mIsLoadOK = false;
            mIsPrepared = false;
            m_path = null;
            mSeekPosition = 0.0f;
            m_LoadFinishAction = null;
        }
    }


    /// <summary>
    /// Returns false until the movie is prepared. If the movie is already playing it returns true
    /// without restarting. Otherwise it plays from m_PausePos, which is 0 after SetMovieName or
    /// StopPlayMovie.
    /// </summary>
    public bool StartPlayMovie()
    {
        // 检查视频是否已加载
        if (!mIsInited || !mIsPrepared)
            return false;
        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
        if (state == VideoPlayerHelper.MediaState.PLAYING ||
                    state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            return true;
        }
        else
        {
            return mVideoPlayer.Play(false, m_PausePos);
        }

    }

    public void Seek(float time)
    {
        if (!mIsInited || !mIsPrepared)
            return;

        // Keeps the target inside the clip: for a 10 s video, 12 becomes 9.999 and -1 becomes 0;
        // with no known length it becomes 0.
        time = Mathf.Clamp(time, 0, Mathf.Max(0, m_VideoLength - 0.001f));

        VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
        // While paused, the new time also becomes the resume point, so the next StartPlayMovie
        // continues from there and not from the old pause position.
        if (state == VideoPlayerHelper.MediaState.PAUSED)
        {
            m_PausePos = time;
        }
        mVideoPlayer.SeekTo(time);
    }

    public void ResetPausePos()
    {
        m_PausePos = 0.0f;
    }

    /// <summary>
    /// 状态： -65535 视频播放器还未加载或状态未知
    /// -4 播放Error 
    /// -3 未加载 
    /// -2 停止或已加载未播放
    /// -1 播放结束 
    /// 0 暂停中 
    /// 1 播放中
    /// </summary>
    /// <returns>状态</returns>
    public int IsPlaying()
    {

        if (mVideoPlayer != null)
        {
            VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.PLAYING ||
                state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                return 1;
            }
            if (state == VideoPlayerHelper.MediaState.ERROR)
                return -4;
            if (state == VideoPlayerHelper.MediaState.NOT_READY)
                return -3;

            if (state == VideoPlayerHelper.MediaState.STOPPED ||
                state == VideoPlayerHelper.MediaState.READY)
                return -2;

            if (state == VideoPlayerHelper.MediaState.REACHED_END)
                return -1;

            if (state == VideoPlayerHelper.MediaState.PAUSED)
                return 0;

        }
        return -65535;
    }

    public void StopPlayMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Stop();
            m_PausePos = 0.0f;
        }
    }

    public void PausePlayMovie()
    {
        if (mVideoPlayer != null)
        {
            // The position is read again after Pause, so m_PausePos ends up holding the position
            // reported after pausing, which StartPlayMovie later resumes from.
            m_PausePos = mVideoPlayer.GetCurrentPosition();
            mVideoPlayer.Pause();
            m_PausePos = mVideoPlayer.GetCurrentPosition();
        }
    }

    // 给视频渲染提供用于绘制的纹理。
    public Texture GetMovieTexture()
    {
        if (mAppPaused)
            return null;

        if (mIsPrepared && mIsInited)
        {
            if (isPlayableOnTexture)
            {
                // The player state is polled here on each call, so callers invoke this method
                // every frame to keep mCurrentState current.
                VideoPlayerHelper.MediaState state = mVideoPlayer.UpdateVideoData();
                // 播放中时使当前渲染状态无效。
                if (state == VideoPlayerHelper.MediaState.PLAYING || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    // Tells Unity to reset its cached render state while frames are being
                    // produced.
                    GL.InvalidateState();
                }

                // 如果读取帧时状态发生了变化，则执行适当处理。
                if (state != mCurrentState)
                {
                    HandleStateChange(state);
                    mCurrentState = state;
                }

                return mVideoTexture;
            }
            else
            {
                // Without texture playback no texture is returned, but the state is still polled
                // so mCurrentState follows the player.
                VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
                if (state == VideoPlayerHelper.MediaState.PLAYING || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    GL.InvalidateState();
                }

                // 如果读取帧时状态发生了变化，则执行适当处理。
                if (state != mCurrentState)
                {
                    HandleStateChange(state);
                    mCurrentState = state;
                }
                return null;
            }
        }

        return null;
    }

    public void SetVideoVolume(float vol)
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.SetVolume(vol);
        }
    }

    void Awake()
    {
        // 初始化vuforia视频控制
        mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        mIsInited = false;
        mIsPrepared = false;
        mIsLoadOK = false;
    }
    void Start()
    {
        mVideoPlayer = new VideoPlayerHelper();
    }

    // Update is called once per frame
    void Update()
    {
        // After an app pause clears mIsInited and mIsLoadOK, this branch re-initialises the player,
        // and the next ones load the same path again and prepare it.
        if (!mIsInited)
        {
            // 如果视频未初始化，则进行初始化。
            if (!mVideoPlayer.Init(VuforiaRenderer.Instance.GetRendererAPI()))
            {
                Debug.Log("Could not initialize video player");
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }

            LogToScreen("Init");

            mIsInited = true;
        }
        else if (!mIsLoadOK)
        {
            if (m_path != null && m_path.Length > 0)
            {
                // A successful load is reported with zero size and length because those values are
                // only read in the prepare step.
                if (mVideoPlayer.Load(this.m_path, mMediaType, false, 0.0f))
                {
                    mIsLoadOK = true;
                    LogToScreen("Load OK");
                    if (m_LoadFinishAction != null)
                    {
                        m_LoadFinishAction(VideoPlayStat.LoadSuccess, 0, 0, 0);
                    }
                }
                else
                {
                    // Reported once: the path is dropped before the callback, which may set the next one.
                    m_path = null;
                    if (m_LoadFinishAction != null)
                    {
                        m_LoadFinishAction(VideoPlayStat.LoadFailed, 0, 0, 0);
                    }
                }
            }
        }
        else if (!mIsPrepared)
        {
            VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.ERROR)
            {
                Debug.Log("Could not load video '" + this.m_path + "' for media type " + mMediaType);
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }
            else if (state < VideoPlayerHelper.MediaState.NOT_READY)
            {
                // 视频文件装入完成后，初始化纹理并将纹理传送到视频播放器。
                bool isOpenGLRendering = true;
                // If querying the renderer throws, the OpenGL texture path stays as the default.
                try
                {
                    isOpenGLRendering = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.GL_20
                        || VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.GL_30);
                }
                catch { }

                // 初始化视频纹理
                InitVideoTexture(isOpenGLRendering);

                // 检查视频是否支持基于纹理的播放
                isPlayableOnTexture = mVideoPlayer.IsPlayableOnTexture();
                // With texture playback, the native pointer of the texture just created is handed
                // to the player, so InitVideoTexture has to run before this step.
                if (isPlayableOnTexture)
                {
                    // 将本机纹理指针传给视频播放器。
                    mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                    // 如果脱离后回到场景，重新定位到之前的播放位置。
                    if (mSeekPosition > 0.0f)
                    {
                        mVideoPlayer.SeekTo(mSeekPosition);
                    }
                }
                else
                {
                    // Without texture playback the state is recorded here, because GetMovieTexture
                    // will not fetch frames for this clip.
                    state = mVideoPlayer.GetStatus();
                    HandleStateChange(state);
                    mCurrentState = state;
                }

                mIsPrepared = true;
                LogToScreen("Prepared");
                // InitVideoTexture has just filled in the width, height and length, so this is the
                // first callback that carries real values.
                if (m_LoadFinishAction != null)
                {
                    m_LoadFinishAction(VideoPlayStat.ReadyToPlay, m_VideoWidth, m_VideoHeight, m_VideoLength);
                }
            }
        }
    }

    void LogToScreen(string str)
    {
    }

    void OnApplicationPause(bool pause)
    {
        // Recorded before the init check, so GetMovieTexture stops returning textures even if the
        // player was never initialised.
        mAppPaused = pause;
        if (!mIsInited)
            return;

        if (pause)
        {
            // 保存seek情况和状态信息。
            mVideoPlayer.OnPause();
            // The position is saved before Deinit, so the prepare step can seek back to it once
            // Update re-initialises after the resume.
            mSeekPosition = mVideoPlayer.GetCurrentPosition();

            // 反初始化视频播放器。
            mVideoPlayer.Deinit();
            // Deinit lets go of the movie, so clearing the flags makes Update run init, load and
            // prepare again.
            mIsInited = false;
            mIsLoadOK = false;
            mIsPrepared = false;
            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }
    }

    void OnDestroy()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Deinit();
        }
        if (mVideoTexture != null)
        {
            GameObject.DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }
    }

    void InitVideoTexture(bool isOpenGLRendering)
    {
        if (mVideoTexture != null)
        {
            // A previous texture exists when the movie is prepared again after a resume. It is
            // destroyed first, so only one remains.
            GameObject.DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }

        m_VideoWidth = mVideoPlayer.GetVideoWidth();
        m_VideoHeight = mVideoPlayer.GetVideoHeight();

        m_VideoLength = mVideoPlayer.GetLength();

        // Only this branch sizes the texture from the video. The OpenGL branch creates a 0×0
        // texture whose format follows m_TrueColor.
        if (!isOpenGLRendering)
        {
            // For DirectX rendering all image buffers can be passed in as D3D textures
            mVideoTexture = new Texture2D(m_VideoWidth, m_VideoHeight, TextureFormat.BGRA32, false);
        }
        else
        {
            if (m_TrueColor)
            {
                mVideoTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            }
            else
            {
                mVideoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
            }

        }

        mVideoTexture.filterMode = FilterMode.Bilinear;
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }

    /// <summary>
    /// Chooses a texture for a state: the video texture for PLAYING or PAUSED, otherwise the
    /// keyframe if one is set, otherwise null. PLAYING_FULLSCREEN falls into the keyframe case.
    /// </summary>
    Texture HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        if (newState == VideoPlayerHelper.MediaState.PLAYING || newState == VideoPlayerHelper.MediaState.PAUSED)
        {
            // still playing or paused - use video texture for rendering
            return mVideoTexture;
        }
        else
        {
            // For any other media state, use keyframe (if available)
            if (mKeyframeTexture != null)
            {
                return mKeyframeTexture;
            }
            else
            {
                // no keyframe available
                return null;
            }
        }
    }
}
