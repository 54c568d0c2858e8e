/*
 * Runs one sand tornado: it confuses (blinds) enemies as the tornado lets them go, clears their
 * blindness and damage-over-time effects on the ways they can leave, and ends the power on a
 * timer. Init must run first; it builds the blinded list, sets up the base tornado and starts the
 * stop timer. The base tornado class calls the override hooks as enemies are hit, spun, released
 * or killed. Each blinded enemy sits in m_BlindCC with two event handlers subscribed, and every
 * removal path unsubscribes both. When the timer ends, blinded enemies stay confused, and the
 * power is forced done only if none remain blinded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SandTornado : AbstractTornado
{
    private const string CONFUSED_EFFECT_ID = "ConfusedTornado";

    private SandTornadoData m_Data;
    /// <summary>
    /// Blind length after PowerUtil.GetEffect scales the data value by the power colour; it is
    /// passed to every confusion applied.
    /// </summary>
    private float m_BlindDuration;
    private PlayingFX m_SelfFX = null;
    /// <summary>
    /// Set by the stop timer or PowerDone. Once true, no new enemy is blinded and ReleaseEnemies no
    /// longer strips blindness.
    /// </summary>
    private bool m_TornadoEnded = false;
    /// <summary>
    /// Enemies this tornado has confused. Each entry has EnemyIsReleasedFromBlind and
    /// RemoveBlindness subscribed on that enemy.
    /// </summary>
    private List<CharacterController> m_BlindCC = null;

    protected override AbstractTornadoData Data { get { return m_Data; } }

    public void Init(Vector3 aDirection, CharacterController aCaster, SandTornadoData aData, float aTornadoTime, PlayingFX aSelfPlayingFX, HitData aHitData)
    {
        // The list is created before anything else so the hooks and PowerDone can use it.
        m_BlindCC = new List<CharacterController>();

        m_Data = aData;
        InitTornado(aDirection, aCaster, aData);
        m_SelfFX = aSelfPlayingFX;
        m_TornadoEnded = false;

        m_BlindDuration = PowerUtil.GetEffect(aData.m_BlindDuration, aData.GenericData.PowerColor);

        // The stop coroutine runs on this component, so PowerDone's StopAllCoroutines cancels it.
        StartCoroutine(StopTornadoAfterDelay(aTornadoTime));
    }

    protected override void NotSpinningEnemyLeaveTornado(CharacterController aCharacter)
    {
        base.NotSpinningEnemyLeaveTornado(aCharacter);
        RemoveDamageOverTimeEffect(aCharacter);
    }

    /// <summary>
    /// Calls base.PowerDone rather than this class's override, so blinded enemies keep their
    /// confusion after the tornado itself ends.
    /// </summary>
    private IEnumerator StopTornadoAfterDelay(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        m_SelfFX.FadeAndAddToPool(m_Data.m_WaitingTimeFadeParticules);
        base.PowerDone(false);

        m_TornadoEnded = true;
        // If enemies are still blinded, the power is not forced done at this point.
        if (m_BlindCC.Count == 0)
            PowerActivationManager.Instance.ForcePowerDone(m_Data.GenericData.PowerID);
    }

    protected override void ReleaseEnemies()
    {
        // While the tornado is still running, released spinning enemies lose blindness and damage
        // over time, and enemies inside but not spinning lose damage over time. After it has
        // ended, only the base release runs.
        if (!m_TornadoEnded)
        {
            foreach (CharacterController cc in m_SpinningEnemies)
            {
                RemoveBlindness(cc);
                RemoveDamageOverTimeEffect(cc);
            }

            foreach (CharacterController cc in m_InTornadoNotSpinningEnemies)
            {
                RemoveDamageOverTimeEffect(cc);
            }
        }

        base.ReleaseEnemies();
    }

    protected override void EnemyIsReleasedFromTornado(CharacterController aCharacter)
    {
        base.EnemyIsReleasedFromTornado(aCharacter);
        // An enemy is blinded as it leaves the tornado, not while it is inside.
        BlindEnemyIfPossible(aCharacter);
        RemoveDamageOverTimeEffect(aCharacter);
    }

    protected override void OnHitEnemy_Post(CharacterController aCharacter, bool aSpin)
    {
        base.OnHitEnemy_Post(aCharacter, aSpin);
        // A new hit from the tornado ends any blindness it gave this enemy earlier.
        RemoveBlindness(aCharacter);
        FXManager.Instance.PlayFX(m_Data.m_SandTornadoImpactFX, aCharacter.transform.position, Vector3.zero, 1f, "Power", 1.5f, false, false);
    }

    protected override void OnEnemyDeath(CharacterController aCharacter)
    {
        base.OnEnemyDeath(aCharacter);
        RemoveBlindness(aCharacter);
    }

    public override void PowerDone(bool aIsCanceled)
    {
        // Stops the pending timer so it cannot call base.PowerDone or ForcePowerDone a second
        // time.
        StopAllCoroutines();
        m_TornadoEnded = true;

        // Null when PowerDone runs before Init.
        if (m_BlindCC != null)
        {
            CharacterController cc = null;
            for (int i = 0; i < m_BlindCC.Count; i++)
            {
                cc = m_BlindCC[i];
                cc.CrowdControlledBehaviorDone -= EnemyIsReleasedFromBlind;
                cc.DeathReached -= RemoveBlindness;
                if(cc.HasCrowdControl(CONFUSED_EFFECT_ID))
                    cc.ReleaseCrowdControl(CONFUSED_EFFECT_ID);
                RemoveDamageOverTimeEffect(cc);
            }
            m_BlindCC.Clear();
        }

        base.PowerDone(aIsCanceled);
    }

    /// <summary>
    /// Also subscribed to DeathReached, so a dying enemy leaves the list. List.Remove does nothing
    /// if the enemy is not in it.
    /// </summary>
    private void RemoveBlindness(CharacterController aCharacter)
    {
        aCharacter.DeathReached -= RemoveBlindness;
        aCharacter.CrowdControlledBehaviorDone -= EnemyIsReleasedFromBlind;	
        if(aCharacter.HasCrowdControl(CONFUSED_EFFECT_ID))
            aCharacter.ReleaseCrowdControl(CONFUSED_EFFECT_ID);
        m_BlindCC.Remove(aCharacter);
        RemoveDamageOverTimeEffect(aCharacter);
    }

    private void EnemyIsReleasedFromBlind(CharacterController aCharacter, string aCrowdControlId)
    {
        // CrowdControlledBehaviorDone fires when any crowd control ends, so only this tornado's
        // confusion id is handled.
        if (aCrowdControlId != CONFUSED_EFFECT_ID)
            return;

        aCharacter.CrowdControlledBehaviorDone -= EnemyIsReleasedFromBlind;
        aCharacter.DeathReached -= RemoveBlindness;
        m_BlindCC.Remove(aCharacter);
    }

    private void BlindEnemyIfPossible(CharacterController aCharacter)
    {
        if (m_TornadoEnded)
            return;
        // Skips dead enemies and ones already listed, which prevents double subscription. The
        // enemy is listed only if GetCrowdControlled accepts the confusion.
        if (!aCharacter.IsDead() && !m_BlindCC.Contains(aCharacter) && aCharacter.GetCrowdControlled(new CrowdControlledInfo(CONFUSED_EFFECT_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.BLIND, m_Data.GenericData.PowerColor, m_BlindDuration, EFX.BLIND_ICON)))
        {
            m_BlindCC.Add(aCharacter);
            aCharacter.CrowdControlledBehaviorDone += EnemyIsReleasedFromBlind;
            aCharacter.DeathReached += RemoveBlindness;
        }
    }

    /// <summary>
    /// Ends the enemy's DamageOverTimeEffect component if it has one; it does nothing otherwise.
    /// </summary>
    private void RemoveDamageOverTimeEffect(CharacterController aCharacter)
    {
        DamageOverTimeEffect dot = aCharacter.GetComponent<DamageOverTimeEffect>();

        if (dot != null)
            dot.EndEffect();
    }
}
