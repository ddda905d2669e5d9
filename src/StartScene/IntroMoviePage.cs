/*
 * Plays an intro movie into a render texture shown on this object's RawImage, then hands over to
 * page 11. SetIntent decides whether ShowPage or StartFadeIn starts playback. StartPlayMovie runs
 * PreInit to bind the video component, panel and border material, and StartMovie then retries
 * starting the video once per frame. Each frame, Update copies either the movie texture or the
 * idle texture into m_RT. When the video reports -1 or never starts, DelayCloseCoroutine replaces
 * this page, and StartFadeOut fades the panel alpha along a curve before DeInit stops and unloads
 * the movie.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using StartScene;

namespace StartScene
{

    //------------------------------
    // public class
    //------------------------------
    public class IntroMoviePageIntent
    {
        /// <summary>
        /// Any value above 0 asks the page to play the movie; 0 or below does not.
        /// </summary>
        public int m_PlayMovie;
    };

    //-----------------------------
    // class
    //-----------------------------
    public class IntroMoviePage : PageBaseClass {

        /// <summary>
        /// Mode 1 scales one UV axis down by the aspect ratio difference and mode 2 scales one axis
        /// up; any other value leaves the scale at (1, 1), see CalculateBorder.
        /// </summary>
        public int m_ResizeMode = 2;
        public Color m_BorderColor = Color.black;

        private bool m_bPlayMovie;

        public float m_MovieLength = 5.0f;
        public float m_FadeOutTime = 1.0f;
        /// <summary>
        /// Number of frames StartMovie keeps retrying the video start before it gives up and
        /// schedules the close.
        /// </summary>
        public int m_LoadWaitLimit = 100;

        /// <summary>
        /// Number of frames of idle texture shown after the movie texture first appears, before
        /// movie frames are copied to m_RT.
        /// </summary>
        public int m_SkipFrame = 5;

        /// <summary>
        /// Drawn into m_RT before the movie is ready, during the skipped frames and whenever the
        /// video state is below -1.
        /// </summary>
        public Texture2D m_IdleTexture;

        public string m_MovieName;
        public AnimationCurve m_FadeOutCurve;
        public Material m_MovieGenMat;
        public Material m_MovieShowMat;
        public RenderTexture m_RT;


        private VideoPlaybackScript_Alt m_VideoTex;
        private RawImage m_MoviePanel;
        private int frameskip = 0;
        /// <summary>
        /// Set once the end has been handled so Update schedules the close only once; StartMovie
        /// also sets it on failure so Update does not add a second close.
        /// </summary>
        private bool m_bMovieEnd;

        private PageStackManager m_ParentPageManager;
        private Color m_Color;

        public override int GetPageID() {
            return 7;
        }

        public override void OnInFocus() {
        }

        public override void OnLostFocus() {
        }

        public override void ShowPage() {
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;

            // Without a play-movie intent the page only becomes visible and nothing is drawn,
            // since m_VideoTex stays null.
            if (m_bPlayMovie)
            {
                StartPlayMovie();
            }
            
        }
        public override void ClosePage() {

            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction) {
            gameObject.SetActive(true);

            // The callback runs at once, before the movie starts; there is no fade-in animation
            // here.
            if (endAction != null)
                endAction();

            m_ShowState = SHOW_STATE_SHOW;

            if (m_bPlayMovie)
            {
                StartPlayMovie();
            }
        }
        public override void StartFadeOut(System.Action endAction) {

            // m_ShowState becomes hidden at once while the fade still runs over the following
            // frames.
            StartCoroutine(FadeoutCoroutine(endAction));

            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void SetIntent(System.Object obj) {
            IntroMoviePageIntent objIntent = obj as IntroMoviePageIntent;

            // An intent of another type, or null, leaves the previous play flag unchanged.
            if(objIntent != null)
            {
                m_bPlayMovie = (objIntent.m_PlayMovie > 0 ? true : false);
            }
        }

        void Start()
        {
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();    
        }

        /// <summary>
        /// m_VideoTex is only assigned in PreInit: until the movie has been started there is
        /// nothing to draw.
        /// </summary>
        private void Update()
        {
            if (m_VideoTex == null)
                return;

            // The video component reports its state as an int; -1 is treated as finished and
            // values below -1 as nothing to show.
            int movieplaying = m_VideoTex.IsPlaying();

             // The -1 case still falls through to the copy below, so the last movie frame keeps
             // being drawn during the 0.5 s delay.
             if(movieplaying == -1 && !m_bMovieEnd)
            {
                m_bMovieEnd = true;
                StartCoroutine(DelayCloseCoroutine(0.5f));
            }

            if (movieplaying >= -1)
            {
                Texture moviet = m_VideoTex.GetMovieTexture();

                // With m_SkipFrame 5, the first five frames that have a movie texture draw the
                // idle texture and count frameskip down from 5 to 0; the sixth draws the movie
                // through m_MovieGenMat. frameskip stays 0 until StartMovie succeeds.
                if (moviet != null && frameskip <= 0)
                {
                    Graphics.Blit(moviet, m_RT, m_MovieGenMat);
                }
                else
                {
                    Graphics.Blit(m_IdleTexture, m_RT);

                    if(moviet != null)
                        frameskip -= 1;
                }
            }
            else
            {
                Graphics.Blit(m_IdleTexture, m_RT);
            }
        }

        /// <summary>
        /// Relies on PreInit having run, since it uses m_VideoTex and m_MoviePanel set there.
        /// </summary>
        private void DeInit()
        {
            m_VideoTex.StopPlayMovie();
            m_MoviePanel.texture = null;
            m_VideoTex.UnloadMovie();
        }

        private void StartPlayMovie()
        {
             Debug.Log("Start Movie");

            // PreInit has to come before StartMovie, which calls into m_VideoTex.
            PreInit();

            // Cleared here so a replay can detect its own end.
            m_bMovieEnd = false;

            StartCoroutine(StartMovie(m_LoadWaitLimit));
        }

        IEnumerator DelayCloseCoroutine(float delaytime)
        {
            yield return new WaitForSeconds(delaytime);

            Debug.Log("End Movie");
            // Replaces this page once the movie has ended or failed to start; the intent, given
            // once the start-up page is active, starts the start-up sequence.
            m_ParentPageManager.ReplacePage(11, 1);
            m_ParentPageManager.SetIntent(11, new IntroMoviePageIntent());
        }

        private void CalculateBorder()
        {
            // z and w stay 0 and x, y start at 1, and only one axis is changed. Example: a
            // 1920x1080 screen (1.78) with a 4:3 m_RT (1.33) takes the else branches, giving y =
            // 0.75 in mode 1 or x = 1.33 in mode 2.
            Vector4 uvscaler = Vector4.zero;
            uvscaler.w = 0.0f;
            uvscaler.z = 0.0f;

            uvscaler.y = 1.0f;
            uvscaler.x = 1.0f;

            float screenratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
            float texturratio = Convert.ToSingle(m_RT.width) / Convert.ToSingle(m_RT.height);

            if (m_ResizeMode == 1)
            {
                if (texturratio > screenratio)
                {
                    uvscaler.x = screenratio / texturratio;
                }
                else
                {
                    uvscaler.y = texturratio / screenratio;
                }
            }
            else if (m_ResizeMode == 2)
            {
                if (texturratio > screenratio)
                {
                    uvscaler.y = texturratio / screenratio;
                }
                else
                {
                    uvscaler.x = screenratio / texturratio;
                }
            }

            m_MovieShowMat.SetVector("_UVScale", uvscaler);
            m_MovieShowMat.SetColor("_BorderColor", m_BorderColor);

            m_MoviePanel.material = m_MovieShowMat;
        }

        private void PreInit()
        {
            // Clears the previous contents before the idle texture is blitted below.
            m_RT.DiscardContents();

            m_VideoTex = GetComponent<VideoPlaybackScript_Alt>();
            m_VideoTex.SetMovieName(m_MovieName);

            
            if (m_MoviePanel == null)
            {
                // Looked up once and reused on later plays.
                m_MoviePanel = GetComponent<RawImage>();
            }

            m_MoviePanel.texture = m_RT;
            Graphics.Blit(m_IdleTexture, m_RT);

            // The panel's colour is saved so the fade-out changes only alpha and keeps the tint;
            // the alpha an earlier fade-out left at 0 is put back.
            m_Color = m_MoviePanel.color;
            m_Color.a = 1.0f;
            m_MoviePanel.color = m_Color;

            CalculateBorder();
        }

        private IEnumerator StartMovie(int waitFrame)
        {
            // Example: with m_LoadWaitLimit 100 the start is tried on at most 100 frames after a
            // one-frame wait; a limit of 0 or less skips every try and closes after 2 s.
            int count = waitFrame;

            yield return null;
            while (count > 0)
            {
                if(m_VideoTex.StartPlayMovie())
                {
                    // Starting the skip count only here means the idle texture covers the first
                    // frames of the video.
                    frameskip = m_SkipFrame;
                    yield break;
                }

                count -= 1;
                yield return null;
            }

            m_bMovieEnd = true;
            
            StartCoroutine(DelayCloseCoroutine(2.0f));
        }


        private IEnumerator FadeoutCoroutine(System.Action afterAction)
        {
            Debug.Log("fadeout movie layer");
            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            // ratio runs from 0 toward 1 over m_FadeOutTime seconds; a curve that ends at 1 takes
            // alpha to 0.
            while (Time.time < starttime + m_FadeOutTime)
            {
                ratio = (Time.time - starttime) / m_FadeOutTime;
                curvevalue = m_FadeOutCurve.Evaluate(ratio);
                m_Color.a = 1.0f - curvevalue;
                m_MoviePanel.color = m_Color;
                yield return null;
            }

            // Forces full transparency in case the last frame's curve value stopped short of 1.
            m_Color.a = 0.0f;
            m_MoviePanel.color = m_Color;

            // The movie is released only after the fade, so it keeps drawing while the panel
            // fades.
            DeInit();

            // The callback runs before the object is deactivated.
            if (afterAction != null)
                afterAction();

            gameObject.SetActive(false);
        }
    }
}
