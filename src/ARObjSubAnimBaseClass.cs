/*
 * Base for sub-animation components. Every virtual member is a no-op and GetCurrentAnimIndex
 * returns -1, so subclasses override only what they need.
 */
using UnityEngine;

public class ARObjSubAnimBaseClass : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public virtual int GetCurrentAnimIndex()
	{
		return -1;
	}
	public virtual void Init()
	{
	}
	public virtual void OnTrackLost()
	{
	}
	public virtual void ResetAnim()
	{
	}
	public virtual void StartPlayTriggerAnim(int index)
	{
		
	}
	public virtual void StartPlayTriggerAnim(int index, int postIndex)
	{
	}
	public virtual void PauseAnim()
	{
	}
	public virtual void ResumeAnim()
	{
	}
	public virtual void Replay()
	{
	}
	public virtual void SetVolume(float vol)
	{
	}
}
