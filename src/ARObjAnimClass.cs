/*
 * Several MonoBehaviours play legacy Animation clips for an object when a trigger is requested:
 * each plays a clip, then fades to a follow-up clip or to an idle clip. ARObjAnimClass and
 * ARObjAnimSubClass each drive one Animation. A start request cross-fades into the clip and starts
 * a TriggerAnimWatcher coroutine, which fades to the post clip near the clip's end. A request that
 * arrives while a trigger plays only sets m_bAbort and m_InterruptAction, and the watcher runs
 * that action on its next frame. ARObjAnimClass1 and ARObjCombineAnimClass fan group requests out
 * to arrays of sub objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives one Animation found on m_AnimObj and addresses clips by their position in
/// m_TriggerAnimNames. Init must run before any play call, because every play method returns early
/// while m_Anim is null.
/// </summary>
public class ARObjAnimClass : MonoBehaviour, IARObjAnimInterf
{
    /// <summary>
    /// Stays true from FadeToTriggerAnim until the watcher finishes or an interrupt action runs.
    /// While it is true, new requests are deferred through m_bAbort and m_InterruptAction instead
    /// of being applied at once.
    /// </summary>
    private bool m_bTriggeredAnimPlaying;
    private Animation m_Anim;

    public GameObject m_AnimObj;

    public string[] m_TriggerAnimNames;
    /// <summary>
    /// Per-clip play time in seconds, used instead of the clip's own length. It applies only when
    /// this array has the same length as m_TriggerAnimNames and the entry exceeds 0.1, so an entry
    /// of 0 keeps the clip length.
    /// </summary>
    public float[] m_TriggerAnimTimeOverride;

    public string m_IdleAnimName = "idle";
    /// <summary>
    /// Used both for the cross-fade into a trigger clip and for the fade to the post clip, which
    /// starts this many seconds before the trigger's end.
    /// </summary>
    public float m_FadeOutTime = 0.3f;

    private ObjAnimEventClass m_AnimEventClass;

    /// <summary>
    /// Time.time when the current trigger started; together with m_TriggerAnimLength it decides
    /// when the watcher fades and when it stops.
    /// </summary>
    private float m_StartTime;
    private float m_TriggerAnimLength;
    /// <summary>
    /// Written into the clip's normalizedTime; both start methods set it to 0, so a trigger clip
    /// always restarts from its beginning.
    /// </summary>
    private float m_TriggerAnimOffset;

    /// <summary>
    /// Index of the clip requested or playing, with -1 meaning idle; a repeated request for the
    /// same index is ignored.
    /// </summary>
    private int m_CurrentAniIndex = -1;
    /// <summary>
    /// Clip to fade to after the trigger ends; -1 or an out-of-range value falls back to
    /// m_IdleAnimName.
    /// </summary>
    private int m_PostAniIndex = -1;

    /// <summary>
    /// Deferred request that the watcher runs when it stops on m_bAbort. It stays set afterward,
    /// but the watcher calls it only while m_bAbort is true.
    /// </summary>
    private System.Action m_InterruptAction = null;

    /// <summary>
    /// Set by a new request while a trigger plays; the watcher checks it each frame and leaves its
    /// loop without fading to the post clip.
    /// </summary>
    private bool m_bAbort;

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

    public bool IsTriggerAnimPlay()
    {
        return m_bTriggeredAnimPlaying;
    }

    public int GetCurrentAniState()
    {
        return m_CurrentAniIndex;
    }

    /// <summary>
    /// Reports a single entry under key 0, since this class drives one animated object; the
    /// dictionary is cleared first, so callers may reuse it.
    /// </summary>
    public void GetCurrentAniState(Dictionary<int, int> states)
    {
        states.Clear();
        states.Add(0, m_CurrentAniIndex);
    }

    /// <summary>
    /// With m_AnimObj null, m_Anim stays null and every play method does nothing.
    /// </summary>
    public void Init()
    {
        if (m_AnimObj != null)
        {
            m_Anim = m_AnimObj.GetComponent<Animation>();
            m_AnimEventClass = m_AnimObj.GetComponent<ObjAnimEventClass>();
        }

        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;
    }

    /// <summary>
    /// The index is reset to -1 before the null check, so the state reads as idle even when nothing
    /// can play.
    /// </summary>
    private void PlayIdleAnim()
    {
        m_CurrentAniIndex = -1;

        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_IdleAnimName))
        {
            m_Anim.Play(m_IdleAnimName);
        }
    }

    /// <summary>
    /// Plays trigger clip index, then fades to idle. Example: while clip 2 plays,
    /// StartPlayTriggerAnim(3) sets index 3 and m_bAbort; on its next frame the watcher stops and
    /// calls FadeToTriggerAnim, which starts clip 3 with a new watcher.
    /// </summary>
    public void StartPlayTriggerAnim(int index)
    {
        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        // m_TriggerAnimNames must be assigned here; an index outside it changes no state.
        if (index < 0 || index >= m_TriggerAnimNames.Length)
        {
            return;
        }

        // Keeps a repeated request from restarting a clip that is already playing or queued.
        if (m_CurrentAniIndex == index)
        {
            return;
        }

        m_CurrentAniIndex = index;
        // Clears any post clip left by the two-argument overload, so this clip fades to idle.
        m_PostAniIndex = -1;
        m_TriggerAnimOffset = 0;

        // The new clip is handed to the running watcher, which starts it after it stops, so only
        // one watcher runs at a time.
        if (m_bTriggeredAnimPlaying)
        {
            m_bAbort = true;
            m_InterruptAction = FadeToTriggerAnim;
        }
        else
        {               
            FadeToTriggerAnim();
        }
    }

    /// <summary>
    /// Same as the one-argument overload but stores postIndex. The watcher checks postIndex only
    /// when it fades, so an invalid value falls back to idle at that point.
    /// </summary>
    public void StartPlayTriggerAnim(int index, int postIndex)
    {
        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        if (index < 0 || index >= m_TriggerAnimNames.Length)
        {
            return;
        }

        if (m_CurrentAniIndex == index)
        {
            return;
        }

        m_CurrentAniIndex = index;
        m_PostAniIndex = postIndex;
        m_TriggerAnimOffset = 0;

        if (m_bTriggeredAnimPlaying)
        {
            m_bAbort = true;
            m_InterruptAction = FadeToTriggerAnim;
        }
        else
        {               
            FadeToTriggerAnim();
        }
    }

    /// <summary>
    /// m_CurrentAniIndex is kept, so a later start request for the same index still returns early.
    /// </summary>
    public void ResetAnim()
    {
        // The running watcher is stopped, or it would run on beside the next trigger's watcher.
        StopAllCoroutines();
        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;
    }

    /// <summary>
    /// Forwards to the event component when one exists; animation state is left untouched.
    /// </summary>
    public void OnTrackLost()
    {
        if (m_AnimEventClass != null)
        {
            m_AnimEventClass.OnInvisable();
        }
    }

    /// <summary>
    /// Switches straight to a clip with Play and starts no watcher, so no post clip follows. An
    /// out-of-range index selects m_IdleAnimName, and the index is stored before the null check.
    /// </summary>
    public void PlayIdleAnim(int index)
    {
        if (index < 0 || index >= m_TriggerAnimNames.Length)
        {
            m_CurrentAniIndex = -1;
        }
        else
        {
            m_CurrentAniIndex = index;
        }

        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        if (m_CurrentAniIndex < 0)
        {
            if (!string.IsNullOrEmpty(m_IdleAnimName))
            {
                // While a trigger plays, the switch is deferred to the watcher, which calls
                // ChangePhaseAnim_default to cross-fade instead of cutting.
                if(m_bTriggeredAnimPlaying)
                {
                    m_bAbort = true;
                    m_InterruptAction = ChangePhaseAnim_default;
                }
                else
                {
                    m_Anim.Play(m_IdleAnimName);
                }
            }
        }
        else
        {
            // Same deferral. ChangePhaseAnim reads m_CurrentAniIndex only when it runs, so another
            // call made before then changes which clip it plays.
            if (m_bTriggeredAnimPlaying)
            {
                m_bAbort = true;
                m_InterruptAction = ChangePhaseAnim;
            }
            else
            {
                m_Anim.Play(m_TriggerAnimNames[m_CurrentAniIndex]);
            }
        }

    }

    public void Replay()
    {

    }

    public void PauseAnim()
    {

    }

    public void ResumeAnim()
    {

    }

    public void SetVolume(float vol)
    {

    }


    /// <summary>
    /// Runs once per frame until the trigger's time is up or m_bAbort is set. Example: with length
    /// 2, fade 0.3 and a start at 10, the first frame at or after 11.7 cross-fades to the post
    /// clip, and the loop ends at 12.
    /// </summary>
    IEnumerator TriggerAnimWatcher()
    {
        bool bFade = false;
        string postAnimName = m_IdleAnimName;
        while (Time.time < m_StartTime + m_TriggerAnimLength && !m_bAbort)
        {
            // bFade makes the cross-fade start only once, even though the condition stays true for
            // the remaining frames.
            if (!bFade && Time.time >= m_StartTime + m_TriggerAnimLength - m_FadeOutTime)
            {
                // An invalid post index is rewritten to -1, so the index stored at the end matches
                // the idle clip that was played.
                if (m_PostAniIndex < 0 || m_PostAniIndex >= m_TriggerAnimNames.Length)
                {
                    m_PostAniIndex = -1;
                    postAnimName = m_IdleAnimName;
                }
                else
                {
                    postAnimName = m_TriggerAnimNames[m_PostAniIndex];
                }

                bFade = true;
                m_Anim.CrossFade(postAnimName, m_FadeOutTime);
            }
            yield return null;
        }

        // Reached when the loop ended without fading, as when the length is shorter than the fade
        // or the fade point fell between two frames; the post clip is then cut in with Play.
        if (!bFade && !m_bAbort)
        {
            if (m_PostAniIndex < 0 || m_PostAniIndex >= m_TriggerAnimNames.Length)
            {
                m_PostAniIndex = -1;
                postAnimName = m_IdleAnimName;
            }
            else
            {
                postAnimName = m_TriggerAnimNames[m_PostAniIndex];
            }

            m_Anim.Play(postAnimName);
            bFade = true;
        }


        // On an abort with a stored action, control passes to that action, which clears or
        // restarts m_bTriggeredAnimPlaying itself. Otherwise the trigger is done and the post
        // index becomes the current state.
        if (m_InterruptAction != null && m_bAbort)
        {
            m_InterruptAction();
        }
        else
        {
            m_bTriggeredAnimPlaying = false;
            m_CurrentAniIndex = m_PostAniIndex;
        }
    }

    /// <summary>
    /// Deferred target of PlayIdleAnim(int) with a valid index. It clears m_bAbort so that the next
    /// watcher is not stopped at once.
    /// </summary>
    private void ChangePhaseAnim()
    {
        m_bAbort = false;
        m_Anim.CrossFade(m_TriggerAnimNames[m_CurrentAniIndex], m_FadeOutTime);
        m_bTriggeredAnimPlaying = false;
    }

    /// <summary>
    /// Deferred target of PlayIdleAnim(int) for the idle clip.
    /// </summary>
    private void ChangePhaseAnim_default()
    {
        m_bAbort = false;
        m_Anim.CrossFade(m_IdleAnimName, m_FadeOutTime);
        m_bTriggeredAnimPlaying = false;
    }

    /// <summary>
    /// Shared start path, called directly or as the deferred action. It sets
    /// m_bTriggeredAnimPlaying before starting the watcher.
    /// </summary>
    private void FadeToTriggerAnim()
    {
        m_bAbort = false;
        m_bTriggeredAnimPlaying = true;
        m_StartTime = Time.time;
        // Iterating an Animation yields its AnimationStates; the matching state is rewound and
        // gives the default length. If no state matches, m_TriggerAnimLength keeps its previous
        // value unless an override applies.
        foreach (AnimationState anim in m_Anim)
        {
            if (anim.name.Equals(m_TriggerAnimNames[m_CurrentAniIndex]))
            {
                anim.normalizedTime = m_TriggerAnimOffset;
                m_TriggerAnimLength = anim.length;
                break;
            }
        }

        // Example: with overrides {0, 4.5} for two clips, clip 0 uses its own length and clip 1
        // runs 4.5 seconds before the watcher ends it.
        if(m_TriggerAnimTimeOverride!=null && m_TriggerAnimTimeOverride.Length==m_TriggerAnimNames.Length && m_TriggerAnimTimeOverride[m_CurrentAniIndex]>0.1f)
        {
            m_TriggerAnimLength = m_TriggerAnimTimeOverride[m_CurrentAniIndex];
        }

        m_Anim.CrossFade(m_TriggerAnimNames[m_CurrentAniIndex], m_FadeOutTime);
        StartCoroutine(TriggerAnimWatcher());
    }
}

/// <summary>
/// Intergrate anim class, serizlized
/// </summary>
[System.Serializable]
public class ARObjAnimGroup
{
    /// <summary>
    /// GetAnimIndexs matches this value against the requested group number, not the element's
    /// position.
    /// </summary>
    public int m_GroupIndex;
    /// <summary>
    /// Indexes into ARObjAnimClass1.m_AnimNames that are played together; in the idle group,
    /// position i also chooses which sub object Init sets up.
    /// </summary>
    public List<int> m_AnimIndexs;
}
/// <summary>
/// Plays clips spread over several ARObjAnimSubClass objects. m_AnimNames lists every clip,
/// m_AnimObjIndexs[i] names the sub object that plays clip i, and a group request starts each
/// listed clip on its sub object.
/// </summary>
public class ARObjAnimClass1 : MonoBehaviour, IARObjAnimInterf
{
    // Sub anim object classes
    public ARObjAnimSubClass[] m_ARObjAnimSubClass;
    // Unified Anim name
    public string[] m_AnimNames;
    // anim object inde
    public int[] m_AnimObjIndexs;
    /// <summary>
    /// Optional per-clip play time, parallel to m_AnimNames; it is ignored unless both arrays have
    /// the same length.
    /// </summary>
    public float[] m_TriggerAnimTimeOverride;

    // Idle Anim Groupd
    public int m_IdleGroupIndex;
    /// <summary>
    /// Groups are looked up by m_GroupIndex. m_IdleGroupIndex names the group used for idle and as
    /// the post group when postIndex is negative.
    /// </summary>
    public ARObjAnimGroup[] m_AnimGroups;

    /// <summary>
    /// Holds a group number; it starts at 0 and changes only when a play request finds its group.
    /// </summary>
    private int m_CurrentGroupIndex = 0;
	// Use this for initialization
	void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Linear search that returns the first matching position, so duplicate names resolve to the
    /// lower index; returns -1 for empty or unknown names.
    /// </summary>
    private int GetAnimIndexByName(string animName)
    {
        int index = -1;

        if (string.IsNullOrEmpty(animName) || m_AnimNames == null)
        {
            return index;
        }

        for(int i = 0; i < m_AnimNames.Length; ++i)
        {
            if (m_AnimNames[i].Equals(animName))
            {
                index = i;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// animTime stays 0 when there is no matching override array; the sub object keeps the clip
    /// length for any value of 0.1 or less.
    /// </summary>
    private void StartPlayAnim(int index)
    {
        if (index < 0 || index >= m_AnimNames.Length)
        {
            return;
        }

        float animTime = 0;
        if(m_TriggerAnimTimeOverride!=null && m_TriggerAnimTimeOverride.Length == m_AnimNames.Length)
        {
            animTime = m_TriggerAnimTimeOverride[index];
        }

        // Needs m_AnimObjIndexs[index] to be a valid position in m_ARObjAnimSubClass.
        m_ARObjAnimSubClass[m_AnimObjIndexs[index]].StartPlayTriggerAnim(m_AnimNames[index],animTime);
    }

    private void StartPlayAnim(int index, int postIndex)
    {
        if (index < 0 || index >= m_AnimNames.Length)
        {
            return;
        }

        float animTime = 0;
        if (m_TriggerAnimTimeOverride != null && m_TriggerAnimTimeOverride.Length == m_AnimNames.Length)
        {
            animTime = m_TriggerAnimTimeOverride[index];
        }

        // An invalid post clip falls back to a single-clip play, so that sub object fades to its
        // idle clip.
        if (postIndex < 0 || postIndex >= m_AnimNames.Length)
        {
            StartPlayAnim(index);
            return;
        }
        m_ARObjAnimSubClass[m_AnimObjIndexs[index]].StartPlayTriggerAnim(m_AnimNames[index], m_AnimNames[postIndex], animTime);
    }

    /// <summary>
    /// The range check compares groupIndex with the array length before searching by m_GroupIndex,
    /// so a group numbered at or above m_AnimGroups.Length is never found. Returns null when no
    /// group is found.
    /// </summary>
    private List<int> GetAnimIndexs(int groupIndex)
    {
        List<int> indexs = null;
        if(groupIndex<0 || groupIndex >= m_AnimGroups.Length)
        {
            return indexs;
        }

        for(int i = 0; i < m_AnimGroups.Length; ++i)
        {
            if (groupIndex == m_AnimGroups[i].m_GroupIndex)
            {
                indexs = m_AnimGroups[i].m_AnimIndexs;
                break;
            }
        }

        return indexs;
    }

    /// <summary>
    /// Asks one sub object by its position; an out-of-range position reports false.
    /// </summary>
    public bool IsTriggerAnimPlay(int animClassInfoIndex)
    {
        if (animClassInfoIndex < 0 || animClassInfoIndex >= m_ARObjAnimSubClass.Length)
        {
            return false;
        }

        return m_ARObjAnimSubClass[animClassInfoIndex].IsTriggerAnimPlay();
    }

    /// <summary>
    /// Maps each sub object's position to the m_AnimNames index of the clip it reports. Sub objects
    /// whose name is empty or unlisted, as after Reset or OnTrackLost, are left out of the
    /// dictionary.
    /// </summary>
    public void GetCurrentAniState(Dictionary<int, int> states)
    {
        states.Clear();
        if (m_ARObjAnimSubClass == null || m_ARObjAnimSubClass.Length < 1)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            string animName = m_ARObjAnimSubClass[i].GetCurrentAnimName();
            int index = GetAnimIndexByName(animName);
            if (index >= 0)
            {
                states.Add(i, index);
            }
        }
    }

    public int GetCurrentAnimIndex
    {
        get
        {
            return this.m_CurrentGroupIndex;
        }
    }

    /// <summary>
    /// Gives each sub object its idle clip name. Entry i of the idle group goes to sub object i by
    /// position, not through m_AnimObjIndexs, so the idle list must not be longer than
    /// m_ARObjAnimSubClass. Without groups or a matching idle group, nothing is initialized.
    /// </summary>
    public void Init()
    {
        List<int> idleList = m_AnimGroups == null ? null : GetAnimIndexs(m_IdleGroupIndex);
        if (m_ARObjAnimSubClass == null || idleList == null)
        {
            return;
        }

        for (int i = 0; i < idleList.Count; ++i)
        {
            string animName = string.Empty;
            animName = m_AnimNames[idleList[i]];
            m_ARObjAnimSubClass[i].Init(animName);
        }
    }

    /// <summary>
    /// Starts every clip in the group; m_CurrentGroupIndex changes only when the group is found.
    /// </summary>
    public void StartPlayTriggerAnim(int index)
    {
        if (m_ARObjAnimSubClass == null || m_AnimGroups == null || index < 0 || index>=m_AnimGroups.Length)
        {
            return;
        }

        int nIndex = index < 0 ? m_IdleGroupIndex : index;

        List<int> list = GetAnimIndexs(nIndex);

        if (list != null)
        {
            m_CurrentGroupIndex = nIndex;
            for (int i = 0; i < list.Count; ++i)
            {
                StartPlayAnim(list[i]);
            }
        }
    }

    /// <summary>
    /// Pairs the two groups by position, and a negative postIndex uses the idle group. Example:
    /// with group {4, 7} and post group {0}, clip 4 fades to clip 0.
    /// </summary>
    public void StartPlayTriggerAnim(int index, int postIndex)
    {
        if (m_ARObjAnimSubClass == null || m_AnimGroups == null || index < 0 || index >= m_AnimGroups.Length)
        {
            return;
        }

        int nIndex = index < 0 ? m_IdleGroupIndex : index;
        int postnIndex = postIndex < 0 ? m_IdleGroupIndex : postIndex;

        List<int> list = GetAnimIndexs(nIndex);
        List<int> postlist = GetAnimIndexs(postnIndex);

        // Both groups must exist; if the post group is missing, nothing plays.
        if (list != null && postlist != null)
        {
            m_CurrentGroupIndex = nIndex;
            for (int i = 0; i < list.Count; ++i)
            {
                // A post group shorter than the main group leaves the rest without a post clip.
                if (i < postlist.Count)
                    StartPlayAnim(list[i], postlist[i]);
                else
                    StartPlayAnim(list[i]);
            }
        }

      

    }

    /// <summary>
    /// Reset also clears each sub object's current name, so the next request for the same clip
    /// restarts it.
    /// </summary>
    public void ResetAnim()
    {
        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].Reset();
        }
    }

    /// <summary>
    /// Each sub object also forgets its current clip name.
    /// </summary>
    public void OnTrackLost()
    {
        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].OnTrackLost();
        }
    }

    /// <summary>
    /// Unlike the trigger overloads, this accepts -1. It starts the group's clips as triggers, so
    /// each one still runs a watcher and fades to its sub object's idle clip.
    /// </summary>
    public void PlayIdleAnim(int index)
    {
        // Here -1 selects m_IdleGroupIndex.
        if (m_ARObjAnimSubClass == null || m_AnimGroups == null || index < -1 || index >= m_AnimGroups.Length)
        {
            return;
        }

        int nIndex = index < 0 ? m_IdleGroupIndex : index;

        List<int> list = GetAnimIndexs(nIndex);

        if (list != null)
        {
            m_CurrentGroupIndex = nIndex;
            for (int i = 0; i < list.Count; ++i)
            {
                StartPlayAnim(list[i]);
            }
        }
    }

    public void Replay()
    {
    }

    public void PauseAnim()
    {
    }

    public void ResumeAnim()
    {
    }

    public void SetVolume(float vol)
    {
    }

    /// <summary>
    /// Dummy action for a later check
    /// </summary>
    /// <returns></returns>
    IEnumerator LaterCheckData()
    {
        yield return null;
    }
}
/// <summary>
/// Plays one Animation on its own GameObject and tracks clips by name instead of by index;
/// ARObjAnimClass1 drives it with names and play times.
/// </summary>
public class ARObjAnimSubClass : MonoBehaviour
{
    /// <summary>
    /// When true, the idle name set in the Inspector is kept, and neither Init nor CheckData
    /// replaces it.
    /// </summary>
    public bool m_BUseLocalIdleAnim = false;

    private bool m_bTriggeredAnimPlaying;
    private Animation m_Anim;
    public string m_IdleAnimName = "idle";
    public float m_FadeOutTime = 0.3f;

    private int m_CurrentAniIndex = -1;
    private int m_PostAniIndex = -1;

    private float m_TriggerAnimTimeOverrides = 0;

    private ObjAnimEventClass m_AnimEventClass;

    private float m_StartTime;
    private float m_TriggerAnimLength;
    private float m_TriggerAnimOffset;

    /// <summary>
    /// Takes a float so that FadeToTriggerAnim can be stored here. The watcher passes
    /// m_TriggerAnimLength, which the start methods set to the new request's play time.
    /// </summary>
    private System.Action<float> m_InterruptAction = null;

    /// <summary>
    /// Clip requested or playing; empty means nothing is tracked, so any name can start. When a
    /// trigger ends, it becomes the post clip's name.
    /// </summary>
    private string m_CurrentAnimName = string.Empty;
    /// <summary>
    /// When empty, the trigger fades to m_IdleAnimName at its end.
    /// </summary>
    private string m_PostAnimName = string.Empty;

    private bool m_bAbort;

    /// <summary>
    /// Components are fetched from this GameObject, so play calls made before Awake, or on an
    /// object without an Animation, do nothing.
    /// </summary>
    void Awake()
    {
        m_AnimEventClass = this.GetComponent<ObjAnimEventClass>();
        m_Anim = this.GetComponent<Animation>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool IsTriggerAnimPlay()
    {
        return m_bTriggeredAnimPlaying;
    }

    public int GetCurrentAnimIndex()
    {
        return m_CurrentAniIndex;
    }

    public string GetCurrentAnimName()
    {
        return this.m_CurrentAnimName;
    }

    /// <summary>
    /// Also clears both flags. The idle name is replaced unless m_BUseLocalIdleAnim is set or the
    /// given name is empty.
    /// </summary>
    public void Init(string idleAnimName)
    {
        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;

        if(!this.m_BUseLocalIdleAnim && !string.IsNullOrEmpty(idleAnimName))
        {
            this.m_IdleAnimName = idleAnimName;
        }
    }

    /// <summary>
    /// Returns whether m_Anim holds a state with this name, and adopts that name as idle when
    /// asked; m_Anim must not be null here.
    /// </summary>
    public bool CheckData(string animName, bool bIdleAnim)
    {
        bool bRet = false;
        foreach (AnimationState anim in m_Anim)
        {
            if (anim.name.Equals(animName))
            {
                bRet = true;
                if (bIdleAnim && !this.m_BUseLocalIdleAnim)
                {
                    this.m_IdleAnimName = animName;
                }
                break;
            }
        }

        return bRet;
    }

    /// <summary>
    /// While a trigger plays, animTime is parked in m_TriggerAnimLength. The watcher passes that
    /// value to the deferred FadeToTriggerAnim, so the requested play time is kept.
    /// </summary>
    public void StartPlayTriggerAnim(string animName,float animTime)
    {
        if (m_Anim == null)
        {
            return;
        }

        // animName must be non-null. It is compared with the tracked name, which Reset and
        // OnTrackLost clear.
        if(animName.Equals(this.m_CurrentAnimName))
        {
            return;
        }

        m_CurrentAnimName = animName;
        this.m_PostAnimName = string.Empty;

        m_TriggerAnimOffset = 0;

        if (m_bTriggeredAnimPlaying)
        {
            m_bAbort = true;
            this.m_TriggerAnimLength = animTime;
            m_InterruptAction = FadeToTriggerAnim;
        }
        else
        {
            FadeToTriggerAnim(animTime);
        }
    }

    /// <summary>
    /// Like the two-argument overload but also sets the post clip; an empty postName fades to idle.
    /// </summary>
    public void StartPlayTriggerAnim(string animName, string postName, float animTime)
    {
        if (m_Anim == null)
        {
            return;
        }

        if (animName.Equals(this.m_CurrentAnimName))
        {
            return;
        }

        m_CurrentAnimName = animName;
        this.m_PostAnimName = postName;

        m_TriggerAnimOffset = 0;

        if (m_bTriggeredAnimPlaying)
        {
            m_bAbort = true;
            this.m_TriggerAnimLength = animTime;
            m_InterruptAction = FadeToTriggerAnim;
        }
        else
        {
            FadeToTriggerAnim(animTime);
        }
    }

    /// <summary>
    /// Clearing the name lets the same clip start again on the next request.
    /// </summary>
    public void Reset()
    {
        // The running watcher is stopped, or it would run on beside the next trigger's watcher.
        StopAllCoroutines();
        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;
        this.m_CurrentAnimName = string.Empty;
    }

    /// <summary>
    /// Clearing the name makes the next request for the current clip restart it.
    /// </summary>
    public void OnTrackLost()
    {
        if (m_AnimEventClass != null)
        {
            m_AnimEventClass.OnInvisable();
        }
        this.m_CurrentAnimName = string.Empty;
    }

    /// <summary>
    /// Switches with Play and starts no watcher, so no post clip follows; an empty name selects the
    /// idle clip. While a trigger plays, the switch waits for the watcher, which cross-fades
    /// instead.
    /// </summary>
    public void PlayIdleAnim(string animName)
    {
        if (m_Anim == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(animName))
        {
            m_CurrentAnimName = string.Empty;
            if (!string.IsNullOrEmpty(m_IdleAnimName))
            {
                if (m_bTriggeredAnimPlaying)
                {
                    m_bAbort = true;
                    m_InterruptAction = ChangePhaseAnim_default;
                }
                else
                {
                    m_Anim.Play(m_IdleAnimName);
                }
            }
        }
        else
        {
            m_CurrentAnimName = animName;
            if (m_bTriggeredAnimPlaying)
            {
                m_bAbort = true;
                m_InterruptAction = ChangePhaseAnim;
            }
            else
            {
                m_Anim.Play(animName);
            }
        }

    }

    /// <summary>
    /// Unlike the public overload, this records the idle name as current, and it leaves the name
    /// empty when no idle name is set.
    /// </summary>
    void PlayIdleAnim()
    {
        m_CurrentAnimName = string.Empty;
        if (m_Anim == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_IdleAnimName))
        {
            m_CurrentAnimName = m_IdleAnimName;
            m_Anim.Play(m_IdleAnimName);
        }
    }

    /// <summary>
    /// animTime is ignored; the method cross-fades to whatever m_CurrentAnimName holds when the
    /// watcher calls it.
    /// </summary>
    private void ChangePhaseAnim(float animTime)
    {
        m_bAbort = false;
        m_Anim.CrossFade(this.m_CurrentAnimName, m_FadeOutTime);
        m_bTriggeredAnimPlaying = false;
    }

    private void ChangePhaseAnim_default(float animTime)
    {
        m_bAbort = false;
        m_Anim.CrossFade(m_IdleAnimName, m_FadeOutTime);
        m_bTriggeredAnimPlaying = false;
    }

    /// <summary>
    /// Example: a 3-second clip runs 3 seconds when animTime is 0, and 5 seconds when animTime is
    /// 5.
    /// </summary>
    private void FadeToTriggerAnim(float animTime)
    {
        m_bAbort = false;
        m_bTriggeredAnimPlaying = true;
        m_StartTime = Time.time;
        foreach (AnimationState anim in m_Anim)
        {
            if (anim.name.Equals(this.m_CurrentAnimName))
            {
                anim.normalizedTime = m_TriggerAnimOffset;
                m_TriggerAnimLength = anim.length;
                break;
            }
        }

        // Any value of 0.1 or less, including the 0 passed when no override exists, keeps the clip
        // length.
        if (animTime > 0.1f)
        {
            m_TriggerAnimLength = animTime;
        }

        m_Anim.CrossFade(this.m_CurrentAnimName, m_FadeOutTime);
        StartCoroutine(TriggerAnimWatcher());
    }

    /// <summary>
    /// Uses the same timing as ARObjAnimClass's watcher: with a start at 10, length 2 and fade 0.3,
    /// the fade to the post clip begins on the first frame at or after 11.7.
    /// </summary>
    IEnumerator TriggerAnimWatcher()
    {
        bool bFade = false;
        while (Time.time < m_StartTime + m_TriggerAnimLength && !m_bAbort)
        {
            if (!bFade && Time.time >= m_StartTime + m_TriggerAnimLength - m_FadeOutTime)
            {
                if (string.IsNullOrEmpty(m_PostAnimName))
                {
                    // The idle name is written into m_PostAnimName, so m_CurrentAnimName takes
                    // that name at the end.
                    m_PostAnimName = m_IdleAnimName;
                }

                bFade = true;
                m_Anim.CrossFade(m_PostAnimName, m_FadeOutTime);
            }
            yield return null;
        }

        // Cuts to the post clip when the loop ended before any frame reached the fade point.
        if (!bFade && !m_bAbort)
        {
            if (string.IsNullOrEmpty(m_PostAnimName))
            {
                m_PostAnimName = m_IdleAnimName;
            }

            m_Anim.Play(m_PostAnimName);
            bFade = true;
        }


        // On an interrupt, the action takes over and m_CurrentAnimName already holds the new
        // request. Otherwise the tracked name becomes the post clip's name.
        if (m_InterruptAction != null && m_bAbort)
        {
            m_InterruptAction(m_TriggerAnimLength);
        }
        else
        {
            m_bTriggeredAnimPlaying = false;
            m_CurrentAnimName = m_PostAnimName;
            this.m_CurrentAniIndex = m_PostAniIndex;
        }
    }
}

/// <summary>
/// One entry of a combined group: the sub object that plays and which of its clips.
/// </summary>
[System.Serializable]
public class ARObjSubAnimPair
{
    public int m_SubAnimObjIndex; // Animation Object Index
    public int m_AnimIndex;       // Animation obj index;
}

/// <summary>
/// Pairs that ARObjCombineAnimClass starts together.
/// </summary>
[System.Serializable]
public class ARObjSubAnimGrouop
{
    public ARObjSubAnimPair[] m_SubAnimPairs;
}

/// <summary>
/// Drives several ARObjSubAnimBaseClass objects by group. Each group gives, per sub object, the
/// clip index to play, and a post group gives the clip each sub object moves to afterward.
/// </summary>
public class ARObjCombineAnimClass : MonoBehaviour, IARObjAnimInterf
{
    // Sub anim object classes
    public ARObjSubAnimBaseClass[] m_ARObjAnimSubClass;


    /// <summary>
    /// Addressed by position; a negative request index maps to m_DefaultIdleAnimGroup.
    /// </summary>
    public ARObjSubAnimGrouop[] m_AnimGroups;

    // must >=0
    public int m_DefaultIdleAnimGroup = -1;

    /// <summary>
    /// Merges the two groups for one sub object; -1 in either field means that group has no entry
    /// for it.
    /// </summary>
    internal class AnimstatePair
    {
        internal int  index;
        internal int  postindex;

        internal AnimstatePair()
        {
            index = -1;
            postindex = -1;
        }
    }
    /// <summary>
    /// Adds an entry for every sub object, including any negative index it reports, unlike
    /// ARObjAnimClass1, which skips unknown clips.
    /// </summary>
    public void GetCurrentAniState(Dictionary<int, int> states)
    {
        states.Clear();

        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            int nIndex = m_ARObjAnimSubClass[i].GetCurrentAnimIndex();
            states.Add(i, nIndex);
        }
    }
    

    public void Init()
    {
        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].Init();
        }
    }

    public void OnTrackLost()
    {
        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].OnTrackLost();
        }
    }

    /// <summary>
    /// Forwards, so a negative index selects m_DefaultIdleAnimGroup, just as a trigger request
    /// does.
    /// </summary>
    public void PlayIdleAnim(int index)
    {
        StartPlayTriggerAnim(index);
    }

    public void ResetAnim()
    {
        if (m_ARObjAnimSubClass == null)
        {
            return;
        }

        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].ResetAnim();
        }
    }



    /// <summary>
    /// A negative index is replaced by m_DefaultIdleAnimGroup, which must itself be a valid
    /// position or nothing plays.
    /// </summary>
    public void StartPlayTriggerAnim(int index)
    {
        if (m_ARObjAnimSubClass == null || m_AnimGroups == null || index >= m_AnimGroups.Length)
        {
            return;
        }

        index = index < 0 ? this.m_DefaultIdleAnimGroup : index;

        if (index < 0 || index >= m_AnimGroups.Length)
        {
            return;
        }

        PlayGroupAnim(index);
    }

    /// <summary>
    /// If the post group is invalid after mapping, the main group plays alone. If only the main
    /// group is invalid, PlayGroupAnim still applies the post group.
    /// </summary>
    public void StartPlayTriggerAnim(int index, int postIndex)
    {
        if (m_ARObjAnimSubClass == null || m_AnimGroups == null || index >= m_AnimGroups.Length)
        {
            return;
        }

        index = index < 0 ? this.m_DefaultIdleAnimGroup : index;
        postIndex = postIndex < 0 ? this.m_DefaultIdleAnimGroup : postIndex;

        if (postIndex < 0 || postIndex >= m_AnimGroups.Length)
        {

            if (index >= 0 && index < m_AnimGroups.Length)
            {
                PlayGroupAnim(index);
            }

            return;
        }

        // index may still be negative here when m_DefaultIdleAnimGroup is -1; PlayGroupAnim then
        // skips the main group.
        PlayGroupAnim(index, postIndex);
    }

    public void PauseAnim()
    {
        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].PauseAnim();
        }
    }

    public void ResumeAnim()
    {
        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].ResumeAnim();
        }
    }

    public void Replay()
    {
        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].Replay();
        }
    }

    public void SetVolume(float vol)
    {
        for (int i = 0; i < m_ARObjAnimSubClass.Length; ++i)
        {
            m_ARObjAnimSubClass[i].SetVolume(vol);
        }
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
    /// Starts each pair's clip on its sub object; m_SubAnimObjIndex must be a valid position in
    /// m_ARObjAnimSubClass.
    /// </summary>
    private void PlayGroupAnim(int index)
    {
        for (int i = 0; i < m_AnimGroups[index].m_SubAnimPairs.Length; ++i)
        {
            ARObjSubAnimPair pair = m_AnimGroups[index].m_SubAnimPairs[i];
            m_ARObjAnimSubClass[pair.m_SubAnimObjIndex].StartPlayTriggerAnim(pair.m_AnimIndex);
        }
    }

    /// <summary>
    /// Merges the two groups per sub object. Example: main {(0,2),(1,3)} and post {(1,0),(2,5)}
    /// give sub 0 clip 2, sub 1 clip 3 then 0, and sub 2 index -1 then 5.
    /// </summary>
    private void PlayGroupAnim(int index,int postindex)
    {
        Dictionary<int, AnimstatePair> states = new Dictionary<int, AnimstatePair>();
        if (index >= 0 && index < m_AnimGroups.Length)
        {
            for (int i = 0; i < m_AnimGroups[index].m_SubAnimPairs.Length; ++i)
            {
                ARObjSubAnimPair pair = m_AnimGroups[index].m_SubAnimPairs[i];
                if (pair.m_SubAnimObjIndex < 0 || pair.m_SubAnimObjIndex >= m_ARObjAnimSubClass.Length)
                {
                    continue;
                }
                if (!(states.ContainsKey(pair.m_SubAnimObjIndex)))
                {
                    states.Add(pair.m_SubAnimObjIndex, new AnimstatePair());
                }

                // A sub object listed twice in one group keeps the clip of the last pair.
                states[pair.m_SubAnimObjIndex].index = pair.m_AnimIndex;
            }
        }

        for (int i = 0; i < m_AnimGroups[postindex].m_SubAnimPairs.Length; ++i)
        {
            ARObjSubAnimPair pair = m_AnimGroups[postindex].m_SubAnimPairs[i];
            if (pair.m_SubAnimObjIndex < 0 || pair.m_SubAnimObjIndex >= m_ARObjAnimSubClass.Length)
            {
                continue;
            }

            if (!(states.ContainsKey(pair.m_SubAnimObjIndex)))
            {
                states.Add(pair.m_SubAnimObjIndex, new AnimstatePair());
            }

            states[pair.m_SubAnimObjIndex].postindex = pair.m_AnimIndex;
        }

        foreach (KeyValuePair<int, AnimstatePair> state in states)
        {
            // Sub objects with no post entry get the single-index call; those found only in the
            // post group receive index -1 together with their post clip.
            if (state.Value.postindex < 0)
            {
                m_ARObjAnimSubClass[state.Key].StartPlayTriggerAnim(state.Value.index);
            }
            else
            {
                m_ARObjAnimSubClass[state.Key].StartPlayTriggerAnim(state.Value.index, state.Value.postindex);
            }
        }
    }
}
