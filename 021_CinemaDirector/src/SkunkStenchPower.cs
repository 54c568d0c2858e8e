using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Skunk_Stench is on cooldown. The skunk has to wait until cooldown ends to be able to use it. The cooldown effect is greyer skunk.
/// Skunk_Stench causes the captin to out a stinky smoke (project 2d sprite from the smoke animation) all around him. The captain keeps on activating the stinky smoke regularly.
/// All enemies caught by the smoke are 25% slowed and scared for X seconds, that’s why they are fleeing the captain.
/// Skunk_Stench ends if 5 seconds pass, the captain is defeated or the skunk stops playing :(
/// </summary>
public class SkunkStenchData : PowerData
{
    public RData m_SmokeFX;
    public RData m_TrailFX;
    public RData m_AuraFX;
    public float m_StenchRange = 3f;
    /// <summary>
    /// Stored as a negative fraction, for example -0.25 for a 25% slow, and passed through
    /// GetNegatifEffect.
    /// </summary>
    public float m_SlowPercent = -0.25f;
    public float m_FartFrequency = 2f;
    public float m_SlowDuration = 2f;
    public float m_FleeDuration = 8f;
    public float m_FleeDistance = 10f;
}

/// <summary>
/// Keeps the aura effect on the caster every frame; the follow loop runs until the object goes back
/// into the pool.
/// </summary>
public class SkunkStenchAura : MonoBehaviour, IPoolableObject
{
    CharacterController m_Caster;


    public void Init( CharacterController aCaster )
    {
        m_Caster = aCaster;
        StartCoroutine( FollowPlayer() );
    }


    IEnumerator FollowPlayer()
    {
        while( true )
        {
            this.transform.position = m_Caster.transform.position;
            yield return null;
        }
    }


    public void OnEnterPool()
    {
        StopAllCoroutines();
    }


    public void OnExitPool()
    {
    }
}

/// <summary>
/// When a skunk uses this power, multiple fart puffs will appear all over it
/// Enemies that get close to this puff are slowed and then fled in the direction oppposite the puff's direction
/// </summary>
public class SkunkStenchPower : Power
{
    SkunkStenchData m_TypedPowerData;
    PlayingFX m_AuraFX;
    List<CharacterController> m_EnemyList;
    ChangeMoveSpeedEffectData m_EffectData;
    FleeParams m_FleeParams;
    bool m_IsPowerDone;

    const float FART_LIFETIME = 4f;
    const string FLEE_ID = "Flee";
    const string APPEAR_SFX = "Appear_SFX";
    const string FART_SFX = "Fart_SFX";
    const string LOOP_SFX = "Loop_SFX";

    public SkunkStenchPower()
    {
    }


    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SkunkStenchData;
        mCaster.CastPower( mPowerData.PowerID, UnleashPower );
    }


    public override void UnleashPower()
    {
        base.UnleashPower();

        m_IsPowerDone = false;

        // init the slow
        m_EnemyList = new List<CharacterController>();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( APPEAR_SFX, mCaster.transform, 1f );

        m_EffectData = new ChangeMoveSpeedEffectData();
        m_EffectData.SpeedMultiplier = GetNegatifEffect( m_TypedPowerData.m_SlowPercent );
        m_EffectData.m_StatusClass = typeof( ChangeMoveSpeedEffect );
        m_EffectData.m_PowerColor = mPowerData.PowerColor;
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;

        m_FleeParams = new FleeParams()
        {
            m_Duration = m_TypedPowerData.m_FleeDuration,
            m_CasterGO = mCaster.gameObject,
            m_FleeRange = m_TypedPowerData.m_FleeDistance,
            m_TrailFX = m_TypedPowerData.m_TrailFX,
            m_Icon = EFX.FEAR_ICON,
            m_PoolName = "Power",
        };

        // The aura's lifetime adds the particle fade time to the power duration, with the fade
        // starting when the power ends.
        m_AuraFX = PlayPowerFX( m_TypedPowerData.m_AuraFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() );
        m_AuraFX.GetComponent<SkunkStenchAura>().Init( mCaster );

        StartCoroutine( WaitAndMakeFarts() );
        StartCoroutine( StartLoopSFX() );
    }


    /// <summary>
    /// The loop sound starts 1.5 seconds in and only lasts for the power's remaining time at that
    /// moment.
    /// </summary>
    IEnumerator StartLoopSFX()
    {
        yield return new WaitForSeconds( 1.5f );
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( LOOP_SFX, mCaster.transform, 1f, MonoSingleton<PowerActivationManager>.Instance.RemainingTime );
    }


    /// <summary>
    /// The first puff only comes after one full interval; with a 2 second interval and a 5 second
    /// power that gives puffs at 2 and 4 seconds.
    /// </summary>
    IEnumerator WaitAndMakeFarts()
    {
        while( !m_IsPowerDone )
        {
            yield return new WaitForSeconds( m_TypedPowerData.m_FartFrequency );

            // player made a fart
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( FART_SFX, mCaster.transform, 1f );

            PlayPowerFX( m_TypedPowerData.m_SmokeFX, mCaster.transform.position, Vector3.zero, FART_LIFETIME + m_TypedPowerData.m_WaitingTimeFadeParticules, FART_LIFETIME );

            // enemies near that fart
            m_EnemyList = CombatEnemyUtil.GetEnemiesInRange( mCaster.transform.position, m_TypedPowerData.m_StenchRange );

            ApplySlowAndFear();

            m_EnemyList.Clear();
        }
    }


    void ApplySlowAndFear()
    {
        for( int i = 0; i < m_EnemyList.Count; i++ )
        {
            CharacterController enemy = m_EnemyList[i];
            if( enemy != null && !enemy.IsDead() )
            {
                // Both durations are capped by the power's remaining time: with 1.2 s left, the
                // slow lasts 1.2 s, not 2.
                float myDuration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime; // use the remaining time for the power in order to keep the trail as long as possible
                if( myDuration > m_TypedPowerData.m_SlowDuration )
                {
                    myDuration = m_TypedPowerData.m_SlowDuration;
                }

                float myFleeDuration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime; // use the remaining time for the power in order to keep the trail as long as possible
                if( myFleeDuration > m_TypedPowerData.m_FleeDuration )
                {
                    myFleeDuration = m_TypedPowerData.m_FleeDuration;
                }

                // Flee
                enemy.GetCrowdControlled( new CrowdControlledInfo( FLEE_ID, typeof( FleeBehaviour ), ECrowdControlPriority.FEARED, m_TypedPowerData.GenericData.PowerColor, m_FleeParams ) );

                // Apply slow
                ChangeMoveSpeedEffect slowEffect = enemy.AddStatusEffect<ChangeMoveSpeedEffect>( m_EffectData.m_PowerColor );
                if( slowEffect != null )
                {
                    // One effect data object is shared, so its duration is set just before each
                    // Init.
                    m_EffectData.m_Duration = myDuration;
                    slowEffect.Init( m_EffectData );
                }
            }
        }
    }


    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        // Flee is released from every living enemy when the power ends, not only from those hit by
        // a puff, so no enemy keeps fleeing afterwards.
        m_IsPowerDone = true;
        StopAllCoroutines();

        // See if enemies end up fleeing
        List<CharacterController> enemies = CombatEnemyUtil.GetAliveEnemyList();
        for( int i = 0; i < enemies.Count; i++ )
        {
            CharacterController enemy = enemies[i];
            if( enemy != null )
            {
                if( enemy.IsCrowdControlled( FLEE_ID ) )
                {
                    enemy.ReleaseCrowdControl( FLEE_ID );
                }
            }
        }
    }
}
