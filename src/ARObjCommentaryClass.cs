/*
 * Plays a commentary voice clip chosen by locale. Awake pairs m_AudioLocale[i] with
 * m_CommAudios[i]; PlayVoice picks the source for a locale, falls back to a default locale, and
 * stops the source that played before.
 */
using UnityEngine;
using System.Collections.Generic;

public class ARObjCommentaryClass : MonoBehaviour {

    public UnityEngine.AudioSource[] m_CommAudios;
    public int[] m_AudioLocale;

    [HideInInspector]
    public int m_ID;
    private int m_CurrentPlaySourceIndex = -1;

    private float m_AudioLength = 0;
    private float m_LastTimePlay = 0;

    /// <summary>
    /// Maps a locale ID to a source position. Only the first min(lengths) entries are paired, and a
    /// duplicate locale ID throws in Dictionary.Add during Awake.
    /// </summary>
    private Dictionary<int, int> m_AudioLocalMapping = new Dictionary<int, int>();
    void Awake()
    {
        m_AudioLocalMapping.Clear();
        int size = m_CommAudios.Length >= m_AudioLocale.Length ? m_AudioLocale.Length : m_CommAudios.Length;
        for (int i = 0; i <size ; ++i)
        {
            m_AudioLocalMapping.Add(m_AudioLocale[i], i);
        }

        m_AudioLength = 0;
    }

	void Start () {
        m_AudioLength = 0;
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    public bool StopVoice()
    {
        if (m_CurrentPlaySourceIndex >= 0)
        {
            m_CommAudios[m_CurrentPlaySourceIndex].Stop();
            m_CurrentPlaySourceIndex = -1;
            return true;
        }
        return false;    
    }

    /// <summary>
    /// Returns 1 when a clip starts, 0 when the same clip is still within its length and
    /// bForceReplay is false, and -1 when neither locale has audio. Example: a 5-second clip
    /// started at time 10 returns 0 at 12 and restarts at 15.
    /// </summary>
    public int PlayVoice(int localeID, bool bForceReplay, int defaultlocale)
    {
        if (!m_AudioLocalMapping.ContainsKey(localeID))
        {
            if (!m_AudioLocalMapping.ContainsKey(defaultlocale))
            {
                if (m_CurrentPlaySourceIndex >= 0)
                {
                    m_CommAudios[m_CurrentPlaySourceIndex].Stop();
                }

                m_CurrentPlaySourceIndex = -1;
                return -1;
            }

            // The default locale is known to exist, so this call plays it directly.
            return PlayVoice(defaultlocale, bForceReplay, -1);
        }

        int index = m_AudioLocalMapping[localeID];
        float timeNow = Time.time;
        if (m_CurrentPlaySourceIndex == index && timeNow < m_LastTimePlay+m_AudioLength && !bForceReplay)
        {
            return 0;
        }

        // Another locale's clip is stopped here, or it would play on where StopVoice cannot reach it.
        if (m_CurrentPlaySourceIndex >= 0 && m_CurrentPlaySourceIndex != index)
        {
            m_CommAudios[m_CurrentPlaySourceIndex].Stop();
        }

        m_CurrentPlaySourceIndex = index;
        m_LastTimePlay = timeNow;
        // The AudioSource needs a clip; its length sets the window in which repeat calls return 0.
        m_AudioLength = m_CommAudios[m_CurrentPlaySourceIndex].clip.length;
        m_CommAudios[m_CurrentPlaySourceIndex].Play();
        return 1;
    }

    public void Init(int id)
    {
        this.m_ID = id;
    }

    private void ResetTime()
    {
        m_LastTimePlay = 0;
        m_AudioLength = 0.1f;
    }

    public bool HasLocaleContent(int locale)
    {
        if (!m_AudioLocalMapping.ContainsKey(locale))
        {
            return false;
        }

        return true;
    }
}
