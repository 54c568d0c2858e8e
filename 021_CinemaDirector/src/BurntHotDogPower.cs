/*
 * Places a burning grill near the closest enemy. Enemies in its zone take a repeating burn, and
 * any of them that dies while inside drops a hot dog that heals whoever loots it. UnleashPower
 * builds the burn status, starts the sounds, spawns the grill effect and takes its EffectZone,
 * hooking zone entry and exit. Entering subscribes OnDeath to that enemy's death event, and
 * leaving removes it. OnDeath spawns and sets up the lootable. ManagePowerDone unhooks the zone,
 * removes OnDeath from every targetable enemy, disables the zone and stops the loop sound.
 */
using BelmeZa;
using UnityEngine;


public class BurntHotDogPower : Power
{
    private const string APPEAR_SFX = "BurntHotDog_Appear";
    private const string LOOP_SFX   = "BurntHotDog_Loop";
    private const string HOT_DOG_SFX= "BurntHotDog_HotDog";
    private const string HIT_SFX    = "BurntHotDog_Hit";

    /// <summary>
    /// Passed with SPAWN_OFFSET to GetSpawnPositionForClosestEnemy when placing the grill.
    /// </summary>
    private const float PADDING     = 4f;

    private const float SPAWN_OFFSET           = 5f;

    private BurntHotDogData m_PowerData        = null;
    private EffectZone m_Zone                  = null;
    private BurnStatusData m_BurnData          = null;

    /// <summary>
    /// Cleared by the completion callback, so ManagePowerDone only stops a loop that is still
    /// playing.
    /// </summary>
    private AudioObject m_LoopSFX              = null;

    public override void Cast()
    {
        m_PowerData = this.mPowerData.SpecificData as BurntHotDogData;
        mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // A single burn status is added to the zone; the zone applies it to enemies inside at
        // m_TickFrequency, using the flat damage and attack-power percent set below.
        m_BurnData = new BurnStatusData()
        {
            m_Duration                 = -1f,
            m_Caster                   = mCaster,

            m_AudioName                = HIT_SFX,
            m_PoolName                 = "Power",
            PoolName                   = "Power",
            m_PowerColor               = mPowerData.PowerColor,
            m_PowerElement             = mPowerData.m_PowerElement,
            m_WantHitFxParent          = true,
            m_FadeDuration             = m_PowerData.m_WaitingTimeFadeParticules,

            m_DamageColor              = mPowerData.PowerColor,
            HitFrequency               = m_PowerData.m_TickFrequency,

            m_StatusClass              = typeof(BurnEffect),

            m_HitData                  = new HitData(m_PowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
                                         {
                                             AttackPowerPercent = m_PowerData.m_AttackPower,
                                             PowerColor         = mPowerData.PowerColor,
                                         },
        };
      

        GameAudioManager.Instance.Play2DSound(APPEAR_SFX);
        m_LoopSFX = GameAudioManager.Instance.Play2DSound(LOOP_SFX);
        // Play2DSound can return nothing, in which case no callback is attached and
        // ManagePowerDone skips the stop.
        if (m_LoopSFX != null)
        {
            m_LoopSFX.SetPlayingCompleteCallback( (IAudioObject aAudioObject) =>
            {
                m_LoopSFX = null;
            });
        }

        PlayingFX lBurgerFX = PlayPowerFX(m_PowerData.m_BBQFX, 
                                          GetSpawnPositionForClosestEnemy(SPAWN_OFFSET, PADDING), 
                                          Vector3.zero, 
                                          GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, 
                                          GetDuration() );

        // The BBQ effect must carry an EffectZone; it is enabled here and disabled again in
        // ManagePowerDone.
        m_Zone = lBurgerFX.GetComponent<EffectZone>();
        m_Zone.enabled = true;
        m_Zone.AddStatus(m_BurnData);
        m_Zone.OnCharacterAdded   += OnEnemyEnterGrill;
        m_Zone.OnCharacterRemoved += OnEnemyExitGrill;

        PlayPowerFX(m_PowerData.m_FireFX, lBurgerFX.transform.position, Vector3.zero, 
                                          GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, 
                                          GetDuration());
    }

    private void OnEnemyEnterGrill(CharacterController aIntruder)
    {
        // Only enemies currently in the zone are subscribed, so only deaths inside the grill spawn
        // hot dogs.
        aIntruder.DeathReached += OnDeath;
    }

    private void OnEnemyExitGrill(CharacterController aLeaver)
    {
        aLeaver.DeathReached -= OnDeath;
    }

    private void ClearEvents()
    {
        // Unsubscribes from every targetable enemy rather than tracking who entered; removing a
        // handler that is not attached does nothing for a C# event.
        var lEnemies = CombatEnemyUtil.GetTargetableEnemyList();
        foreach(var lEnemy in lEnemies)
        {
            lEnemy.DeathReached -= OnDeath;
        }
    }

    private void OnDeath(CharacterController aCharacter)
    {
        // Unsubscribing first means a later death notification for the same character does not
        // drop a second hot dog.
        aCharacter.DeathReached -= OnDeath;
        GameAudioManager.Instance.Play3DSound(HOT_DOG_SFX, aCharacter.Position, 0f, 500f);

        // The effect's own durations are passed as -1; the pickup's lifetime is set below through
        // m_LifeTime.
        PlayingFX lHotDog = PlayPowerFX(m_PowerData.m_HotDogFX, aCharacter.Position, 
                                        Vector3.zero, -1f, -1f);

        var lHotDogObject = lHotDog.GetComponent<BurntHotDogLootable>();
        // The pickup spawns with an outward burst of m_HotDogExplodeForce and carries
        // m_HealPercent as its heal amount.
        lHotDogObject.Init(aCharacter.Position, true, m_PowerData.m_HotDogExplodeForce, m_PowerData.m_HealPercent);
        lHotDogObject.m_LifeTime = m_PowerData.m_HotDogDuration;
        lHotDogObject.m_WantFloating = false;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // m_Zone is null if the power ends before UnleashPower ran, so each use is guarded.
        if (m_Zone != null)
        {
            m_Zone.OnCharacterAdded -= OnEnemyEnterGrill;
            m_Zone.OnCharacterRemoved -= OnEnemyExitGrill;
        }

        ClearEvents();

        if ( m_Zone != null )
        { 
            m_Zone.enabled = false;
        }

        if (m_LoopSFX != null)
        {
            // The stop value is 0 on cancel and 1 on a normal end.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0.0f : 1.0f);
        }
    }
}
