/*
 * Spawns a swinging baboon near the closest enemy, which carries and drops bombs over and over
 * until the power ends. Cast requests the cast with UnleashPower as its callback. UnleashPower
 * builds the shared hit data, spawns the baboon FX, picks a random starting side and starts the
 * drop loop. Each cycle moves the baboon, attaches a new bomb to its bomb transform, releases the
 * bomb after m_DropDelay, and after m_SwingDelay swings to the other side. ManagePowerDone stops
 * the loop and returns the baboon FX to the pool.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class TickingBaboonPower : Power
{
    private const string SWING_SFX = "TickingBaboon_Swing";
    private const string DROP_SFX = "TickingBaboon_Drop";

    private const float BOMB_DURATION = 6.0f;

    private const string RIGHT_TRIGGER = "LtoR";
    private const string LEFT_TRIGGER = "RtoL";
    private const string START_RIGHT = "StartRight";
    private const string START_LEFT = "StartLeft";

    private TickingBaboonData m_PowerData = null;
    private Animator m_Animator = null;

    private PlayingFX m_BaboonFX = null;
    private PlayingFX m_BombFX = null;

    private TickingBaboonBaboon m_Baboon = null;

    private HitData m_HitData = null;

    private bool m_IsRight = false;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as TickingBaboonData;
        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_HitData = new HitData(m_PowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_AttackPower,
            PowerColor = m_PowerData.GenericData.PowerColor
        };

        m_BaboonFX = PlayPowerFX(
            m_PowerData.m_BaboonFX,
            GetSpawnPositionForClosestEnemy(),
            Vector3.zero,
            GetDuration());

        m_Baboon = m_BaboonFX.GetComponentInChildren<TickingBaboonBaboon>();

        m_Animator = m_Baboon.m_Animator;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWING_SFX, m_BaboonFX.transform);

        // With int bounds Random.Range excludes the upper bound, so 0 and 1 are equally likely.
        string trigger = Random.Range(0, 2) == 0 ? START_RIGHT : START_LEFT;

        // The loop reads m_IsRight to pick its first swing, so START_RIGHT leads to RIGHT_TRIGGER
        // and START_LEFT leads to LEFT_TRIGGER.
        if(trigger == START_RIGHT)
        {
            m_IsRight = false;
        }
        else
        {
            m_IsRight = true;
        }

        m_Animator.SetTrigger(trigger);

        StartCoroutine("WaitAndDropBomb");
    }

    private IEnumerator WaitAndDropBomb()
    {
        // Runs until StopAllCoroutines in ManagePowerDone; with the default 2 s delays, one bomb
        // drops every 4 seconds.
        while(true)
        {
            m_BaboonFX.transform.position = GetSpawnPositionForClosestEnemy(0.0f, 0.0f, null, 3.0f);

            m_BombFX = PlayPowerFX(
                m_PowerData.m_BombFX,
                m_Baboon.m_BombTransform.position,
                Vector3.up,
                BOMB_DURATION);

            m_BombFX.transform.SetParent(m_Baboon.m_BombTransform);
            m_BombFX.transform.localPosition = Vector3.zero;

            yield return new WaitForSeconds(m_PowerData.m_DropDelay);

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(DROP_SFX, m_BombFX.transform);

            // Detaching the bomb before Init lets it fall under physics instead of following the
            // baboon.
            m_BombFX.transform.SetParent(null);
            m_BombFX.GetComponent<TickingBaboonBomb>().Init(m_PowerData, m_HitData);

            yield return new WaitForSeconds(m_PowerData.m_SwingDelay);

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWING_SFX, m_BaboonFX.transform);

            if(m_IsRight)
            {
                m_Animator.SetTrigger(LEFT_TRIGGER);
            }
            else
            {
                m_Animator.SetTrigger(RIGHT_TRIGGER);
            }

            m_IsRight = !m_IsRight;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // A bomb the baboon still holds is unparented before the baboon FX goes back to the pool.
        if(m_BombFX != null)
        {
            m_BombFX.transform.SetParent(null);
        }

        if(m_BaboonFX)
        {
            m_BaboonFX.AddToPool();
            m_BaboonFX = null;
        }

        if(a_IsPowerCanceled && m_Animator != null)
        {
            m_Animator.ResetTrigger(RIGHT_TRIGGER);
            m_Animator.ResetTrigger(LEFT_TRIGGER);
        }
    }
}
