/*
 * Turns decoded frames from the VideoPlaybackScript_Alt on the same object into a render texture,
 * and shows a placeholder instead while no movie render texture exists. LoadVideoFile passes a
 * file name to the player. OnLoadResult gets the outcome and sizes the movie render texture from
 * the reported video size. PlayMovie or RePlayMovie then start a coroutine that waits for the load
 * and retries the start. Update polls the player each frame, reports when the end is reached and
 * copies the frame through the plain or alpha-merging material. Every event goes to the one
 * callback passed with the last load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace VideoControl
{
    //load video via VideoPlaybackScript_Alt, support alpha video format

    /*************************************************************************
        video layout
        VideoSample(768x512)   torusknot(1024x768)     egypt(1024x512)
        +-------+-------+      +----+----+             +------+------+
        | color |  a    |      |    | a  |             |color |  a   |
        +-------+-------+      |clr |    |             +------+------+
        | color |       |      |    +----+             |   color     |
        +-------+-------+      |    |    |             +------+------+
        | color |       |      |    |    |             |   color     |
        +----+--+       |      +----+    |             +------+------+
             | a  |       |           |    |
             +-------+-------+           +----+----+
        pixel data is as video texture, but access position using movietex:UV(x,y) is a half width
        use movietex:UV(x/2,y) to access color texture, and movietex:UV[(x/2+0.5),y] to access alpha texture
        or simply use VideoPlayerControlClass:GetTexture(ref float asp, ref bool useAlpha) , the result texture
        merged the color and alpha.
    ***************************************************************************/

    public class VideoPlayerControlClass : MonoBehaviour
    {
        /// <summary>
        /// Chooses how the placeholder fills a movie render texture of a different aspect. Crop
        /// gives one UV axis a factor of at most 1 and leaves the other at 1. Border gives one axis
        /// a factor of at least 1. UpdateRT and RefreshIdleAsp write the result into _UVScale of
        /// m_IdleBlitMat.
        /// </summary>
        public enum IdleTextureBlitMode : int
        {
            Crop = 0,
            Border = 1,
        }

        /// <summary>
        /// With None the placeholder texture is used as it is. The other two modes first redraw it
        /// into m_IdleRT at m_IdleSizeX by m_IdleSizeY, cropped or bordered to that size's aspect
        /// in BlitIdleRT.
        /// </summary>
        public enum CustomIdleTextureSizeMode : int
        {
            None = 0,
            CustomSizeCrop = 1,
            CustomSizeBorder =2,
        }

        /// <summary>
        /// Fetched from the same GameObject in Awake and used by every playback call, so that
        /// component must be present.
        /// </summary>
        private VideoPlaybackScript_Alt m_Player;
        /// <summary>
        /// These shaders back the materials built in Awake. The two movie shaders are blitted with
        /// pass 1 when m_CorrectColorRange is set and pass 0 otherwise. The idle shader is blitted
        /// without a pass index and scaled through _UVScale.
        /// </summary>
        public Shader m_MovieBlitShader;
        public Shader m_MovieBlitShader_Alpha;
        public Shader m_IdleBlitShader;
        public bool m_CorrectColorRange;

        private Material m_MovieBlitMat;
        private Material m_MovieBlitAlphaMat;
        private Material m_IdleBlitMat;
        /// <summary>
        /// A second material from the idle shader, so that BlitIdleRT can set its own _UVScale
        /// without overwriting the vector that m_IdleBlitMat keeps for the movie render texture.
        /// </summary>
        private Material m_IdleBlitMat2;
        private int m_UVScaleID;
        /// <summary>
        /// Shared by RefreshIdleAsp and UpdateRT. Awake sets x and y to 1, so there is no scaling
        /// until an aspect is known.
        /// </summary>
        private Vector4 m_UVScaleVec = Vector4.zero;

        /// <summary>
        /// Null until a load reports a positive size. While it is null, GetTexture hands out the
        /// placeholder instead.
        /// </summary>
        private RenderTexture m_MovieRT;
        private RenderTexture m_IdleRT;
        /// <summary>
        /// Aspect reported with the movie texture. For alpha video it uses the full decoded width:
        /// a 768x512 source gives a 384x512 render texture but an aspect of 768/512 = 1.5.
        /// </summary>
        private float m_RTAsp = 1;

        /// <summary>
        /// One frame budget shared by both waits in PlayCouroutine. Frames spent waiting for the
        /// load are no longer available for start retries.
        /// </summary>
        public int m_StartRetryframe = 120;

        /// <summary>
        /// Set to -1 whenever the render texture is destroyed or a load changes the aspect override
        /// or alpha flag. UpdateRT then sees a size change and rebuilds it, even for a video of the
        /// same size.
        /// </summary>
        [HideInInspector]
        public int m_VideoWidth = -1;
        [HideInInspector]
        public int m_VideoHeight = -1;
        [HideInInspector]
        public float m_VideoLength;
        public Texture m_IdleTex;
        public IdleTextureBlitMode m_IdleBlitMode;
        
        public CustomIdleTextureSizeMode m_CustomIdleSizeMode;
        /// <summary>
        /// Awake and ChangeCustomIdleSize fall back to None when either value is outside 1 to 2048.
        /// </summary>
        public int m_IdleSizeX=-1;
        public int m_IdleSizeY=-1;

        /// <summary>
        /// Aspect of the placeholder as displayed. It is the custom size's aspect while a custom
        /// mode is active, otherwise the texture's own width over height.
        /// </summary>
        private float m_IdleTexAsp = 1;

        /// <summary>
        /// Seconds after a first play starts during which Update copies no frames, so the
        /// placeholder stays visible. With 0.25 and a start at 10.0 s, copying begins after 10.25
        /// s.
        /// </summary>
        public float m_SkipTime = 0.25f;
        private float m_StartTime;
        private VideoPlayStat m_LoadStat;
        /// <summary>
        /// Last code from m_Player.IsPlaying(). It starts at -65535, so the first poll counts as a
        /// change unless the player reports that same value.
        /// </summary>
        private int m_PlayStat=-65535;

        /// <summary>
        /// One callback per load. StopMovie clears it, and every call site checks for null first.
        /// </summary>
        UnityAction<VideoPlayStat> m_CallerCB;
        private bool m_bUseAlphaBlit;

        /// <summary>
        /// A positive value replaces the computed aspect in UpdateRT. Zero or less means the aspect
        /// is taken from the video size.
        /// </summary>
        private float m_OverrideAsp = -1;

        public bool m_bForceReload;

        /// <summary>
        /// Kept so that RePlayMovie can request the same file again when m_bForceReload is set.
        /// </summary>
        private string m_LoadFileName;

        private void Awake()
        {
            m_Player = GetComponent<VideoPlaybackScript_Alt>();
            // The materials are built here, before Start, so the shader fields must already be
            // assigned when the object wakes.
            m_MovieBlitMat = new Material(m_MovieBlitShader);
            m_MovieBlitAlphaMat = new Material(m_MovieBlitShader_Alpha);
            m_IdleBlitMat = new Material(m_IdleBlitShader);
            m_IdleBlitMat2 = new Material(m_IdleBlitShader);
            m_UVScaleID = Shader.PropertyToID("_UVScale");
            m_UVScaleVec.x = 1;
            m_UVScaleVec.y = 1;

            // An out-of-range custom size turns the custom mode off, so Start never allocates an
            // oversized or empty m_IdleRT.
            if (m_IdleSizeX <= 0 || m_IdleSizeY <= 0 || m_IdleSizeX > 2048 || m_IdleSizeY > 2048)
            {
                m_CustomIdleSizeMode = CustomIdleTextureSizeMode.None;
            }
            
        }
        
        void Start()
        {
            if (m_IdleTex != null)
            {
                // Without a custom size, only the aspect is needed. Otherwise the placeholder is
                // drawn once into a render texture of the custom size.
                if (m_CustomIdleSizeMode == CustomIdleTextureSizeMode.None)
                {
                    m_IdleTexAsp = System.Convert.ToSingle(m_IdleTex.width) / System.Convert.ToSingle(m_IdleTex.height);
                }
                else
                {
                    m_IdleRT = new RenderTexture(m_IdleSizeX, m_IdleSizeY, 0);
                    m_IdleTexAsp = System.Convert.ToSingle(m_IdleSizeX) / System.Convert.ToSingle(m_IdleSizeY);
                    BlitIdleRT();
                }
            }
        }

        private void Update()
        {
            int stat = m_Player.IsPlaying();
            // The callback only fires on a change of code, so ReachEnd is reported once per
            // transition to -1 and not on every frame.
            if (m_PlayStat != stat)
            {
                m_PlayStat = stat;
                if (m_PlayStat == -1)
                {
                    if (m_CallerCB != null)
                    {
                        m_CallerCB(VideoPlayStat.ReachEnd);
                    }
                }
            }

            // Frames are copied only for codes of -1 and above. The codes -2, -3 and the initial
            // -65535 leave the render texture as it is.
            if (m_PlayStat >= -1)
            {
                Texture movietex = m_Player.GetMovieTexture();
                if (m_MovieRT != null && movietex != null)
                {
                    // m_StartTime is set only by PlayMovie. After RePlayMovie the old start time
                    // is compared, so a replay long after the first start copies frames at once.
                    if (Time.time - m_StartTime > m_SkipTime)
                    {
                        if (m_bUseAlphaBlit)
                            Graphics.Blit(movietex, m_MovieRT, m_MovieBlitAlphaMat, m_CorrectColorRange ? 1 : 0);
                        else
                            Graphics.Blit(movietex, m_MovieRT, m_MovieBlitMat, m_CorrectColorRange ? 1 : 0);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            if (m_MovieRT != null)
            {
                DestroyImmediate(m_MovieRT);
                m_MovieRT = null;
            }
            if(m_IdleRT!=null)
            {
                DestroyImmediate(m_IdleRT);
                m_IdleRT = null;
            }
            Destroy(m_MovieBlitMat);
            Destroy(m_MovieBlitAlphaMat);
            Destroy(m_IdleBlitMat);
            Destroy(m_IdleBlitMat2);
        }

        //get the texture & aspect for user showing
        public Texture GetTexture(ref float asp, ref bool useAlpha)
        {
			// useAlpha always reflects the last load, even when the placeholder is returned.
			useAlpha = m_bUseAlphaBlit;
            // While there is no movie render texture, the placeholder is returned with its aspect.
            // The pre-fitted m_IdleRT is used only if a custom mode is active and it exists.
            if (m_MovieRT == null)
            {
                asp = m_IdleTexAsp;
                if (m_CustomIdleSizeMode == CustomIdleTextureSizeMode.None || m_IdleRT == null)
                    return m_IdleTex;
                else
                    return m_IdleRT;
            }
            else
            {
                asp = m_RTAsp;
                return m_MovieRT;
            }
        }

        public void SetVolume(float vol)
        {
            // Clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
            vol = (vol < 0) ? 0 : ((vol > 1) ? 1 : vol);
            m_Player.SetVideoVolume(vol);
        }


        //for VideoProxy , file name is not full name, only relative path
        public void LoadVideoFile(string fname, bool bAlphaMovie,
            UnityAction<VideoPlayStat> callerCB, 
            bool bResetRT,
            float skiptime,
            float aspOverride)
        {
            Debug.Log("load:" + fname);
            // The previous movie is stopped and unloaded first, so a load always replaces whatever
            // was playing.
            m_Player.StopPlayMovie();
            m_Player.UnloadMovie();
            // With bResetRT false, the old render texture and its last frame stay visible until
            // OnLoadResult rebuilds or reuses it.
            if (m_MovieRT != null && bResetRT)
            {
                DestroyImmediate(m_MovieRT);
                m_MovieRT = null;
                m_VideoHeight = -1;
                m_VideoWidth = -1;
            }
            // The aspect is worked out only when UpdateRT rebuilds the render texture, so a new
            // override or alpha flag has it rebuilt even at the same size.
            if (aspOverride != m_OverrideAsp || bAlphaMovie != m_bUseAlphaBlit)
                m_VideoWidth = -1;
            m_OverrideAsp = aspOverride;
            m_bUseAlphaBlit = bAlphaMovie;
            m_CallerCB = callerCB;
            m_SkipTime = skiptime;
            // The status is set back to LoadSuccess before the request. OnLoadResult overwrites it
            // when the player reports back.
            ResetLoadStat();
            m_LoadFileName = fname;
            m_Player.SetMovieName(fname, OnLoadResult);
        }
        
        /// <summary>
        /// Set while a PlayCouroutine runs. PlayMovie and RePlayMovie return 0 instead of starting
        /// a second one. StartCoroutine runs the body up to its first yield at once, so the flag is
        /// already set when they return.
        /// </summary>
        private bool m_bPlayFreeze;
        /// <summary>
        /// Returns 0 while a start is pending, -1 when the load status is negative as an int, and 1
        /// once the coroutine is started. The actual result arrives later through the callback.
        /// </summary>
        public int PlayMovie()
        {
            if (m_bPlayFreeze)
                return 0;

            if ((int)m_LoadStat < 0)
            {
                return -1;
            }

            StartCoroutine(PlayCouroutine(true));
            return 1;
        }

        public void StopMovie(bool bResetRT)
        {
            m_Player.StopPlayMovie();
            m_Player.UnloadMovie();
            if (bResetRT && m_MovieRT != null)
            {
                DestroyImmediate(m_MovieRT);
                m_MovieRT = null;
                m_VideoHeight = -1;
                m_VideoWidth = -1;
            }
            // The status goes back to LoadSuccess and the callback is dropped. Later events,
            // including ReachEnd from Update, no longer reach the previous caller.
            m_LoadStat = VideoPlayStat.LoadSuccess;
            m_CallerCB = null;
        }

        public void PauseMovie()
        {
            m_Player.PausePlayMovie();
        }

        public int RePlayMovie()
        {
            if (m_bPlayFreeze)
                return 0;

            if ((int)m_LoadStat < 0)
            {
                return -1;
            }

            // A forced reload unloads the player and requests m_LoadFileName again. Otherwise the
            // paused player is rewound with ResetPausePos.
            if (m_bForceReload)
            {
                m_Player.StopPlayMovie();
                m_Player.UnloadMovie();
                ResetLoadStat();
                m_Player.SetMovieName(m_LoadFileName, OnLoadResult);
            }
            else
            {
                m_Player.PausePlayMovie();
                m_Player.ResetPausePos();
            }
            // Passes false so that m_StartTime is kept and the skip delay is not applied again.
            StartCoroutine(PlayCouroutine(false));
            return 1;
        }

        public void ChangeCustomIdleSize(CustomIdleTextureSizeMode mode, int customx,int customy)
        {
            //2048 is the max texture size for mobile devices
            //if larger than 2048, don't use custom size
            if (customx <= 0 || customx > 2048 || customy <= 0 || customy > 2048)
                mode = CustomIdleTextureSizeMode.None;
            // The mode is stored after validation, so an invalid size always ends in None.
            m_CustomIdleSizeMode = mode;
            if (mode == CustomIdleTextureSizeMode.None)
            {
                // The sizes go back to -1 only when a custom render texture actually existed.
                if (m_IdleRT != null)
                {
                    DestroyImmediate(m_IdleRT);
                    m_IdleRT = null;
                    m_IdleSizeX = -1;
                    m_IdleSizeY = -1;
                }

                if(m_IdleTex!=null)
                {
                    m_IdleTexAsp = System.Convert.ToSingle(m_IdleTex.width) / System.Convert.ToSingle(m_IdleTex.height);
                    RefreshIdleAsp();
                }
            }
            else
            {
                // The existing render texture is reused when the size is unchanged and reallocated
                // otherwise.
                if (m_IdleRT != null)
                {
                    if (customx != m_IdleSizeX || customy != m_IdleSizeY)
                    {
                        DestroyImmediate(m_IdleRT);
                        m_IdleRT = null;
                    }
                }

                m_IdleSizeX = customx;
                m_IdleSizeY = customy;
                m_IdleTexAsp = System.Convert.ToSingle(m_IdleSizeX) / System.Convert.ToSingle(m_IdleSizeY);

                if (m_IdleRT == null)
                {
                    m_IdleRT = new RenderTexture(m_IdleSizeX, m_IdleSizeY, 0);
                }

                // RefreshIdleAsp only updates the material vector. The movie render texture is
                // redrawn from the placeholder only when UpdateRT creates it again.
                BlitIdleRT();
                RefreshIdleAsp();
            }
        }

        public void SetIdleTexture(Texture idletex, IdleTextureBlitMode blitmode)
        {
            // A null texture is ignored, so the previous placeholder stays.
            if (idletex == null)
                return;

            m_IdleTex = idletex;
            m_IdleBlitMode = blitmode;

            // In a custom mode the aspect is that of the custom size, and only m_IdleRT is redrawn
            // from the new texture; it is made here when Start had no placeholder to draw.
            if (m_CustomIdleSizeMode == CustomIdleTextureSizeMode.None)
            {
                m_IdleTexAsp = System.Convert.ToSingle(m_IdleTex.width) / System.Convert.ToSingle(m_IdleTex.height);
                RefreshIdleAsp();
            }
            else
            {
                if (m_IdleRT == null)
                {
                    m_IdleRT = new RenderTexture(m_IdleSizeX, m_IdleSizeY, 0);
                    m_IdleTexAsp = System.Convert.ToSingle(m_IdleSizeX) / System.Convert.ToSingle(m_IdleSizeY);
                    RefreshIdleAsp();
                }
                BlitIdleRT();
            }
        }

        /// <summary>
        /// Recomputes the placeholder's UV scale against m_RTAsp. It does nothing without a movie
        /// render texture. Example: aspect 1.5 against placeholder 2.0 gives Crop (0.75, 1) and
        /// Border (1, 1.333).
        /// </summary>
        private void RefreshIdleAsp()
        {
            if (m_MovieRT != null)
            {
                if (m_IdleBlitMode == IdleTextureBlitMode.Crop)
                {
                    if (m_RTAsp < m_IdleTexAsp)
                    {
                        m_UVScaleVec.x = m_RTAsp / m_IdleTexAsp;
                        m_UVScaleVec.y = 1;
                    }
                    else
                    {
                        m_UVScaleVec.x = 1;
                        m_UVScaleVec.y = m_IdleTexAsp / m_RTAsp;
                    }
                }
                else
                {
                    if (m_RTAsp < m_IdleTexAsp)
                    {
                        m_UVScaleVec.x = 1;
                        m_UVScaleVec.y = m_IdleTexAsp / m_RTAsp;
                    }
                    else
                    {
                        m_UVScaleVec.x = m_RTAsp / m_IdleTexAsp;
                        m_UVScaleVec.y = 1;
                    }
                }
                m_IdleBlitMat.SetVector(m_UVScaleID, m_UVScaleVec);
            }
        }

        /// <summary>
        /// Only ReadyToPlay stores the length and sizes the render texture. Every status, including
        /// failures, is passed on to the caller's callback.
        /// </summary>
        private void OnLoadResult(VideoPlayStat stat, int width, int height, float length)
        {
            m_LoadStat = stat;
            if (stat==VideoPlayStat.ReadyToPlay)
            {
                m_VideoLength = length;
                UpdateRT(width, height);
            }

            if (m_CallerCB != null)
                m_CallerCB(stat);
        }

        /// <summary>
        /// Fits the source texture into m_IdleRT at the custom aspect. Example: a 1920x1080 source
        /// (1.778) into 1024x1024 (1.0) gives Crop (0.5625, 1) and Border (1, 1.778).
        /// </summary>
        private void BlitIdleRT()
        {
            if (m_IdleRT != null && m_IdleTex != null && m_CustomIdleSizeMode != CustomIdleTextureSizeMode.None)
            {
                Vector4 uvscalevec = Vector4.zero;
                uvscalevec.x = 1;
                uvscalevec.y = 1;
                float orgasp = System.Convert.ToSingle(m_IdleTex.width) / System.Convert.ToSingle(m_IdleTex.height);
                if (m_CustomIdleSizeMode == CustomIdleTextureSizeMode.CustomSizeCrop)
                {
                    if (m_IdleTexAsp < orgasp)
                    {
                        uvscalevec.x = m_IdleTexAsp / orgasp;
                        uvscalevec.y = 1;
                    }
                    else
                    {
                        uvscalevec.x = 1;
                        uvscalevec.y = orgasp / m_IdleTexAsp;
                    }
                }
                else
                {
                    if (m_IdleTexAsp < orgasp)
                    {
                        uvscalevec.x = 1;
                        uvscalevec.y = orgasp / m_IdleTexAsp;
                    }
                    else
                    {
                        uvscalevec.x = m_IdleTexAsp / orgasp;
                        uvscalevec.y = 1;
                    }
                }
                m_IdleBlitMat2.SetVector(m_UVScaleID, uvscalevec);
                Graphics.Blit(m_IdleTex, m_IdleRT, m_IdleBlitMat2);
            }
        }
        
        private void UpdateRT(int width, int height)
        {
            // For alpha video the render texture takes only half the reported width, because the
            // alpha blit merges both halves into one image.
            if (m_bUseAlphaBlit)
                width /= 2;

            // A zero or negative size is ignored and leaves any existing render texture in place.
            if (width > 0 && height > 0)
            {
                // When the size is unchanged, the existing render texture and its contents are
                // kept.
                if (width != m_VideoWidth || height != m_VideoHeight)
                {
                    if (m_MovieRT != null)
                    {
                        DestroyImmediate(m_MovieRT);
                        m_MovieRT = null;
                    }
                    m_VideoWidth = width;
                    m_VideoHeight = height;

                    if (m_OverrideAsp > 0)
                        m_RTAsp = m_OverrideAsp;
                    else
                    {
                        if (m_bUseAlphaBlit)
                            m_RTAsp = System.Convert.ToSingle(m_VideoWidth * 2) / System.Convert.ToSingle(m_VideoHeight);
                        else
                            m_RTAsp = System.Convert.ToSingle(m_VideoWidth) / System.Convert.ToSingle(m_VideoHeight);
                    }

                    m_MovieRT = new RenderTexture(m_VideoWidth, m_VideoHeight, 0);
                    // The new texture's contents are marked discardable right before the
                    // placeholder blit below fills it.
                    m_MovieRT.DiscardContents();

                    //refresh aspect correction vector
                    if (m_IdleBlitMode == IdleTextureBlitMode.Crop)
                    {
                        if (m_RTAsp < m_IdleTexAsp)
                        {
                            m_UVScaleVec.x = m_RTAsp / m_IdleTexAsp;
                            m_UVScaleVec.y = 1;
                        }
                        else
                        {
                            m_UVScaleVec.x = 1;
                            m_UVScaleVec.y = m_IdleTexAsp / m_RTAsp;
                        }
                    }
                    else
                    {
                        if (m_RTAsp < m_IdleTexAsp)
                        {
                            m_UVScaleVec.x = 1;
                            m_UVScaleVec.y = m_IdleTexAsp / m_RTAsp;
                        }
                        else
                        {
                            m_UVScaleVec.x = m_RTAsp / m_IdleTexAsp;
                            m_UVScaleVec.y = 1;
                        }
                    }

                    m_IdleBlitMat.SetVector(m_UVScaleID, m_UVScaleVec);
                    // The new render texture starts with the placeholder, scaled by m_UVScaleVec.
                    // Its source is m_IdleRT while a custom mode is active.
                    if (m_IdleRT == null || m_CustomIdleSizeMode==CustomIdleTextureSizeMode.None)
                        Graphics.Blit(m_IdleTex, m_MovieRT, m_IdleBlitMat);
                    else
                        Graphics.Blit(m_IdleRT, m_MovieRT, m_IdleBlitMat);
                }
            }
        }

        private void ResetLoadStat()
        {
            m_LoadStat = VideoPlayStat.LoadSuccess;
        }

        private IEnumerator PlayCouroutine(bool bSetStartTime)
        {
            //can't play if freezing on prev. event
            m_bPlayFreeze = true;
            // Example: with 120 frames and the load ready on the 31st check, 89 frames are left.
            // StartFailed then follows the 89th failed start attempt.
            int waitframe = m_StartRetryframe;
            bool bLoadOK = false;
            while (waitframe > 0)
            {
                waitframe--;
                // A failed load is reported as StartFailed, and the freeze is lifted so that a new
                // attempt can be made.
                if (m_LoadStat == VideoPlayStat.LoadFailed)
                {
                    if (m_CallerCB != null)
                        m_CallerCB(VideoPlayStat.StartFailed);
                    m_bPlayFreeze = false;
                    yield break;
                }
                else if (m_LoadStat == VideoPlayStat.ReadyToPlay)
                {
                    bLoadOK = true;
                    break;
                }
                // Waits one frame per check.
                yield return null;
            }
            // The budget ran out before the load was ready.
            if (!bLoadOK)
            {
                if (m_CallerCB != null)
                    m_CallerCB(VideoPlayStat.StartFailed);
                m_bPlayFreeze = false;
                yield break;
            }

            // StartPlayMovie is retried once per frame with whatever budget remains from the load
            // wait.
            while (!m_Player.StartPlayMovie())
            {
                waitframe--;
                if (waitframe <= 0)
                {
                    if (m_CallerCB != null)
                        m_CallerCB(VideoPlayStat.StartFailed);
                    m_bPlayFreeze = false;
                    yield break;
                }
                else if (m_PlayStat < -3)
                {
                    if (m_CallerCB != null)
                        m_CallerCB(VideoPlayStat.EncounterError);
                    m_bPlayFreeze = false;
                    yield break;
                }
                yield return null;
            }
            if (m_CallerCB != null)
                m_CallerCB(VideoPlayStat.PlayStart);
            //only set start time for first play
            if (bSetStartTime)
                m_StartTime = Time.time;
            // Cleared on every exit path, so the next PlayMovie or RePlayMovie is accepted.
            m_bPlayFreeze = false;
        }
    }
}
