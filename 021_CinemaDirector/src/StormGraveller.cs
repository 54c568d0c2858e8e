/*
 * Replaces the fire attacks of the inherited enemy with electric ones. When spawning ends it
 * registers as an ally if a power created it and as an enemy otherwise. It then attaches an
 * electric aura at the flame base. The spit fires an electric ball at the target. The
 * self-destruct hits every opposing character within the explosion radius with a strong hit. It
 * then plays a tinted explosion, hides the blink colour and returns the enemy to the pool.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class StormGraveller : GloblinCombustor
{
    private StormGravellerData m_StormGravellerData;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_StormGravellerData = GetEnemyData() as StormGravellerData;
    }

    protected override void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this, true);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }

        m_Fire = PlayEnemyFX(m_StormGravellerData.m_ElectricAuraFX, transform.position);
        // Reuses the inherited fire field and flame base so that the inherited code handling
        // m_Fire also handles the aura.
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }
	
	#region SPIT
	protected override void OnFireSpitted()
	{
		// The ball's damage and impact colours come from this enemy, and it is aimed at the
		// target's position at the moment of the spit.
		PlayingFX fireBall = PlayEnemyFX(m_StormGravellerData.m_SpitFX, m_VisualReference.m_Mouth.transform.position, transform.forward);

		GenericElectricBallProjectile electricBall = fireBall.GetComponent<GenericElectricBallProjectile>();
		electricBall.Init(this, Damage, m_StormGravellerData.m_SpitImpactFX, m_StormGravellerData.m_HitFXColors);
		electricBall.Shoot(m_Target.transform.position, 4f, 2);
	}
	#endregion

	#region SUICIDE
	protected override void Explode()
	{
		KillFireFX();

		AudioManager.Instance.StopSound("FieryGloblin_Fuse_SFX");
		AudioManager.Instance.PlaySound("FieryGloblin_Explode_SFX", 1f, 0, 0);

		HitData hitData = new HitData(m_SpitterExplosionDamage, this);
		hitData.HitStrength = EHitStrength.STRONG;
		// An allied graveller damages enemies; otherwise the explosion damages knights.
		int layerMask = IsAlly() ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;
		List<CharacterController> characters = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplosionRadius, layerMask, null);
		for (int i = 0; i < characters.Count; i++)
		{
			if (characters[i] != null)
			{
				characters[i].ReceiveHit(hitData);
			}
		}

		PlayingFX explodingFX = PlayEnemyFX(m_StormGravellerData.m_ExplodingFX, transform.position, Vector3.zero, 2f);
		explodingFX.SetFxColor(m_StormGravellerData.m_HitFXColors);

		if (m_InstancedSelfDestructMat != null)
		{
    		// Sets the blink colour's alpha to zero so a pooled instance shows no leftover blink.
    		Color color = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
    		color.a = 0;
    		m_InstancedSelfDestructMat.SetColor("_BlinkColor", color);
		}
		
		ReturnToPool(true);
	}
	#endregion
}
