/*
 * SirTauntalotData holds the tuning values, and SirTauntalotPower uses them once the caster's cast
 * completes. It spawns a bot effect at the current combat zone's center, knocks back nearby
 * enemies, and starts the bot moving. A TargetHelper, refreshed on every Update, turns targetable
 * enemies toward the bot and gives them a taunt icon. Each enemy it accepts is also recorded in
 * m_EnemyList, so ManagePowerDone can remove the icons. On a normal end the loop sound fades out
 * and the bot leaves with a puff; on cancel the sound stops at once and the bot is only unhooked.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Data class for Sir Taunts-A-Lot
/// </summary>
public class SirTauntalotData : PowerData
{
    [Header( "VFX" )]
    public RData m_BotFx = null;
    public RData m_CastingInFx = null;
    public RData m_CastingPuffFx = null;
    public RData m_OnomatopeeFx = null;
    [Header( "Bot Data" )]
    public float m_AppearKnockBackExplosion = 20f;
    public float m_AppearKnockBackRadius = 4f;
    public float m_RotationSpeed = 10f;
    public float m_PositionSpeed = 3f;
    public float m_FootstepInterval = 0.23f;
    [Header( "SFX" )]
    public string m_AppearSfx = "SirTauntalotAppear";
    public string m_LoopSfx = "SirTauntalotLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_FootstepSfx = "SirTauntalotFootstep";
    public string m_HitSfx = "SirTauntalotHit";
    /// <summary>
    /// Extends the bot effect's lifetime past GetDuration, and is subtracted from it for the
    /// onomatopoeia's second timing argument.
    /// </summary>
    public float m_BotFxFade = 0.1f;
    /// <summary>
    /// Applied as a local position after the cast-in effect is parented to the caster's visual
    /// transform.
    /// </summary>
    public Vector3 m_CastingInFxOffset = new Vector3( -0.3f, 0f, 0.3f );
    public float m_CastingInFxFade = 0.1f;
    public float m_CastingPuffFxDuration = 2f;
    public float m_CastingPuffFxYOffset = 2f;
}

/// <summary>
/// Sir Taunts-A-Lot casts a robot: 
/// -That explodes in the position at the beginning, slightly knocking back the enemies
/// -That moves around forcing all enemies to attack it
/// -That explodes in the end, slightly knocking back the enemies
/// </summary>
public class SirTauntalotPower : Power
{
    SirTauntalotData m_TypedPowerData;
    SirTauntalotBot m_Bot;
    List<CharacterController> m_EnemyList;
    TargetHelper m_TargetHelper;
    AudioObject m_LoopSfx = null;
    Vector3 m_BotPosition;

    public SirTauntalotPower()
    {
    }


    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SirTauntalotData;
        // UnleashPower is handed over as a callback, so the bot appears when the caster's cast
        // finishes, not during Cast.
        mCaster.CastPower( mPowerData.PowerID, UnleashPower );
    }


    public override void UnleashPower()
    {
        base.UnleashPower();

        CombatZone combatZone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        // With no combat zone, the bot is placed where the camera's screen center (0.5, 0.5)
        // projects at a distance of 100.
        m_BotPosition = combatZone != null ? combatZone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio( CombatManager.Instance.GetCamera, new Vector2( 0.5f, 0.5f ), 100f );

        // A new list on every unleash; ManagePowerDone clears it and sets it to null.
        m_EnemyList = new List<CharacterController>();

        CreateBot();
        AddCastingFx( mCaster.VisualTransform );
    }


    void Update()
    {
        // The helper exists only between CreateBot and DeleteTargetHelper, so outside that window
        // Update does nothing.
        if( m_TargetHelper != null )
        {
            m_TargetHelper.UpdateTargets();
        }
    }


    void AddCastingFx( Transform aTransform )
    {
        // Lifetime is the power duration plus the fade; with a 10 second duration and the 0.1
        // default fade it lasts 10.1 seconds.
        PlayingFX castingInFX = PlayPowerFX( m_TypedPowerData.m_CastingInFx, aTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_CastingInFxFade );
        // After parenting, localPosition is overwritten, so the effect follows the caster at
        // m_CastingInFxOffset.
        castingInFX.transform.SetParent( aTransform, true );
        castingInFX.transform.localPosition = m_TypedPowerData.m_CastingInFxOffset;
    }


    void AddPuffFx( Vector3 aPosition )
    {
        // Vector3 is a struct, so raising y here leaves the caller's position unchanged.
        aPosition.y += m_TypedPowerData.m_CastingPuffFxYOffset;
        PlayPowerFX( m_TypedPowerData.m_CastingPuffFx, aPosition, Vector3.zero, m_TypedPowerData.m_CastingPuffFxDuration );
    }


    void CreateBot()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( m_TypedPowerData.m_AppearSfx, m_BotPosition );
        PlayingFX botFx = PlayPowerFX( m_TypedPowerData.m_BotFx, m_BotPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_BotFxFade );
        // The bot component comes from the spawned effect object; events are subscribed before
        // Init and Move.
        m_Bot = botFx.gameObject.GetComponent<SirTauntalotBot>();
        m_Bot.OnHitReceived += OnBotHitReceived;
        m_Bot.OnFootstepReady += OnFootstepReady;
        m_Bot.Init( m_TypedPowerData.m_RotationSpeed, m_TypedPowerData.m_PositionSpeed, m_TypedPowerData.m_FootstepInterval );

        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent( m_TypedPowerData.m_LoopSfx, m_Bot.transform, 1f );
        if( m_LoopSfx != null )
        {
            m_LoopSfx.SetPlayingCompleteCallback( delegate( IAudioObject aAudioObject )
            {
                // Clearing the reference when the loop ends keeps ManagePowerDone from stopping a
                // sound that has already finished.
                m_LoopSfx = null;
            } );
        }

        AddPuffFx( m_BotPosition );
        // The helper only gathers targets once Update calls UpdateTargets.
        CreateTargetHelper();
        KnockBackEnemies();
        AddOnomatopeeFx();

        m_Bot.Move();
    }


    void OnBotHitReceived()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( m_TypedPowerData.m_HitSfx, m_Bot.transform.position );
    }


    void OnFootstepReady()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound( m_TypedPowerData.m_FootstepSfx, m_Bot.transform.position );
    }


    void KnockBackEnemies()
    {
        CharacterController[] enemies = CombatEnemyUtil.GetEnemiesInRange( m_BotPosition, m_TypedPowerData.m_AppearKnockBackRadius ).ToArray();
        for( int i = 0; i < enemies.Length; i++ )
        {
            // Force and radius come from the data, with the bot's spawn position as the blast
            // origin.
            enemies[i].KnockBack( m_TypedPowerData.m_AppearKnockBackExplosion, m_BotPosition, m_TypedPowerData.m_AppearKnockBackRadius );
        }
    }


    void AddOnomatopeeFx()
    {
        PlayingFX onomatopeeFx = PlayPowerFX( m_TypedPowerData.m_OnomatopeeFx, m_Bot.transform.position, Vector3.zero, GetDuration(), GetDuration() - m_TypedPowerData.m_BotFxFade );
        // Makes the onomatopoeia effect track the moving bot.
        onomatopeeFx.gameObject.GetComponent<SimpleFollow>().m_Target = m_Bot.transform;
    }


    void CreateTargetHelper()
    {
        // RefreshTargetRule supplies the candidate list; the helper reports joins and leaves
        // through the other two callbacks.
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded,
            OnCharacterRemoved = OnCharacterRemoved,
            RefreshTargetRule = RefreshTargetRule,
        };
    }


    void DeleteTargetHelper()
    {
        if( m_TargetHelper != null )
        {
            // Callbacks are cut before ClearTargets; icons on enemies still in m_EnemyList are
            // removed by the loop in ManagePowerDone.
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }
    }


    void OnCharacterAdded( CharacterController aCharacter )
    {
        // Enemies immune to crowd control or status effects are dropped from the helper and never
        // tracked, iconed or retargeted.
        if( aCharacter.IsImmuneToCrowdControl || aCharacter.IsImmuneToStatusEffect )
        {
            m_TargetHelper.RemoveTarget( aCharacter );
            return;
        }
        m_EnemyList.Add( aCharacter );
        aCharacter.AddIcon( EFX.TAUNT_ICON, "Power" );
        ( aCharacter as EnemyController ).SetTarget( m_Bot );
    }


    void OnCharacterRemoved( CharacterController aCharacter )
    {
        m_EnemyList.Remove( aCharacter );
        aCharacter.RemoveIcon( EFX.TAUNT_ICON, "Power" );
    }


    List<CharacterController> RefreshTargetRule()
    {
        // Every targetable enemy qualifies; there is no range limit.
        return CombatEnemyUtil.GetTargetableEnemyList();
    }


    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        DeleteTargetHelper();
        if( m_EnemyList != null )
        {
            // The helper is deleted first, so nothing else edits the list while this loop runs.
            int count = m_EnemyList.Count;
            for( int i = 0; i < count; i++ )
            {
                m_EnemyList[i].RemoveIcon( EFX.TAUNT_ICON, "Power" );
            }
            m_EnemyList.Clear();
            m_EnemyList = null;
        }

        // A normal end gets a graceful exit; a cancel tears down abruptly.
        if( !a_IsPowerCanceled )
        {
            if( m_LoopSfx != null )
            {
                // Fades over m_LoopSfxFadeOut seconds (0.5 by default).
                m_LoopSfx.Stop( m_TypedPowerData.m_LoopSfxFadeOut );
            }

            if( m_Bot != null )
            {
                m_Bot.OnHitReceived -= OnBotHitReceived;
                m_Bot.OnFootstepReady -= OnFootstepReady;

                // The puff appears where the bot stands now, which differs from the spawn point
                // after it has moved.
                AddPuffFx( m_Bot.transform.position );
                m_Bot.ToOut();
                m_Bot = null;
            }
        }
        else
        {
            if( m_LoopSfx != null )
            {
                // No fade, puff or ToOut on cancel: the bot is only unsubscribed and forgotten.
                m_LoopSfx.Stop();
            }

            if( m_Bot != null )
            {
                m_Bot.OnHitReceived -= OnBotHitReceived;
                m_Bot.OnFootstepReady -= OnFootstepReady;
                m_Bot = null;
            }
        }
    }
}
