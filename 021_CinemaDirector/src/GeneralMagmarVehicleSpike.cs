/*
 * A spike projectile fired by the drive-by attack. When it hits a collider on the knight layer
 * whose CharacterController is targetable, it plays the shot FX and applies its stored hit data.
 * It then returns to the pool on any contact, so each spike is used up on its first hit. Init must
 * run before any hit, since OnHit reads m_Data.
 */
using UnityEngine;
using BelmeZa;

public class GeneralMagmarVehicleSpike : DirectProjectile
{
	private const string HIT_SFX = "_Hit_SFX";
	private const float FX_LIFETIME = 2;
	private HitData m_HitData;
	private GeneralMagmarVehicleData m_Data;

	public void Init(HitData aHitData, GeneralMagmarVehicleData aData)
	{
		m_HitData = aHitData;
		m_Data = aData;
	}

	public override void Kill()
	{
		PlayingFX pfx = GetComponent<PlayingFX>();
		if (pfx != null)
		{
			pfx.AddToPool();
			pfx = null;
		}
	}

	protected override void OnHit(Collider aOther)
	{

		if(aOther != null && aOther.gameObject.layer == LayerConstants.KNIGHT)
		{
			CharacterController characterController = aOther.GetComponent<CharacterController>();
			if(characterController != null && characterController.IsTargetable())
			{
				MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DriveByData.m_DriveByShot, transform.position, Vector3.zero, FX_LIFETIME, "CombatSpecific");				
				characterController.ReceiveHit(m_HitData);				
			}
		}
		
		Kill();
	}
}
