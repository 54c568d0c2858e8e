/*
 * Exposes an OnPowerActivate handler whose body is empty, so calling it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
public class KnightPowerActivateListener : MonoBehaviour
{
    public void OnPowerActivate()
    {
    }
}
