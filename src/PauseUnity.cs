/*
 * A static flag pauses every subclass at once. Update calls OnBeginPause and OnEndPause when the
 * flag changes, and OnUpdate and OnLateUpdate run only while it is off, so subclasses override
 * these hooks instead of Update and LateUpdate.
 */
using UnityEngine;

public class PauseUnity: MonoBehaviour 
{
	private static bool _pause = false;
	public static bool g_pause { set { _pause = value; } get { return _pause; } }

	private bool m_isPaused = false;

	protected virtual void OnEnable()
	{
		// Syncing on enable means a component enabled while already paused does not fire
		// OnBeginPause.
		m_isPaused = _pause;
	}

	protected virtual void Update()
	{
		if (_pause)
		{
			if(!m_isPaused)
			{
				m_isPaused = true;
				OnBeginPause();
			}
		}
		else
		{
			if(m_isPaused)
			{
				m_isPaused = false;
				OnEndPause();
			}

			// On the frame the pause ends, OnUpdate runs right after OnEndPause.
			OnUpdate();
		}
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void LateUpdate()
	{
		if (!_pause)
		{
			OnLateUpdate();
		}
	}

	protected virtual void OnLateUpdate()
	{
	}
	
	protected virtual void OnBeginPause()
	{
	}

	protected virtual void OnEndPause()
	{
	}
}
