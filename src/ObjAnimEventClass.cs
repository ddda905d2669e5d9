/*
 * Plays and stops AudioSources by index and records which ones were started. Once a looping source
 * is started, further play or stop calls by index leave it alone. Index -1 instead picks the
 * source whose locale entry matches the locale reported by Toolbox. OnInvisable stops every source
 * and clears all flags.
 */
using UnityEngine;

public class ObjAnimEventClass : MonoBehaviour {

    public AudioSource[] m_Audios;

    public int[] m_AudioLocaleIndexs;

    private bool[] m_StartFlag;

    void Awake()
    {
        // With no audio sources the flag array stays null; the range checks keep it from being
        // indexed.
        if (m_Audios.Length > 0)
        {
            m_StartFlag = new bool[m_Audios.Length];
            for (int i = 0; i < m_StartFlag.Length; ++i)
            {
                m_StartFlag[i] = false;
            }
        }
    }
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayAudio(int index)
    {
        if (index >= 0 && index < m_Audios.Length)
        {
            // A looping source that is already started is not restarted.
            if (m_Audios[index].loop && m_StartFlag[index])
            {
                return;
            }
            m_Audios[index].Play();
            m_StartFlag[index] = true;
        }
        else if (-1 == index)
        {
            int suitableAudio = -1;
            //根据语言选择播放声音
            if (m_AudioLocaleIndexs.Length != m_Audios.Length)
            {
                return;
            }
            for (int i = 0; i < m_AudioLocaleIndexs.Length; ++i)
            {
                // The first matching locale entry wins.
                if (m_AudioLocaleIndexs[i] == Singleton<Toolbox>.Instance.GetLocale())
                {
                    suitableAudio = i;
                    break;
                }
            }
            if (suitableAudio >= 0 && suitableAudio < m_Audios.Length)
            {
                m_Audios[suitableAudio].Play();
                m_StartFlag[suitableAudio] = true;
            }
        }
    }

    public void StopAudio(int index)
    {
        if (index >= 0 && index < m_Audios.Length)
        {
            // A started looping source can't be stopped by index; only the -1 path or OnInvisable
            // stops it.
            if (m_Audios[index].loop && m_StartFlag[index])
            {
                return;
            }
            m_Audios[index].Stop();
            m_StartFlag[index] = false;
        }
        else if (-1 == index)
        {
            // Unlike PlayAudio, this path does not require equal array lengths and ignores the
            // loop guard; the range check below keeps the index valid.
            int suitableAudio = -1;
            //根据语言选择停止的声音
            for (int i = 0; i < m_AudioLocaleIndexs.Length; ++i)
            {
                if (m_AudioLocaleIndexs[i] == Singleton<Toolbox>.Instance.GetLocale())
                {
                    suitableAudio = i;
                    break;
                }
            }
            if (suitableAudio >= 0 && suitableAudio < m_Audios.Length)
            {
                m_Audios[suitableAudio].Stop();
                m_StartFlag[suitableAudio] = false;
            }
        }
    }

    public void OnInvisable()
    {
        for (int i = 0; i < m_Audios.Length; ++i)
        {
            // Stops every source, looping ones included.
            m_Audios[i].Stop();
        }
        if (null != m_StartFlag)
        {
            for (int i = 0; i < m_StartFlag.Length; ++i)
            {
                m_StartFlag[i] = false;
            }
        }
    }
}
