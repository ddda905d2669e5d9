using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARIntroParticleScript : MonoBehaviour
{
	private AudioSource m_audioSource;
	
	public float m_deadTime = 1.3f;
	public bool m_bCloseBySelf = true;
	
	// Use this for initialization
	void Awake ()
	{
		m_audioSource = GetComponent<AudioSource>();
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void StartParticle(GameObject rootObj)
	{
		this.gameObject.SetActive(true);
		// Reparented each play, so the effect follows the newest root object.
		this.gameObject.transform.SetParent(rootObj.transform);
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localRotation = Quaternion.identity;
		// Scaled to a sixteenth of the root's scale.
		this.gameObject.transform.localScale = Vector3.one / 16f;
		
		// Started by name so StopParticle can stop it by name; an earlier play's run is stopped so it
		// cannot close this one early.
		StopCoroutine("PlayAudioDelayed");
		StartCoroutine("PlayAudioDelayed");
	}
	
	private IEnumerator PlayAudioDelayed()
	{
		yield return new WaitForSeconds(0.1f);
		
		if(m_audioSource != null)
		{
			m_audioSource.Play();
		}
		
		if(m_bCloseBySelf)
		{
			// Subtracts the 0.1 s already waited, so the whole effect lasts m_deadTime from the
			// start.
			yield return new WaitForSeconds(m_deadTime-0.1f);
			
			this.gameObject.SetActive(false);
		}
	}
	
	public void StopParticle()
	{
		// Without self close the coroutine ends after the sound; deactivating the object stops it
		// anyway.
		if(m_bCloseBySelf)
		{
			StopCoroutine("PlayAudioDelayed");
		}
		this.gameObject.SetActive(false);
	}
}
