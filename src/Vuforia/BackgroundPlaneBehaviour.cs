using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the IBackgroundPlaneBehaviour interface.
    /// </summary>
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {

    }
}
