using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Defines a target that can be augmented using this Vuforia element.  The
    /// base of this cylinder has a unique 3D feature pattern that determines
    /// its pose (orientation).
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
