/*
 * Turns the horizontal drag of one tracked pointer into a Y-rotation amount per call. The amount
 * is scaled by the input rect's width and by a speed set through SetRotateSpeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ARObjTouchProcessor : MonoBehaviour 
{
	private Vector2 m_PointPos = new Vector2(0, 0);
	private int m_PointID = -1;
	private Rect m_TouchRect = new Rect();
	private float m_RotateYRatio = 180f;

	public Vector2 m_RotateYRange = new Vector2(100f, 500f);

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetRotateSpeed(float ratio)
	{
		// Clamps ratio to 0..1 and blends the two range ends. With the default range, 0.5 gives
		// 300.
		ratio = (ratio < 0)? 0 : ((ratio > 1)? 1 : ratio); 
		m_RotateYRatio = m_RotateYRange.x * (1f - ratio) + m_RotateYRange.y * ratio;
	}

	public void Reset()
	{
		m_PointID = -1;
	}

	/// <summary>
	/// Follows one pointer ID until it clicks, lifts or disappears, then adopts the first down or
	/// move pointer found. Only a move of the tracked pointer returns a nonzero amount.
	/// </summary>
	public float ProcessYRotate(ref Dictionary<int, MyTouchEvent> pointEvents)
	{
		if (m_PointID >= 0)
		{
			if (pointEvents.ContainsKey(m_PointID))
			{
				MyTouchEvent t = pointEvents[m_PointID];
				if ( (t.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
					 || (t.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP) )
				{
					m_PointID = -1;
				}
				else if (t.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
				{
					return CalcuPan(t.Position);
				}
				else
				{
					m_PointPos = t.Position;
				}
			}
			else
			{
				 m_PointID = -1;
			}
		}

		if (m_PointID < 0)
		{
			foreach(KeyValuePair<int, MyTouchEvent> t in pointEvents)
			{
				if ( (t.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
					|| (t.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE) )
				{
					m_PointID = t.Key;
					m_PointPos = t.Value.Position;
					break;
				}
			}
		}

		return 0;
	}

	public void SetInputRect(Rect rect)
	{
		m_TouchRect.x = rect.x;
		m_TouchRect.y = rect.y;
		m_TouchRect.width = rect.width;
		m_TouchRect.height = rect.height;
	}

	float CalcuPan(Vector2 newpos)
	{
		// Old minus new, so a 50 px drag to the right in a 500 px wide rect at ratio 180 returns
		// -18.
		Vector2 v = m_PointPos - newpos;
		v.x /= m_TouchRect.width;
		m_PointPos = newpos;
		return (m_RotateYRatio * v.x);
	}
}
