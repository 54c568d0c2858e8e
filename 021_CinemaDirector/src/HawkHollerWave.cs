using UnityEngine;
using System.Collections.Generic;

using BelmeZa;

/// <summary>
/// Expanding trigger sphere that paralyzes enemies it touches within a forward cone; reused through
/// a pool, so per-use state is reset on exit.
/// </summary>
public class HawkHollerWave : MonoBehaviour, IPoolableObject
{

	public float m_StartRadius;                 //Radius at the start of the position
	public float m_MaxRadius;                   //Max Radius of the col
	public float m_ScalingSpeed;                //Scaling of the col

	public EPowerColor m_PowerColor;
	public List<EElement> m_PowerElement;

    public float m_FxAngleTolerance = 45.0f;

	public SphereCollider m_Collider;           //Col of the power

	float m_Duration;

	public float Duration
	{
		set
		{
			m_Duration = value;
		}
	}

	/// <summary>
	/// Called when Power is created or the OnEnterScene event
	/// </summary>
	public void OnEnterPool()
	{
	}
	
	/// <summary>
	/// Called on OnExitScene event
	/// </summary>
	public void OnExitPool()
	{
		// Restores the starting size so a pooled wave does not reappear already grown from its
		// last use.
		m_Collider.radius = m_StartRadius;
	}
	

	/// <summary>
	/// Use to update the scaling and the target collider
	/// </summary>
	void Update()
	{		
		// Grows by m_ScalingSpeed units per second regardless of frame rate, e.g. speed 4 over 0.5
		// s adds 2 to the radius.
		m_Collider.radius += m_ScalingSpeed * Time.deltaTime;
		// Clamped so the radius stops at m_MaxRadius instead of growing for as long as the object
		// stays active.
		m_Collider.radius = Mathf.Min(m_Collider.radius, m_MaxRadius); 
	}
	
	/// <summary>
	/// Sent when another object enters a trigger collider attached to this
	/// object.
	/// </summary>
	/// <param name="aCol">The other Collider.</param>
	void OnTriggerEnter(Collider aCol)
	{		
		if (aCol.gameObject.layer != LayerConstants.ENEMY)
		{
			return;
		}

        // The cone test is done on the XZ plane only, so height differences between the wave and
        // the enemy never affect it.
        Vector3 distance = aCol.transform.position - transform.position;
        // Enemies more than m_FxAngleTolerance degrees off the wave's forward direction are
        // ignored, keeping stuns to the visible front arc.
        if (Vector2.Angle(new Vector2(transform.forward.x, transform.forward.z), new Vector2(distance.x, distance.z)) > m_FxAngleTolerance)
        {
            return;
        }
		
		EnemyController _Enemy = aCol.GetComponent<EnemyController>();
		if (_Enemy != null)
		{
			ParalyzedEffect _Effect = _Enemy.AddStatusEffect<ParalyzedEffect>(m_PowerColor);
			MonoSingleton<GameAudioManager>.Instance.Play2DSound("Paralize_Sound");
			// The data is filled only when the effect was actually added; the paralyze sound plays
			// either way.
			if (_Effect != null)
			{
				ParalyzedEffectData _Data = new ParalyzedEffectData();
				_Data.m_Duration = m_Duration;
				_Data.m_StatusClass = typeof(ParalyzedEffect);
				_Data.m_Color = Color.white;
				_Data.m_CCBehaviorVisual = EFX.STUNNED_FX;
				_Data.m_PowerColor = m_PowerColor;
				_Data.m_PowerElement = m_PowerElement;
				_Effect.Init(_Data);
			}
		}				
	}	
}
