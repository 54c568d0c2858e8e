/*
 * Runs a power that drops six chili effects around the caster and makes enemies held in the
 * burned-enemy dictionary explode when they die. Cast fetches the typed data and hands
 * UnleashPower to the caster as a callback. UnleashPower attaches an aura and a loop sound to the
 * caster and starts DropChilis, which spawns the chilis one by one and gives each the shared chili
 * list, the shared burned-enemy dictionary and OnDeathReached. A death explosion damages every
 * targetable enemy near the dying one. ManagePowerDone stops spawning, explodes any enemies still
 * in the dictionary through FadeOutEnemiesEffect, and either pools or disarms the chilis depending
 * on whether the power was canceled.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ChiliConCarnagePower : Power
{
    /// <summary>
    /// Number of chilis DropChilis spawns, one per loop pass.
    /// </summary>
    const int CHILI_NUMBER = 6;
    /// <summary>
    /// Each chili effect starts this many units above its ground point.
    /// </summary>
    const float FALLING_HEIGHT = 10f;

    /// <summary>
    /// Bounds, in seconds, of the random wait between two chili spawns.
    /// </summary>
    const float MIN_DELAY = 0.2f;
    const float MAX_DELAY = 0.8f;

    /// <summary>
    /// Seconds the loop sound takes to fade out when the power ends.
    /// </summary>
    const float FADE_OUT_DELAY = 2f;
    /// <summary>
    /// Passed as the duration of every explosion effect.
    /// </summary>
    const float EXPLOSION_DELAY = 1.5f;

    /// <summary>
    /// Every spawned chili. DropChilis fills it, each chili's Init receives it, and ManagePowerDone
    /// walks it, nulling entries on cancel.
    /// </summary>
    private List<PlayingFX> mChilis;

    private ChiliConCarnageData m_TypedPowerData;
    private HitData m_PepperHitData;
    private HitData m_DeathHitData;

    /// <summary>
    /// Maps each enemy to its burn visual. Every chili shares it. OnDeathReached removes one entry
    /// at a time, and ManagePowerDone clears it all at once.
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_BurnedEnemies;
    private PlayingFX m_CasterAuraFX;
    private AudioObject m_LoopSFX;
    private Coroutine m_DropChilisRoutine;

    public ChiliConCarnagePower()
	{

	}

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ChiliConCarnageData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The aura lives for the power duration plus the particle fade wait, for example 8 s + 2 s
        // = 10 s. It is parented to the caster so it follows them.
        m_CasterAuraFX = PlayPowerFX(m_TypedPowerData.m_KnightAuraFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_CasterAuraFX.transform.SetParent(mCaster.transform);
        m_CasterAuraFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_AuraFXColor);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSFX, m_CasterAuraFX.transform);
        if(m_LoopSFX != null)
        {
            // The callback drops the reference once the sound ends, so ManagePowerDone does not
            // try to fade a finished sound.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => 
            {
                m_LoopSFX = null;
            });
        }

        // Kept so ManagePowerDone can stop further spawns if the power ends early.
        m_DropChilisRoutine = StartCoroutine(DropChilis());
    }
    IEnumerator DropChilis()
    {
        float totalDelay = 0f;
        float randomDelay = 0f;

        // Fresh collections are made for each run, and all chilis from this cast share these two
        // instances.
        mChilis = new List<PlayingFX>();
        m_BurnedEnemies = new Dictionary<CharacterController, PlayingFX>();

        m_PepperHitData = new HitData(m_TypedPowerData.m_PepperBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_PepperHitData.PowerColor = mPowerData.PowerColor;
        m_PepperHitData.AttackPowerPercent = m_TypedPowerData.m_PepperAP;

        m_DeathHitData = new HitData(m_TypedPowerData.m_DeathBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_DeathHitData.PowerColor = mPowerData.PowerColor;
        m_DeathHitData.AttackPowerPercent = m_TypedPowerData.m_DeathAP;

        for (int i = 0; i < CHILI_NUMBER; i++)
        {
            Vector3 pos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, m_TypedPowerData.m_PepperZoneRadius);
            // A point outside the arena is moved to the nearest arena position, so no chili lands
            // out of bounds.
            if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(pos))
            {
                pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, pos);
            }
            PlayingFX chili = PlayPowerFX(m_TypedPowerData.m_PepperFX, pos + Vector3.up * FALLING_HEIGHT, Vector3.zero, 0f, m_TypedPowerData.m_WaitingTimeFadeParticules);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FallingSFX, chili.transform);
            // totalDelay is the sum of all waits before this chili. With waits of 0.5 s and 0.3 s,
            // the third chili gets 0.8 s; the sixth always gets between 1.0 s and 4.0 s.
            chili.GetComponent<ChiliConCarnage>().Init(m_TypedPowerData, m_PepperHitData, mChilis, m_BurnedEnemies, totalDelay, OnDeathReached);
            mChilis.Add(chili);

            randomDelay = UnityEngine.Random.Range(MIN_DELAY, MAX_DELAY);
            totalDelay += randomDelay;
            // The wait after the sixth chili only delays the end of the coroutine.
            yield return new WaitForSeconds(randomDelay);
        }
    }

    void OnDeathReached(CharacterController aEnemy)
    {
        // Unsubscribing first makes each enemy's death trigger exactly one explosion.
        aEnemy.DeathReached -= OnDeathReached;
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_ExplodeSauceFX, aEnemy.transform.position, Vector3.zero, EXPLOSION_DELAY, "Power");
        ApplyDeathDamage(aEnemy);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_DeathExplosionSFX, aEnemy.transform);

        // Removing the entry keeps FadeOutEnemiesEffect from exploding this enemy a second time
        // when the power ends.
        if (m_BurnedEnemies.ContainsKey(aEnemy))
        {
            PlayingFX visual;
            m_BurnedEnemies.TryGetValue(aEnemy, out visual);
            visual.AddToPool();
            m_BurnedEnemies.Remove(aEnemy);
        }
    }
    void ApplyDeathDamage(CharacterController aEnemy)
    {
        // Every targetable enemy within m_explodeRadius of the given enemy takes the death hit;
        // untargetable ones are skipped.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(aEnemy.transform.position, m_TypedPowerData.m_explodeRadius);
        for (int i = 0; i < enemies.Count; ++i)
        {
            if (enemies[i].IsTargetable())
            {
                enemies[i].ReceiveHit(m_DeathHitData);
            }
        }
    }
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_DropChilisRoutine != null)
        {
            StopCoroutine(m_DropChilisRoutine);
            m_DropChilisRoutine = null;
        }
        // Started on the CoroutineManager instance rather than on this component.
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(FadeOutEnemiesEffect());

        if (mChilis != null)
        {
            for (int i = 0; i < mChilis.Count; i++)
            {
                if (mChilis[i] != null)
                {
                    // On cancel, each chili is told, returned to the pool and its slot nulled. On
                    // a normal end, the chili stays but its collider is turned off so it hits
                    // nothing more.
                    if (a_IsPowerCanceled)
                    {
                        mChilis[i].GetComponent<ChiliConCarnage>().OnPowerDone(a_IsPowerCanceled);
                        mChilis[i].AddToPool();
                        mChilis[i] = null;
                    }
                    else
                    {
                        mChilis[i].gameObject.GetComponent<Collider>().enabled = false;
                    }
                }
            }
        }

        if(a_IsPowerCanceled)
        {
            // On a normal end the aura is left to expire by the lifetime set in UnleashPower.
            if (m_CasterAuraFX != null)
            {
                m_CasterAuraFX.AddToPool();
            }
        }        

        // The dictionary is cleared in the same frame the fade coroutine starts; that
        // coroutine has already copied the burn visuals before this Clear.
        if (m_BurnedEnemies != null)
        {
            m_BurnedEnemies.Clear();
            // The loop sound fades over two seconds, and only once DropChilis has run, because the
            // dictionary is created only there.
            if(m_LoopSFX != null)
            {
                m_LoopSFX.FadeOut(FADE_OUT_DELAY);
            }
        }
    }

    private IEnumerator FadeOutEnemiesEffect()
    {
        if (m_BurnedEnemies != null)
        {
            if (m_TypedPowerData)
            {
                // A copy of the visuals is needed because the dictionary is emptied before the
                // wait below ends.
                List<PlayingFX> burnVisuals = new List<PlayingFX>(m_BurnedEnemies.Values);
                foreach (KeyValuePair<CharacterController, PlayingFX> kvp in m_BurnedEnemies)
                {
                    // Each remaining enemy explodes as if it had died: the emitters stop, the
                    // death hit lands around it, and its death callback is removed so a later
                    // death adds no second explosion.
                    MonoSingleton<FXManager>.Instance.StopParticleEmitters(kvp.Value.gameObject);
                    MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_ExplodeSauceFX, kvp.Key.transform.position, Vector3.zero, EXPLOSION_DELAY, "Power");
                    ApplyDeathDamage(kvp.Key);

					MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_DeathExplosionSFX, gameObject.transform);

	                kvp.Key.DeathReached -= OnDeathReached;
                }

                // Visuals return to the pool only after the fade wait, which lets their particles
                // die out.
                yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);

                foreach (PlayingFX visual in burnVisuals)
                {
                    visual.AddToPool();
                }
            }
        }
    }
}
