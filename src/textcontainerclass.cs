/*
 * Keeps this box as tall as its Text child plus a margin, recalculated every frame. SetText shows
 * the grandparent Image background only when the text is not empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEditor;
using ResourceManager;

public class TextContainerClass : MonoBehaviour {
    public Text             m_Text;

    /// <summary>
    /// Extra height above the text's height; for example, text 40 tall gives a box 50 tall.
    /// </summary>
    public float            m_LargerToContentSizeY = 10;

    private RectTransform   m_RectTrans;

    void Awake()
    {
        m_RectTrans = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start () {
        m_RectTrans.localPosition = new Vector3(0, 0, 0);
        SetText(string.Empty);
    }

    // Update is called once per frame
    void Update () {
        m_RectTrans.sizeDelta = new Vector2(m_RectTrans.sizeDelta.x, m_Text.rectTransform.sizeDelta.y + m_LargerToContentSizeY);
    }

    public void     SetText(string text)
    {
        var     bk = GetComponent<RectTransform>().parent.parent.GetComponent<Image>();
        var     bkc = bk.color;
        if (string.IsNullOrEmpty(text))
        {
            bkc.a = 0;
            bk.color = bkc;
        }
        else
        {
            // Color channels run from 0 to 1, so this sets about 0.39 opacity.
            bkc.a = 100.0f/255;
            bk.color = bkc;
        }
        if (m_RectTrans != null)
        {
            m_RectTrans.localPosition = new Vector3(0, 0, 0);
        }
        m_Text.text = text;
    }
    public string     GetText()
    {
        return m_Text.text;
    }
}
