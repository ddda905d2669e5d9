/*
 * Plays named clips on a Unity Animation component through a queue of jobs. A job either
 * interrupts the current clip or follows it. Init gives each name a duration, and the trigger
 * methods queue only names that got one. Update starts the next job while no watcher coroutine
 * runs. Once a finite clip starts, TriggerAnimWatcher takes over the queue until that clip, and
 * any finite clips it chains into, run out. Looping clips start no watcher, so the next Update can
 * replace them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARObjSubAnimClass : ARObjSubAnimBaseClass, IARObjAnimInterf
{
	private const float c_TimeOverrideLowLimit = 0.01f;
	/// <summary>
	/// Duration given to looping and ping-pong clips. Any duration at or above this marks a clip
	/// that never ends by itself, so it gets no watcher and no follow-on job.
	/// </summary>
	private const float c_LoopAnimTime = 100000f;

	Animation m_Anim = null;
	ObjAnimEventClass m_AnimEventClass = null;
	public GameObject m_AnimObject = null;
	public string[] m_AnimName;
	public float[] m_AnimTimeOverride;
	public float m_FadeOutTime = 0.3f;


	private int m_CurrentAniIndex = -1;
	private List<float> m_AnimTime = null;
	private bool m_bTriggeredAnimPlaying = false;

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

	void Awake()
	{
		m_JobQueue = new Queue<AnimJob>();
		m_AnimTime = new List<float>();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!m_bTriggeredAnimPlaying)
		{
			lock (m_JobQueue)
			{
				if (m_JobQueue.Count > 0)
				{
					AnimJob job = m_JobQueue.Dequeue();
					PlayAnim(job.m_Index);
				}
			}
		}
	}

	public override int GetCurrentAnimIndex()
	{
		return m_CurrentAniIndex;
	}

	public override void Init()
	{
		m_JobQueue.Clear();
		m_AnimTime.Clear();

		Dictionary<string, int> dict = new Dictionary<string, int>();
		dict.Clear();

		m_bTriggeredAnimPlaying = false;
		m_CurrentAniIndex = -1;

		if (m_AnimObject != null)
		{
			m_Anim = m_AnimObject.GetComponent<Animation>();
			m_AnimEventClass = m_AnimObject.GetComponent<ObjAnimEventClass>();
		}
		else
		{
			m_Anim = GetComponent<Animation>();
			m_AnimEventClass = GetComponent<ObjAnimEventClass>();
		}

		if (m_Anim == null)
		{
			return;
		}

		if (m_AnimName.Length > 0)
		{
			// Each name starts at -1, so a name with no matching state stays below the low limit
			// and can't be triggered. Two names that match after trimming make Dictionary.Add
			// throw.
			for (int i = 0; i < m_AnimName.Length; i++)
			{
				dict.Add(m_AnimName[i].Trim(), i);
				m_AnimTime.Add(-1.0f);
			}

			foreach (AnimationState state in m_Anim)
			{
				string key = state.name.Trim();
				if (dict.ContainsKey(key))
				{
					int index = dict[key];
					// m_AnimTimeOverride is read at the same index as m_AnimName, so it needs an
					// entry for each matched name. Example: override 0 on a looping clip gives
					// 100001, override 0 on a 2.5 s clip gives 2.5, and override 1.2 gives 1.2
					// whatever the clip.
					if (m_AnimTimeOverride[index] <= c_TimeOverrideLowLimit)
					{
						if (state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong)
						{
							m_AnimTime[index] = c_LoopAnimTime + 1f;
						}
						else
						{
							m_AnimTime[index] = state.length;
						}
					}
					else
					{
						m_AnimTime[index] = m_AnimTimeOverride[index];
					}
				}
			}
		}
	}

	public override void OnTrackLost()
	{
		StopAllCoroutines();
		m_JobQueue.Clear();

		if (m_Anim != null)
		{
			m_Anim.Stop();
		}
		if (m_AnimEventClass != null)
		{
			m_AnimEventClass.OnInvisable();
		}

		m_bTriggeredAnimPlaying = false;
		m_CurrentAniIndex = -1;
	}

	public override void ResetAnim()
	{
		StopAllCoroutines();
		m_JobQueue.Clear();
		m_bTriggeredAnimPlaying = false;
		m_CurrentAniIndex = -1;
	}

	public override void StartPlayTriggerAnim(int index)
	{
		if (m_Anim == null)
		{
			return;
		}

		if ( (index < 0) || (index >= m_AnimName.Length) )
		{
			return;
		}

		if (m_AnimTime[index] < c_TimeOverrideLowLimit)
		{
			return;
		}

		// Clearing first drops any pending follow-on, so the newest trigger wins.
		lock(m_JobQueue)
		{
			m_JobQueue.Clear();
			m_JobQueue.Enqueue(new AnimJob(index, true));
		}
	}

	public override void StartPlayTriggerAnim(int index, int postIndex)
	{
		if (m_Anim == null)
		{
			return;
		}

		if ( (postIndex < 0) || (postIndex >= m_AnimName.Length))
		{
			StartPlayTriggerAnim(index);
			return;
		}

		if (m_AnimTime[postIndex] < c_TimeOverrideLowLimit)
		{
			StartPlayTriggerAnim(index);
			return;
		}

		// With an unusable index only the follow-on is appended, and not even that while a looping
		// clip is current, since it never ends.
		if ( (index < 0) || (index >= m_AnimName.Length) )
		{
			if ( (m_CurrentAniIndex >= 0) && (m_AnimTime[m_CurrentAniIndex] >= c_LoopAnimTime))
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
			if (m_AnimTime[index] < c_TimeOverrideLowLimit)
			{
				if ( (m_CurrentAniIndex >= 0) && (m_AnimTime[m_CurrentAniIndex] >= c_LoopAnimTime))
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
					// A looping main clip never finishes, so a follow-on queued behind it would
					// never start.
					if (m_AnimTime[index] < c_LoopAnimTime)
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

	public void ReplayAnim()
	{
	}

	void PlayAnim(int index)
	{
		string animStr = m_AnimName[index];
		if (m_CurrentAniIndex >= 0)
		{
			m_Anim.CrossFade(animStr, m_FadeOutTime);
		}
		else
		{
			m_Anim.Play(animStr);
		}
		m_CurrentAniIndex = index;

		if (m_AnimTime[index] < c_LoopAnimTime)
		{
			StartCoroutine(TriggerAnimWatcher(m_AnimTime[index]));
		}
	}

	/// <summary>
	/// For a finite clip, an interrupt job is cross-faded in at once. A follow-on job is faded in
	/// m_FadeOutTime before the end: 1.7 s into a 2 s clip with the 0.3 s default. A finite new
	/// clip restarts the outer loop's timing on itself. A looping one makes the watcher wait out
	/// the remaining time (follow-on) or stop (interrupt).
	/// </summary>
	IEnumerator TriggerAnimWatcher(float atime)
	{
		m_bTriggeredAnimPlaying = true;

		float animtime = atime;
		float ctime = Time.time;
		bool bLoop = false;
		bool bFade = false;
		int postIndex = -1;

		do
		{
			bLoop = false;
			bFade = false;
			postIndex = -1;
			while (Time.time < ctime + animtime)
			{
				lock(m_JobQueue)
				{
					if (m_JobQueue.Count > 0)
					{
						AnimJob job = m_JobQueue.Peek();

						if (job.m_bInterrupt)
						{
							job = m_JobQueue.Dequeue();
							m_Anim.CrossFade(m_AnimName[job.m_Index], m_FadeOutTime);
							postIndex = job.m_Index;
							if (m_AnimTime[job.m_Index] < c_LoopAnimTime)
							{
								m_CurrentAniIndex = job.m_Index;
								bLoop = true;
								ctime = Time.time;
								animtime = m_AnimTime[job.m_Index];
							}
							break;
						}
						else if (!bFade && Time.time >= ctime + animtime - m_FadeOutTime)
						{
							job = m_JobQueue.Dequeue();
							m_Anim.CrossFade(m_AnimName[job.m_Index], m_FadeOutTime);
							postIndex = job.m_Index;
							if (m_AnimTime[job.m_Index] < c_LoopAnimTime)
							{
								m_CurrentAniIndex = job.m_Index;
								bLoop = true;
								ctime = Time.time;
								animtime = m_AnimTime[job.m_Index];
								break;
							}
							else
							{
								bFade = true;
							}
						}
					}
				}
				yield return null;
			}
		}while(bLoop);

		// postIndex is the clip faded in during the last pass, or -1 if none was. So a finite clip
		// that ends with nothing queued leaves the current index at -1.
		m_CurrentAniIndex = postIndex;
		m_bTriggeredAnimPlaying = false;
	}
}
