using System.Collections.Generic;

/// <summary>
/// The animation component ARObjScript drives on a shown object. An index of -1 means the
/// object's default idle animation.
/// </summary>
public interface IARObjAnimInterf
{
    void Init();
    void OnTrackLost();
    void PlayIdleAnim(int index);
    void StartPlayTriggerAnim(int index, int postIndex);
    void GetCurrentAniState(Dictionary<int, int> states);
    void PauseAnim();
    void ResumeAnim();
    void Replay();
}
