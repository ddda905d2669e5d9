/*
 * Drives a VideoPlayerHelper for the movie at m_path. Start creates it. The first Update
 * initialises it with Vuforia's renderer API and loads the file. A later Update creates the
 * texture the decoder writes into, once the status is ordered below NOT_READY. After setup, the
 * public methods forward to the helper, and GetMovieTexture pulls the newest frame on each call.
 * Pausing the app deinitialises the helper and stores the position, so the next Update repeats the
 * setup and seeks back.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// This MonoBehaviour implements simple Video playback functionality. It demonstrates
/// how to initialize the plugin and use it to playback video in Unity.
/// </summary>
public class VideoPlaybackScript : MonoBehaviour
{
    #region PUBLIC_MEMBERS

    /// <summary>
    /// A null or empty path disables the component in Start.
    /// </summary>
    public string m_path;

    #endregion // PUBLIC_MEMBERS





    #region SERIALIZABLE_MEMBERS

    /// <summary>
    /// Returned by HandleStateChange for any state other than PLAYING or PAUSED.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Texture mKeyframeTexture;

    #endregion // SERIALIZABLE_MEMBERS





    #region PRIVATE_MEMBERS

    private VideoPlayerHelper mVideoPlayer;
    
    /// <summary>
    /// The two setup stages run in Update. Both are cleared when the app pauses, which repeats the
    /// setup afterwards.
    /// </summary>
    private bool mIsInited;
    private bool mIsPrepared;
    /// <summary>
    /// GetMovieTexture returns null while this is set.
    /// </summary>
    private bool mAppPaused;
    VideoPlayerHelper.MediaState mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
    private Texture2D mVideoTexture;
    private VideoPlayerHelper.MediaType mMediaType;
    /// <summary>
    /// Saved on pause and sought to after the next setup, but only when it is greater than zero.
    /// </summary>
    private float mSeekPosition;

    private bool isPlayableOnTexture;

    /// <summary>
    /// Filled by InitVideoTexture from the helper.
    /// </summary>
    public int m_VideoHeight;
    public int m_VideoWidth;

    public float m_VideoLength;

    #endregion // PRIVATE_MEMBERS






    #region PROPERTIES

    /// <summary>
    /// Gets the helper component.
    /// </summary>
    public VideoPlayerHelper VideoPlayer { get { return mVideoPlayer; } }

    
    /// <summary>
    /// Gets the current state of the media.
    /// </summary>
    public VideoPlayerHelper.MediaState CurrentState { get { return mCurrentState; } }


    /// <summary>
    /// Read by the Load call in the first Update, so it must be set before then to take effect.
    /// </summary>
    public VideoPlayerHelper.MediaType MediaType { get { return mMediaType; } set { mMediaType = value; } }

    public Texture KeyframeTexture
    {
        get { return mKeyframeTexture; }
        set { mKeyframeTexture = value; }
    }

    #endregion // PROPERTIES





    #region MONOBEHAVIOUR_METHODS

    /// <summary>
    /// Called when the script is being loaded.
    /// </summary>
    void Start()
    {
        if (m_path == null || m_path.Length == 0)
        {
            Debug.Log("Please set a video url in the Inspector");
            HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            mCurrentState = VideoPlayerHelper.MediaState.ERROR;
            // Disabling stops Update, so the helper is never initialised or loaded.
            enabled = false;
        }
        else
        {
            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }

        mVideoPlayer = new VideoPlayerHelper();

        mVideoPlayer.SetFilename(m_path);
        
    }
    
    /// <summary>
    /// Called each frame.
    /// </summary>
    void Update()
    {
        // Initialize the video player:
        if (!mIsInited)
        {
            // Get the RendererAPI initialized with VuforiaRenderer.Init()
            var RendererAPI = VuforiaRenderer.Instance.GetRendererAPI();
            
            // Init() should only get called once
            if (!mVideoPlayer.Init(RendererAPI))
            {
                // A failed Init is logged and reported, but the load below is still attempted.
                Debug.Log("Could not initialize video player");
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }

            // This can be called multiple times
            if (!mVideoPlayer.Load(m_path, mMediaType, false, 0))
            {
                Debug.Log("Could not load video '" + m_path + "' for media type " + mMediaType);
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
            }

            // Set whatever Init and Load returned, so this branch runs once per setup.
            mIsInited = true;
        }
        // Check current state and perform appropriate actions:
        else if (!mIsPrepared)
        {
            VideoPlayerHelper.MediaState state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.ERROR)
            {
                Debug.Log("Could not load video '" + m_path + "' for media type " + mMediaType);
                HandleStateChange(VideoPlayerHelper.MediaState.ERROR);
                // Reported once: disabling stops Update, as Start does for a missing path.
                enabled = false;
            }

            else if (state < VideoPlayerHelper.MediaState.NOT_READY)
            {
                // If asking for the renderer API throws, the flag keeps its initial true and
                // OpenGL is assumed.
                bool isOpenGLRendering = true;
                try
                {
                    isOpenGLRendering = (VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.GL_20 || VuforiaRenderer.Instance.GetRendererAPI() == VuforiaRenderer.RendererAPI.GL_30);
                }
                catch
                {
                }
                
                InitVideoTexture(isOpenGLRendering);

                // Only when the helper can play onto a texture is the native texture pointer
                // passed to it and the saved position restored.
                isPlayableOnTexture = mVideoPlayer.IsPlayableOnTexture();

                if (isPlayableOnTexture)
                {
                    // Pass texture to the video player:
                    mVideoPlayer.SetVideoTexturePtr(mVideoTexture.GetNativeTexturePtr());

                    // Seek to the last saved position
                    if (mSeekPosition > 0)
                    {
                        mVideoPlayer.SeekTo(mSeekPosition);
                    }
                }
                else
                {
                    // Without texture playback, the current status is only recorded.
                    state = mVideoPlayer.GetStatus();
                    HandleStateChange(state);
                    mCurrentState = state;
                }
                mIsPrepared = true;
            }
        }
    }

    public bool StartPlayMovie()
    {
        // Returns false until both setup stages are done, so callers can simply retry each frame.
        if (!mIsInited || !mIsPrepared)
        {
            return false;
        }

        var state = mVideoPlayer.GetStatus();
        // An already playing video returns true without calling Play again.
        if (state == VideoPlayerHelper.MediaState.PLAYING
            || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
        {
            return true;
        }
        return mVideoPlayer.Play(false, 0);
    }

    //pos in sec
    public void Seek(float time)
    {
        if (!mIsInited || !mIsPrepared)
        {
            return;
        }

        // Keeps the target just inside the video: for a length of 10 s, a request for 12 becomes
        // 9.999; with no known length it becomes 0.
        time = Mathf.Clamp(time, 0, Mathf.Max(0, m_VideoLength - 0.001f));

        mVideoPlayer.SeekTo(time);
    }

    public void StopPlayMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Stop();
        }
    }

    public void UnloadMovie()
    {
        if (mVideoPlayer != null)
        {
            mVideoPlayer.Unload();
        }
    }

    //to query player status
    public int IsPlaying()
    {
        // Codes: 1 playing in either mode, 0 paused, -1 reached end, -2 stopped or ready, -3 error
        // or not ready. -65535 when there is no helper or the state is none of these.
        if (mVideoPlayer != null)
        {
            var state = mVideoPlayer.GetStatus();
            if (state == VideoPlayerHelper.MediaState.PLAYING
               || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
            {
                return 1;
            }
            else if (state == VideoPlayerHelper.MediaState.ERROR
                || state == VideoPlayerHelper.MediaState.NOT_READY)
            {
                return -3;
            }
            else if (state == VideoPlayerHelper.MediaState.STOPPED
                || state == VideoPlayerHelper.MediaState.READY)
            {
                return -2;
            }
            else if (state == VideoPlayerHelper.MediaState.REACHED_END)
            {
                return -1;
            }
            else if (state == VideoPlayerHelper.MediaState.PAUSED)
            {
                return 0;
            }
        }
        return -65535;
    }
    
    public Texture GetMovieTexture()
    {
        // Returns null while the app is paused, so callers stop copying frames.
        if (mAppPaused)
            return null;

        if (mIsPrepared && mIsInited)
        {
            if (isPlayableOnTexture)
            {
                // Update video texture with the latest video data
                var state = mVideoPlayer.UpdateVideoData();
                if (state == VideoPlayerHelper.MediaState.PLAYING
                    || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    // Unity's cached graphics state is reset after the native decoder has drawn
                    // into the texture while playing.
                    GL.InvalidateState();
                }

                if (state != mCurrentState)
                {
                    HandleStateChange(state);

                    mCurrentState = state;
                }
                return mVideoTexture;
            }
            else
            {
                // Without texture playback the state is still tracked, but no texture is ever
                // returned.
                var state = mVideoPlayer.GetStatus();
                if (state == VideoPlayerHelper.MediaState.PLAYING
                    || state == VideoPlayerHelper.MediaState.PLAYING_FULLSCREEN)
                {
                    GL.InvalidateState();
                }

                if (state != mCurrentState)
                {
                    HandleStateChange(state);

                    mCurrentState = state;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Called when the app is paused / resumed.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // The flag is stored before the early return, so a pause before setup still suppresses
        // frames. Resuming only clears it, and the setup runs again because mIsInited is false.
        mAppPaused = pause;
        if (!mIsInited)
        {
            return;
        }

        if (pause)
        {
            // Note: media must be paused or stopped *before* the app is being
            // backgrounded (see iOS) otherwise the video player will not be able
            // to release the decoder instance, and subsequent instantiations of
            // the video player will fail.
            mVideoPlayer.OnPause();

            // Store the playback position
            mSeekPosition = mVideoPlayer.GetCurrentPosition();

            // Note: Deinit() cannot be called after Renderer::OnPause(), as during
            // Deinit() we need to make OpenGL calls to release buffers and tear
            // down video surface data.
            mVideoPlayer.Deinit();
            // Clearing both flags makes the next Update create the texture again and seek to
            // mSeekPosition.
            mIsInited = false;
            mIsPrepared = false;

            HandleStateChange(VideoPlayerHelper.MediaState.NOT_READY);
            mCurrentState = VideoPlayerHelper.MediaState.NOT_READY;
        }
    }


    /// <summary>
    /// Called when the script is being destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (mVideoPlayer != null)
        {
            // The helper is deinitialised with the component.
            mVideoPlayer.Deinit();
        }
        if (mVideoTexture != null)
        {
            DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }
    }

    #endregion // MONOBEHAVIOUR_METHODS






    #region PRIVATE_METHODS
    
    /// <summary>
    /// Creates a video texture with the resolution of the current loaded video.  The video texture will be created
    /// using different formats depending on the active renderer.
    /// </summary>
    void InitVideoTexture(bool isOpenGLRendering)
    {
        // An earlier texture is destroyed first, since a new setup after a pause calls this again.
        if (mVideoTexture != null)
        {
            DestroyImmediate(mVideoTexture);
            mVideoTexture = null;
        }

        int width = mVideoPlayer.GetVideoWidth();
        int height = mVideoPlayer.GetVideoHeight();
        
        // Size and length are copied out here for other scripts to read.
        m_VideoWidth = width;
        m_VideoHeight = height;
        m_VideoLength = mVideoPlayer.GetLength();

        if (!isOpenGLRendering)
        {
            // Non-OpenGL renderers get a BGRA32 texture with the video's size.
            mVideoTexture = new Texture2D(width, height, TextureFormat.BGRA32, false);
        }
        else
        {
            // OpenGL rendering starts with an empty texture whose native pointer is handed to the video player.
            mVideoTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
        }

        
        mVideoTexture.filterMode = FilterMode.Bilinear;
        mVideoTexture.wrapMode = TextureWrapMode.Clamp;
    }


    private Texture HandleStateChange(VideoPlayerHelper.MediaState newState)
    {
        // Returns the texture that represents the state: the video texture while playing or
        // paused, otherwise the keyframe texture, or null when none is set.
        if (newState == VideoPlayerHelper.MediaState.PLAYING
            || newState == VideoPlayerHelper.MediaState.PAUSED)
        {
            return mVideoTexture;
        }
        else if (mKeyframeTexture != null)
        {
            return mKeyframeTexture;
        }
        return null;
    }
    
    #endregion // PRIVATE_METHODS

}
