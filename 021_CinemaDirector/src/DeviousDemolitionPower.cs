/*
 * Casts a power that detonates a timed pattern of explosions around one ground point and damages
 * the opposing side. When mCaster is set, Cast passes UnleashPower to that caster's CastPower;
 * otherwise it stores the enemy caster and activates the power through PowerActivationManager for
 * its duration. UnleashPower fixes the center point, builds the two hit payloads and starts
 * ExplosionSequence. The sequence fires four small booms at one distance, then four at a second
 * distance, then a large centered boom that hits twice. ManagePowerDone ends the sequence and the
 * camera shake.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class DeviousDemolitionPower : Power
{
    /// <summary>
    /// Set by Cast and read by every later method, so Cast must run before UnleashPower or the
    /// coroutine.
    /// </summary>
    DeviousDemolitionData m_TypedPowerData;
    /// <summary>
    /// Whichever caster ran Cast; its IsKnight result picks the targets and whether warning signs
    /// appear.
    /// </summary>
    CharacterController m_PowerCaster;
    /// <summary>
    /// Center of the pattern, chosen in UnleashPower with its height forced to 0.
    /// </summary>
    Vector3 m_SpawnPoint;
    CombatCamera m_Cam;

    /// <summary>
    /// Built once per unleash and shared by every boom; the small payload also drives the large
    /// boom's first hit.
    /// </summary>
    HitData m_SmallHitData;
    HitData m_LargeHitData;

    public override void Cast()
    {
        // The `as` cast gives null if SpecificData is a different type.
        m_TypedPowerData = mPowerData.SpecificData as DeviousDemolitionData;

        if (mCaster != null)
        {
            m_PowerCaster = this.mCaster;
            this.mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.DEVIOUS_DEMOLITION, m_TypedPowerData.Duration);
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Unleashing power occurs after the cast finishes, here's where the actual ability should occur.

        // first set the point where the boom should happen.
        m_SpawnPoint = FunctionUtil.uSetY(this.GetRandomPositionAroundCenter(1.0f, 0.0f, null, 0.2f), 0.0f);
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        // Non-knight casters scale AP by the boss ratio: with m_SmallBoomAP 2 and m_BossDmgRatio
        // 0.5, a knight deals 2 and any other caster deals 1.
        m_SmallHitData = new HitData(m_TypedPowerData.m_SmallBoomDamage, m_PowerCaster, this.mPowerData.m_PowerElement)
        {
            PowerColor = this.mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_SmallBoomAP * (this.IsCasterKnight ? 1f : m_TypedPowerData.m_BossDmgRatio),
            FxPoolName = "Power"
        };

        m_LargeHitData = new HitData(m_TypedPowerData.m_LargeBoomDamage, m_PowerCaster, this.mPowerData.m_PowerElement)
        {
            PowerColor = this.mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_LargeBoomAP * (this.IsCasterKnight ? 1f : m_TypedPowerData.m_BossDmgRatio),
            FxPoolName = "Power"
        };


        // next play the aura FX that symbolizes a power cast on the caster.
        this.PlayAuraFX(this.m_TypedPowerData.m_AuraFX, this.m_TypedPowerData.m_ForbiddenFXColors);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedPowerData.m_AppearSFX);


        // lastly call the exploding sequence, "ExplosionSequence"
        StartCoroutine("ExplosionSequence");
    }

    public IEnumerator ExplosionSequence()
    {
        // Only non-knight casters show signs: the center plus two rings of four, matching the boom
        // positions, followed by m_WarningDuration of waiting.
        if (!m_PowerCaster.IsKnight())
        {
            // spawn 3D warning sign then delay the boom sequence
            SpawnWarning(m_SpawnPoint);
            SpawnWarning(m_SpawnPoint + Vector3.left * m_TypedPowerData.m_FirstBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.right * m_TypedPowerData.m_FirstBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.forward * m_TypedPowerData.m_FirstBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.back * m_TypedPowerData.m_FirstBoomDistance);

            SpawnWarning(m_SpawnPoint + Vector3.left * m_TypedPowerData.m_SecondBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.right * m_TypedPowerData.m_SecondBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.forward * m_TypedPowerData.m_SecondBoomDistance);
            SpawnWarning(m_SpawnPoint + Vector3.back * m_TypedPowerData.m_SecondBoomDistance);

            yield return new WaitForSeconds(m_TypedPowerData.m_WarningDuration);
        }

        // For a non-knight caster the first booms come after warning duration plus this delay, for
        // example 1.5 s plus 0.5 s gives 2 s.
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeExplosion);

        // spawn the small booms around
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_FirstBoomSFX);
        // Each boom queries targets on its own, so a character inside the radius of several small
        // booms is hit once per boom.
        Boom(m_SpawnPoint + Vector3.left * m_TypedPowerData.m_FirstBoomDistance);
        Boom(m_SpawnPoint + Vector3.right * m_TypedPowerData.m_FirstBoomDistance);
        Boom(m_SpawnPoint + Vector3.forward * m_TypedPowerData.m_FirstBoomDistance);
        Boom(m_SpawnPoint + Vector3.back * m_TypedPowerData.m_FirstBoomDistance);

        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenSmallBooms);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_SecondBoomSFX);
        Boom(m_SpawnPoint + Vector3.left * m_TypedPowerData.m_SecondBoomDistance);
        Boom(m_SpawnPoint + Vector3.right * m_TypedPowerData.m_SecondBoomDistance);
        Boom(m_SpawnPoint + Vector3.forward * m_TypedPowerData.m_SecondBoomDistance);
        Boom(m_SpawnPoint + Vector3.back * m_TypedPowerData.m_SecondBoomDistance);

        // delay the big boom
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeLargeBoom);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ThirdBoomSFX);
        PlayPowerFX(m_TypedPowerData.m_LargeBoomFX, m_SpawnPoint, Vector3.zero, m_TypedPowerData.m_LargeBoomDuration + m_TypedPowerData.m_LargeBoomFadeoutDuration, m_TypedPowerData.m_LargeBoomDuration);

        // The short wait puts the first large hit 0.1 s after the large FX begins.
        yield return new WaitForSeconds(0.1f);
        // first boom, does a smaller shake 
        if (m_Cam != null)
            m_Cam.AddCameraShake(m_TypedPowerData.m_SmallBoomShake);

        // get all the enemies in range and does the damage.
        FunctionUtil.uForEach(GetValidTarget(m_SpawnPoint, m_TypedPowerData.m_LargeBoomRadius), (aCharacter) =>
        {
            aCharacter.ReceiveHit(m_SmallHitData);
        });

        // After this delay the stronger shake and the large payload land on whoever is in range at
        // that moment.
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeLargeBoomShake);

        // much larger shake.
        if (m_Cam != null)
            m_Cam.AddCameraShake(m_TypedPowerData.m_LargeBoomShake);

        // apply damage again to the enemies in range with the larger hit
        FunctionUtil.uForEach(GetValidTarget(m_SpawnPoint, m_TypedPowerData.m_LargeBoomRadius), (aCharacter) =>
        {
            aCharacter.ReceiveHit(m_LargeHitData);
        });
    }

    /// <summary>
    /// Plays the small FX for its duration plus fadeout, shakes the camera if one exists and hits
    /// every valid target within m_SmallBoomRadius of aPosition.
    /// </summary>
    public void Boom(Vector3 aPosition)
    {
        PlayPowerFX(m_TypedPowerData.m_SmallBoomFX, aPosition, Vector3.zero, m_TypedPowerData.m_SmallBoomDuration + m_TypedPowerData.m_SmallBoomFadeoutDuration, 
                    m_TypedPowerData.m_SmallBoomDuration);

        // small boom does a small cam shake
        if (m_Cam != null)
            m_Cam.AddCameraShake(m_TypedPowerData.m_SmallBoomShake);    
        
        // get all the enemies in range and does the damage.
        FunctionUtil.uForEach(GetValidTarget(aPosition, m_TypedPowerData.m_SmallBoomRadius), (aCharacter) =>
        {
            aCharacter.ReceiveHit(m_SmallHitData);
        });
    }

    /// <summary>
    /// The sign reuses the small boom's lifetime values, so it stays for the small boom's duration
    /// plus fadeout.
    /// </summary>
    public void SpawnWarning(Vector3 aPosition)
    {
        PlayPowerFX(m_TypedPowerData.m_SignFX, aPosition, Vector3.zero, m_TypedPowerData.m_SmallBoomDuration + m_TypedPowerData.m_SmallBoomFadeoutDuration,
                    m_TypedPowerData.m_SmallBoomDuration);
    }

    /// <summary>
    /// A knight caster targets enemies; any other caster targets the knight and its allies.
    /// </summary>
    public List<CharacterController> GetValidTarget(Vector3 aOrigin, float aRadius)
    {
        if (m_PowerCaster.IsKnight())
        {
            // if caster is the knight, target the enemies
            return CombatEnemyUtil.FindEnemiesInRange(aOrigin, aRadius);
        }
        else 
        {
            // otherwise target the knight and its allies
            return CombatEnemyUtil.FindKnightAndAlliesInRange(aOrigin, aRadius);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping the coroutines cancels any booms and hits not yet fired.
        StopAllCoroutines();
        // in case the cam shake is still going
        if (m_Cam != null)
            m_Cam.StopCamShake();
    }
}
