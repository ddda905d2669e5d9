using UnityEngine;

namespace CustomUI
{
    /// <summary>
    /// An item of a drag strip, bound to a logic object; the strip places it and tells it how far
    /// from the centre it is (in items, signed).
    /// </summary>
    public interface ISubDragContentInterf
    {
        bool RefreshRefrence(ScriptableObject obj);
        void SetOffset(Vector3 offset, float distancevalue);
        void SetVisable(bool bVis);
    }
}
