/*
 * Plays groups of video clips on a video controller borrowed from a manager. VideoAnimClass
 * describes one clip, and VideoAnimGroup steps through its clips in sequence, repeat or random
 * order, with an optional gap between clips. ARObjVideoAnimClass resolves clip paths and checks
 * groups in Init, then queues trigger jobs like the Animation-based player. Update claims a
 * controller when a job waits, starts groups, copies the controller's texture to the display, and
 * ticks the current group's gap timer. Only Sequence groups report an end, which lets the next
 * queued job play.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class VideoAnimClass {
	public string FileName;
	public bool UseAlpha;
	public bool ResetRT;
	public float SkipTime;
	public float GapTime;


	/// <summary>
	/// Set by the owning player's Init from the video file info manager, and left empty for an
	/// unknown file, which makes CheckValid skip the clip.
	/// </summary>
	internal string VideoPath;
}


[System.Serializable]
public class VideoAnimGroup
{
	public VideoPlayOrder m_PlayOrder = VideoPlayOrder.Sequence;
	public int[] m_Videos = null;

	private int m_CurrentIndex = 0;
	private UnityAction m_EndAction = null;
	private VideoControl.VideoPlayerControlClass m_Player = null;
	private List<VideoAnimClass> m_VideoList = null;
	/// <summary>
	/// Positions in the clip list whose clip is in range and has a path. CheckValid builds this
	/// list, so it must run before StartPlay.
	/// </summary>
	private List<int> m_RealIndex = null;

    private float m_GapTime = 0;

    private float m_CurrentGapTime = 0;
    private float m_LastGapTime = 0;
	/// <summary>
	/// -1 while a clip loads or plays, 1 while the gap after a clip is counting, 0 while that gap
	/// is paused.
	/// </summary>
	private int m_GapStat = -1;

	public void StartPlay(UnityAction endaction, VideoControl.VideoPlayerControlClass vidplayer)
	{
		m_CurrentIndex = 0;
		m_Player = vidplayer;
		m_EndAction = endaction;

		if (m_PlayOrder == VideoPlayOrder.Random)
		{
			m_CurrentIndex = Random.Range(0, m_RealIndex.Count);
		}

        // A positive global grab time overrides every clip's own gap.
        if (0 < Singleton<Toolbox>.Instance.m_VideoGrabTime)
        {
            m_GapTime = Singleton<Toolbox>.Instance.m_VideoGrabTime;
        }
        else
		    m_GapTime = m_VideoList[m_RealIndex[m_CurrentIndex]].GapTime;

        m_GapStat = -1;
		m_CurrentGapTime = 0;

		m_Player.LoadVideoFile(m_VideoList[m_RealIndex[m_CurrentIndex]].VideoPath
			, m_VideoList[m_RealIndex[m_CurrentIndex]].UseAlpha
			, OnVidMsg
			, m_VideoList[m_RealIndex[m_CurrentIndex]].ResetRT
			, m_VideoList[m_RealIndex[m_CurrentIndex]].SkipTime
			, -1f
			);

        m_Player.PlayMovie();
	}

	public void ClearCB()
	{
		m_EndAction = null;
	}

	/// <summary>
	/// Rebuilds m_RealIndex from scratch on each call; false means the group has nothing playable.
	/// </summary>
	public bool CheckValid(List<VideoAnimClass> videoFiles)
	{
		m_RealIndex = new List<int>();
		m_RealIndex.Clear();

		m_VideoList = videoFiles;
        for (int i = 0; i < m_Videos.Length; i++)
		{
			if ((m_Videos[i] >= 0) && (m_Videos[i] < videoFiles.Count))
			{
				int index = m_Videos[i];
				if (!string.IsNullOrEmpty(videoFiles[index].VideoPath))
				{
					m_RealIndex.Add(index);
				}
			}
		}
		return (m_RealIndex.Count > 0);
	}

	public void Pause()
    {
        // During a gap, pausing only freezes the gap count; otherwise the movie itself is paused.
        if (1 == m_GapStat)
        {
            m_GapStat = 0;
        }
        else if ((m_GapStat < 0) && (m_Player != null))
        {
            m_Player.PauseMovie();
        }
	}

	public void Resume()
    {
        if (0 == m_GapStat)
        {
            m_GapStat = 1;
        }
        else if ((m_GapStat < 0) && (m_Player != null))
        {
            m_Player.PlayMovie();
        }
	}

	public void Update(float time)
	{
		// dt is measured from this group's previous Update call.
		float dt = time - m_LastGapTime;
		m_LastGapTime = time;
		if (m_GapStat == 1)
		{
			m_CurrentGapTime += dt;
			if (m_CurrentGapTime > m_GapTime)
			{
				m_GapStat = -1;
				OnMovieEnd();
			}
		}
	}

	void OnMovieEnd()
	{
		m_GapStat = -1;
		m_CurrentGapTime = 0;

		int next = 0;
		// Sequence ends the group after its last clip by calling the end action and loading
		// nothing. Repeat wraps: with 3 clips, index 0 follows index 2. Random may pick the same
		// clip again.
		if (m_PlayOrder == VideoPlayOrder.Sequence)
		{
			next = m_CurrentIndex + 1;
			if (next >= m_RealIndex.Count)
			{
				if (m_EndAction != null)
				{
					m_EndAction();
				}
				return;
			}
		}
		else if (m_PlayOrder == VideoPlayOrder.Repeat)
		{
			next = m_CurrentIndex + 1;
			while (next >= m_RealIndex.Count)
			{
				next -= m_RealIndex.Count;
			}
		}
		else
		{
			next = Random.Range(0, m_RealIndex.Count);
		}

		// The same clip again (one-clip Repeat, or Random picking it) is replayed without
		// reloading and keeps the current gap time.
		if (next == m_CurrentIndex)
		{
			m_Player.RePlayMovie();
		}
		else
		{
			m_CurrentIndex = next;

            if (0 < Singleton<Toolbox>.Instance.m_VideoGrabTime)
            {
                m_GapTime = Singleton<Toolbox>.Instance.m_VideoGrabTime;
            }
            else
                m_GapTime = m_VideoList[m_RealIndex[m_CurrentIndex]].GapTime;

            m_Player.LoadVideoFile(m_VideoList[m_RealIndex[m_CurrentIndex]].VideoPath
				, m_VideoList[m_RealIndex[m_CurrentIndex]].UseAlpha
				, OnVidMsg
				, m_VideoList[m_RealIndex[m_CurrentIndex]].ResetRT
				, m_VideoList[m_RealIndex[m_CurrentIndex]].SkipTime
				, -1f
				);

            m_Player.PlayMovie();
		}
	}

	void OnVidMsg(VideoPlayStat msg)
	{
		// Load and play failures count as an end, so a broken clip is skipped rather than stalling
		// the group.
		if (msg == VideoPlayStat.ReachEnd
			|| msg == VideoPlayStat.StartFailed
			|| msg == VideoPlayStat.LoadFailed
			|| msg == VideoPlayStat.EncounterError)
		{
			m_CurrentGapTime = 0;
			// With a gap, Update calls OnMovieEnd once the gap has passed.
			if (m_GapTime > 0.0001f)
			{
				m_GapStat = 1;
			}
			else
			{
				OnMovieEnd();
			}
		}
	}
}




public class ARObjVideoAnimClass : ARObjSubAnimBaseClass, IARObjAnimInterf
{
    public List<VideoAnimClass> m_Videos = null;
    public VideoAnimGroup[] m_VideoGroups = null;
    private List<bool> m_VideoGroupValid = null;

    public string m_VideoControllerManagerObjName;
	public BaseSetRTClass m_DisplayClass = null;

	VideoControl.VideoPlayerControlClass m_VideoController = null;
	VideoControl.VideoPlayerControlManager m_ControllerManager = null;

	/// <summary>
	/// Handle of the borrowed controller, -1 while none is held.
	/// </summary>
	int m_ControllerID = -1;

	private class AnimJob
	{
		internal int m_Index;
		internal bool m_bInterrupt;

		internal AnimJob(int index, bool bInterrupt)
		{
			m_Index = index;
			m_bInterrupt = bInterrupt;
		}
	}
	private Queue<AnimJob> m_JobQueue = null;

	private int m_CurrentAnimIndex = -1;
	private int m_LastAnimIndex = -1;

	private bool m_bPaused = false;

	/// <summary>
	/// Claims a controller only when none is held. If this yields none, Update returns and tries
	/// again next frame.
	/// </summary>
	void VerifyController()
	{
		if ( (m_VideoController == null) && (m_ControllerManager != null))
		{
			m_ControllerID = m_ControllerManager.QueryFreeController();
			m_VideoController = m_ControllerManager.GetController(m_ControllerID);
		}
	}

	void ReleaseController()
	{
		if (m_ControllerID >= 0 && m_ControllerManager != null)
		{
			m_ControllerManager.ReleaseControlClass(m_ControllerID);
			m_ControllerID = -1;
			m_VideoController = null;
		}
	}

	void Awake()
	{
		m_JobQueue = new Queue<AnimJob>();
		m_VideoGroupValid = new List<bool>();

		m_ControllerID = -1;
		m_VideoController = null;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_VideoController != null && m_DisplayClass != null)
		{
			float scale = 0;
			bool bflip = false;
			Texture tex = m_VideoController.GetTexture(ref scale, ref bflip);
			m_DisplayClass.SetTexture(tex, scale, bflip);
		}

		lock(m_JobQueue)
		{
			if (m_JobQueue.Count > 0)
			{
				VerifyController();
				if (m_VideoController == null)
				{
					return;
				}

				if (m_CurrentAnimIndex < 0)
				{
					// nothing played
					AnimJob job = m_JobQueue.Dequeue();
					StartPlayGroup(job.m_Index);
				}
				else
				{
					// Non-Sequence groups never end by themselves, so any queued job replaces
					// them. A Sequence group yields only to interrupt jobs, and follow-on jobs
					// wait for OnPlayEnd.
					if (m_VideoGroups[m_CurrentAnimIndex].m_PlayOrder != VideoPlayOrder.Sequence)
					{
						AnimJob job = m_JobQueue.Dequeue();
						StartPlayGroup(job.m_Index);
					}
					else
					{
						AnimJob job = m_JobQueue.Peek();
						if (job.m_bInterrupt)
						{
							m_JobQueue.Dequeue();
							StartPlayGroup(job.m_Index);
						}
					}
				}
			}
		}

		if (m_CurrentAnimIndex >= 0)
		{
			m_VideoGroups[m_CurrentAnimIndex].Update(Time.time);
		}
	}

	// IARObjAnimInterf
	public override int GetCurrentAnimIndex()
	{
		return m_CurrentAnimIndex;
	}

	public override void Init()
	{
		m_bPaused = false;
		m_CurrentAnimIndex = -1;
		m_LastAnimIndex = -1;
		// m_DisplayClass and the object found by name are dereferenced directly, so both must
		// exist before Init.
		m_DisplayClass.Init();

		m_JobQueue.Clear();

		m_ControllerManager = (VideoControl.VideoPlayerControlManager)GameObject.Find(m_VideoControllerManagerObjName).GetComponent(typeof(VideoControl.VideoPlayerControlManager));

		m_VideoGroupValid.Clear();

		// Paths are resolved before validation, because CheckValid drops clips with an empty path.
		for (int i = 0; i < m_Videos.Count; i++)
		{
			ResourceManager.VideoAssetFileInfo info = Singleton<Toolbox>.Instance.m_VideoFileInfoManager.GetVideoAssetInfo(m_Videos[i].FileName);
			if (info != null)
			{
				m_Videos[i].VideoPath = info.VideoPath;
			}
			else
			{
				m_Videos[i].VideoPath = string.Empty;
			}
		}

		for (int i = 0; i < m_VideoGroups.Length; i++)
		{
			m_VideoGroupValid.Add(m_VideoGroups[i].CheckValid(m_Videos));
		}

	}

	public override void OnTrackLost()
	{
		StopPlayGroup();
		m_CurrentAnimIndex = -1;
		m_LastAnimIndex = -1;
		m_bPaused = false;
		// Only a lost track gives the controller back; ResetAnim keeps it.
		ReleaseController();
	}

	public override void ResetAnim()
	{
		StopPlayGroup();
		m_CurrentAnimIndex = -1;
		m_LastAnimIndex = -1;
	}

	public override void StartPlayTriggerAnim(int index)
	{
		if ( (index < 0) || (index >= m_VideoGroups.Length) )
		{
			return;
		}

		if (!m_VideoGroupValid[index])
		{
			return;
		}

		lock(m_JobQueue)
		{
			m_JobQueue.Clear();
			m_JobQueue.Enqueue(new AnimJob(index, true));
		}
	}

	public override void StartPlayTriggerAnim(int index, int postIndex)
	{
		if ( (postIndex < 0) || (postIndex >= m_VideoGroups.Length))
		{
			StartPlayTriggerAnim(index);
			return;
		}

		if (!m_VideoGroupValid[postIndex])
		{
			StartPlayTriggerAnim(index);
			return;
		}

		// Same rules as the Animation-based player, with a Sequence group in the role of a finite
		// clip. A follow-on is appended only if the current group can end, and queued behind the
		// main group only if that group can end.
		if ( (index < 0) || (index >= m_VideoGroups.Length) )
		{
			// start post anim
			if ( (m_CurrentAnimIndex >= 0) && (m_VideoGroups[m_CurrentAnimIndex].m_PlayOrder != VideoPlayOrder.Sequence))
			{
				return;
			}
			lock(m_JobQueue)
			{
				m_JobQueue.Enqueue(new AnimJob(postIndex, false));
			}
		}
		else
		{
			if (!m_VideoGroupValid[index])
			{
				if ( (m_CurrentAnimIndex >= 0) && (m_VideoGroups[m_CurrentAnimIndex].m_PlayOrder != VideoPlayOrder.Sequence))
				{
					return;
				}
				lock(m_JobQueue)
				{
					m_JobQueue.Enqueue(new AnimJob(postIndex, false));
				}
			}
			else
			{
				lock(m_JobQueue)
				{
					m_JobQueue.Clear();
					m_JobQueue.Enqueue(new AnimJob(index, true));
					if (m_VideoGroups[index].m_PlayOrder == VideoPlayOrder.Sequence)
					{
						m_JobQueue.Enqueue(new AnimJob(postIndex, false));
					}
				}
			}
		}
	}

	public void PlayIdleAnim(int index)
	{
		StartPlayTriggerAnim(index);
	}

	public void GetCurrentAniState(Dictionary<int, int> states)
	{
		states.Clear();
		states.Add(0, GetCurrentAnimIndex());
	}

	public override void PauseAnim()
	{
		// m_bPaused keeps Pause and Resume from reaching the group twice in a row.
		if ( (m_CurrentAnimIndex >= 0) && (!m_bPaused) )
		{
			m_bPaused = true;
			m_VideoGroups[m_CurrentAnimIndex].Pause();
		}
	}

	public override void ResumeAnim()
	{
		if ( (m_CurrentAnimIndex >= 0) && (m_bPaused) )
		{
			m_VideoGroups[m_CurrentAnimIndex].Resume();
			m_bPaused = false;
		}
	}

	public override void Replay()
	{
		if ( m_VideoController == null )
		{
			return;
		}

		// After a group ends with nothing queued, this restarts that group. ResetAnim and
		// OnTrackLost clear m_LastAnimIndex, so after them only the movie restarts.
		if ( (m_CurrentAnimIndex < 0) && (m_LastAnimIndex >= 0))
		{
			StartPlayTriggerAnim(m_LastAnimIndex);
		}
		else
		{
			m_bPaused = false;
			m_VideoController.RePlayMovie();
		}
	}

	public override void SetVolume(float vol)
	{
		if ( m_VideoController != null)
        {
			m_VideoController.SetVolume(vol);
        }
	}

	void OnPlayEnd()
	{
		lock(m_JobQueue)
		{
			// Clears the finished group's end action so it can't call OnPlayEnd again.
			if (m_CurrentAnimIndex >= 0)
			{
				m_VideoGroups[m_CurrentAnimIndex].ClearCB();
			}

			if (m_JobQueue.Count > 0 && (m_VideoController != null))
			{
				AnimJob job = m_JobQueue.Dequeue();
				StartPlayGroup(job.m_Index);
			}
			else
			{
				// end of job queue
				m_CurrentAnimIndex = -1;
				m_bPaused = false;
				if (m_VideoController != null)
				{
					m_VideoController.StopMovie(false);
				}
			}
		}
	}

	void StartPlayGroup(int index)
	{
		// The previous group's end action is cleared so that group's end can't take a job meant to
		// follow the new group.
		if (m_CurrentAnimIndex >= 0)
		{
			m_VideoGroups[m_CurrentAnimIndex].ClearCB();
		}
		m_CurrentAnimIndex = index;
		m_bPaused = false;
		m_LastAnimIndex = m_CurrentAnimIndex;

		// Only Sequence groups get OnPlayEnd, since the other orders never call an end action.
		if (m_VideoGroups[index].m_PlayOrder == VideoPlayOrder.Sequence)
		{
			m_VideoGroups[index].StartPlay(OnPlayEnd, m_VideoController);
		}
		else
		{
			m_VideoGroups[index].StartPlay(null, m_VideoController);
		}
	}

	void StopPlayGroup()
	{
		m_bPaused = false;
		// A follow-on job still queued would claim a controller and play on the next Update.
		lock(m_JobQueue)
		{
			m_JobQueue.Clear();
		}
		// Clearing every group's end action keeps any of them from calling OnPlayEnd after the
		// stop.
		for (int i = 0; i < m_VideoGroups.Length; i++)
		{
			m_VideoGroups[i].ClearCB();
		}

		if (m_VideoController != null)
		{
			m_VideoController.StopMovie(true);
		}
	}

}
