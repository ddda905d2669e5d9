/*
 * Runs scene changes behind an overlay made from one of three prefabs loaded from Resources, each
 * carrying a SceneTransitObjScript. The TransitToScene methods do a whole change in one coroutine.
 * The StartTransitToScene methods cover the screen and load the scene, optionally after a caller's
 * coroutine, then leave the overlay up until EndTransit removes it. m_bInTransiting blocks new
 * transitions until the overlay is destroyed, and m_TransitDirection records which kind of
 * half-finished transition waits for EndTransit. The overlay is kept with DontDestroyOnLoad so it
 * survives the load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using System.Collections;

public class SceneTransitScript : MonoBehaviour {

    private GameObject m_PrefabObj;
    private GameObject m_PrefabObj_trial;
    private GameObject m_PrefabObjAI;

    private GameObject m_TransitObjInstance;
    private SceneTransitObjScript m_TransObjScript;
    /// <summary>
    /// True from the start of any transition until its overlay is destroyed; while set, every
    /// Transit and StartTransit call does nothing.
    /// </summary>
    private bool m_bInTransiting;
    /// <summary>
    /// Set only by the StartTransitToScene methods: 1 for showType 0, otherwise 0. EndTransit reads
    /// it and puts it back to -1.
    /// </summary>
    private int m_TransitDirection = -1;//-1:none 0:Fadeout 1:Fadein

	// Use this for initialization
	void Awake () 
    {
        // Loaded once; each transition instantiates a fresh copy of one of these.
        m_PrefabObj = Resources.Load<GameObject>("TransitCanvas");
        m_PrefabObj_trial = Resources.Load<GameObject>("TransitCanvas_trial");
        m_PrefabObjAI = Resources.Load<GameObject>("TransitCanvasAI");
        m_bInTransiting = false;
	}

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Instantly transit to dest Scene
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void TransitToScene(int scenedest, int showType, int fadeInDirection, int fadeOutDirection)
    {
        // A call made during another transition is ignored without telling the caller.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.
            float transitheight = 720.0f;
            // Width at a fixed height of 720 matching the screen's aspect, rounded up: 1920x1080
            // gives 1280, and 2560x1080 gives 1706.67, which becomes 1707.
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));
            
            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj);
            // Keeps the overlay through the scene load so it can still be slid away or destroyed
            // afterwards.
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            // showType 0 covers the screen at once, loads, then slides the cover off toward
            // fadeOutDirection; any other value slides the cover in from fadeInDirection, loads,
            // and destroys it without a slide.
            if (showType == 0)
            {
                this.StartCoroutine(FadeInCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }
            else
            {
                this.StartCoroutine(FadeOutCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }

        }
    }

    /// <summary>
    /// Instantly transit to dest Scene
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void TransitToScene_trial(int scenedest, int showType, int fadeInDirection, int fadeOutDirection)
    {
        // Same as TransitToScene, using the _trial prefab.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj_trial);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                this.StartCoroutine(FadeInCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }
            else
            {
                this.StartCoroutine(FadeOutCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }

        }
    }


    /// <summary>
    /// Instantly transit to dest Scene
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void TransitToSceneAI(int scenedest, int showType, int fadeInDirection, int fadeOutDirection)
    {
        // Same as TransitToScene, using the AI prefab.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObjAI);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                this.StartCoroutine(FadeInCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }
            else
            {
                this.StartCoroutine(FadeOutCoroutine(scenedest, fadeInDirection, fadeOutDirection));
            }

        }
    }

    public void StartTransitToScene(int scenedest)
    {
        // Defaults to showType 0, so the cover appears at once with no slide-in and no caller
        // coroutine.
        StartTransitToScene(scenedest, 0, 0, 0);
    }

    /// <summary>
    /// Only start the transition to scene,But not finish it.
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void StartTransitToScene(int scenedest, int showType, int fadeInDirection, int fadeOutDirection)
    {
        // Covers the screen and loads scenedest but leaves the overlay up; EndTransit must follow
        // to remove it and allow another transition, and the slide-out direction is given there.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            // Tells EndTransit whether to slide the cover away (1) or just destroy it (0).
            if (showType == 0)
            {
                m_TransitDirection = 1;
                this.StartCoroutine(StartFadeInCoroutine(scenedest, null));
            }
            else
            {
                m_TransitDirection = 0;
                this.StartCoroutine(StartFadeOutCoroutine(scenedest, null, fadeInDirection));
            }

        }
    }

    /// <summary>
    /// Only start the transition to scene,But not finish it.
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void StartTransitToScene_trial(int scenedest, int showType, int fadeInDirection, int fadeOutDirection)
    {
        // Same as StartTransitToScene, using the _trial prefab.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj_trial);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                m_TransitDirection = 1;
                this.StartCoroutine(StartFadeInCoroutine(scenedest, null));
            }
            else
            {
                m_TransitDirection = 0;
                this.StartCoroutine(StartFadeOutCoroutine(scenedest, null, fadeInDirection));
            }

        }
    }


    /// <summary>
    /// Only start the transition to scene,But not finish it.
    /// </summary>
    /// <param name="scenedest">destScene Number</param>
    /// <param name="type">0:FadeInScene 1:FadeOutScene</param>
    /// <param name="fadeInDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    /// <param name="fadeOutDirection">0:From Left 1:From Top 2:From Right 3:From Bottom</param>
    public void StartTransitToSceneAI(int scenedest, int showType, int fadeInDirection, int fadeOutDirection, UnityAction middleaction)
    {
        // scenedest 1 uses the TransitCanvas prefab and any other scene the AI one; a non-null
        // middleaction runs through MiddleActionCoroutine after the screen is covered and before
        // the load.
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            if (scenedest == 1)
            {
                m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj);
            }
            else
            {
                m_TransitObjInstance = GameObject.Instantiate(m_PrefabObjAI);
            }
            
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                m_TransitDirection = 1;
                if (middleaction != null)
                {
                    this.StartCoroutine(StartFadeInCoroutine(scenedest, MiddleActionCoroutine(middleaction)));
                }
                else
                {
                    this.StartCoroutine(StartFadeInCoroutine(scenedest, null));
                }

            }
            else
            {
                m_TransitDirection = 0;
                if (middleaction != null)
                {
                    this.StartCoroutine(StartFadeOutCoroutine(scenedest, MiddleActionCoroutine(middleaction), fadeInDirection));
                }
                else
                {
                    this.StartCoroutine(StartFadeOutCoroutine(scenedest, null, fadeInDirection));
                }
               
            }

        }
    }

    /// <summary>
    /// Does nothing unless a transition is active and a direction is recorded, so it has no effect
    /// on TransitToScene transitions. It checks only these flags, not whether the load has
    /// finished.
    /// </summary>
    public void EndTransit(UnityAction finishaction, int fadeOutDirection)
    {
        //Fade Out the BG
        if (m_bInTransiting)
        {
            if (m_TransitDirection >= 0) 
            {
                int direction = m_TransitDirection;
                // Reset before dispatch so a second call does not run the ending twice.
                m_TransitDirection = -1;
                if (direction == 0)
                {
                    // The cover already slid in at the start, so it is simply destroyed.
                    EndFadeOut(finishaction);
                }
                else
                {
                    this.StartCoroutine(EndFadeInCoroutine(finishaction, fadeOutDirection));
                }
            }

        }
    }


    /// <summary>
    /// Runs the caller's coroutine on this component after the screen is covered and before the
    /// load; null skips that step.
    /// </summary>
    public void StartTransitToScene(int scenedest, IEnumerator coroutine, int showType, int fadeInDirection, int fadeOutDirection)
    {
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.
            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                m_TransitDirection = 1;
                this.StartCoroutine(StartFadeInCoroutine( scenedest, coroutine));
            }
            else
            {
                m_TransitDirection = 0;
                this.StartCoroutine(StartFadeOutCoroutine(scenedest, coroutine, fadeInDirection));
            }

        }
    }

    /// <summary>
    /// Coroutine variant using the _trial prefab.
    /// </summary>
    public void StartTransitToScene_trial(int scenedest, IEnumerator coroutine, int showType, int fadeInDirection, int fadeOutDirection)
    {
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.
            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObj_trial);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (showType == 0)
            {
                m_TransitDirection = 1;
                this.StartCoroutine(StartFadeInCoroutine(scenedest, coroutine));
            }
            else
            {
                m_TransitDirection = 0;
                this.StartCoroutine(StartFadeOutCoroutine(scenedest, coroutine, fadeInDirection));
            }

        }
    }


    /// <summary>
    /// Coroutine variant that always uses the AI prefab, unlike StartTransitToSceneAI with a middle
    /// action.
    /// </summary>
    public void StartTransitToSceneAI(int scenedest, IEnumerator coroutine, int type, int fadeInDirection, int fadeOutDirection)
    {
        if (!m_bInTransiting)
        {
            //Calculate Transit Scene Size.

            float transitheight = 720.0f;
            float transitwidth = System.Convert.ToSingle(Screen.width) * transitheight;
            transitwidth = Mathf.Ceil(transitwidth / System.Convert.ToSingle(Screen.height));

            m_bInTransiting = true;

            m_TransitObjInstance = GameObject.Instantiate(m_PrefabObjAI);
            DontDestroyOnLoad(m_TransitObjInstance);

            m_TransObjScript = m_TransitObjInstance.GetComponent<SceneTransitObjScript>();
            m_TransObjScript.SetCanvasWidth(transitwidth);
            if (type == 0)
            {
                m_TransitDirection = 1;
                this.StartCoroutine(StartFadeInCoroutine(scenedest, coroutine));
            }
            else
            {
                m_TransitDirection = 0;
                this.StartCoroutine(StartFadeOutCoroutine(scenedest, coroutine, fadeInDirection));
            }

        }
    }

    /// <summary>
    /// Each yield waits for its step to finish, so the cover leaves only after the load's
    /// AsyncOperation completes, and the flag clears only after the overlay is destroyed.
    /// </summary>
    private IEnumerator FadeInCoroutine(int destscene, int fadeInDirection , int fadeOutDirection)
    {
        //Show BG
        m_TransObjScript.ShowBG();

        //LoadScene Asyn
        yield return SceneManager.LoadSceneAsync(destscene);

        //Fade Out the BG
        yield return StartCoroutine(m_TransObjScript.FadeoutCoroutine(fadeOutDirection));

        //Destroy TransitObj
        GameObject.Destroy(m_TransitObjInstance);

        m_bInTransiting = false;
        
        yield break;
    }

    /// <summary>
    /// Slides the cover in, waits for the load, then destroys the overlay without sliding it away.
    /// </summary>
    private IEnumerator FadeOutCoroutine(int destscene, int fadeInDirection, int fadeOutDirection)
    {
        m_TransObjScript.HideBG();

        yield return StartCoroutine(m_TransObjScript.FadeinCoroutine(fadeInDirection));
       
        //LoadScene Asyn
        yield return SceneManager.LoadSceneAsync(destscene);

        //Destroy TransitObj
        GameObject.Destroy(m_TransitObjInstance);

        m_bInTransiting = false;
    }

    /// <summary>
    /// No slide-in; ends once the load completes, leaving the overlay and the flags for EndTransit.
    /// </summary>
    private IEnumerator StartFadeInCoroutine(int destscene, IEnumerator coroutine)
    {
        //Show BG
        m_TransObjScript.ShowBG();

        if(coroutine != null)
            //Execute Customerized Coroutine
            yield return StartCoroutine(coroutine);

        //LoadScene Asyn
        yield return SceneManager.LoadSceneAsync(destscene);

    }

    /// <summary>
    /// Slides out, destroys, clears the busy flag and only then calls finishaction, so that action
    /// may start a new transition.
    /// </summary>
    private IEnumerator EndFadeInCoroutine(UnityAction finishaction, int fadeOutDirection)
    {
        //Fade Out the BG
        yield return StartCoroutine(m_TransObjScript.FadeoutCoroutine(fadeOutDirection));
       
        //Destroy TransitObj
        GameObject.Destroy(m_TransitObjInstance);

        m_bInTransiting = false;

        if (finishaction != null)
        {
            finishaction();
        }
    }

    /// <summary>
    /// The cover slides in before the caller's coroutine and the load.
    /// </summary>
    private IEnumerator StartFadeOutCoroutine(int destscene, IEnumerator coroutine, int fadeInDirection)
    {
        m_TransObjScript.HideBG();

        yield return StartCoroutine(m_TransObjScript.FadeinCoroutine(fadeInDirection));

        if (coroutine != null)
            //Execute Customerized Coroutine
            yield return StartCoroutine(coroutine);

        //LoadScene Asyn
        yield return SceneManager.LoadSceneAsync(destscene);

    }

    /// <summary>
    /// No animation; the overlay is destroyed at once, and finishaction runs after the flag is
    /// cleared.
    /// </summary>
    private void EndFadeOut(UnityAction finishaction)
    {
        //Destroy TransitObj
        GameObject.Destroy(m_TransitObjInstance);

        m_bInTransiting = false;

        if (finishaction != null)
        {
            finishaction();
        }

    }

    /// <summary>
    /// Runs the action once, then waits 10 frames before the caller goes on to the scene load.
    /// </summary>
    private IEnumerator MiddleActionCoroutine(UnityAction middleaction)
    {
        //run the middle action, and run 10 frames
        if (middleaction != null)
        {
            middleaction();
        }

        for (int i = 0; i < 10; i++)
        {
            yield return null; 
        }
    }
}
