/*
 * Builds an animated description panel that shows one of several page textures, composited with a
 * frame, into its own render texture. Init creates the render texture and combine material,
 * parents the panel under the given object and hides it. Fades move the panel between m_HidePos
 * and m_VisPos along m_MovingCurve and then run m_ActionAfterAnim once. The page buttons start a
 * transition in which the shader's blend value in `_PageProperties.z` rises from 0 to 1, and the
 * panel re-renders every frame. The close button hands its m_ID back to the owning
 * DescShowManager, which starts the fade-out.
 */
using UnityEngine;
using System.Collections;

namespace DescTemp3
{
public class DescPanelScript : MonoBehaviour {
	public int m_ID;
	public AnimationCurve m_MovingCurve;
	public Vector2 m_HidePos;
	public Vector2 m_VisPos;
	public float m_FadeTime;
	public Texture2D m_FrameTexture;
	public Texture2D m_FrameAlphaTexture;
	public Texture2D[] m_Pages;
	public int m_RTSizeX;
	public int m_RTSizeY;
	private RenderTexture m_DispRT;
	public UnityEngine.UI.RawImage m_DispPanel;
	public UnityEngine.UI.Button m_CloseButton;
	public UnityEngine.UI.Button m_NextPageButton;
	public UnityEngine.UI.Button m_PrevPageButton;
	public Shader m_CombinePageShader;
	public Vector4 m_PageCombineProperties=Vector4.zero;
	private Material m_CombineMaterial;
	[HideInInspector]
	public System.Action m_ActionAfterAnim;
	private float m_PageTransitTime=0.3f;
	private float m_StartTime;
	private int m_CurrentPage=0;
	private bool m_bPageTransit=false;
	private float m_PageTransitStartTime;
	private DescShowManager m_ParentShowManager;
	private CanvasGroup m_CanvasGroup;
	
	/// <summary>
	/// Linear interpolation with no clamping: start 10, end 30 and ratio 0.5 give 20, and a curve
	/// value above 1 overshoots past end.
	/// </summary>
	private float ComputeValue(float start, float end, float ratio){
		float range=end-start;
		return (start+ratio*range);
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// The panel becomes opaque at once and then slides from hide to visible. The ratio is elapsed
	/// time over m_FadeTime, so with 0.5 s and 0.25 s elapsed the curve is sampled at 0.5.
	/// </summary>
	IEnumerator FadeinCoroutine(){
		RectTransform recttran=GetComponent<RectTransform>();
		m_StartTime=Time.time;
		float ratio=0;
		float curvevalue=0;
		m_CanvasGroup.alpha=1;
		while(Time.time<m_StartTime+m_FadeTime){
			ratio=(Time.time-m_StartTime)/m_FadeTime;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			recttran.localPosition=new Vector3(ComputeValue(m_HidePos.x,m_VisPos.x,curvevalue),ComputeValue(m_HidePos.y,m_VisPos.y,curvevalue),0);
			yield return 0;
		}
		ratio=1;
		// The loop exits before the ratio reaches 1, so the final position is set explicitly. A
		// zero m_FadeTime skips the loop and lands here directly.
		recttran.localPosition=new Vector3(m_VisPos.x,m_VisPos.y,0);
		if (m_ActionAfterAnim!=null){
			m_ActionAfterAnim();
			// Cleared after running so a later fade does not repeat the callback unless a new one
			// is assigned.
			m_ActionAfterAnim=null;
		}
	}
	
	IEnumerator FadeoutCoroutine(){
		RectTransform recttran=GetComponent<RectTransform>();
		m_StartTime=Time.time;
		float ratio=0;
		float curvevalue=0;
		while(Time.time<m_StartTime+m_FadeTime){
			ratio=(Time.time-m_StartTime)/m_FadeTime;
			// Sampling the curve backwards from 1 to 0 replays the fade-in motion in reverse, from
			// visible to hidden.
			ratio=1-ratio;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			recttran.localPosition=new Vector3(ComputeValue(m_HidePos.x,m_VisPos.x,curvevalue),ComputeValue(m_HidePos.y,m_VisPos.y,curvevalue),0);
			yield return 0;
		}
		ratio=1;
		recttran.localPosition=new Vector3(m_HidePos.x,m_HidePos.y,0);
		// Alpha drops only after the slide ends, so the panel stays visible while it moves out.
		m_CanvasGroup.alpha=0;
		if (m_ActionAfterAnim!=null){
			m_ActionAfterAnim();
			m_ActionAfterAnim=null;
		}
	}

	public void StartFadeIn(){
		StartCoroutine(FadeinCoroutine());
	}

	public void StartFadeOut(){
		StartCoroutine(FadeoutCoroutine());
	}

	/// <summary>
	/// Must run before any fade or page change, since the coroutines and page buttons use the
	/// render texture, material and canvas group created here. Calling it again replaces the old
	/// render texture and material, but the button listeners are added again each time.
	/// </summary>
	public void Init(GameObject parentObj, DescShowManager showManager){
		if (m_DispRT!=null){
			GameObject.DestroyImmediate(m_DispRT);
			m_DispRT=null;
			}
		m_DispRT=new RenderTexture(m_RTSizeX,m_RTSizeY,0,RenderTextureFormat.ARGB32);
		m_DispPanel.texture=m_DispRT;
		if (m_CombineMaterial!=null){
			GameObject.Destroy(m_CombineMaterial);
			}
		m_CombineMaterial=new Material(m_CombinePageShader);
		// Both page slots get page 0 and the blend value is reset to 0 for the first render. This
		// requires m_Pages to hold at least one texture.
		m_CombineMaterial.SetTexture("_PageTex1",m_Pages[0]);
		m_CombineMaterial.SetTexture("_PageTex2",m_Pages[0]);
		m_CombineMaterial.SetTexture("_FrameAlphaTex",m_FrameAlphaTexture);
		m_PageCombineProperties.z=0;
		m_CombineMaterial.SetVector("_PageProperties",m_PageCombineProperties);
		Graphics.Blit(m_FrameTexture,m_DispRT,m_CombineMaterial);
		m_CanvasGroup=GetComponent<CanvasGroup>();
		RectTransform recttran=GetComponent<RectTransform>();
		// worldPositionStays is false, so the panel keeps its local layout under the new parent.
		// The position set here is then overwritten with the hidden position below.
		recttran.SetParent(parentObj.transform, false);
		recttran.anchoredPosition3D=Vector3.zero;
		m_ParentShowManager=showManager;
		m_CanvasGroup.alpha=0;
		recttran.localPosition=new Vector3(m_HidePos.x,m_HidePos.y,0);
		m_CloseButton.onClick.AddListener(onCloseButton);
		// The page buttons are wired only when both are assigned. The close button is expected to
		// be assigned in every case.
		if (m_NextPageButton!=null&&m_PrevPageButton!=null){
			m_NextPageButton.onClick.AddListener(ToNextPage);
			m_PrevPageButton.onClick.AddListener(ToPrevPage);
		}
	}

	public void DeInit(){
		if (m_DispRT!=null){
			GameObject.DestroyImmediate(m_DispRT);
			m_DispRT=null;
			}
		if (m_CombineMaterial!=null){
			GameObject.Destroy(m_CombineMaterial);
			m_CombineMaterial=null;
		}
	}

	void onCloseButton(){
		m_ParentShowManager.CloseDescPanel(m_ID);
	}

	void ToNextPage(){
		if (m_bPageTransit){
			return;
		}
		// With 3 pages and m_CurrentPage at 2, the check 2 >= 2 stops the change. Clicks during a
		// running transition are dropped as well.
		if (m_CurrentPage>=(m_Pages.Length-1)){
			return;
		}
		
		// Slot 1 holds the current page and slot 2 the target, and the coroutine blends from one
		// to the other.
		m_CombineMaterial.SetTexture("_PageTex1",m_Pages[m_CurrentPage]);
		m_CombineMaterial.SetTexture("_PageTex2",m_Pages[m_CurrentPage+1]);
		StartCoroutine(StartNextPage());
	}

	void ToPrevPage(){
		if (m_bPageTransit){
			return;
		}
		if (m_CurrentPage<1){
			return;
		}
		m_CombineMaterial.SetTexture("_PageTex1",m_Pages[m_CurrentPage]);
		m_CombineMaterial.SetTexture("_PageTex2",m_Pages[m_CurrentPage-1]);
		StartCoroutine(StartPrevPage());
	}
	
	IEnumerator StartNextPage(){
		m_PageTransitStartTime=Time.time;
		m_bPageTransit=true;
		while(Time.time<m_PageTransitStartTime+m_PageTransitTime){
			// The blend value is elapsed time over 0.3 s, so at 0.15 s it is 0.5. The panel is
			// re-rendered every frame because the render texture only changes on a Blit.
			m_PageCombineProperties.z=(Time.time-m_PageTransitStartTime)/m_PageTransitTime;
			m_CombineMaterial.SetVector("_PageProperties",m_PageCombineProperties);
			Graphics.Blit(m_FrameTexture,m_DispRT,m_CombineMaterial);
			yield return 0;
		}
		m_PageCombineProperties.z=1;
		m_CombineMaterial.SetVector("_PageProperties",m_PageCombineProperties);
		Graphics.Blit(m_FrameTexture,m_DispRT,m_CombineMaterial);
		// The page index and the transit flag change only after the final render at 1, so the next
		// click always starts from a settled page.
		m_CurrentPage++;
		m_bPageTransit=false;
		yield break;
	}

	IEnumerator StartPrevPage(){
		m_PageTransitStartTime=Time.time;
		m_bPageTransit=true;
		while(Time.time<m_PageTransitStartTime+m_PageTransitTime){
			m_PageCombineProperties.z=(Time.time-m_PageTransitStartTime)/m_PageTransitTime;
			m_CombineMaterial.SetVector("_PageProperties",m_PageCombineProperties);
			Graphics.Blit(m_FrameTexture,m_DispRT,m_CombineMaterial);
			yield return 0;
		}
		m_PageCombineProperties.z=1;
		m_CombineMaterial.SetVector("_PageProperties",m_PageCombineProperties);
		Graphics.Blit(m_FrameTexture,m_DispRT,m_CombineMaterial);
		m_CurrentPage--;
		m_bPageTransit=false;
		yield break;
	}

}
}
