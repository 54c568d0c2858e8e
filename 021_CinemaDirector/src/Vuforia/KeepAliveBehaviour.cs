/*
 * Concrete Vuforia keep-alive behaviour. It adds nothing to its base and requires a QCARBehaviour
 * on the same object.
 */
using UnityEngine;


namespace Vuforia
{
    [RequireComponent(typeof(QCARBehaviour))]
    public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
    {
    }
}
