/*
 * Keeps at most one ARObjCommentaryClass as the active voice source and sends play, stop and
 * replay requests to it, using the locale cached from Toolbox. SetSoundSource switches sources: a
 * null request stops the current source, a request with the same m_ID replays the current source
 * without restarting it, and a different m_ID stops the old source before starting the new one.
 * UnsetSoundSource clears the source only when the IDs match. ChangeLocale stops playback when the
 * Toolbox locale differs from the cached one, but keeps the source so it can be played again.
 */
using UnityEngine;

public class CommentaryManager : MonoBehaviour
{
    /// <summary>
    /// Passed as the last argument of every PlayVoice call made here.
    /// </summary>
    public int m_DefaultLocale;

    ARObjCommentaryClass m_CurrentCommSound;

    /// <summary>
    /// Read from Toolbox in Start and refreshed only by ChangeLocale; it stays 0 until Start runs.
    /// </summary>
    int m_CurrentLocale;

    // Start is called before the first frame update
    void Start()
    {
        m_CurrentLocale = Singleton<Toolbox>.Instance.GetLocale();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 設定新的播音請求進來
    /// </summary>
    /// <param name="commsound">要播放聲音的Commentary</param>
    /// <returns>回傳是否已開啟一個新的聲音來源。如果回傳True表示已開啟新的聲音來源。如果因為ID一致而不需開啟新的聲音來源或是無播放聲音，那就會回傳False。</returns>
    public bool SetSoundSource(ARObjCommentaryClass commsound)
    {
        if (commsound == null)
        {
            if (m_CurrentCommSound != null)
            {
                m_CurrentCommSound.StopVoice();
                m_CurrentCommSound = null;
                return true;
            }
            else
            {
                return false;
            }
        }

        if (m_CurrentCommSound != null)
        {
            // With the same m_ID, PlayVoice gets false instead of the true used for a new source,
            // and false is returned because no new source was opened.
            if (m_CurrentCommSound.m_ID == commsound.m_ID)
            {
                m_CurrentCommSound.PlayVoice(m_CurrentLocale, false, m_DefaultLocale);
                return false;
            }
            else
            {
                m_CurrentCommSound.StopVoice();
            }
        }

        m_CurrentCommSound = commsound;
        // A new source always gets true as the second argument, the flag that ReplaySound forwards
        // as bForceReplay.
        m_CurrentCommSound.PlayVoice(m_CurrentLocale, true, m_DefaultLocale);
        return true;
    }

    /// <summary>
    /// 移除目前使用中的播放者
    /// </summary>
    /// <param name="commsound">要被移除播放者</param>
    /// <returns>如果commsound正在播放聲音就回傳True，反之回傳False</returns>
    public bool UnsetSoundSource(ARObjCommentaryClass commsound)
    {
        if (m_CurrentCommSound != null)
        {
            // commsound is dereferenced only while a source is active, and matching is by m_ID, so
            // a different object with the same ID also stops playback.
            if (m_CurrentCommSound.m_ID == commsound.m_ID)
            {
                m_CurrentCommSound.StopVoice();
                m_CurrentCommSound = null;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 重新播音
    /// </summary>
    /// <param name="bForceReplay">是否強制從頭重新播放</param>
    /// <returns>回傳是否有播放聲音</returns>
    public bool ReplaySound(bool bForceReplay)
    {
        if (m_CurrentCommSound != null)
        {
            m_CurrentCommSound.PlayVoice(m_CurrentLocale, bForceReplay, m_DefaultLocale);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 檢查該語系是否發生變化
    /// </summary>
    public void ChangeLocale()
    {
        int newLocale = Singleton<Toolbox>.Instance.GetLocale();
        if (m_CurrentLocale != newLocale)
        {
            m_CurrentLocale = newLocale;

            // Only the voice is stopped and m_CurrentCommSound stays set, so a later ReplaySound
            // or same-ID SetSoundSource plays it in the new locale.
            if (m_CurrentCommSound != null)
            {
                m_CurrentCommSound.StopVoice();
            }
        }
    }

    /// <summary>
    /// 檢查目前的播放者是否有該語系的聲音檔
    /// </summary>
    /// <param name="locale">語系</param>
    /// <returns>回傳值為1表示有該語系的聲音檔；回傳值為0表示沒有該語系的聲音檔；回傳值為-1表示沒有播放者</returns>
    public int HasLocaleContent(int locale)
    {
        if (m_CurrentCommSound == null)
        {
            return -1;
        }
        else if (m_CurrentCommSound.HasLocaleContent(locale))
        {
            return 1;
        }
        return 0;
    }
}
