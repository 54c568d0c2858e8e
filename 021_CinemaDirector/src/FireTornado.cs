/*
 * Adds burn FX to a tornado's captured enemies. The base class drives capture and release and
 * calls these overrides. Each override keeps m_TargetFXs in step: a character's FX fades over 1 s
 * when it leaves, is released or dies. All FX are cleared when the enemies are released or the
 * power ends.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class FireTornado : AbstractTornado
{
    private FireTornadoData m_Data;

    private Dictionary<CharacterController, PlayingFX> m_TargetFXs;

    protected override AbstractTornadoData Data
    {
        get { return m_Data; }
    }

	public virtual void Init(Vector3 aDirection, CharacterController aCaster, FireTornadoData aData)
	{
		// Stored before InitTornado so the Data override already returns it.
		m_Data = aData;

		InitTornado(aDirection, aCaster, aData);

		m_TargetFXs = new Dictionary<CharacterController, PlayingFX>();
	}

	protected override void OnHitEnemy_Post(CharacterController aCharacter, bool aSpin)
	{
		// With m_RespectImmunity on, only spinning enemies get burn FX.
		if(!aSpin && m_Data.m_RespectImmunity)
		{
			return;
		}

		// Enemies immune to the power's color get no FX.
		if(!aCharacter.IsImmuneToColor(m_Data.GenericData.PowerColor))
		{
			PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BlastBurnFX, 
	                                               aCharacter.transform.position, Vector3.forward, 0f, "Power");
	
			fx.transform.SetParent(aCharacter.transform);
			
			m_TargetFXs.Add(aCharacter, fx);
		}
	}

	protected override void NotSpinningEnemyLeaveTornado(CharacterController aCharacter)
	{
		if(m_TargetFXs.ContainsKey(aCharacter))
		{
			RemoveFXFromDict(aCharacter);
		}
		base.NotSpinningEnemyLeaveTornado(aCharacter);
	}

	protected override void ReleaseEnemies ()
	{
		base.ReleaseEnemies ();

		// The base release runs first; then each remaining FX fades over 1 s and the map is
		// emptied.
		foreach (KeyValuePair<CharacterController, PlayingFX> pair in m_TargetFXs)
		{
			if(m_TargetFXs.ContainsKey(pair.Key)) 
			{
				pair.Value.FadeAndAddToPool(1f);
			}			
		}

		m_TargetFXs.Clear();
	}

	protected override void EnemyIsReleasedFromTornado(CharacterController aCharacter)
	{
		if(m_TargetFXs.ContainsKey(aCharacter))
		{
			RemoveFXFromDict(aCharacter);
		}

		base.EnemyIsReleasedFromTornado(aCharacter);
	}

	protected override void OnEnemyDeath(CharacterController aCharacter)

	{
		if(m_TargetFXs.ContainsKey(aCharacter))
		{
			RemoveFXFromDict(aCharacter);
		}

		base.OnEnemyDeath(aCharacter);
	}

	/// <summary>
	/// Every caller checks ContainsKey first, so TryGetValue finds an FX here.
	/// </summary>
	private void RemoveFXFromDict(CharacterController aKey)
	{
		PlayingFX fx;
		m_TargetFXs.TryGetValue(aKey, out fx);
		fx.FadeAndAddToPool(1f);
		m_TargetFXs.Remove(aKey);
	}

	public override void PowerDone(bool aIsCanceled)
	{
		// Cancel pools the FX at once; a normal end fades them over 1 s. Either way the map is
		// cleared before base.PowerDone runs.
		if(aIsCanceled)
		{
			foreach (KeyValuePair<CharacterController, PlayingFX> pair in m_TargetFXs)
			{
				pair.Value.AddToPool();
			}
		}
		else
		{
			foreach (KeyValuePair<CharacterController, PlayingFX> pair in m_TargetFXs)
			{
				pair.Value.FadeAndAddToPool(1f);
			}

		}

		m_TargetFXs.Clear();

		base.PowerDone(aIsCanceled);
	}
}
