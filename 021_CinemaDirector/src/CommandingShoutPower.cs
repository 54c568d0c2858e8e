/*
 * While active, every hit the caster receives outside the cooldown heals the caster, turns it
 * toward the attacker and fires a shout effect whose effect zone stuns the characters it catches.
 * The Cooldown coroutine blocks retriggers for m_Cooldown seconds. Each shout effect removes its
 * own hit-effect handler when it returns to the pool. ManagePowerDone unsubscribes from hits and
 * stops the loop sound, sharply on cancel or with a fade otherwise.
 */
using System;
using UnityEngine;
using System.Collections;
using BelmeZa;


public class CommandingShoutPower : Power
{
    private CommandingShoutData m_TypedPowerData;
    private StunnedEffectData m_StunnedEffectData;
    private AudioObject m_LoopSfx;
    private bool m_IsCoolingdown;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as CommandingShoutData;
        mCaster.CastPower( mPowerData.PowerID, UnleashPower );
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_IsCoolingdown = false;
        // This subscription drives the whole power. ManagePowerDone removes it.
        mCaster.OnReceiveHit += OnReceiveHit;

        m_StunnedEffectData = new StunnedEffectData()
        {
            m_Duration = PowerUtil.GetDuration( m_TypedPowerData.m_StunDuration, mPowerData.PowerColor ),
            m_StatusClass = typeof( StunnedEffect ),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Icon = EFX.STUNNED_FX,
            m_PoolName = "Power"
        };

        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_AppearSfx );
        m_LoopSfx = MonoSingleton< GameAudioManager >.Instance.Play2DSound( m_TypedPowerData.m_LoopSfx );
        if( m_LoopSfx != null )
        {
            // The field is cleared when the loop finishes on its own, so ManagePowerDone only
            // stops a sound that is still playing.
            m_LoopSfx.SetPlayingCompleteCallback( aAudioObject => m_LoopSfx = null );
        }

        AddAuraFx();
    }

    private void AddAuraFx()
    {
        PlayingFX lEffect = base.PlayPowerFX( m_TypedPowerData.m_AuraFx, mCaster.VisualTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration() );
        // SimpleFollow keeps the aura on the caster's visual as it moves.
        lEffect.gameObject.GetComponent< SimpleFollow >().m_Target = mCaster.VisualTransform;
    }

    private void OnReceiveHit( HitData a_HitData )
    {
        if( m_IsCoolingdown )
        {
            return;
        }

        mCaster.DirectHeal( m_TypedPowerData.m_HealingRatio );

        Vector3 lAttacPosition;
        // The aim point is set to the caster's height, so LookAt only turns the caster and does
        // not tilt it.
        if( a_HitData.Hitter != null )
        {
            lAttacPosition = a_HitData.Hitter.Position;
            lAttacPosition.y = mCaster.Position.y;
        }
        else if( CombatEnemyUtil.GetTargetableEnemyList().Count > 0 )
        {
            lAttacPosition = CombatEnemyUtil.GetClosestEnemy( mCaster.Position ).Position;
            lAttacPosition.y = mCaster.Position.y;
        }
        else
        {
            lAttacPosition = mCaster.Position;
            // With no hitter and no enemy, a random point one unit away on the xz circle is used.
            // For example, 90° gives an offset of +1 on z.
            float lRandomAngleRadians = UnityEngine.Random.value * 360 * Mathf.Deg2Rad;
            lAttacPosition.x += Mathf.Cos( lRandomAngleRadians );
            lAttacPosition.z += Mathf.Sin( lRandomAngleRadians );
        }

        mCaster.transform.LookAt( lAttacPosition );

        Attack();
    }

    private void Attack()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound( m_TypedPowerData.m_ShootSfx );
        PlayingFX lEffect = base.PlayPowerFX( m_TypedPowerData.m_AttackFx, mCaster.VisualTransform.position, Vector3.zero, m_TypedPowerData.m_AttackFxDuration, -1);
        // The shout faces the direction the caster now faces.
        lEffect.transform.forward = mCaster.transform.forward;
        // When the effect returns to the pool, OnAddedToPool removes both handlers added here.
        lEffect.OnAddedToPool += OnAddedToPool;

        CommandingShoutAttack lCommandingShoutAttack = lEffect.gameObject.GetComponent<CommandingShoutAttack>();
        lCommandingShoutAttack.EnableCollision( true );
        lCommandingShoutAttack.m_EffectZone.OnCharacterAdded += OnCharacterAdded;
        lCommandingShoutAttack.m_EffectZone.AddStatus( m_StunnedEffectData );

        // Stopping and then starting restarts the full cooldown from the latest shout.
        base.StopCoroutine( "Cooldown" );
        base.StartCoroutine( "Cooldown" );
    }

    private void OnCharacterAdded( CharacterController a_Enemy )

    {
        var lEffect = base.PlayPowerFX( m_TypedPowerData.m_HitFx, a_Enemy.VisualTransform.position, Vector3.zero, m_TypedPowerData.m_HitFxDuration, -1 );
        // The hit effect is parented to the character so that it follows it.
        lEffect.transform.SetParent( a_Enemy.VisualTransform, true );
    }

    private void OnAddedToPool( PlayingFX a_Fx )
    {
        a_Fx.OnAddedToPool -= OnAddedToPool;
        CommandingShoutAttack lCommandingShoutAttack = a_Fx.gameObject.GetComponent<CommandingShoutAttack>();
        lCommandingShoutAttack.m_EffectZone.OnCharacterAdded -= OnCharacterAdded;
    }

    private IEnumerator Cooldown()
    {
        m_IsCoolingdown = true;

        float time = m_TypedPowerData.m_Cooldown;
        // Counts down with deltaTime, so the cooldown runs on scaled game time.
        while( time > 0 )
        {
            time -= Time.deltaTime;
            yield return null;
        }

        m_IsCoolingdown = false;
    }

    protected override void ManagePowerDone( bool a_IsPowerCanceled )
    {
        if( mCaster != null )
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
        }

        base.StopCoroutine( "Cooldown" );

        // On cancel the loop stops at once. On a normal end it fades out over m_LoopSfxFadeOut.
        if( a_IsPowerCanceled )
        {
            if( m_LoopSfx != null )
            {
                m_LoopSfx.Stop();
            }
        }
        else if( m_LoopSfx != null )
        {
            m_LoopSfx.Stop( m_TypedPowerData.m_LoopSfxFadeOut );
        }
    }
}
