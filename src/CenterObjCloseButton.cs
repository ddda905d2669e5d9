using UnityEngine;
using UnityEngine.UI;

public class CenterObjCloseButton : MonoBehaviour
{
    Vector3 m_DisplayPos;

    Vector3 m_HidePos = new Vector3(3000.0f, 3000.0f, 0.0f);

    Button m_Button;

    private void Awake()
    {
        m_Button = GetComponent<Button>();
        // The anchored position at Awake is the shown position, so the button must be placed where
        // it should appear before Awake runs.
        m_DisplayPos = GetComponent<RectTransform>().anchoredPosition3D;
        Debug.Log(m_DisplayPos);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 設定按鈕顯隱
    /// </summary>
    /// <param name="bVis">true為顯示按鈕，反之為隱藏按鈕</param>
    public void SetButtonVis(bool bVis)
    {
        if (bVis)
        {
            GetComponent<RectTransform>().anchoredPosition3D = m_DisplayPos;
        }
        else
        {
            // Hiding moves the button far off-canvas instead of deactivating it, so it keeps its
            // listeners and component state.
            GetComponent<RectTransform>().anchoredPosition3D = m_HidePos;

        }
    }


    /// <summary>
    /// 設定按鈕按下時所要執行的功能
    /// </summary>
    /// <param name="action">按下按鈕時要執行的方法</param>
    public void SetOnClick(UnityEngine.Events.UnityAction action)
    {
        // The new action replaces the one set before.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(action);
    }
}
