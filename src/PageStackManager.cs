/*
 * Keeps a stack of UI pages taken from the m_AllPages array and shows, focuses and closes them as
 * pages are pushed, replaced and popped. Awake maps each page ID to its array index, and the stack
 * holds those indices, so the top entry is the page with focus. While a fade runs, m_TransitState
 * is 1, and push, replace and pop calls return 0. The callbacks handed to the pages' StartFadeIn
 * and StartFadeOut set it back to 0. Intents are arbitrary objects passed to a page's SetIntent,
 * either at push time or after a pop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public partial class PageBaseClass : MonoBehaviour, IPageInterf
{
	protected int m_ShowState;

    public virtual int GetPageState()
    {
        return m_ShowState;
    }

    /// <summary>
    /// Base show and close only toggle the GameObject's active state; instant pushes, ClearAllPage
    /// and PopAllPage go through these.
    /// </summary>
    public virtual void ShowPage()
    {
        gameObject.SetActive(true);
    }

    public virtual void ClosePage()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Empty by default, so an intent sent to a page that does not override this is dropped.
    /// </summary>
    public virtual void SetIntent(object obj)
    {
    }

	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}

public class PageStackManager : MonoBehaviour
{

    public PageBaseClass[] m_AllPages;
    
    /// <summary>
    /// Page ID to array index, built once in Awake.
    /// </summary>
    private Dictionary<int, int> m_PageMapping = new Dictionary<int, int>();
    /// <summary>
    /// Indices into m_AllPages, top is the focused page; PushPage does not check whether an index
    /// is already on the stack.
    /// </summary>
    private Stack<int> m_PageStack = new Stack<int>();

    /// <summary>
    /// 0 when idle, 1 while a fade started here is running; SetTransitEnd, OnFadeoutEnd and
    /// OnFadeoutEnd_Intent reset it.
    /// </summary>
    private int m_TransitState;

    private object m_TempIntent;

    void Awake()
    {
        m_PageMapping.Clear();
        for (int i = 0; i < m_AllPages.Length; i++)
        {
            // Dictionary.Add throws on a duplicate key, so two pages with the same ID stop Awake
            // here.
            m_PageMapping.Add(m_AllPages[i].GetPageID(), i);
        }

        m_PageStack.Clear();

        m_TransitState = 0;

    }

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {

	}

    void OnDestroy()
    {
        PopAllPage();
    }

    public void ClearAllPage()
    {
        // Closes every page in the array, pushed or not, then empties the stack; m_TransitState is
        // left unchanged.
        for (int i = 0; i < m_AllPages.Length; i++)
        {
            m_AllPages[i].ClosePage();
        }

        m_PageStack.Clear();
    }

    public bool HasPage(int ID)
    {
        for (int i = 0; i < m_AllPages.Length; i++)
        {
            if(ID == m_AllPages[i].GetPageID())
                return true;
        }
        return false;
    }

    public void PopAllPage()
    {
        while (m_PageStack.Count > 0)
        {
            int index = m_PageStack.Pop();
            m_AllPages[index].ClosePage();
        }
    }

    public int PushPage(int ID)
    {
        return PushPage(ID, 0);
    }

    public int ReplacePage(int ID)
    {
        return ReplacePage(ID, 0);
    }

    /// <summary>
    /// Returns -1 for an unknown ID, 0 while busy, 1 once pushed. With initstat 0 the page fades in
    /// and the manager stays busy until SetTransitEnd runs; any other value shows it at once and
    /// stays idle. The page below gets OnLostFocus but stays open.
    /// </summary>
    public int PushPage(int ID, int initstat)
    {
        if (!m_PageMapping.ContainsKey(ID))
        {
            return -1;
        }
        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }
             
            Debug.Log("Push Page:" + ID.ToString());

            int pushIndex = m_PageMapping[ID];
            if (m_PageStack.Count > 0)
            {
                m_AllPages[m_PageStack.Peek()].OnLostFocus();
            }
            m_PageStack.Push(pushIndex);
            if (initstat == 0)
            {
                m_TransitState = 1;
                m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
            }
            else
            {
                m_AllPages[pushIndex].ShowPage();
            }
            
            return 1;
        }
    }

    /// <summary>
    /// Swaps the top page for ID, so the old page leaves the stack. Return values match PushPage.
    /// With fademode 0 the old page fades out first and LateFadeIn then fades the new one in; any
    /// other value runs both fades together.
    /// </summary>
    public int ReplacePage(int ID, int fademode)
    {
        if (!m_PageMapping.ContainsKey(ID))
        {
            return -1;
        }

        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }
            Debug.Log("replace Page");

            int pushIndex = m_PageMapping[ID];
            m_TransitState = 1;
            if (m_PageStack.Count > 0)
            {
                int oldIndex = m_PageStack.Pop();
                Debug.Log("OldPage:" + oldIndex.ToString());
                // Pushed before the fade-out starts, because LateFadeIn finds the page to fade in
                // by peeking the stack.
                m_PageStack.Push(pushIndex);
                if (fademode == 0)
                {
                    m_AllPages[oldIndex].StartFadeOut(LateFadeIn);
                }
                else
                {
                    m_AllPages[oldIndex].StartFadeOut(null);
                    m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
                }
            }
            else
            {
                m_PageStack.Push(pushIndex);
                m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
            }
           

            return 1;
        }
    }

    /// <summary>
    /// initstat 0 sets the intent and then fades in while busy; 1 sets the intent and then shows at
    /// once; any other value calls ShowPage before the page has its intent.
    /// </summary>
    public int PushPage(int ID, int initstat, object intent)
    {
        if (!m_PageMapping.ContainsKey(ID))
        {
            return -1;
        }
        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }

            Debug.Log("Push Page:" + ID.ToString());

            int pushIndex = m_PageMapping[ID];
            if (m_PageStack.Count > 0)
            {
                m_AllPages[m_PageStack.Peek()].OnLostFocus();
            }
            m_PageStack.Push(pushIndex);
            if (initstat == 0)
            {
                m_TransitState = 1;
                m_AllPages[pushIndex].SetIntent(intent);
                m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
            }
            else if (initstat == 1)
            {
                m_AllPages[pushIndex].SetIntent(intent);
                m_AllPages[pushIndex].ShowPage();
            }
            else
            {
                m_AllPages[pushIndex].ShowPage();
                m_AllPages[pushIndex].SetIntent(intent);
            }
            return 1;
        }
    }

    /// <summary>
    /// Delivers only to the top page and only if its ID matches: 1 on delivery, -1 if another page
    /// is on top, 0 on an empty stack. It ignores m_TransitState.
    /// </summary>
    public int SetIntent(int ID, object intent)
    {
        if (m_PageStack.Count > 0)
        {
            int openIndex = m_PageStack.Peek();
            if (m_AllPages[openIndex].GetPageID() != ID)
                return -1;

            m_AllPages[openIndex].SetIntent(intent);
            return 1;
        }
        else
            return 0;
    }

    public int ReplacePage(int ID, int fademode, object intent)
    {
        if (!m_PageMapping.ContainsKey(ID))
        {
            return -1;
        }

        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }
            Debug.Log("replace Page");

            int pushIndex = m_PageMapping[ID];
            m_TransitState = 1;
            if (m_PageStack.Count > 0)
            {
                int oldIndex = m_PageStack.Pop();
                Debug.Log("OldPage:" + oldIndex.ToString());
                m_PageStack.Push(pushIndex);
                if (fademode == 0)
                {
                    m_AllPages[pushIndex].SetIntent(intent);
                    m_AllPages[oldIndex].StartFadeOut(LateFadeIn);
                }
                else
                {
                    m_AllPages[oldIndex].StartFadeOut(null);
                    m_AllPages[pushIndex].SetIntent(intent);
                    m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
                }
            }
            else
            {
                m_PageStack.Push(pushIndex);
                m_AllPages[pushIndex].SetIntent(intent);
                m_AllPages[pushIndex].StartFadeIn(SetTransitEnd);
            }


            return 1;
        }
    }

    /// <summary>
    /// OnFadeoutEnd later refocuses the page below and clears the busy flag. Returns 0 if busy, -1
    /// on an empty stack.
    /// </summary>
    public int PopPage()
    {
        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }
            if (m_PageStack.Count > 0)
            {
                int closeIndex = m_PageStack.Pop();
                m_TransitState = 1;
                m_AllPages[closeIndex].StartFadeOut(OnFadeoutEnd);
                return 1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Like PopPage, but the page below receives the intent once the fade-out ends; an empty stack
    /// returns 0 here, not -1.
    /// </summary>
    public int PopPage(object intent)
    {
        lock (m_PageStack)
        {
            if (m_TransitState != 0)
            {
                return 0;
            }
            if (m_PageStack.Count > 0)
            {
                int closeIndex = m_PageStack.Pop();
                m_TransitState = 1;
                m_TempIntent = intent;
                m_AllPages[closeIndex].StartFadeOut(OnFadeoutEnd_Intent);
                return 1;
            }
            return 0;
        }
    }

    void OnFadeoutEnd()
    {
        // Empty when the popped page was the last one; then nothing regains focus.
        if (m_PageStack.Count > 0)
        {
            int openIndex = m_PageStack.Peek();
            m_AllPages[openIndex].OnInFocus();
        }
        m_TransitState = 0;
    }

    void OnFadeoutEnd_Intent()
    {
        int openIndex = -1;
        if (m_PageStack.Count > 0)
        {
            openIndex = m_PageStack.Peek();
            m_AllPages[openIndex].OnInFocus();
        }
        // Cleared before SetIntent, so a push or pop started from inside the page's SetIntent is
        // not refused as busy.
        m_TransitState = 0;
        if (openIndex >= 0)
        {
            m_AllPages[openIndex].SetIntent(m_TempIntent);
        }

    }

    void LateFadeIn()
    {
        // Reached after the old page's fade-out in ReplacePage with fademode 0; Peek throws if the
        // stack was emptied meanwhile.
        int openIndex = m_PageStack.Peek();
        m_AllPages[openIndex].StartFadeIn(SetTransitEnd);
    }

    void SetTransitEnd()
    {
        m_TransitState = 0;
    }
}
