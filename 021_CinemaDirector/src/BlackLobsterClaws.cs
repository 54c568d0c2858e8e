/*
 * Defines the black lobster claws power and its settings. UnleashPower builds one shared HitData
 * and starts a coroutine that runs m_PairSwingCount swings. Each swing aims at a random enemy, or
 * at a random point near the battlefield center, and starts a separate hit sequence. Each sequence
 * plays shadow and claw FX, then after two delays hits all enemies within m_ImpactRange of the aim
 * point, once per claw. One second after the last swing the power is forced done, and
 * ManagePowerDone stops every running sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BlackLobsterClawsData : PowerData
{

    [Header("Single Impact Settings")]

    public int m_FlatDamage;
    public float m_APPercent;

    public List<FXColor> m_ImpactColours = new List<FXColor>();

    public EHitStrength m_HitStrength;

    [Header("Behavior")]

    public CamShake m_CamShake;

    [Tooltip("Number of times a pair of claws comes down")]
    public int m_PairSwingCount;
    public float m_SwingDelay;

    [Tooltip("Impact Size for both claws")]
    public float m_ImpactRange;

    [Tooltip("Delay from when the FX is started and the first claw snaps")]
    public float m_FirstHitTimingDelay;
    [Tooltip("Delay from when the FX is started and the second claw snaps")]
    public float m_SecnHitTimingDelay;

    public RData m_ImpactFX;
    public RData m_ShadowImpactFX;
    public RData m_ClawsFX;
    public RData m_GroundCracksFX;

}

public class BlackLobsterClawsPower : Power
{
    const string IMPACT     = "Impact_SFX";
    const string FALL       = "Fall_SFX";
    const float X_OFFSET    = 2f;

    const float MAX_RANGE   = 10f;

    private BlackLobsterClawsData m_Data;
    private HitData m_Hitdata;

    private Vector3 m_ClawTargetPos;
    private CombatCamera m_Cam;

    private WaitForSeconds m_ClawDropIntervalDelay;
    private WaitForSeconds m_FirstAnimImpactDelay;
    private WaitForSeconds m_SecnAnimImpactDelay;

    private List<CharacterController> mEnemyList;

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as BlackLobsterClawsData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Duration is rewritten from the swing settings, e.g. 4 swings with a 1.5-second delay
        // give 7 seconds. The extra second matches the wait after the last swing.
        m_Data.Duration = (m_Data.m_PairSwingCount * m_Data.m_SwingDelay) + 1f;

        m_Hitdata = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent,
            PowerColor = mPowerData.PowerColor,
            HitFX = m_Data.m_ImpactFX,
            FxPoolName = "Power",
            HitFXColors = m_Data.m_ImpactColours,
        };

        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_ClawDropIntervalDelay = new WaitForSeconds(m_Data.m_SwingDelay);
        m_FirstAnimImpactDelay = new WaitForSeconds(m_Data.m_FirstHitTimingDelay);
        m_SecnAnimImpactDelay = new WaitForSeconds(m_Data.m_SecnHitTimingDelay);
        // Started by name, like DoHitSequence; StopAllCoroutines in ManagePowerDone ends both.
        StartCoroutine("DoRepeatClawSmash");
    }


    private IEnumerator DoRepeatClawSmash()
    {
        int swingCount = 0;
        while (swingCount < m_Data.m_PairSwingCount)
        {
            swingCount++;
            CharacterController mainTarget = CombatEnemyUtil.GetRandomEnemy();

            // Unity's object test treats a missing or destroyed enemy as false. The aim then falls
            // back to a random point within MAX_RANGE of the battlefield center.
            if (mainTarget)
            {
                m_ClawTargetPos = mainTarget.Position;
            }
            else
            {
                m_ClawTargetPos = CombatEnemyUtil.GetRandomPositionAround(GetCenterBattlefield(), MAX_RANGE, 0.0f, 0.7f);
            }

            // Each hit sequence runs on its own. Sequences overlap when m_SwingDelay is shorter
            // than a sequence's 0.1 seconds plus both hit delays.
            StartCoroutine("DoHitSequence");
            yield return m_ClawDropIntervalDelay;
        } //end of while
        yield return new WaitForSeconds(1f);

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private IEnumerator DoHitSequence()
    {

        float duration = GetDuration();

        bool isLeftClaw = true;

        // The aim point at a height of 0.7 is used for the shadow FX and impact sound; damage uses
        // the unflattened clawTarget.
        Vector3 clawOffset      = new Vector3() { x = m_ClawTargetPos.x, y = 0.7f, z = m_ClawTargetPos.z };
        Vector3 clawTarget      = m_ClawTargetPos;


        MonoSingleton<GameAudioManager>.Instance.Play2DSound(FALL);
        // Shadows are placed X_OFFSET to either side of the aim point, 0.1 seconds apart; a target
        // at x = 4 gives 6, then 2.
        PlayShadowFX(clawOffset, true, duration);
        yield return new WaitForSeconds(0.1f);
        PlayShadowFX(clawOffset, false, duration);
        

        PlayPowerFX(m_Data.m_ClawsFX, m_ClawTargetPos, Vector3.zero, duration);

        yield return m_FirstAnimImpactDelay;

        SmashGround(clawOffset, isLeftClaw, clawTarget);

        yield return m_SecnAnimImpactDelay;
       
        isLeftClaw = false;
        SmashGround(clawOffset, isLeftClaw, clawTarget);
    }

    /// <summary>
    /// anOffset is a Vector3 copy, so changing its x leaves the caller's clawOffset unchanged. The
    /// x comes from the current m_ClawTargetPos field.
    /// </summary>
    private void PlayShadowFX(Vector3 anOffset,  bool isLeft , float aDuration)
    {
        anOffset        .x      = m_ClawTargetPos.x + (X_OFFSET * (isLeft ? 1 : -1));
        PlayPowerFX(m_Data.m_ShadowImpactFX, anOffset, Vector3.zero, aDuration);
    }

    

    private void SmashGround( Vector3 anOffset, bool isLeftClaw, Vector3 aTarget)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(IMPACT, anOffset);
        // The left claw is the first hit and the right claw the second.
        HitAllEnemiesUnderClaws(!isLeftClaw, aTarget);
    }

 

    private void HitAllEnemiesUnderClaws(bool isSecondHit, Vector3 aTarget)
    {
		// Enemies are queried on the first hit, and again on the second hit when the list was
		// nulled after the first hit.
		if(!isSecondHit || mEnemyList == null)
		{
        	// The enemy layer mask is passed directly to GetEnemiesInRange.
        	mEnemyList = CombatEnemyUtil.GetEnemiesInRange(aTarget, m_Data.m_ImpactRange, null, (int)LayerMaskConstants.ENEMY);
		}
        // Every enemy found takes the same HitData, and the list is then emptied and dropped. The
        // second claw therefore queries again, so an enemy still in range is hit once per claw.
        if (mEnemyList != null)
        {
            for (int i = 0; i < mEnemyList.Count; i++)
            {
                mEnemyList[i].ReceiveHit(m_Hitdata);
            }

            mEnemyList.Clear();
            mEnemyList = null;
        }

        if (mEnemyList != null && isSecondHit)
        {
            mEnemyList.Clear();
            mEnemyList = null;
        }
    }

    private Transform GetCenterBattlefield()
    {
        CombatZone zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // Falls back to the caster's transform when there is no current combat zone.
        return zone ? zone.m_Center : mCaster.transform;
    }

    /// <summary>
    /// Stops the swing loop and any hit sequences still running. The camera shake is stopped only
    /// when the power was canceled and a combat camera was found.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.StopAllCoroutines();
        m_Hitdata = null;
        if (mEnemyList != null)
        {
            mEnemyList.Clear();
            mEnemyList = null;
        }
        if (m_Cam && a_IsPowerCanceled)
        {
            m_Cam.StopCamShake();
        }
    }

}
