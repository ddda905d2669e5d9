/*
 * A toggle on a child of the locale panel. Switching it on for a locale other than the current one
 * asks the parent LocalePanelScript to change to m_LocaleIndex; switching it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocaleToggleScript : MonoBehaviour 
{
    public int m_LocaleIndex;

    private Toggle m_Toggle;

    private LocalePanelScript m_ParentScript;


    void Awake()
    {
        m_ParentScript = transform.parent.gameObject.GetComponent<LocalePanelScript>();
        m_Toggle = GetComponent<Toggle>();
        m_Toggle.onValueChanged.AddListener(onValueChange);
    }

    void Start() 
    {

    }

    void Update()
    {
    }

    void onValueChange(bool bValue)
    {
        if (bValue && Toolbox.Instance.GetLocale() != m_LocaleIndex)
        {
            m_ParentScript.ChangeLocale(m_LocaleIndex);
        }

    }


}
