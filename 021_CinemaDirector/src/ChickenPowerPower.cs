/*
 * Implements a power that rains chicken eggs around the caster. UnleashPower plays an aura on the
 * caster, works out how many eggs fit in the duration at the summon interval, and starts a
 * coroutine that drops one egg per interval. It drops each egg at a random point within the rain
 * radius, using new ChickenPowerEggData and the shared ChickenPowerData. ManagePowerDone stops any
 * eggs still left to drop.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

/// <summary>
/// Chicken eggs falling from the sky
/// </summary>

[System.Serializable]
public class ChickenPowerPower : Power
{
    private ChickenPowerData m_TypedPowerData;
    private PlayingFX m_Aura;
    private int m_NbToSpawn;

    #region Cast Method

    /// <summary>
    /// Prepare for unleash the power
    /// </summary>
    public override void Cast()
    {
        m_TypedPowerData = this.mPowerData.SpecificData as ChickenPowerData;
        // Prepare to casting animation
        this.mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);
    }

    #endregion

    #region Unleash Method

    public override void UnleashPower()
    {
        base.UnleashPower();
        //Aura and sound
        m_Aura = PlayPowerFX(m_TypedPowerData.m_FXAura, this.mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_TypedPowerData.Duration);
        m_Aura.transform.SetParent(this.mCaster.transform);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("Activate", this.mCaster.transform.position, 0f, 500f);
        // The count is cut down to a whole number. For example, a duration of 10 and an interval
        // of 0.75 give 13.33, so 13 eggs drop.
        m_NbToSpawn = (int)(GetDuration() / m_TypedPowerData.m_IntervalSummon);
        // This must be set before any egg is built, because ChickenPowerEgg.Init copies m_Caster
        // into the egg's attack data.
        m_TypedPowerData.m_Caster = this.mCaster;
        StartCoroutine(SpawnEggs());
        
    }

    #endregion

    /// <summary>
    /// The first egg drops at once and each later one after a wait. For example, 13 eggs at 0.75 s
    /// drop from 0 s to 9 s.
    /// </summary>
    private IEnumerator SpawnEggs()
    {
        while (m_NbToSpawn > 0)
        {
            --m_NbToSpawn;
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("EggDrop", this.mCaster.transform.position, 0f, 500f);
            EggDrop();
            yield return new WaitForSeconds(m_TypedPowerData.m_IntervalSummon);
        }
    }
	/// <summary>
	/// spawn eggs around player
	/// </summary>
	private void EggDrop()
    {

        // we get a random pos
        Vector3 pZoneTargetPosition = CombatEnemyUtil.GetRandomZoneTarget(this.mCaster, m_TypedPowerData.m_RainRadius);

        // we init eggdata
        ChickenPowerEggData pChickenPowerEggData = new ChickenPowerEggData()
        {
            m_Explosion = m_TypedPowerData.m_FXExplosion,
            m_ExplosionRadius = m_TypedPowerData.m_ExplosionRadius
        };


        // we play spawn
        pZoneTargetPosition.y = pChickenPowerEggData.m_EggHeight;
        // The spawn height comes from the new egg data's m_EggHeight. The spawned effect must
        // carry a ChickenPowerEgg component for the next line to work.
        PlayingFX pPlayingFX = PlayPowerFX(m_TypedPowerData.m_FXEgg, pZoneTargetPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        ChickenPowerEgg pChickEgg = pPlayingFX.GetComponent<ChickenPowerEgg>();
        pChickEgg.Init(pChickenPowerEggData, m_TypedPowerData);

    }
    #region Private Methods
    /// <summary>
    /// Stop spawning eggs
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // This stops further drops. Eggs that have already dropped keep falling and explode on
        // their own.
        StopAllCoroutines();
    }
    #endregion
}
