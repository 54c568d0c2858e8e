using UnityEngine;

/// <summary>
/// Data of melee mode of the Lavaria Ultimate boss.
/// </summary>
[System.Serializable]
public class SpinAttackData
{
	/// <summary>
	/// Knock-back applied by the spin attack.
	/// </summary>
	public float m_KnockBackSpinForce = 50.0f;
	public float m_MeleeRange = 6.0f;

    public SpinAttackData()
    {
    }
}
