/*
 * Lets six buttons step the red, green and blue bytes of the shared material's "_MainColor" up or
 * down by one, with a text showing each channel's 0–255 value. Start caches the material, looks
 * the controls up once by scene path, then shows them, binds their click handlers and fills the
 * texts. After that, OnEnable repeats the show-and-bind step and OnDisable hides the controls.
 * Each handler round-trips the color through Color32, so every step lands on a whole byte. Because
 * sharedMaterial is edited, every renderer using that material changes colour.
 */
using UnityEngine;

public class EditVideoColorClass : MonoBehaviour
{
	public UnityEngine.UI.Button m_RIncreaseButton;
	public UnityEngine.UI.Button m_RDecreaseButton;
	public UnityEngine.UI.Button m_GIncreaseButton;
	public UnityEngine.UI.Button m_GDecreaseButton;
	public UnityEngine.UI.Button m_BIncreaseButton;
	public UnityEngine.UI.Button m_BDecreaseButton;

	public UnityEngine.UI.Text m_ROutText;
	public UnityEngine.UI.Text m_GOutText;
	public UnityEngine.UI.Text m_BOutText;

	/// <summary>
	/// Stays null until Start runs; OnEnable reads it as the sign that Start has already happened.
	/// </summary>
	private Material m_mat = null;
	/// <summary>
	/// Set once the lookups succeed; it keeps InitEditButtons from searching again and makes
	/// DeInitEditButtons do nothing before then.
	/// </summary>
	private bool m_bInit = false;
	// Use this for initialization
	void Start () {
		m_mat = GetComponent<MeshRenderer> ().sharedMaterial;
		// Must run before InitEditButtonInfos, which dereferences every field that InitEditButtons
		// fills.
		InitEditButtons ();
		InitEditButtonInfos ();
	}


	// Update is called once per frame
	void Update () {
	}

	// Shows the controls again when re-enabled; the first time, Start does it.
	void OnEnable()
	{
		// On the first enable this runs before Start, when the controls have not been looked up,
		// so the null material skips the call.
		if (m_mat != null)
			InitEditButtonInfos ();
	}

	void OnDisable()
	{
		Debug.Log ("OnDisable");
		DeInitEditButtons ();
	}

	void InitEditButtons()
	{
		if (!m_bInit) {
			// These lookups overwrite any references set in the inspector; if a path is not found,
			// Find returns null, the GetComponent call throws, and m_bInit stays false.
			m_RIncreaseButton = transform.Find ("/Canvas/Edit/RInBtn").GetComponent<UnityEngine.UI.Button>();
			m_RDecreaseButton = transform.Find ("/Canvas/Edit/RDeBtn").GetComponent<UnityEngine.UI.Button>();
			m_GIncreaseButton = transform.Find ("/Canvas/Edit/GInBtn").GetComponent<UnityEngine.UI.Button>();
			m_GDecreaseButton = transform.Find ("/Canvas/Edit/GDeBtn").GetComponent<UnityEngine.UI.Button>();
			m_BIncreaseButton = transform.Find ("/Canvas/Edit/BInBtn").GetComponent<UnityEngine.UI.Button>();
			m_BDecreaseButton = transform.Find ("/Canvas/Edit/BDeBtn").GetComponent<UnityEngine.UI.Button>();

			m_ROutText = transform.Find ("/Canvas/Edit/RText").GetComponent<UnityEngine.UI.Text>();
			m_GOutText = transform.Find ("/Canvas/Edit/GText").GetComponent<UnityEngine.UI.Text>();
			m_BOutText = transform.Find ("/Canvas/Edit/BText").GetComponent<UnityEngine.UI.Text>();

			m_bInit = true;
		}
	}

	void InitEditButtonInfos()
	{
		m_RIncreaseButton.gameObject.SetActive (true);
		m_RDecreaseButton.gameObject.SetActive (true);
		m_GIncreaseButton.gameObject.SetActive (true);
		m_GDecreaseButton.gameObject.SetActive (true);
		m_BIncreaseButton.gameObject.SetActive (true);
		m_BDecreaseButton.gameObject.SetActive (true);

		m_ROutText.gameObject.SetActive (true);
		m_GOutText.gameObject.SetActive (true);
		m_BOutText.gameObject.SetActive (true);

		// Clearing first keeps repeated enables from stacking handlers, which would make one click
		// step a channel several times.
		m_RIncreaseButton.onClick.RemoveAllListeners();
		m_RDecreaseButton.onClick.RemoveAllListeners();
		m_GIncreaseButton.onClick.RemoveAllListeners();
		m_GDecreaseButton.onClick.RemoveAllListeners();
		m_BIncreaseButton.onClick.RemoveAllListeners();
		m_BDecreaseButton.onClick.RemoveAllListeners();

		m_RIncreaseButton.onClick.AddListener (onRIncreaseButton);
		m_RDecreaseButton.onClick.AddListener (onRDecreaseButton);
		m_GIncreaseButton.onClick.AddListener (onGIncreaseButton);
		m_GDecreaseButton.onClick.AddListener (onGDecreaseButton);
		m_BIncreaseButton.onClick.AddListener (onBIncreaseButton);
		m_BDecreaseButton.onClick.AddListener (onBDecreaseButton);

		// The float colour is converted to Color32, clamped and scaled to 0–255, so 1.0 shows as
		// 255.
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		m_ROutText.text = color32.r.ToString ();
		m_GOutText.text = color32.g.ToString ();
		m_BOutText.text = color32.b.ToString ();
	}

	void DeInitEditButtons()
	{
		// The null checks also catch controls already destroyed during teardown, which Unity's ==
		// reports as null.
		if (m_bInit) {
			if (m_RIncreaseButton != null)
				m_RIncreaseButton.gameObject.SetActive (false);
			
			if (m_RDecreaseButton != null)
				m_RDecreaseButton.gameObject.SetActive (false);
			
			if (m_GIncreaseButton != null)
				m_GIncreaseButton.gameObject.SetActive (false);
			
			if (m_GDecreaseButton != null)
				m_GDecreaseButton.gameObject.SetActive (false);
			
			if (m_BIncreaseButton != null)
				m_BIncreaseButton.gameObject.SetActive (false);
			
			if (m_BDecreaseButton != null)
				m_BDecreaseButton.gameObject.SetActive (false);

			if (m_ROutText != null)
				m_ROutText.gameObject.SetActive (false);
			if (m_GOutText != null)
				m_GOutText.gameObject.SetActive (false);
			if (m_BOutText != null)
				m_BOutText.gameObject.SetActive (false);
		}

	}

	void onRIncreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.r;
		nColor += 1;
		// Wraps around instead of clamping: 255 + 1 = 256 becomes 0, and 0 - 1 = -1 becomes 255.
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.r = (byte)nColor;
		color = color32;
		// The other channels and alpha also pass through Color32, so they are rounded to whole
		// bytes when written back.
		m_mat.SetColor("_MainColor", color);
		m_ROutText.text = nColor.ToString ();
	}

	void onRDecreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.r;
		nColor -= 1;
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.r = (byte)nColor;
		color = color32;
		m_mat.SetColor("_MainColor", color);
		m_ROutText.text = nColor.ToString ();
	}

	void onGIncreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.g;
		nColor += 1;
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.g = (byte)nColor;
		color = color32;
		m_mat.SetColor("_MainColor", color);
		m_GOutText.text = nColor.ToString ();
	}

	void onGDecreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.g;
		nColor -= 1;
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.g = (byte)nColor;
		color = color32;
		m_mat.SetColor("_MainColor", color);
		m_GOutText.text = nColor.ToString ();
	}

	void onBIncreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.b;
		nColor += 1;
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.b = (byte)nColor;
		color = color32;
		m_mat.SetColor("_MainColor", color);
		m_BOutText.text = nColor.ToString ();
	}

	void onBDecreaseButton()
	{
		Color color = m_mat.GetColor ("_MainColor");
		Color32 color32 = color;
		int nColor = color32.b;
		nColor -= 1;
		nColor = nColor < 0 ? nColor + 256 : nColor > 255 ? nColor - 256 : nColor;
		color32.b = (byte)nColor;
		color = color32;
		m_mat.SetColor("_MainColor", color);
		m_BOutText.text = nColor.ToString ();
	}
}
