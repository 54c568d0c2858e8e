using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BigTurkeyData : PowerData
{
    public RData m_TurkeyFX;

    /// <summary>
    /// Defines the percentage the player's max health the small legs will heal if he collides with one.
    /// </summary>
    public float m_HealPercent= 0.1f;
    
    /// <summary>
    /// A random position is chosen at distance 0 and the spawn radius.
    /// </summary>
    public float m_SpawnRadius = 5;
    
    /// <summary>
    /// How often small legs will spawn.
    /// </summary>
    public float m_SpawnDelay = 2f;

    /// <summary>
    /// The height at which the small legs spawn is <battlefield center> + m_SpawningHeight
    /// </summary>
    public float m_SpawningHeight = 10f;

    /// <summary>
    /// Delay before the big turkey lands to distribute the small legs
    /// </summary>
    public float m_DelayBeforeSpawn = 1f;
}

/// <summary>
/// Drops a turkey above a random spot near the caster. After landing it spawns healing chickens
/// every m_SpawnDelay seconds while any power stays active.
/// </summary>
public class BigTurkeyPower : Power
{
	const string LEG_SFX = "BigTurkey_ChickenLeg_SFX";
    const string DISSAPEAR_SFX = "BigTurkey_Disappear_SFX";
    const string FALLING_SFX = "BigTurkey_Falling_SFX";
    const string LANDING_SFX = "BigTurkey_Landing_SFX";

    const float PADDING = 3f;

    private BigTurkeyData m_PowerData;

    private Vector3 m_SpawnPos;

    private PlayingFX m_Turkey;

    private WaitForSeconds m_SpawnDelay;

    private List<Poulet> m_Chickens;


    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as BigTurkeyData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {

        base.UnleashPower();

        m_Chickens = new List<Poulet>();
        // Cached and reused each loop to avoid allocating a new wait per spawn.
        m_SpawnDelay = new WaitForSeconds(m_PowerData.m_SpawnDelay);

        // The padding and 0.2f are passed to GetRandomPositionAroundCaster as given; the height is
        // added afterwards.
        m_SpawnPos = GetRandomPositionAroundCaster(m_PowerData.m_SpawnRadius,PADDING, null, 0.2f);
        m_SpawnPos.y += m_PowerData.m_SpawningHeight;

        m_Turkey = PlayPowerFX(m_PowerData.m_TurkeyFX, m_SpawnPos, Vector3.zero, GetDuration()+m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FALLING_SFX, m_Turkey.transform);

        StartCoroutine(SpawnChickens());

    }

    private IEnumerator SpawnChickens()
    {
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeSpawn);

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LANDING_SFX, m_Turkey.transform);

        // This loops on the global PowerIsCurrentlyActive flag, not this power's own timer.
        while (MonoSingleton<PowerActivationManager>.Instance.PowerIsCurrentlyActive)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LEG_SFX, m_Turkey.transform);

            Poulet chicken = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, m_Turkey.transform.position, Vector3.zero, 0, "Power").GetComponent<Poulet>();
            // Each chicken receives the power's remaining time, so chickens spawned later live for
            // a shorter time.
            chicken.Init(m_PowerData.m_HealPercent, "Power", m_Turkey.transform.position, true, true, base.RemainingTime);

            m_Chickens.Add(chicken);

            yield return m_SpawnDelay;
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(DISSAPEAR_SFX, m_Turkey.transform);
        
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stop powerRoutine
        StopAllCoroutines();
        // Chickens are pooled only on cancel; on normal completion they are left to expire on
        // their own time.
        if(a_IsPowerCanceled)
        {
            if(m_Chickens != null)
            {
                for(int i = 0; i < m_Chickens.Count; i++)
                {
                    PlayingFX fx = m_Chickens[i].GetComponent<PlayingFX>();

                    if(fx != null)
                    {
                        fx.AddToPool();
                        fx = null;
                    }
                }
            }
        }
    }
}
