/*
 * Runs the slide-out side panels and the hide button as a small state machine driven by Toolbox's
 * ARUICommand, which Update reads and clears every frame before advancing timers. HandleOutCommand
 * changes m_state and the reference count from the command. HandleUIState then counts down while
 * the panels are out and unheld. The FadeOut and FadeIn coroutines move the three transforms and
 * set the next state when they finish. Commands that arrive while a fade runs match no guard and
 * are dropped.
 */
using UnityEngine;
using System.Collections;

public class ARUIManager : MonoBehaviour
{
    /// <summary>
    /// Seconds the panels stay out with no pop-in holders before they slide away; every countdown
    /// is refilled to this value.
    /// </summary>
    public float m_countDownTime = 5;
    public float m_animIntervel = 0.5f;
    public float m_hideAnimIntervel = 0.5f;
    /// <summary>
    /// Sampled with a 0..1 time fraction; FadeOut uses it directly for the panels and inverted for
    /// the hide button, and FadeIn does the reverse.
    /// </summary>
    public AnimationCurve m_animClip;
    public Transform m_leftTrans;
    public Transform m_rightTrans;
    public Transform m_hideTrans;
    public Vector2 m_ltStartPos;
    public Vector2 m_ltEndPos;
    public Vector2 m_rtStartPos;
    public Vector2 m_rtEndPos;
    public Vector2 m_htStartPos;
    public Vector2 m_htEndPos;

    /// <summary>
    /// Fraction of the panel slide that must pass before the hide button starts moving: 1 runs them
    /// one after the other, 0 starts both together. With m_animIntervel 0.5, m_hideAnimIntervel 0.5
    /// and 0.5 here, the button starts at 0.25 s and FadeOut lasts 0.75 s.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_crossFadeOutRatio = 1.0f;
    /// <summary>
    /// Same for FadeIn, as the fraction of the hide button's slide that passes before the panels
    /// start returning.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_crossFadeInRatio = 1.0f;
    private float m_countDownCurTime;
    private int m_state;
    /// <summary>
    /// Pop-in commands not yet matched by a pop-out; while it is above zero HandleUIState does
    /// nothing, so neither the countdown nor a requested show advances.
    /// </summary>
    private int m_refrenceCount;
    // Use this for initialization
    void Start()
    {
        // Begins in the in state with the panels at their start positions and the hide button at
        // its end position, the same layout FadeIn ends with; no countdown runs until a pop-out
        // command sets state 0.
        m_state = 1;
        m_refrenceCount = 0;
        m_countDownCurTime = m_countDownTime;
        m_leftTrans.localPosition = new Vector3(m_ltStartPos.x, m_ltStartPos.y, m_leftTrans.localPosition.z);
        m_rightTrans.localPosition = new Vector3(m_rtStartPos.x, m_rtStartPos.y, m_rightTrans.localPosition.z);
        m_hideTrans.localPosition = new Vector3(m_htEndPos.x, m_htEndPos.y, m_hideTrans.localPosition.z);
    }

    // Update is called once per frame
    void Update()
    {
        // Commands go first so that a command read this frame already affects this frame's
        // countdown check.
        HandleOutCommand();
        HandleUIState();
    }

    private void OnHideButtonClick()
    {
    }

    private void HideARUI()
    {
        // State 2 makes every command except reset miss its guard until FadeOut sets state 3;
        // refilling the countdown gives the next showing a full wait.
        m_state = 2;
        m_countDownCurTime = m_countDownTime;
        StartCoroutine(FadeOut());

    }

    private void ShowARUI()
    {
        // State 5 shields FadeIn the same way; FadeIn ends in state 0, so the panels hide again
        // after m_countDownTime unless a pop-in arrives.
        m_state = 5;
        m_countDownCurTime = m_countDownTime;
        StartCoroutine(FadeIn());

    }

    //receive command and handle the ui state-handle out Command
    // 0:out state 1:in state 2: fade out animation state 3:hide state 4:show state 5: fade in animation state
    private void HandleOutCommand()
    {
        switch (Singleton<Toolbox>.Instance.ARUICommand)
        {
            // -3 and -2 return before the reset at the bottom, so the command stays set and is
            // seen again on every frame until something else writes it.
            case -3: //reset state
                {
                    m_state = 1;
                    m_refrenceCount = 0;
                    return;
                }
            case -2:
                {
                    return;
                }
            case 0: //pop out
                {
                    // Acts only in states 0 and 1: it releases one holder, floored at zero, and
                    // lets the countdown run. E.g. two pop-ins and then one pop-out leave the
                    // count at 1, so the countdown stays frozen.
                    if (m_state <= 1)
                    {
                        if (m_refrenceCount >= 1)
                        {
                            m_refrenceCount--;
                        }
                        m_state = 0;
                    }
                    break;
                }
            case 1: //pop in
                {
                    // Each pop-in adds a holder and refills the countdown, so the panels stay out
                    // while any holder remains.
                    if (m_state <= 1)
                    {
                        m_state = 1;
                        m_countDownCurTime = m_countDownTime;
                        m_refrenceCount++;
                    }
                    break;
                }
            case 2: //restart count down
                {
                    if (m_state == 0)
                    {
                        m_countDownCurTime = m_countDownTime;
                    }
                    break;
                }
            case 3: //show ar ui
                {
                    // Only a hidden UI can be shown; HandleUIState picks up state 4 in the same
                    // frame unless holders remain.
                    if (m_state == 3)
                    {
                        m_state = 4;
                    }
                    break;
                }
            default:
                break;
        }
        // Marks the command as consumed so it is acted on once.
        Singleton<Toolbox>.Instance.ARUICommand = -1;
    }

    private void HandleUIState()
    {
        // While holders exist the timers freeze, and a show pending in state 4 waits.
        if (m_refrenceCount > 0) return;
        if (m_state == 0)
        {
            m_countDownCurTime -= Time.deltaTime;
            if (m_countDownCurTime <= 0)
            {
                HideARUI();
            }
        }

        if (m_state == 4)
        {
            ShowARUI();
        }
    }

    IEnumerator FadeOut()
    {
        // Elapsed time is measured from Time.time at the start, so the motion depends on seconds,
        // not frame count; the loop lasts m_animIntervel*m_crossFadeOutRatio + m_hideAnimIntervel.
        float startTime = Time.time;
        float curveValue = 0;
        float ratio = 0;
        float timeDif = 0;

        // The panels refuse input for the whole slide; only the hide button becomes interactable
        // at the end.
        m_leftTrans.GetComponent<CanvasGroup>().interactable = false;
        m_rightTrans.GetComponent<CanvasGroup>().interactable = false;
        while (Time.time - startTime < (m_animIntervel * m_crossFadeOutRatio + m_hideAnimIntervel))
        {
            timeDif = Time.time - startTime;
            if (timeDif < m_animIntervel)
            {
                ratio = timeDif / m_animIntervel;
                curveValue = m_animClip.Evaluate(ratio);
                // Position is the start position plus the curve value times the start-to-end
                // offset, and z is kept.
                float x = m_ltStartPos.x + (m_ltEndPos.x - m_ltStartPos.x) * curveValue;
                float y = m_ltStartPos.y + (m_ltEndPos.y - m_ltStartPos.y) * curveValue;
                float z = m_leftTrans.localPosition.z;
                m_leftTrans.localPosition = new Vector3(x, y, z);

                x = m_rtStartPos.x + (m_rtEndPos.x - m_rtStartPos.x) * curveValue;
                y = m_rtStartPos.y + (m_rtEndPos.y - m_rtStartPos.y) * curveValue;
                z = m_rightTrans.localPosition.z;
                m_rightTrans.localPosition = new Vector3(x, y, z);
            }

            // Starts at the cross-fade point and may overlap the panel slide; the ratio stays
            // below 1 because the loop ends first.
            if (timeDif >= (m_animIntervel * m_crossFadeOutRatio))
            {
                ratio = (timeDif - m_animIntervel * m_crossFadeOutRatio) / m_hideAnimIntervel;
                // Inverted curve: the button moves from its end position toward its start
                // position.
                curveValue = 1.0f - m_animClip.Evaluate(ratio);
                float x = m_htStartPos.x + (m_htEndPos.x - m_htStartPos.x) * curveValue;
                float y = m_htStartPos.y + (m_htEndPos.y - m_htStartPos.y) * curveValue;
                float z = m_hideTrans.localPosition.z;
                m_hideTrans.localPosition = new Vector3(x, y, z);
            }
            yield return null;
        }

        // Snaps to the exact final values, because the last sampled frame generally falls short of
        // ratio 1.
        m_leftTrans.localPosition = new Vector3(m_ltEndPos.x, m_ltEndPos.y, m_leftTrans.localPosition.z);
        m_rightTrans.localPosition = new Vector3(m_rtEndPos.x, m_rtEndPos.y, m_rightTrans.localPosition.z);
        m_hideTrans.localPosition = new Vector3(m_htStartPos.x, m_htStartPos.y, m_hideTrans.localPosition.z);
        m_hideTrans.GetComponent<CanvasGroup>().interactable = true;
        // State 3 is the only state in which command 3 can start FadeIn.
        m_state = 3;
        yield break;
    }

    IEnumerator FadeIn()
    {
        float startTime = Time.time;
        float curveValue = 0;
        float ratio = 0;
        float timeDif = 0;

        m_hideTrans.GetComponent<CanvasGroup>().interactable = false;
        // Mirror of FadeOut: the hide button slides over m_hideAnimIntervel, and the panels start
        // after m_hideAnimIntervel*m_crossFadeInRatio and take m_animIntervel.
        while (Time.time - startTime < (m_animIntervel + m_hideAnimIntervel * m_crossFadeInRatio))
        {

            timeDif = Time.time - startTime;
            if (timeDif < m_hideAnimIntervel)
            {
                ratio = timeDif / m_hideAnimIntervel;
                curveValue = m_animClip.Evaluate(ratio);
                float x = m_htStartPos.x + (m_htEndPos.x - m_htStartPos.x) * curveValue;
                float y = m_htStartPos.y + (m_htEndPos.y - m_htStartPos.y) * curveValue;
                float z = m_hideTrans.localPosition.z;
                m_hideTrans.localPosition = new Vector3(x, y, z);
            }


            if (timeDif >= m_hideAnimIntervel * m_crossFadeInRatio)
            {
                ratio = (timeDif - m_hideAnimIntervel * m_crossFadeInRatio) / m_animIntervel;
                curveValue = 1 - m_animClip.Evaluate(ratio);
                float x = m_ltStartPos.x + (m_ltEndPos.x - m_ltStartPos.x) * curveValue;
                float y = m_ltStartPos.y + (m_ltEndPos.y - m_ltStartPos.y) * curveValue;
                float z = m_leftTrans.localPosition.z;
                m_leftTrans.localPosition = new Vector3(x, y, z);

                x = m_rtStartPos.x + (m_rtEndPos.x - m_rtStartPos.x) * curveValue;
                y = m_rtStartPos.y + (m_rtEndPos.y - m_rtStartPos.y) * curveValue;
                z = m_rightTrans.localPosition.z;
                m_rightTrans.localPosition = new Vector3(x, y, z);
            }

            yield return null;
        }

        m_state = 0;
        m_leftTrans.localPosition = new Vector3(m_ltStartPos.x, m_ltStartPos.y, m_leftTrans.localPosition.z);
        m_rightTrans.localPosition = new Vector3(m_rtStartPos.x, m_rtStartPos.y, m_rightTrans.localPosition.z);
        m_hideTrans.localPosition = new Vector3(m_htEndPos.x, m_htEndPos.y, m_hideTrans.localPosition.z);
        // The panels take input again only after their positions are snapped; the hide button
        // stays non-interactable until the next FadeOut.
        m_leftTrans.GetComponent<CanvasGroup>().interactable = true;
        m_rightTrans.GetComponent<CanvasGroup>().interactable = true;
        yield break;
    }
}
