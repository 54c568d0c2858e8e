/*
 * Has one public OnPowerActivate method with an empty body.
 */
using UnityEngine;

public class OnPowerActivatedHack : MonoBehaviour
{
    public void OnPowerActivate()
    {
    }
}
