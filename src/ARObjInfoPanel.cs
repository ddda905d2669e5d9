/*
 * Builds, for each locale, an ordered list of page textures from three parallel inspector arrays,
 * and uses it to drive a two-page roll effect. InitPages must run first, because it caches the
 * shader property IDs and fills the locale-to-pages mapping that every other method reads.
 * GetRollPos resolves a locale, falling back to a default, and clamps a fractional page position.
 * GetRollPage then splits that position into two adjacent page textures plus a blend fraction and
 * blits them through a material into a RenderTexture. GetRollTitle replaces the title sprite on an
 * Image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class ARObjInfoPanel : MonoBehaviour {

    [HideInInspector]
    public int m_ID = 0;
    /// <summary>
    /// m_Pages, m_PageIndex and m_LocaleIndex are parallel arrays: entry i is a texture, its order
    /// within its locale, and its locale key.
    /// </summary>
    public Texture2D[] m_Pages;
    public int[] m_PageIndex;  
    public int[] m_LocaleIndex;
    /// <summary>
    /// Indexed directly by locale key in GetRollPage, not by position in m_Pages.
    /// </summary>
    public Texture2D[] m_Titles;

    /// <summary>
    /// Maps each locale key to that locale's pages, sorted by page index; each entry keeps its
    /// position in m_Pages as the global index.
    /// </summary>
    private Dictionary<int,List<PageIndexStruct>> m_PageMapping = new Dictionary<int,List<PageIndexStruct>>();
    /// <summary>
    /// Page count per locale, stored as a float and used as the clamp bound in GetRollPos.
    /// </summary>
    private Dictionary<int, float> m_LocalePageNumf = new Dictionary<int, float>();
    
    private int m_PageTex1ID = 0;
    private int m_PageTex2ID = 0;
    private int m_PagePropertiesID = 0;
   
    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitPages(int id)
    {
        m_ID = id;
        m_PageTex1ID = Shader.PropertyToID("_PageTex1");
        m_PageTex2ID = Shader.PropertyToID("_PageTex2");
        m_PagePropertiesID = Shader.PropertyToID("_PageProperties");

        m_PageMapping.Clear();
        m_LocalePageNumf.Clear();
        // On a length mismatch both mappings stay empty, so every locale is then treated as having
        // no content.
        if (m_Pages.Length != m_PageIndex.Length || m_PageIndex.Length != m_LocaleIndex.Length)
        {
            return;
        }

        int loc = 0;
        for (int i = 0; i < m_Pages.Length; ++i)
        {
            loc = m_LocaleIndex[i];
            if (!m_PageMapping.ContainsKey(loc))
            {
                m_PageMapping.Add(loc, new List<PageIndexStruct>());
            }
            m_PageMapping[loc].Add(new PageIndexStruct(i,m_PageIndex[i]));
        }

        // Example: locale 1 with page indexes 3, 1 and 2 at global positions 0, 4 and 5 sorts to
        // globals 4, 5, 0 and stores a count of 3.0.
        foreach(KeyValuePair<int,List<PageIndexStruct>> localePages in m_PageMapping)
        {
            localePages.Value.Sort(
               (a, b) =>
               {
                   return a.m_PageIndex - b.m_PageIndex;
               }
                );
             m_LocalePageNumf.Add(localePages.Key, System.Convert.ToSingle(localePages.Value.Count));
        }
    }

    private class PageIndexStruct
    {
        public int m_GlobalIndex = 0;
        public int m_PageIndex = 0;
        public PageIndexStruct(int index,int pageIndex)
        {
            m_GlobalIndex = index;
            m_PageIndex = pageIndex;
        }
    }

    /// <summary>
    /// Returns the locale actually used, or -1 with pagevalue reset to 0 when neither the locale
    /// nor the default has pages. The fallback call passes -1 as its default, so it falls back only
    /// one level.
    /// </summary>
    public int GetRollPos(int locale,ref float pagevalue, int defaultlocale)
    {
        
        if (!m_PageMapping.ContainsKey(locale))
        {
            if (!m_PageMapping.ContainsKey(defaultlocale))
            {
                pagevalue = 0.0f;
                return -1;
            }
            else
            {
                return GetRollPos(defaultlocale,ref pagevalue,-1);
            }
        }
        // Clamps to the range 0 to count-1; with 3 pages, 2.7 becomes 2.0 and -0.5 becomes 0.0.
        pagevalue = pagevalue < 0 ? 0.0f : (pagevalue > m_LocalePageNumf[locale] - 1.0f ? m_LocalePageNumf[locale] - 1.0f : pagevalue);
        return locale;
        
    }

    /// <summary>
    /// Expects pagevalue to be already clamped by GetRollPos; a value past the last page would
    /// index outside the locale's list.
    /// </summary>
    public void GetRollPage(int locale, float pagevalue, ref RenderTexture RT,ref Material mat,Texture2D blanktex,ref Vector4 pageproperties,ref Texture2D titleTex)
    {
        if (!m_PageMapping.ContainsKey(locale))
        {
            mat.SetTexture(m_PageTex1ID,blanktex);
            mat.SetTexture(m_PageTex2ID,blanktex);
            titleTex = blanktex;
            pageproperties.z = 0.0f;
        }
        else
        {
            // Example: pagevalue 1.25 with 3 pages gives page1 = 1, page2 = 2 and z = 0.25. A
            // value of 2.0 gives page1 and page2 both equal to 2 and z = 0, because page2 is
            // capped at the last page.
            int page1 = Mathf.FloorToInt(pagevalue);
            pageproperties.z = pagevalue - Mathf.Floor(pagevalue);
            int pagenum = m_PageMapping[locale].Count;
            int page2 = page1 + 1;
            page2 = page2 > pagenum - 1 ? pagenum - 1 : page2;
            mat.SetTexture(m_PageTex1ID, m_Pages[m_PageMapping[locale][page1].m_GlobalIndex]);
            mat.SetTexture(m_PageTex2ID, m_Pages[m_PageMapping[locale][page2].m_GlobalIndex]);
            titleTex = m_Titles[locale];
        }
        mat.SetVector(m_PagePropertiesID, pageproperties);
        // blanktex is only the Blit source; the material's shader builds the output from the two
        // page textures and the properties vector.
        Graphics.Blit(blanktex, RT, mat);
    }

    public void GetRollTitle(int locale,Texture2D blacktex,Texture2D titleTex,ref Image titleImg)
    {
        // A new Sprite is created on every call, so the one it replaces is destroyed.
        Destroy(titleImg.GetComponent<Image>().sprite);
        // A locale with no pages shows blacktex; either sprite covers the full texture and has a
        // centred pivot.
        if (!m_PageMapping.ContainsKey(locale))
        {
            titleImg.GetComponent<Image>().sprite = Sprite.Create(blacktex, new Rect(0, 0, blacktex.width, blacktex.height), new Vector2(0.5f, 0.5f));

        }
        else
        {
            titleImg.GetComponent<Image>().sprite = Sprite.Create(titleTex, new Rect(0, 0, titleTex.width, titleTex.height), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// True only for locales that received at least one page in the last InitPages call.
    /// </summary>
    public bool HasLocaleContent(int locale)
    {
        if (!m_PageMapping.ContainsKey(locale))
        {
            return false;
        }
        return true;
    }
}
