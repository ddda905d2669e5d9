/*
 * Plays the particle system at the given index and ignores out-of-range indexes.
 */
using UnityEngine;

public class ParticlePlayClass : MonoBehaviour {

    public ParticleSystem[] m_ParticleSystems;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayParticleEff(int index)
    {
        if (index >= 0 && index < m_ParticleSystems.Length)
        {
            m_ParticleSystems[index].Play();
        }
    }
}
