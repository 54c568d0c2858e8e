using UnityEngine;

/// <summary>
/// One chest of the daily bonus popup.
/// </summary>
public class DailyBonusChest : MonoBehaviour
{
}
