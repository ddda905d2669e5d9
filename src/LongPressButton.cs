/*
 * Separates taps from holds. Pressing records the time, Update raises onLongPress once when a
 * press lasts longer than m_PressIntervel, and release raises onClick only if no long press fired.
 * Leaving the button cancels the press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    //是否按下
    private bool m_IsButtonDown;
    //是否长按
    private bool m_IsLongPress;
    // 当按下时的时间
    private float m_ButtonDownTime;
    //长按的时间
    public float m_PressIntervel = 0.5f;

    //长按事件
    public UnityEvent onLongPress = new UnityEvent();
    //单击事件
    public UnityEvent onClick = new UnityEvent();

    void Start()
    {
        m_IsButtonDown = false;
        m_IsLongPress = false;
    }

    void Update()
    {
        CheckLongPress();
    }


	public void OnPointerDown (PointerEventData eventData) {
        m_IsButtonDown = true;
        m_ButtonDownTime = Time.time;
	}


	public void OnPointerUp (PointerEventData eventData) {

        // With the default 0.5 s, releasing at 0.3 s gives a click, while releasing at 0.6 s gives
        // only the long press.
        if (m_IsButtonDown && !m_IsLongPress)
        {
            //短按
            onClick.Invoke();
        }

        m_IsButtonDown = false;
        m_IsLongPress = false;
        m_ButtonDownTime = Time.time;
	}


	public void OnPointerExit (PointerEventData eventData) {
        // Exit drops the press, so no long press follows and a later release produces no click.
        m_IsButtonDown = false;
        m_IsLongPress = false;
        m_ButtonDownTime = Time.time;

	}


   void CheckLongPress()
    {
        //满足长按条件，触发长按事件
        if (m_IsButtonDown && !m_IsLongPress && (Time.time - m_ButtonDownTime) > m_PressIntervel)
        {
            m_IsLongPress = true;
            onLongPress.Invoke();
        }
    }
}
