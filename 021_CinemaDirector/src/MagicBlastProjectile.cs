/*
 * Drives one falling Magic Blast projectile once MagicBlastPower calls Init with the data, the
 * target, the shared enemy dictionary and the hit data. When its trigger meets a collider on the
 * enemy layer, it plays the explosion FX and sound and damages every targetable enemy within
 * m_ExplodeRadius. It then removes its target from the dictionary, which ends the power's homing
 * loop and pools the projectile.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class MagicBlastProjectile : MonoBehaviour
{
	private const int MASK_ENEMY_PROP = 1 << 10;
	private const int MASK_ENEMY = 1 << 16;

	private MagicBlastData m_PowerData;
    private CharacterController m_Target;
    private Dictionary<CharacterController, PlayingFX> m_Enemies;
	private HitData m_HitData;

    public void Init(MagicBlastData aData, CharacterController aTarget, Dictionary<CharacterController, PlayingFX> aEnemies, HitData aHitData)
    {
        m_PowerData = aData;
        m_Target = aTarget;
        m_Enemies = aEnemies;
		m_HitData = aHitData;
    }

	private void OnTriggerEnter(Collider aCol)
	{
		// Colliders on the enemy prop layer are skipped before the enemy check, and any other
		// layer does nothing.
		if(((1 << aCol.gameObject.layer) & MASK_ENEMY_PROP) != 0)
		{
			return;
		}
		else if(((1 << aCol.gameObject.layer) & MASK_ENEMY) != 0)
		{

			Explode();

            m_Enemies.Remove(m_Target);
		}
	}

	private void Explode()
    {
		PlayingFX fxRef = FXManager.Instance.PlayFX(m_PowerData.m_genericPower_ExplosionFX , gameObject.transform.position , Vector3.zero , 1f , "Power" , -1 , false);
        fxRef.GetComponent<FXStartColor>().SetColor(m_PowerData.m_FXColors);

        GameAudioManager.Instance.Play3DSound(m_PowerData.m_EnemyHitSFX , fxRef.transform.position);

        ApplyDamage();
	}


	private void ApplyDamage()
	{
		var enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(transform.position , m_PowerData.m_ExplodeRadius , null , MASK_ENEMY);

        for (int i = 0; i < enemiesToHit.Count; i++)
        {
            if (enemiesToHit[i] != null && enemiesToHit[i].IsTargetable())
            {
                enemiesToHit[i].ReceiveHit(m_HitData);
            }
        }
    }
}
