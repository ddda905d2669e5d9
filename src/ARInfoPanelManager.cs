/*
 * Drives a swipe-scrolled information panel in an AR UI. It draws the current ARObjInfoPanel's
 * page into a render texture through a combining material, slides or fades the background in and
 * out in coroutines, and blocks or uses touches inside the panel's screen rectangle. SetSource,
 * ChangeLocale and the refresh methods all ask the current panel for a roll position, then a page,
 * then a title, sharing m_RT, m_CombineMat, m_Properties and m_InfoTitleTex. Open and close state
 * lives in m_bShow and m_bInTransit. An instant request made during a fade cancels the fade and is
 * queued in m_AfterAction, which runs when the fade ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARInfoPanelManager : MutexPanelBase 
{
	/// <summary>
	/// Offset from the background to the move button; it is added to every position given to the
	/// button.
	/// </summary>
	public Vector2 m_DisOfBtnAndPanel = new Vector2(0f, 0f);
	public int m_MutexGroup;

	/// <summary>
	/// Id of the touch being tracked for page dragging; -1 means none is tracked.
	/// </summary>
	private int m_PointID = -1;
	/// <summary>
	/// Screen rectangle of the background, computed once in Start by GetTouchRect; used both to
	/// pick up drags and to block touches.
	/// </summary>
	private Rect m_TouchRect = new Rect();
	
	public Texture2D m_FrameTex;
	public Texture2D m_InnerMask;
	public Texture2D m_BlankTex;				// 空白页
	/// <summary>
	/// Sent to the material as _PageProperties; CreateBlankPage zeroes z, and GetRollPage receives
	/// it by ref.
	/// </summary>
	public Vector4 m_Properties;
	public Material m_CombineMat;
	/// <summary>
	/// Fallback locale passed to GetRollPos.
	/// </summary>
	public int m_DefaultLocale;
	
	// invisible attribute
	public bool m_AutoClose;
	
	// panel animation
	public GameObject m_InfoBg;
	public UnityEngine.UI.Image m_InfoTitleImg;
	public UnityEngine.UI.Button m_MoveBtn;
	/// <summary>
	/// Length of the moving phase; m_FadeTimeFirst is the length of the other phase, which comes
	/// first on fade-in and last on fade-out.
	/// </summary>
	public float m_FadeTime;
	public float m_FadeTimeFirst;
	public AnimationCurve m_FadeCurveFirst;
	public AnimationCurve m_MovingCurve;
	/// <summary>
	/// 0 slides the background from hide to middle to show; any other value fades alpha in at the
	/// middle position, then slides from there to the show position.
	/// </summary>
	public int m_AnimType;
	public Vector2 m_MiddlePos;
	public Vector2 m_ShowPos;
	/// <summary>
	/// Set in Awake: for type 0 it is the background's starting position, otherwise it is the
	/// middle position.
	/// </summary>
	private Vector2 m_HidePos;
	
	// 横向翻页控件
	private Texture2D m_InfoTitleTex;
	/// <summary>
	/// Render target for the page, sized from the raw image's rect; it is created in Start and
	/// destroyed in OnDestroy.
	/// </summary>
	private RenderTexture m_RT;
	private Rect m_RTRect;
	public UnityEngine.UI.RawImage m_ImgPanel;
	
	// 动画
	private float m_StartTime;
	private bool m_bShow = false;
	/// <summary>
	/// True while a fade coroutine runs; m_bShow already holds the target state during that time.
	/// </summary>
	private bool m_bInTransit = false;
	
	// 横向翻页
	private int m_CurrentLocale;
	
	// 异步开闭的善后事宜
	private System.Action m_AfterAction;
	/// <summary>
	/// Set by the instant open and close calls so that a running fade's loop exits early; the _Core
	/// methods clear it.
	/// </summary>
	private bool m_bCancelCoroutine = false;
	
	// 当前面板数据
	private ARObjInfoPanel m_CurrentPanel;
	/// <summary>
	/// Accumulated vertical drag in page-height units, passed to GetRollPos and GetRollPage; reset
	/// to 0 on a new source, a locale change or a fade-out.
	/// </summary>
	private float m_PageOffset;
	
	// 滑动响应
	private Vector2 m_PointPos;
	
	void Awake()
	{
		// For the slide type, the background's starting position becomes the hide position. For
		// the fade type, the background is made transparent and moved to the middle, which then
		// also serves as the hide position.
		if(m_AnimType == 0)
		{
			Vector3 hidePos = m_InfoBg.GetComponent<RectTransform>().localPosition;
			m_HidePos = new Vector2(hidePos.x, hidePos.y);
		}
		else
		{
			m_InfoBg.GetComponent<CanvasGroup>().alpha = 0f;
			Vector3 showPos = m_InfoBg.GetComponent<RectTransform>().localPosition;
			showPos.x = m_MiddlePos.x;
			showPos.y = m_MiddlePos.y;
			m_InfoBg.GetComponent<RectTransform>().localPosition = showPos;
			m_HidePos = new Vector2(showPos.x, showPos.y);
		}
	}
	
	// Use this for initialization
	void Start() 
	{
		// 翻页控件
		m_CombineMat.SetTexture("_FrameTex", m_FrameTex);
		m_CombineMat.SetTexture("_InnerTex", m_InnerMask);
		
		// 获得滑动区域
		GetTouchRect();
		
		if(m_RT != null)
		{
			UnityEngine.Object.DestroyImmediate(m_RT);
			m_RT = null;
		}
		// The size comes from m_RTRect, which GetTouchRect fills, so that call must come first; a
		// 400.7 x 300.2 rect yields a 400 x 300 target.
		m_RT = new RenderTexture(Mathf.FloorToInt(m_RTRect.width), Mathf.FloorToInt(m_RTRect.height), 0, RenderTextureFormat.ARGB32);
		
		CreateBlankPage();
		CreateBlankTitle();
		
		// The raw image shows the render target, so later blits into it appear without reassigning
		// the texture.
		m_ImgPanel.texture = m_RT;
		
		// 设置隐藏位置
		ClosePanelInstant_Core();
		
		// The close call above leaves the panel hidden and inactive, and because m_bShow is still
		// false it does not touch ARUICommand; the first SetSource uses the locale read here.
		m_CurrentLocale = Singleton<Toolbox>.Instance.GetLocale();
	}
	
	// Update is called once per frame
	void Update() 
	{
	}
	
	void OnDestroy()
	{
		if(m_RT != null)
		{
			UnityEngine.Object.DestroyImmediate(m_RT);
			m_RT = null;
		}
	}
	
	/// <summary>
	/// Shows an empty page: both page slots of the combining material get the blank texture and z
	/// of the properties is zeroed before blitting into the render target.
	/// </summary>
	private void CreateBlankPage()
	{
		m_CombineMat.SetTexture("_PageTex1", m_BlankTex);
		m_CombineMat.SetTexture("_PageTex2", m_BlankTex);
		m_Properties.z = 0f;
		m_CombineMat.SetVector("_PageProperties", m_Properties);
		
		Graphics.Blit(m_BlankTex, m_RT, m_CombineMat);
	}
	
	/// <summary>
	/// Builds a new sprite from the whole blank texture, with its pivot centred.
	/// </summary>
	private void CreateBlankTitle()
	{
		m_InfoTitleImg.GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(m_BlankTex,
			new Rect(0, 0, m_BlankTex.width, m_BlankTex.height),
			new Vector2(0.5f, 0.5f)
		);
	}
	
	/// <summary>
	/// Returns -1 when no source is set.
	/// </summary>
	public int CurrentPanelID()
	{
		if(m_CurrentPanel == null)
			return -1;
		
		return m_CurrentPanel.m_ID;
	}

	public override int GetMutexGroup()
	{
		return m_MutexGroup;
	}
	
	// 立即打开面板
	private void OpenPanelInstant_Core()
	{
		// Redraws the page from the current source, or a blank page if there is none, before the
		// panel becomes visible.
		RefreshPage();
		
		// The same end state as the fade-in: the background shown at the show position, with the
		// move button beside it.
		m_InfoBg.SetActive(true);
		m_InfoBg.GetComponent<RectTransform>().localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0f);
		m_MoveBtn.GetComponent<RectTransform>().localPosition = new Vector3(m_ShowPos.x + m_DisOfBtnAndPanel.x, m_ShowPos.y + m_DisOfBtnAndPanel.y, 0f);
		m_InfoBg.GetComponent<CanvasGroup>().alpha = 1f;
		
		// Drops any tracked pointer so that an old drag does not carry over.
		ResetPoint();
		
		m_bInTransit = false;
		
		m_bShow = true;
		
		// Clears the cancel flag so that a later fade is not cut short at once.
		m_bCancelCoroutine = false;
	}
	
	/// <summary>
	/// During a fade, the fade is told to stop and this open is queued to run when the fade ends;
	/// otherwise the panel opens at once unless it is already shown.
	/// </summary>
	public override void OpenPanelInstant()
	{
		if(m_bInTransit)
		{
			m_bCancelCoroutine = true;
			m_AfterAction = this.OpenPanelInstant_Core;
		}
		else
		{
			if(m_bShow)
				return;
			
			OpenPanelInstant_Core();
		}
	}
	
	/// <summary>
	/// Starts a fade-in when hidden; returns false only if the panel is hidden and a fade-out is
	/// running, and true in every other case.
	/// </summary>
	public override bool OpenPanel()
	{
		if(!m_bShow)
		{
			if(m_bInTransit)
				return false;
			
			RefreshPage();
			
			StartCoroutine(FadeinCoroutine());
		}
		return true;
	}
	
	// 立即关闭面板
	private void ClosePanelInstant_Core()
	{
		RectTransform tRecttr = m_InfoBg.gameObject.GetComponent<RectTransform>();
		tRecttr.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, 0f);
		tRecttr.gameObject.SetActive(false);
		
		m_bInTransit = false;
		
		// A shown panel gives back the holder its fade-in took, as the fade-out does.
		if(m_bShow)
			Singleton<Toolbox>.Instance.ARUICommand = 0;
		m_bShow = false;
		
		m_bCancelCoroutine = false;
	}
	
	/// <summary>
	/// Works like OpenPanelInstant: it is queued behind a running fade, otherwise it closes at once
	/// if the panel is shown.
	/// </summary>
	public override void ClosePanelInstant(){
		if(m_bInTransit)
		{
			m_bCancelCoroutine = true;
			m_AfterAction = this.ClosePanelInstant_Core;
		}
		else
		{
			if(!m_bShow)
				return;
			
			ClosePanelInstant_Core();
		}
	}
	
	/// <summary>
	/// Starts a fade-out only when the panel is shown and idle; returns false when it is shown but
	/// fading in, and true otherwise, including when already hidden.
	/// </summary>
	public override bool ClosePanel()
	{
		if(m_bShow)
		{
			if(m_bInTransit)
				return false;
			
			StartCoroutine(FadeoutCoroutine());
		}
		
		return true;
	}
	
	// 切换面板中角色出现消失, 不需角色背景
	public bool SwitchPanel()
	{
		// Toggles with a fade in the direction m_bShow gives, and refuses with false while any
		// fade runs; unlike OpenPanel it does not refresh the page first.
		if(!m_bShow)
		{
			if(!m_bInTransit)
			{
				StartCoroutine(FadeinCoroutine());
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if(!m_bInTransit)
			{
				StartCoroutine(FadeoutCoroutine());
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	// 响应国家语言改变
	public void ChangeLocale()
	{
		// Does nothing if the locale is unchanged. Without a source, m_CurrentLocale is left as it
		// was, and RefreshPage reads the locale again later.
		int tLocale = Singleton<Toolbox>.Instance.GetLocale();
		if(tLocale == m_CurrentLocale)
			return;
		
		m_PageOffset = 0f;
		
		// 内容改变
		if(m_CurrentPanel != null)
		{
			m_CurrentLocale = tLocale;
			
			// The same order is used in SetSource and RefreshPage. GetRollPos takes the offset by
			// ref and gives a page index. GetRollPage draws into the render target and fills
			// m_InfoTitleTex by ref, so it must run before GetRollTitle reads that texture.
			int tIndex = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
			m_CurrentPanel.GetRollPage(tIndex, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
			m_CurrentPanel.GetRollTitle(tIndex, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
		}
	}
	
	/// <summary>
	/// With null, it clears the source, redraws blank unless m_AutoClose is set, and returns false.
	/// A panel with the current ID returns true without redrawing, so the scroll offset is kept.
	/// Any other panel resets the offset and draws its first page for the current locale.
	/// </summary>
	public bool SetSource(ARObjInfoPanel panel)
	{
		if(panel == null)
		{
			m_PageOffset = 0f;
			m_CurrentPanel = null;
			if(!m_AutoClose)
				RefreshPage();
			return false;
		}
		else
		{
			if(m_CurrentPanel != null && m_CurrentPanel.m_ID == panel.m_ID)
				return true;
			
			m_PageOffset = 0f;
			
			// 内容改变
			m_CurrentPanel = panel;
			
			int tIndex = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
			m_CurrentPanel.GetRollPage(tIndex, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
			m_CurrentPanel.GetRollTitle(tIndex, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
			
			return true;
		}
	}
	
	/// <summary>
	/// Clears the source only if the given panel has the current panel's ID. The argument must be
	/// non-null whenever a source is set, since its m_ID is read.
	/// </summary>
	public bool UnsetSource(ARObjInfoPanel panel)
	{
		if(m_CurrentPanel != null && m_CurrentPanel.m_ID == panel.m_ID)
		{
			SetSource(null);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Reads the locale again and redraws both page and title; with no source it draws the blank
	/// page and blank title.
	/// </summary>
	private void RefreshPage()
	{
		if(m_CurrentPanel != null)
		{
			m_CurrentLocale = Singleton<Toolbox>.Instance.GetLocale();
			int tIndex = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
			m_CurrentPanel.GetRollPage(tIndex, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
			m_CurrentPanel.GetRollTitle(tIndex, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
		}
		else
		{
			CreateBlankPage();
			CreateBlankTitle();
		}
	}
	
	/// <summary>
	/// Like RefreshPage but leaves the title alone and does nothing without a source; each applied
	/// drag step calls it.
	/// </summary>
	private void RefreshRolling()
	{
		// 内容改变
		if(m_CurrentPanel != null)
		{
			m_CurrentLocale = Singleton<Toolbox>.Instance.GetLocale();
			int tIndex = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
			m_CurrentPanel.GetRollPage(tIndex, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
		}
	}
	
	/// <summary>
	/// Linear interpolation with no clamping: start 0, end 100 and ratio 0.25 give 25, and a curve
	/// value of 1.2 gives 120.
	/// </summary>
	private float ComputeValue(float start, float end, float ratio)
	{
		float difference = end - start;
		return start + ratio * difference;
	}

	// 渐入协程
	private IEnumerator FadeinCoroutine()
	{
		// Set to 1 as the fade-in starts; the fade-out, or the close core on a shown panel, sets
		// it back to 0.
		Singleton<Toolbox>.Instance.ARUICommand = 1;
		
		// 先显示图像
		m_bShow = true;
		// m_bShow is true from the first frame, so during the fade ClosePanel returns false and
		// OpenPanel returns true.
		m_bInTransit = true;
		m_InfoBg.gameObject.SetActive(true);
		
		RectTransform recttran = m_InfoBg.gameObject.GetComponent<RectTransform>();
		
		// 开始动画
		m_StartTime = Time.time;
		float ratio = 0f;
		float curvevalue = 0f;
		// Lasts m_FadeTimeFirst plus m_FadeTime seconds, or until m_bCancelCoroutine is set; with
		// 0.3 and 0.5, the first phase runs for 0.3 s and the moving phase for the next 0.5 s.
		while(Time.time < (m_StartTime + m_FadeTime + m_FadeTimeFirst) && !m_bCancelCoroutine)
		{
			if(m_AnimType == 0)
			{
				// First phase moves hide to middle on m_FadeCurveFirst with the button left where
				// it was; the second phase moves middle to show on m_MovingCurve and carries the
				// button along.
				if(Time.time < (m_StartTime + m_FadeTimeFirst))
				{
					// 0.15 s into a 0.3 s first phase gives ratio 0.5, the point where the curve
					// is evaluated.
					ratio = (Time.time - m_StartTime) / m_FadeTimeFirst;
					curvevalue = m_FadeCurveFirst.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_MiddlePos.x, curvevalue),
						ComputeValue(m_HidePos.y, m_MiddlePos.y, curvevalue),
						0f);
				}
				else
				{
					ratio = (Time.time - m_StartTime - m_FadeTimeFirst) / m_FadeTime;
					curvevalue = m_MovingCurve.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_MiddlePos.x, m_ShowPos.x, curvevalue),
						ComputeValue(m_MiddlePos.y, m_ShowPos.y, curvevalue),
						0f);
					
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
				}
			}
			else
			{
				// Fade type: the first phase changes only alpha, then alpha stays at 1 while the
				// background moves from hide, which Awake made equal to middle, to show.
				if(Time.time < (m_StartTime + m_FadeTimeFirst))
				{
					ratio = (Time.time - m_StartTime) / m_FadeTimeFirst;
					
					curvevalue = m_FadeCurveFirst.Evaluate(ratio);
					recttran.GetComponent<CanvasGroup>().alpha = curvevalue;
				}
				else
				{
					recttran.GetComponent<CanvasGroup>().alpha = 1f;
					
					ratio = (Time.time - m_StartTime - m_FadeTimeFirst) / m_FadeTime;
					curvevalue = m_MovingCurve.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
						ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue),
						0f);
					
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
				}
			}
			
			yield return 0;
		}
		
		// 结束动画
		ratio = 1f;
		// Snaps to the final state whether the loop ran out or was cancelled. The queued action
		// runs after that, so a queued instant close replaces this state with its own hidden
		// state.
		recttran.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0f);
		m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
		
		recttran.GetComponent<CanvasGroup>().alpha = 1f;
		
		ResetPoint();
		
		m_bInTransit = false;
		if(m_AfterAction != null)
		{
			m_AfterAction();
			m_AfterAction = null;
		}
	}
	
	// 渐出协程
	private IEnumerator FadeoutCoroutine()
	{
		// m_bShow is false from the start, so during the fade a repeated ClosePanel returns true
		// and OpenPanel returns false; ResetPoint ends any drag.
		m_bShow = false;
		m_bInTransit = true;
		ResetPoint();
		
		RectTransform recttran = m_InfoBg.gameObject.GetComponent<RectTransform>();
		
		// 开始动画
		m_StartTime = Time.time;
		float ratio = 0f;
		float curvevalue = 0f;
		// Runs the fade-in phases in reverse: first m_FadeTime on m_MovingCurve back from show,
		// then m_FadeTimeFirst on m_FadeCurveFirst, each ratio counting down from 1 to 0.
		while(Time.time < (m_StartTime + m_FadeTime + m_FadeTimeFirst) && !m_bCancelCoroutine)
		{
			if(m_AnimType == 0)
			{
				// Last phase for type 0: the button is parked at the middle offset and the
				// background moves from middle toward hide. With m_FadeTime 0.5 and
				// m_FadeTimeFirst 0.3, at 0.65 s the ratio is 1 - 0.15/0.3 = 0.5.
				if((Time.time - m_StartTime) > m_FadeTime)
				{
					recttran.localPosition = new Vector3(m_MiddlePos.x, m_MiddlePos.y, recttran.localPosition.z);
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
					
					ratio = (Time.time - m_StartTime - m_FadeTime) / m_FadeTimeFirst;
					ratio = 1f - ratio;
					curvevalue = m_FadeCurveFirst.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_MiddlePos.x, curvevalue),
						ComputeValue(m_HidePos.y, m_MiddlePos.y, curvevalue),
						0f);
				}
				else
				{
					// The ratio runs backward; 0.1 s into a 0.5 s phase gives 0.8.
					ratio = (Time.time - m_StartTime) / m_FadeTime;
					ratio = 1f - ratio;
					curvevalue = m_MovingCurve.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_MiddlePos.x, m_ShowPos.x, curvevalue),
						ComputeValue(m_MiddlePos.y, m_ShowPos.y, curvevalue),
						0f);
					
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
				}
			}
			else
			{
				// Fade type: once moving ends, the background stays at hide, which equals middle,
				// and only alpha falls.
				if((Time.time - m_StartTime) > m_FadeTime)
				{
					recttran.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, recttran.localPosition.z);
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
					
					ratio = (Time.time - m_StartTime - m_FadeTime) / m_FadeTimeFirst;
					ratio = 1f - ratio;
					curvevalue = m_FadeCurveFirst.Evaluate(ratio);
					recttran.GetComponent<CanvasGroup>().alpha = curvevalue;
				}
				else
				{
					ratio = (Time.time - m_StartTime) / m_FadeTime;
					ratio = 1f - ratio;
					curvevalue = m_MovingCurve.Evaluate(ratio);
					recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
						ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue),
						0f);
					
					m_MoveBtn.GetComponent<RectTransform>().localPosition = recttran.localPosition + new Vector3(m_DisOfBtnAndPanel.x, m_DisOfBtnAndPanel.y, 0f);
				}
			}
			
			yield return 0;
		}
		
		// 结束动画
		ratio = 1f;
		// For both types, the background ends at hide and the button at middle plus its offset;
		// alpha is forced to 0 only for the fade type, then the object is deactivated.
		recttran.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, recttran.localPosition.z);
		m_MoveBtn.GetComponent<RectTransform>().localPosition = new Vector3(m_DisOfBtnAndPanel.x + m_MiddlePos.x, m_DisOfBtnAndPanel.y + m_MiddlePos.y, 0f);
		
		if(m_AnimType == 1)
		{
			recttran.GetComponent<CanvasGroup>().alpha = 0f;
		}
		
		recttran.gameObject.SetActive(false);
		
		// 善后
		m_PageOffset = 0f;
		
		// The offset was reset above, so the next page draw starts from offset 0; any queued
		// instant call runs after the transit flag clears.
		m_bInTransit = false;
		if(m_AfterAction != null)
		{
			m_AfterAction();
			m_AfterAction = null;
		}
		
		// Cleared last, after any queued action has run.
		Singleton<Toolbox>.Instance.ARUICommand = 0;
	}
	
	private void ResetPoint()
	{
		m_PointID = -1;
	}
	
	/// <summary>
	/// While shown or fading, this reports blocked points without handling drags; returns -1 when
	/// hidden.
	/// </summary>
	public override int CumulateBlockedTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
	{
		if(m_bShow || m_bInTransit)
		{
			return PostProcessEvents(ref pointEvents, ref exceptPoint);
		}
		else
		{
			return -1;
		}
	}
	
	/// <summary>
	/// Drags are handled only when fully shown, not during a fade, but blocking still applies while
	/// fading; returns 0 when hidden.
	/// </summary>
	public override int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
	{
		if(m_bShow || m_bInTransit)
		{
			if(!m_bInTransit)
			{
				ProcessTouchEvent_Inner(ref pointEvents);
			}
			
			return PostProcessEvents(ref pointEvents, ref exceptPoint);
		}
		
		return 0;
	}
	
	/// <summary>
	/// The two flags are inherited. Interrupting returns 1 without adding points; otherwise, with
	/// blocking on, each point inside m_TouchRect is added once to exceptPoint with its event type,
	/// and 0 is returned.
	/// </summary>
	private int PostProcessEvents(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
	{
		if(m_InterruptTouch)
		{
			return 1;
		}
		
		if(m_BlockTouch)
		{
			// 去掉屏蔽的点
			foreach(KeyValuePair<int, MyTouchEvent> iter in pointEvents)
			{
				if(m_TouchRect.Contains(iter.Value.Position))
				{
					if(!exceptPoint.ContainsKey(iter.Key))
						exceptPoint.Add(iter.Key, iter.Value.PointerEvent);
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Tracks one pointer. It is dropped when it leaves the rect, clicks, lifts or is missing; a
	/// move scrolls the page; any other event re-anchors m_PointPos.
	/// </summary>
	private void ProcessTouchEvent_Inner(ref Dictionary<int, MyTouchEvent> pointEvents)
	{
		// 如果有指定的点
		if(m_PointID >= 0)
		{
			if(pointEvents.ContainsKey(m_PointID))
			{
				// 获得此处理点
				MyTouchEvent addEvent = pointEvents[m_PointID];
				
				if(!m_TouchRect.Contains(addEvent.Position) || addEvent.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK || addEvent.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP)
				{
					m_PointID = -1;
				}
				else if(addEvent.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
				{
					RollingPage(addEvent.Position);
				}
				else
				{
					m_PointPos = addEvent.Position;
				}
			}
			else
			{
				// 此手指不存在
				m_PointID = -1;
			}
		}
		
		// Also runs when the tracked pointer was just dropped above, so the first point in the
		// rect that is down or moving takes over in the same frame.
		if(m_PointID < 0)
		{
			foreach(KeyValuePair<int, MyTouchEvent> iter in pointEvents)
			{
				if(m_TouchRect.Contains(iter.Value.Position))
				{
					if(iter.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN || iter.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
					{
						m_PointID = iter.Key;
						m_PointPos = iter.Value.Position;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only vertical motion counts, as a fraction of the render target height: 30 px on a 300 px
	/// target adds 0.1. Moves of 0.001 or less are not applied and m_PointPos stays, so small moves
	/// add up until they pass the threshold.
	/// </summary>
	private void RollingPage(Vector2 pointerPos)
	{
		Vector2 moveOffset = pointerPos - m_PointPos;
		// 滚动
		moveOffset.y = moveOffset.y / m_RTRect.height;
		
		if(Mathf.Abs(moveOffset.y) > 0.001)
		{
			m_PointPos = pointerPos;
			
			m_PageOffset += moveOffset.y;
			
			RefreshRolling();
		}
	}
	
	/// <summary>
	/// Places the background at the show position, then builds its screen rect from anchors times
	/// screen size plus offsets scaled by screen height over 720; a 1440 px high screen gives ratio
	/// 2, so an offset of 10 adds 20 px.
	/// </summary>
	private void GetTouchRect()
	{
		RectTransform recttran = m_InfoBg.GetComponentInParent<RectTransform>();
		recttran.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0f);
		
		float wr = 720f;
		float nowWr = System.Convert.ToSingle(Screen.width);
		float nowHr = System.Convert.ToSingle(Screen.height);
		float ratio = nowHr / wr;
		
		// 读取Transform属性
		float left = m_InfoBg.GetComponent<RectTransform>().anchorMin.x * nowWr;
		float bottom = m_InfoBg.GetComponent<RectTransform>().anchorMin.y * nowHr;
		float right = m_InfoBg.GetComponent<RectTransform>().anchorMax.x * nowWr;
		float top = m_InfoBg.GetComponent<RectTransform>().anchorMax.y * nowHr;
		
		m_TouchRect.x = left + m_InfoBg.GetComponent<RectTransform>().offsetMin.x * ratio;
		m_TouchRect.y = nowHr - top - m_InfoBg.GetComponent<RectTransform>().offsetMax.y * ratio;
		m_TouchRect.height = top - bottom + (m_InfoBg.GetComponent<RectTransform>().offsetMax.y - m_InfoBg.GetComponent<RectTransform>().offsetMin.y) * ratio;
		m_TouchRect.width = right - left + (m_InfoBg.GetComponent<RectTransform>().offsetMax.x - m_InfoBg.GetComponent<RectTransform>().offsetMin.x) * ratio;
		
		// y轴方向为UI系统，超出屏幕返回-1，0区域
		// 需要转为屏幕坐标系统
		m_TouchRect.y = nowHr - m_TouchRect.y - m_TouchRect.height;
		
		// After the flip above, y is the bottom edge measured up from the screen bottom: the
		// bottom anchor plus offsetMin.y times the ratio. m_RTRect is the raw image's local rect
		// and sizes the render target and drag scaling.
		m_RTRect = m_ImgPanel.GetComponent<RectTransform>().rect;
	}
	
	public bool HasContent()
	{
		if(m_CurrentPanel == null)
			return false;
		
		return true;
	}
	
	// 判断语言是否存在
	public int HasLocaleContent(int locale)
	{
		// Three-way result: -1 with no source, 1 if the source has the locale, 0 otherwise.
		if(m_CurrentPanel == null)
		{
			return -1;
		}
		else if(m_CurrentPanel.HasLocaleContent(locale))
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}
}
