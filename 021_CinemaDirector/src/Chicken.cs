using UnityEngine;

/// <summary>
/// The egg-of-doom chicken FX: its model and the yellow (taunting) and red (countdown) aggro marks.
/// </summary>
public class Chicken : MonoBehaviour
{
	public GameObject m_Chicken;
	public GameObject m_Aggro_Yellow;
	public GameObject m_Aggro_Red;
}
