/*
 * Makes each enemy hit feed health back to the caster while the power runs. Cast keeps the typed
 * data and passes UnleashPower to the caster as a callback. Unleashing starts a looping sound,
 * puts a glow on the weapon bone, and subscribes OnHitEnemy to the caster's hits. Each hit spawns
 * an impact effect and a FollowParticle carrying a heal. ManagePowerDone stops the loop sound and
 * removes the subscription.
 */
using UnityEngine;

public class BladeOfBraveryPower : Power
{
	private BladeOfBraveryData			mTypedPowerData;

	private PlayingFX mWeaponGlowFX;

	private AudioObject m_LoopSFX;

	public override void Cast()
	{
		// The cast gives null if SpecificData is not BladeOfBraveryData, and later members read
		// this field without a check.
		mTypedPowerData = mPowerData.SpecificData as BladeOfBraveryData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_LoopSFX = GameAudioManager.Instance.Play2DSound("Power_BladeOfBravery", 1f, 0f);
		PlayWeaponFX();

		// This subscription lives until ManagePowerDone removes it; every hit until then spawns a
		// heal.
		mCaster.OnHitEnemy += OnHitEnemy;
	}

	private void PlayWeaponFX()
	{
		// Clay, Lance and Macy share the Clay glow effect.
		switch (mCaster.GetKnightType()) 
		{
		case EKnightType.Aaron:	mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_AaronGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, 0, -1, false);	break;
		case EKnightType.Axl:	mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_AxlGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, 0, -1, false);	break;
		case EKnightType.Clay:
		case EKnightType.Lance:
		case EKnightType.Macy:	mWeaponGlowFX = PlayPowerFX(mTypedPowerData.m_ClayGlowFX, mCaster.GetWeaponBone().position, mCaster.GetWeaponBone().up, 0, -1, false);	break;
		}

		// Parenting to the weapon bone with a zero local position and rotation keeps the glow on
		// the weapon as it moves.
		mWeaponGlowFX.SetParent(mCaster.GetWeaponBone());
		mWeaponGlowFX.transform.localPosition = Vector3.zero;
		mWeaponGlowFX.transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
	{
		PlayPowerFX(mTypedPowerData.m_ImpactFX, aEnemy.transform.position, Vector3.forward, 1f, -1f, false);

		Vector3 to = aEnemy.transform.position;
		// The heal particle starts at height 1 above the enemy's position.
		to.y = 1f;

		// The heal is the damage the enemy would take from this hit times HealPercentage, cast to
		// int; for example 80 damage at 0.25 heals 20.
		HealEffectData hedataex = new HealEffectData((int)(aEnemy.GetComponent<EnemyController>().CalculateDamageToReceive( aDamage ) * mTypedPowerData.HealPercentage));
		hedataex.m_PowerElement = mPowerData.m_PowerElement;
		hedataex.m_PowerColor = mPowerData.PowerColor;
		hedataex.m_WantSFX = true;
		hedataex.m_SFX = "BladeOfBravery_Heal_SFX";

		FollowParticle.Param p = new FollowParticle.Param();
		p.m_StartingPoint = aEnemy.transform.position;
		p.m_TargetToHeal = mCaster;
		p.m_Target = mCaster.VisualTransform;
		p.m_HealData = hedataex;

		PlayingFX followParticle = PlayPowerFX(mTypedPowerData.m_HealFX,to, Vector3.forward, 0f, -1f, false);
		// The FollowParticle receives both its settings and its own PlayingFX handle.
		followParticle.gameObject.GetComponent<FollowParticle>().Init(p, followParticle);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Fades the looping sound out over one second instead of cutting it off.
		if (m_LoopSFX != null)
			m_LoopSFX.Stop(1f);

		if (mCaster != null)
			mCaster.OnHitEnemy -= OnHitEnemy;
	}
}
