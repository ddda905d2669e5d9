/*
 * Holds U and V offsets and alpha; Start and Update do nothing.
 */
using UnityEngine;

public class UVAnimScript : MonoBehaviour {
	public float m_UOffset = 0.0f;
	public float m_VOffset = 0.0f;
	public float m_Alpha = 1.0f;
	
	void Start () {
	}
	
	void Update () {
	}
}
