/*
 * Drives a progress bar: a fill image tracks a 0 to 1 value, a text shows that value as a
 * percentage, and all the parts are shown or hidden together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductProgressClass : MonoBehaviour
{
	public Image m_BGImg;
	public Image m_RollImg;
	public Image m_CoverImg;
	public Text m_ShowText;
	private float m_progress;

    // Use this for initialization
    void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void SetProgress(float progress){
		// Values outside 0..1 fall back to 0 rather than to the nearest bound, so 1.5 shows
		// "0.0%".
		if (progress < 0 || progress > 1) {
			m_progress = 0;
		} else {
			m_progress = progress;
		}

		m_RollImg.fillAmount = m_progress;
		m_ShowText.text = GetProgressString ();
	}

	public void SetEnable(bool bEnable){
		if (bEnable) {
			m_progress = 0f;
			m_BGImg.gameObject.SetActive (true);
			m_CoverImg.gameObject.SetActive (true);
			m_RollImg.gameObject.SetActive (true);
			m_RollImg.fillAmount = m_progress;
			m_ShowText.gameObject.SetActive (true);
			m_ShowText.text = GetProgressString ();
		} else {
			m_BGImg.gameObject.SetActive (false);
			m_CoverImg.gameObject.SetActive (false);
			m_RollImg.gameObject.SetActive (false);
			m_ShowText.gameObject.SetActive (false);
		}
	}

	string GetProgressString(){
		// Uses one decimal place, so 0.4567 becomes "45.7%".
		return string.Format ("{0:f1}%", (m_progress * 100.0f));
	}

}
