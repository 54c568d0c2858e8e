/*
 * While active, the caster takes reduced damage and hits back at each targetable attacker other
 * than itself. The counter damage is derived from the incoming hit, plus a flat base. UnleashPower
 * subscribes to the hit events, starts the loop sound, attaches the activation FX to the caster
 * and the hair FX to the visor bone, and starts IronHairSequence. It also schedules the outro two
 * seconds before the end and applies a ReceivedDamageModifierEffect. ManagePowerDone fades the
 * loop sound over two seconds and unsubscribes.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class IronHairPower : Power
{
    private IronHairData mTypedPowerData;
    private IronHairSequence m_IronHairSequence;
    private PlayingFX m_ActivateFX;
    private PlayingFX m_IronHairFX;
    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as IronHairData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        mCaster.OnReceiveHit += OnReceiveHit;
        mCaster.OnHitEnemy += OnHitEnemy;

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("IronHair_Loop_SFX");

        // Lifetime runs past the power duration by m_WaitingTimeFadeParticules, and the FX is
        // parented to the caster.
        m_ActivateFX = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        m_ActivateFX.SetParent(mCaster.transform);

        m_IronHairFX = PlayPowerFX(mTypedPowerData.m_IronHairFX, mCaster.GetVisorBone().position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        //SPECIAL CONTROLLER
        m_IronHairSequence = m_IronHairFX.gameObject.GetComponent<IronHairSequence>();

        // Reparented to the visor bone with a zeroed local pose, so the hair FX follows the head.
        m_IronHairSequence.gameObject.transform.SetParent(mCaster.GetVisorBone());
        m_IronHairSequence.gameObject.transform.localPosition = Vector3.zero;
        m_IronHairSequence.gameObject.transform.localEulerAngles = Vector3.zero;

        m_IronHairSequence.Init(mCaster);

        // The outro starts two seconds before the end; with a duration under two seconds it plays
        // almost at once.
        StartCoroutine(PlayOutro());

        DoPowerEffet();
    }

    private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("Hit_SFX", mCaster.transform);
    }
    
    private IEnumerator PlayOutro()
    {
        yield return new WaitForSeconds(GetDuration() - 2);

        m_IronHairSequence.PlayOutSequence();
    }

    private void OnReceiveHit(HitData aHitData)
    {
        // Skips missing or untargetable hitters and the caster itself. A self-hit would otherwise
        // counter back into the caster and raise OnReceiveHit again.
        if (aHitData.Hitter != null && aHitData.Hitter.IsTargetable()
            && aHitData.Hitter != mCaster)
        {
            float counterReceiveDamage = mCaster.CalculateDamageToReceive(aHitData);

            // Example: if PowerUtil returns 40 for this hit, the counter deals 40 + 50 = 90 with
            // the default flat base.
            int fixDamage = PowerUtil.GetCounterAttackDamage((int)counterReceiveDamage, mTypedPowerData.m_AttackPowerPercentToReturn, mPowerData.PowerColor);
            fixDamage += mTypedPowerData.m_FlatBaseDamage;

            // The counter hit uses the incoming hit's damage element.
            HitData powerData = new HitData(fixDamage, aHitData.Hitter, aHitData.DamageElement);
            powerData.PowerColor = mPowerData.PowerColor;
            powerData.HitSoundName = "Hit_SFX";

            aHitData.Hitter.ReceiveHit(powerData);
        }
    }

    private void DoPowerEffet()
    {
        ReceivedDamageModifierEffect l_Buff = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);

        if (l_Buff != null)
        {
            ReceivedDamageModifierEffectData l_Data = new ReceivedDamageModifierEffectData();

            // The multiplier is negated before scaling. Example: 0.25 is passed to GetEffect as
            // -0.25.
            l_Data.DamageReduction = GetEffect(-mTypedPowerData.m_DefenceMultiplier);
            l_Data.m_Duration = GetDuration();
            l_Data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            l_Data.m_PowerColor = mPowerData.PowerColor;
            l_Data.m_PowerElement = mPowerData.m_PowerElement;

            l_Buff.Init(l_Data);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopSFX != null)
        {
            // Fades out over two seconds whether or not the power was canceled.
            m_LoopSFX.Stop(2);
        }

        if (mCaster != null)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
            mCaster.OnHitEnemy -= OnHitEnemy;
        }
    }
}
