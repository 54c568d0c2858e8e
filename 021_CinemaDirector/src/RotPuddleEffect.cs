using UnityEngine;
using BelmeZa;

/// <summary>
/// Increases speed modifier over time.
/// </summary>
public class RotPuddleEffect : CrowdControlEffect
{
    private float m_CurrentSpeedAdded;

    private float m_RotTimer;

	private RotPuddleEffectData m_Data;

	public RotPuddleEffect()
	{
	}
	
	// Use this for initialization
	public override void Init( StatusEffectData aData )
	{
		base.Init(aData);

		m_Data = aData as RotPuddleEffectData;

        // Starting the timer at m_Frequency makes the first slow apply on the first Update, not
        // one period later.
        m_RotTimer = m_Data.m_Frequency;
	}

    protected override void Update()
    {
        base.Update();

        m_RotTimer += Time.deltaTime;

        if (m_RotTimer > m_Data.m_Frequency)
        {
            // Subtracting the period instead of zeroing it carries the overshoot forward, so ticks
            // stay on schedule. Only one tick happens per frame, though.
            m_RotTimer -= m_Data.m_Frequency;
            IncrementRot();
        }
    }

    /// <summary>
    /// The sign of m_SlowAdded picks the direction of the cap. Overshoot is possible: a step of 0.3
    /// toward a cap of 1.0 stops at 1.2.
    /// </summary>
    private void IncrementRot()
    {
        // Incrementing speed modifier if not already maxed out
		if( ( m_Data.m_SlowAdded > 0.0f && m_CurrentSpeedAdded < m_Data.m_MaxSlowAdded ) ||
			( m_Data.m_SlowAdded < 0.0f && m_CurrentSpeedAdded > m_Data.m_MaxSlowAdded ) )
        {
            m_CurrentSpeedAdded += m_Data.m_SlowAdded;
            m_Controller.ChangeMoveSpeed(m_Data.m_SlowAdded, true);
        }
    }

    protected override void EffectDone()
    {
        // Returning speed to normal
        m_Controller.ChangeMoveSpeed(-m_CurrentSpeedAdded, true);
        base.EffectDone();
    }
}
[System.Serializable]
public class RotPuddleEffectData : StatusEffectData
{
	public float m_Frequency;  	// How often Rot Puddle will tick
	public float m_SlowAdded;	// How much each tick will add
	public float m_MaxSlowAdded; 	// Maximum speed that rot Puddle can get to
}
