/*
 * While active, answers each hit the caster takes from another targetable character with return
 * damage: flat base damage plus a counter-attack share of the damage the caster receives. An
 * attacker whose squared XZ distance is at most 25 is hit at once, with an impact effect at its
 * position. A farther attacker is chased by a projectile that deals the damage when it arrives.
 * UnleashPower subscribes OnReceiveHit and starts the aura and the looping sound, and
 * ManagePowerDone undoes both. One HitData built in Cast is reset and reused for every return hit.
 */
using BelmeZa;
using ObreVik;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonOfJusticePower : Power 
{
    /// <summary>
    /// Compared against a squared distance, so 25 means 5 units.
    /// </summary>
    private const float RANGE_TRESHOLD = 25;
    /// <summary>
    /// Also squared: the projectile hits when it is within 1 unit on the XZ plane.
    /// </summary>
    private const float HIT_TRESHOLD = 1;
    /// <summary>
    /// Seconds the impact effect fades and FadeoutProjectile waits.
    /// </summary>
    private const float HIT_FX_FADE_START = 1f;

    private PlayingFX mAuraFX;

	private DragonOfJusticeData mTypedPowerData;
	
	private AudioObject m_MagicLoopSfx;

    /// <summary>
    /// Created in UnleashPower, so OnReceiveHit depends on UnleashPower having run first.
    /// </summary>
    private List<PlayingFX> m_Projectile;

    private HitData hitData;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as DragonOfJusticeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        // The hitter starts as null and is set by ResetHitData before each return hit.
        hitData = new HitData(0, null, mPowerData.m_PowerElement);
        hitData.PowerColor = mPowerData.PowerColor;
        hitData.HitSoundName = "DragonOfJusticeReturnDamage_SFX";
    }

	public override void UnleashPower()
	{
		base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_DragonOfJustice");

        mAuraFX = PlayPowerFX(mTypedPowerData.m_AuraFX, new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z), Vector3.forward,(GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules), GetDuration());
		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_MagicLoopSfxLinkage);
		
		if (m_MagicLoopSfx != null) 
		{
			// Clearing the reference when the sound finishes stops ManagePowerDone from stopping a
			// sound that has already ended.
			m_MagicLoopSfx.SetPlayingCompleteCallback(delegate {

				m_MagicLoopSfx = null;
			
			});
		}

        m_Projectile = new List<PlayingFX>();
		
		mAuraFX.transform.SetParent(mCaster.transform);
		
        mCaster.OnReceiveHit += OnReceiveHit;
    }

    void OnReceiveHit(HitData aHitData)
    {
        // Hits from the caster itself, from no hitter or from untargetable hitters are ignored.
        if (aHitData.Hitter != null && aHitData.Hitter.IsTargetable() && aHitData.Hitter != mCaster)
        {
            // Squared XZ distance. For example, dx 3 and dz 4 gives 25, which is not above 25, so
            // the hitter is hit at once.
            if ((aHitData.Hitter.transform.position.x - mCaster.transform.position.x) 
                *  (aHitData.Hitter.transform.position.x - mCaster.transform.position.x) 
                + (aHitData.Hitter.transform.position.z - mCaster.transform.position.z) 
                * (aHitData.Hitter.transform.position.z - mCaster.transform.position.z) > RANGE_TRESHOLD)
            {
                PlayingFX projectile = PlayPowerFX(mTypedPowerData.m_ProjectileFX, mCaster.transform.position, (aHitData.Hitter.transform.position - mCaster.transform.position).normalized);
                m_Projectile.Add(projectile);
                // The damage is computed now, at hit time, and used later when the projectile
                // arrives.
                StartCoroutine(RevengeHit(aHitData.Hitter, mCaster.CalculateDamageToReceive(aHitData), projectile));
            }
            else
            {

                int returnDamage = mTypedPowerData.m_FlatBaseDamage + PowerUtil.GetCounterAttackDamage(mCaster.CalculateDamageToReceive(aHitData), mTypedPowerData.m_AttackPowerPercentToReturn, mPowerData.PowerColor);
                hitData.ResetHitData(returnDamage, 0, 0, aHitData.Hitter);

                aHitData.Hitter.ReceiveHit(hitData);
                // With no projectile passed, only an impact effect is shown at the hitter's
                // position.
                StartCoroutine(FadeoutProjectile(aHitData.Hitter.transform.position));
            }

            
        }
    }

    protected IEnumerator RevengeHit(CharacterController aEnemy, int aDamage, PlayingFX aProjectile)
    {
        // Each frame, Lerp moves the projectile a fraction of the remaining gap (speed 0.2 times a
        // 0.016 delta gives about 0.3%) toward the enemy's current position.
        while ((aEnemy.transform.position.x - aProjectile.transform.position.x)
            * (aEnemy.transform.position.x - aProjectile.transform.position.x)
                + (aEnemy.transform.position.z - aProjectile.transform.position.z)
            * (aEnemy.transform.position.z - aProjectile.transform.position.z)  > HIT_TRESHOLD)
        {
            aProjectile.transform.position = Vector3.Lerp(aProjectile.transform.position, aEnemy.transform.position, mTypedPowerData.m_ProjectileSpeed * Time.deltaTime);
            yield return null;
        }


        // An enemy that died while the projectile was in flight takes no damage, but the impact
        // fade still plays.
        if (!aEnemy.IsDead())
        {
            int returnDamage = mTypedPowerData.m_FlatBaseDamage + PowerUtil.GetCounterAttackDamage(aDamage, mTypedPowerData.m_AttackPowerPercentToReturn, mPowerData.PowerColor);
            hitData.ResetHitData(returnDamage, 0, 0, aEnemy);
            hitData.DamageElement = mPowerData.m_PowerElement;
            aEnemy.ReceiveHit(hitData);
        }
        // The fade is awaited so the coroutine ends only after the impact effect has run.
        yield return StartCoroutine(FadeoutProjectile(aEnemy.transform.position, aProjectile));
    }

    private IEnumerator FadeoutProjectile(Vector3 aHitterPosition, PlayingFX aProjectile = null)
    {
        PlayingFX projectileFade = null;
        if (aProjectile != null)
        {
            // The impact appears where the projectile stopped, and the projectile is then returned
            // to its pool.
            projectileFade = PlayPowerFX(mTypedPowerData.m_ImpactFX, aProjectile.transform.position, Vector3.zero, 0, HIT_FX_FADE_START);
            m_Projectile.Remove(aProjectile);
            aProjectile.AddToPool();
        }
        else
        {
            projectileFade = PlayPowerFX(mTypedPowerData.m_ImpactFX, aHitterPosition, Vector3.zero, 0, HIT_FX_FADE_START);
        }


        float time = 0;
        while(time < HIT_FX_FADE_START)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        if (projectileFade != null) m_Projectile.Remove(projectileFade);

    }

    protected override void ManagePowerDone (bool a_IsPowerCanceled)
    {
        // The Unity null check covers a caster that has already been destroyed.
        if (mCaster)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
        }
        // Stops chasing projectiles, so no return damage lands after the power ends.
        base.StopAllCoroutines();

        if (m_MagicLoopSfx != null)
        {
            m_MagicLoopSfx.Stop();
            m_MagicLoopSfx = null;
        }
        
        if (m_Projectile != null) m_Projectile.Clear();
    }

}
