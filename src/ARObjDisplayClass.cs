/*
 * Turns touch input into pan and pinch-zoom for a group of display targets, and toggles a pause
 * flag on click. ProcessTouch drives a small state machine: m_SubState 0 looks for new fingers
 * through ProcessPointer_1, 1 follows a single finger through ProcessPointer_2_Sub1, and 2 follows
 * two fingers and zooms. A single finger must be held still for m_transitTime before it pans. The
 * pan offset is pushed to every display target each LateUpdate, while zoom scales are pushed
 * straight from ZoomVideoRoot. Init or DisableEvent reset the touch state, and OnEnable resets the
 * pan and zoom accumulators.
 */
using UnityEngine;
using System;

public class ARObjDisplayClass : MonoBehaviour, IARObjDisplayInterf
{
	#region define_public_members
	/// <summary>
	/// Every pan offset, zoom scale and root change is forwarded to each element, and the loops
	/// over it assume the array is assigned.
	/// </summary>
	[SerializeField]
	private BaseSetRTClass[] m_DisplayClassGroup;
	/// <summary>
	/// Flipped on each accepted click and passed to m_ClickAction; Start clears it.
	/// </summary>
	private bool m_bPaused;
	public System.Action<bool> m_ClickAction;
	#endregion

	#region define_private_members
	/// <summary>
	/// A single finger that moves more than this in x or y before the hold time ends cancels
	/// panning for that touch.
	/// </summary>
	public float m_transitMoveDis = 5.0f;
	/// <summary>
	/// Seconds a single finger must stay within m_transitMoveDis before a later move starts
	/// panning.
	/// </summary>
	public float m_transitTime = 0.3f;
	/// <summary>
	/// x is the scale reached at the full pinch-in and y at the full pinch-out; the default of one
	/// keeps the scale at 1.
	/// </summary>
	public Vector2  m_ScaleRange = Vector2.one;
	/// <summary>
	/// Multiplies each step's change in finger distance before it is added to the zoom accumulator.
	/// </summary>
	[SerializeField]
	private float m_ScaleSpeed = 1.0f;
	#endregion
	
	#region define_local_members
	/// <summary>
	/// Touch ids of the two tracked fingers; int.MinValue marks an empty slot.
	/// </summary>
	private int[] m_PointerID = new int[2]{int.MinValue, int.MinValue};
	private Vector2[] m_PointerPos = new Vector2[2]{Vector2.zero, Vector2.zero};
	
	private Vector2 m_CurMoveDistance = Vector2.zero;
	/// <summary>
	/// -1 when no finger is tracked, 0 or 1 for the slot that holds the only finger, and 2 when
	/// both slots hold fingers.
	/// </summary>
	private int m_PointStat = -1;
	/// <summary>
	/// 0 waits for fingers, 1 follows one finger and 2 follows two; ProcessTouch dispatches on it.
	/// </summary>
	private int m_SubState = 0;
	
	/// <summary>
	/// Finger distance at the previous zoom step, so each step adds only the change since then.
	/// </summary>
	private float m_PointerDistance =0.0f;
	private Vector2 m_pointerDownPos = Vector2.zero;
	/// <summary>
	/// Accumulated pan offset that is sent to the targets while panning.
	/// </summary>
	private Vector2 m_pointerDownDis = Vector2.zero;
	/// <summary>
	/// Pan offset at the start of the current pan, so a new pan continues from where the last one
	/// stopped.
	/// </summary>
	private Vector2 m_oldDownPos = Vector2.zero;
	/// <summary>
	/// Time the hold timer started; 0 means no timer is running.
	/// </summary>
	private float m_pointerDownTime = 0.0f;
	
	private bool m_bTransit = false;
	private float m_CurScaleDistance =0.0f;
	private Vector3 m_centerSubPanelSize = Vector3.zero;
	#endregion
	// Use this for initialization
	void Start () 
	{
		m_bPaused = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void LateUpdate()
	{
		// The offset is reapplied every frame while panning, even on frames with no touch events.
		if(m_bTransit) TransitPanel();
	}
	
	public void ChangeRootType(int type, Camera camera)
	{
		for(int i=0; i<m_DisplayClassGroup.Length; ++i)
		{
			m_DisplayClassGroup[i].ChangeRoot(type, camera);
		}
	}
	
	public void RotateYAxi(float delta)
	{
	}
	
	public void ProcessTouch(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
	{
		int _criterion = 0;
		if(m_SubState == 0)
			_criterion = ProcessPointer_1(ref pointEvents);
		else
			_criterion = ProcessPointer_2(ref pointEvents);

		bool bHaveClick = false;
		// A click from any pointer in this frame's events counts, and it is checked after the
		// state machine has run.
		foreach(System.Collections.Generic.KeyValuePair<int, MyTouchEvent> kp in pointEvents)
		{
			if(kp.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
			{
				bHaveClick = true;
				break;
			}
		}

		// Toggling needs the global pause switch, a click and a registered callback; if any is
		// missing, m_bPaused stays unchanged.
		if(Singleton<Toolbox>.Instance.m_bEnablePauseVideo && bHaveClick && m_ClickAction!=null)
		{
			m_bPaused = !m_bPaused;
			m_ClickAction(m_bPaused);
		}
	}

	void OnEnable()
	{
		// Only the pan and zoom values are reset here. The finger-tracking state survives
		// re-enabling and is reset by Init or DisableEvent.
		m_oldDownPos = Vector2.zero;
		m_pointerDownPos = Vector2.zero;
		m_pointerDownDis = Vector2.zero;
		m_pointerDownTime = 0.0f;
		m_CurMoveDistance = Vector2.zero;
		m_CurScaleDistance =0.0f;
		m_bTransit = false;
	}

	public void Init(System.Action<bool> clickAction)
	{
		m_SubState = 0;
		m_PointStat = -1;
		// A null action keeps the callback that was registered before.
		if(clickAction!=null)
			m_ClickAction = clickAction;
	}

	public void DisableEvent()
	{
		m_SubState = 0;
	    m_PointStat = -1;
	}
	
	/// <summary>
	/// Claims up to two fingers from DOWN or MOVE events: the first goes to slot 0 and the next to
	/// the other slot. A DOWN also restarts the hold timer at its position. Returns 1 and enters
	/// state 1 or 2 if any finger is tracked, otherwise 0. Example: ids 3 and 7 both down give
	/// slots {3,7}, state 2, and the distance between them as the zoom baseline.
	/// </summary>
	int ProcessPointer_1(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
	{
		foreach(System.Collections.Generic.KeyValuePair<int, MyTouchEvent> kp in pointEvents)
		{
			if(kp.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN ||
			   kp.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
			{
				if(kp.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
				{
					m_pointerDownTime = Time.time;
					m_pointerDownPos = kp.Value.Position;
				}
				
				if(m_PointStat == -1)
				{
					m_PointerID[0] = kp.Key;
					m_PointerPos[0] = kp.Value.Position;
					m_PointStat = 0;
				}
				else if(m_PointStat == 0 || m_PointStat == 1)
				{
					m_PointerID[1-m_PointStat] = kp.Key;
					m_PointerPos[1-m_PointStat] = kp.Value.Position;
					m_PointStat = 2;
				}
			}
		}
		
		if(m_PointStat == 2)
		{
			m_SubState = 2;
			m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
			return 1; // means upper level cannot change state
		}
		
		if(m_PointStat >= 0)
		{
			m_SubState = 1;
			m_PointerDistance = 0.0f;
			return 1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Handles one finger and needs the tracked id to be present in pointEvents. A DOWN from
	/// another id switches to two-finger mode and stops the hold timer. Otherwise, on a move within
	/// m_transitTime, a move beyond m_transitMoveDis cancels the timer; once the time has passed,
	/// the pan starts, anchored at the current position. Example: old offset (10,0), anchor
	/// (100,100) and finger at (130,90) give an offset of (40,-10).
	/// </summary>
	int ProcessPointer_2_Sub1(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
	{
		//First Add Second Touch
		Vector2 keeppos = pointEvents[m_PointerID[m_PointStat]].Position;
		foreach(System.Collections.Generic.KeyValuePair<int, MyTouchEvent> kp in pointEvents)
		{
			if(kp.Key!=m_PointerID[m_PointStat] && kp.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
			{
				m_PointerID[1-m_PointStat] = kp.Key;
				m_PointerPos[1-m_PointStat] = kp.Value.Position;
				m_PointerPos[m_PointStat] = keeppos;
				
				m_PointStat = 2;
				m_SubState = 2;
				m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
				m_pointerDownTime = 0.0f;
				return 1; // handled
			}
		}
		
		
		if(pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
		{
			// The elapsed-time check runs only on a move, so a pan starts at the first move after
			// the hold time.
			if(m_pointerDownTime>0.0f)
			{
				if(Time.time - m_pointerDownTime < m_transitTime)
				{
					float deltax = pointEvents[m_PointerID[m_PointStat]].Position.x - m_pointerDownPos.x;
					float deltay = pointEvents[m_PointerID[m_PointStat]].Position.y - m_pointerDownPos.y;
					if(Mathf.Abs(deltax) > m_transitMoveDis || Mathf.Abs(deltay) > m_transitMoveDis)
					{
						m_pointerDownTime = 0.0f;
						m_pointerDownPos =Vector2.zero;
						// Keeps the pan offset unchanged, so the targets stay where they were.
						m_oldDownPos = m_pointerDownDis;
						m_bTransit = false;
					}
				}
				else
				{
					m_bTransit = true;
					m_pointerDownTime = 0.0f;
					m_pointerDownPos = pointEvents[m_PointerID[m_PointStat]].Position;
				}
			}
			
			if(m_bTransit)
			{
				m_pointerDownDis = m_oldDownPos + pointEvents[m_PointerID[m_PointStat]].Position - m_pointerDownPos;
			}
			
		}
		
		return 1;
	}
	
	/// <summary>
	/// Returns 2 when no finger is left and none is new, 1 when the event was handled, and 0 after
	/// a two-finger step.
	/// </summary>
	int ProcessPointer_2(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
	{
		if(m_SubState == 1)
		{
			if(!pointEvents.ContainsKey(m_PointerID[m_PointStat]))
			{
				// A finger gone from the events ends its pan as a release does.
				m_bTransit = false;
				m_oldDownPos = m_pointerDownDis;
				m_PointerID[m_PointStat] = int.MinValue;
				m_SubState = 0;
				m_PointStat = -1;
				m_PointerDistance = 0.0f;
				int _criterion = ProcessPointer_1(ref pointEvents);
				if (_criterion == 0)
					return 2; // Continue to raw touches since we don't have anything new up here
				else
					return 1; // stop propagation from lower level functions 
				
			}
			else if(pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
				pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
			{
				// A release ends the pan and stores its offset as the base for the next pan, then
				// looks for new fingers in the same frame.
				m_bTransit = false;
				m_oldDownPos = m_pointerDownDis;
				m_PointerID[m_PointStat] = int.MinValue;
				m_SubState = 0;
				m_PointStat = -1;
				m_PointerDistance = 0.0f;
				int _criterion = ProcessPointer_1(ref pointEvents);
				if (_criterion == 0)
					return 2; // Continue to raw touches since we don't have anything new up here
				else
					return 1; // stop propagation from lower level functions 
			}
			else
			{
				return ProcessPointer_2_Sub1(ref pointEvents);
			}
		}
		else if(m_SubState == 2)
		{
			// Each slot is checked on its own. A lost slot 0 leaves slot 1 as the single finger,
			// and a lost slot 1 then either leaves slot 0 or, if slot 0 went too, empties both.
			if(!pointEvents.ContainsKey(m_PointerID[0]))
			{
				m_PointerID[0] = int.MinValue;
				m_PointerDistance = 0.0f;
				m_SubState = 1;
				m_PointStat = 1;
			}
			else if(pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
				pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
			{
				m_PointerID[0] = int.MinValue;
				m_PointerDistance = 0.0f;
				m_SubState = 1;
				m_PointStat = 1;
			}
			
			if(!pointEvents.ContainsKey(m_PointerID[1]))
			{
				m_PointerID[1] = int.MinValue;
				m_PointerDistance = 0.0f;
				if (m_PointStat == 1)
				{
					m_SubState = 0;
					m_PointStat = -1;
				}
				else
				{
					m_SubState = 1;
					m_PointStat = 0;
				}
			}
			else if(pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP ||
				pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
			{
				m_PointerID[1] = int.MinValue;
				m_PointerDistance = 0.0f;
				if (m_PointStat == 1)
				{
					m_SubState = 0;
					m_PointStat = -1;
				}
				else
				{
					m_SubState = 1;
					m_PointStat = 0;
				}
			}

			if(m_SubState == 0)
			{
				int _criterion = ProcessPointer_1(ref pointEvents);
				if (_criterion == 0)
					return 2; // Continue to raw touches since we don't have anything new up here
				else
					return 1; // stop propagation from lower level functions 
			}
			else if(m_SubState == 1)
			{
				m_bTransit = false;
				m_oldDownPos = m_pointerDownDis;
				// The finger that is left restarts the hold timer from where it is, so it must be held
				// again before it pans; this stops it from jumping straight into a pan.
				m_pointerDownTime = Time.time;
				m_pointerDownPos = pointEvents[m_PointerID[m_PointStat]].Position;
				return ProcessPointer_2_Sub1(ref pointEvents);
			}
			else
			{
				// Zooms only when at least one of the two fingers moved this frame.
				if(pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE ||
					pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE ){
					Vector2 tpos0 = pointEvents[m_PointerID[0]].Position;
					Vector2 tpos1 = pointEvents[m_PointerID[1]].Position;					
					ZoomVideoRoot(tpos0,tpos1);
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Adds the scaled change in finger distance to m_CurScaleDistance, clamps it to plus or minus
	/// the screen width and maps it to a scale. Example with a 1000-pixel screen: an accumulated
	/// -500 gives -0.5, and an m_ScaleRange.x of 0.5 gives 1 + (0.5 - 1) * 0.5 = 0.75. An
	/// accumulated +250 with an m_ScaleRange.y of 2 gives 1.25.
	/// </summary>
	void ZoomVideoRoot(Vector2 pos0, Vector2 pos1)
	{
		float distance = Vector2.Distance(pos0, pos1);
		float curscale = distance - m_PointerDistance;
		m_CurScaleDistance += curscale * m_ScaleSpeed;
		m_CurScaleDistance = Mathf.Clamp(m_CurScaleDistance,-Screen.width,Screen.width);
		float normalizedscale = m_CurScaleDistance/Screen.width ; // Value will be from -1 -1
		float realscale = 1.0f ;
		if(normalizedscale<0.0f)
		{
			realscale = 1.0f + (m_ScaleRange.x - 1.0f)* -normalizedscale;
		}
		else
		{
			realscale = 1.0f + (m_ScaleRange.y - 1.0f)* normalizedscale;
		}
		 
		// Storing the new positions and distance makes the next call measure only the further
		// change.
		m_PointerPos[0] = pos0;
		m_PointerPos[1] = pos1;
		m_PointerDistance = distance;
		
		for(int i=0; i<m_DisplayClassGroup.Length; ++i)
		{
			m_DisplayClassGroup[i].UpdateTransform(Vector3.zero, realscale);
		}
		
		
	}


	void TransitPanel()
	{
		// The 2D pan offset becomes a vector with z set to 0, and it is sent with 0 as the scale
		// argument.
		Vector3 delta = new Vector3(m_pointerDownDis.x, m_pointerDownDis.y, 0.0f);
		
		for(int i=0; i<m_DisplayClassGroup.Length; ++i)
		{
			m_DisplayClassGroup[i].UpdateTransform(delta, 0.0f);
		}
	}
}
