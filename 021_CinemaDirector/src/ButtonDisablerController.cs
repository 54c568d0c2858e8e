using UnityEngine;

/// <summary>
/// Component a ButtonDisabler requires on its object; screens switch it off through enabled.
/// </summary>
public class ButtonDisablerController : MonoBehaviour
{
}
