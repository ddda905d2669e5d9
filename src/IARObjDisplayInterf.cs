using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The display component ARObjScript drives on a shown object: taps, drags and the root it sits
/// under (0 on the card, 1 in the close-up view).
/// </summary>
public interface IARObjDisplayInterf
{
    void Init(System.Action<bool> clickAction);
    void ChangeRootType(int type, Camera camera);
    void ProcessTouch(ref Dictionary<int, MyTouchEvent> pointEvents);
}
