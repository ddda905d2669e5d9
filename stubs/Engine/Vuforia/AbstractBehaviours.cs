// Stand-in of the Vuforia SDK base behaviours that the app's Vuforia/*.cs derive from (nothing of them is used).
using UnityEngine;

namespace Vuforia
{
    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour
    {
    }

    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour
    {
    }

    public abstract class CylinderTargetAbstractBehaviour : MonoBehaviour
    {
    }
}
