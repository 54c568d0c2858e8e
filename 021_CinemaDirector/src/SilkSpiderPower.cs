/*
 * Drives a timed area power. A web is placed on the enemy nearest the caster, or ahead of the
 * caster when there is none, and it paralyzes enemies that enter it. After a delay a spider
 * appears on the web, then explodes, damaging enemies in a radius and poisoning the enemies the
 * web caught. The list of caught enemies is created here and handed to SilkSpiderWeb, which fills
 * it, so both classes share one list. The power is reported done once that list is empty, whether
 * enemies died to the blast, died to poison or were never caught.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SilkSpiderPower : Power
{
    private SilkSpiderData mTypedPowerData;   
    private PlayingFX m_WebFX;
    private PlayingFX m_SpiderFX;
    private PlayingFX m_ExplosionFX;

    /// <summary>
    /// Shared with the web component, which adds targetable enemies when they enter and removes
    /// them when they leave; it is null after ManagePowerDone.
    /// </summary>
    private List<CharacterController> m_PoisonnedEnemies;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SilkSpiderData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_PoisonnedEnemies = new List<CharacterController>();
        // GetSpawnPosition searches for the closest enemy again, so the web lands under the enemy
        // the caster now faces.
        CharacterController L_TargetedEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if (L_TargetedEnemy != null)
        {
            mCaster.transform.LookAt(L_TargetedEnemy.transform.position);
        }
        m_WebFX = PlayPowerFX(mTypedPowerData.m_SpiderWebFX, GetSpawnPosition(), Vector3.zero);
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( "SilkSpider_WebAppear", m_WebFX.transform.position);
		// Hands over the fresh list, so the enemies the web paralyzes become the ones that are
		// later poisoned.
		m_WebFX.GetComponent<SilkSpiderWeb>().Init(mTypedPowerData, m_PoisonnedEnemies);

        StartCoroutine(SpawnSpider());
    }

    private Vector3 GetSpawnPosition()
    {
        Vector3 position = mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_AppearDistanceFromKnight;
        CharacterController L_TargetedEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if(L_TargetedEnemy != null)
        {
            position = L_TargetedEnemy.transform.position;
        }

        return position;
    }

    private IEnumerator<WaitForSeconds> SpawnSpider()
    {
        // The spider appears m_WaitSpiderTimer seconds after the web and explodes m_SpiderDuration
        // later; the web's paralysis lasts the sum of both, so it covers this whole wait.
        yield return new WaitForSeconds(mTypedPowerData.m_WaitSpiderTimer);
        m_SpiderFX = PlayPowerFX(mTypedPowerData.m_SpiderFX, m_WebFX.transform.position, Vector3.zero);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( "SilkSpider_SpiderAppear", m_SpiderFX.transform.position);

        yield return new WaitForSeconds(mTypedPowerData.m_SpiderDuration);

        m_SpiderFX.AddToPool();
        m_ExplosionFX = PlayPowerFX(mTypedPowerData.m_ExplosionFX, m_SpiderFX.transform.position, Vector3.zero, mTypedPowerData.m_ExposionDuration);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound( "SilkSpider_Explosion_SFX", m_ExplosionFX.transform.position);

        AttackEnemies();

		// Runs on the CoroutineManager rather than on this power, so StopAllCoroutines in
		// ManagePowerDone does not stop the web from going back to the pool.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FadeOutSpiderWeb());

        // Paralysis is lifted before poison is applied, and AttackEnemies has already dropped the
        // enemies killed by the blast.
        m_WebFX.GetComponent<SilkSpiderWeb>().RemoveParalysedEffect(m_PoisonnedEnemies);

        AddPoisonEffect();

        // Covers the case where no enemy was caught: the list is empty and no death event will
        // fire, so the power ends after one second.
        StartCoroutine(WaitToCheckForcePowerDone());
    }

    private IEnumerator<WaitForSeconds> FadeOutSpiderWeb()
    {
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_WebFX.gameObject);

        yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);

        if (m_WebFX != null)
        {
            m_WebFX.AddToPool();
        }
    }

    private void AttackEnemies()
    {
        // Damage is centred on the web, not on the caster, and the hit data is built once and
        // reused for every enemy.
        List<CharacterController> L_HitEnemies = CombatEnemyUtil.GetEnemiesInRange(m_WebFX.transform.position, mTypedPowerData.m_ExplodeRadius, null, (int)LayerMaskConstants.ENEMY);
        HitData L_HitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        L_HitData.PowerColor = mPowerData.PowerColor;
        L_HitData.AttackPowerPercent = mTypedPowerData.m_ExplosionAttackPercent;
        for (int i = 0; i < L_HitEnemies.Count; ++i)
        {
            L_HitEnemies[i].ReceiveHit(L_HitData);
            // An enemy killed here is not watched for DeathReached by this power, so it is dropped
            // from the poison list at once.
            if (L_HitEnemies[i].IsDead())
            {
                m_PoisonnedEnemies.Remove(L_HitEnemies[i]);
                CheckForcePowerDone();
            }
        }
    }

    private void AddPoisonEffect()
    {
        // One status data object is shared by all poisoned enemies; its duration depends on the
        // power colour through PowerUtil.GetDuration.
        PoisonStatusData L_PoisonStatusData = new PoisonStatusData
        {
            m_PowerColor = mPowerData.PowerColor,
            HitFrequency = mTypedPowerData.m_PoisonAttackFrequence,
            m_Duration = PowerUtil.GetDuration(mTypedPowerData.m_PosionEffectDuration, mPowerData.PowerColor),
            m_PowerElement = mPowerData.m_PowerElement,
            m_HitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement) { AttackPowerPercent = mTypedPowerData.m_PoisionAttackPercent, PowerColor = mPowerData.PowerColor }
        };

        // The list is tested for null again on every pass, so the loop stops if ManagePowerDone
        // drops the list while it runs.
        for (int i = 0; m_PoisonnedEnemies != null && i < m_PoisonnedEnemies.Count; ++i)
        {
            if (!m_PoisonnedEnemies[i].IsDead())
            {
                PoisonEffect L_StatusEffect = m_PoisonnedEnemies[i].GetComponent<PoisonEffect>();
                L_StatusEffect = m_PoisonnedEnemies[i].AddStatusEffect<PoisonEffect>(mPowerData.PowerColor, false);
                if (L_StatusEffect != null)
                {
                    // Death is watched only for enemies that actually got the poison effect, and
                    // those deaths drive the power's end.
                    m_PoisonnedEnemies[i].DeathReached += OnDeathReached;
					L_StatusEffect.Init(L_PoisonStatusData);                        
                }
            }
            else
            {
                // Removing inside the forward loop shifts the next element into slot i, so the
                // index is stepped back to visit that enemy this pass.
                m_PoisonnedEnemies.Remove(m_PoisonnedEnemies[i]);
                --i;
                CheckForcePowerDone();
            }
        }
    }

    private IEnumerator<WaitForSeconds> WaitToCheckForcePowerDone()
    {
        yield return new WaitForSeconds(1f);
        CheckForcePowerDone();
    }

    private void CheckForcePowerDone()
    {
        // A null list means ManagePowerDone has already run.
        if (m_PoisonnedEnemies != null && m_PoisonnedEnemies.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // Unsubscribes first, so each death counts only once for this power.
        aEnemy.DeathReached -= OnDeathReached;
        if (m_PoisonnedEnemies != null)
        {
            m_PoisonnedEnemies.Remove(aEnemy);
        }

        CheckForcePowerDone();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops SpawnSpider and the one-second check, so no explosion or poison follows a cancel.
        StopAllCoroutines();

        if (m_PoisonnedEnemies != null)
        {
            for (int i = 0; i < m_PoisonnedEnemies.Count; ++i)
            {
                m_PoisonnedEnemies[i].DeathReached -= OnDeathReached;
            }
            m_PoisonnedEnemies.Clear();
            m_PoisonnedEnemies = null;
        }
    }
}
