/*
 * Casts Sun Flare: once the cast completes, it builds burn and blind payloads, plays a glare above
 * the caster and, after the white-flare delay, flashes the screen and applies both effects to
 * every targetable enemy. SunburnSequence then checks every 0.5 s how many burned enemies are
 * still alive, counted down through their DeathReached events, and asks PowerActivationManager to
 * end the power when none remain. ManagePowerDone stops the sequence, unsubscribes from those
 * events, ends the effects on each affected enemy and clears the list.
 */
using UnityEngine;

using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class SunFlarePower : Power {

    #region Constants 

    #region SFX
    private const string APP_SFX = "Appear_SFX";
    private const string LOOP_SFX = "FireLoop_SFX";
    #endregion

    #endregion

    #region Private Variables
    private SunFlareData mData;
    private BurnStatusData mBurnData;

    /// <summary>
    /// Enemies whose DeathReached this power subscribed to; ManagePowerDone walks it to undo that.
    /// </summary>
    private List<CharacterController> mBurningEnemies;

    private WaitForSeconds mCheckEnemyList = new WaitForSeconds(0.5f);
    private WaitForSeconds mWaitToWhite;

    private AudioObject mLoopSFX;

    private BlindEffectData mBlindData;

    /// <summary>
    /// Count of affected enemies not yet dead, decremented by EnemyBurnedToDeath.
    /// </summary>
    private int mNumOfBurns = 0;
    #endregion

    #region Methods
    #region Override
    public override void Cast() {
        mData = mPowerData.SpecificData as SunFlareData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() {
        base.UnleashPower();

        mBurningEnemies = new List<CharacterController>();

        // The power lasts the burn plus the delay before it applies: a 5 s burn with a 1 s delay
        // gives 6 s.
        mData.Duration = mData.m_BurnDuration + mData.m_WhiteFlareDelay;

        mBurnData = new BurnStatusData {
            m_Caster = this.mCaster,
            m_HitData = new HitData(mData.m_FlatBurnDamage, mCaster, mPowerData.m_PowerElement) {
                AttackPowerPercent = mData.m_APBurnDamage,
                PowerColor = mPowerData.PowerColor
            },
            HitFrequency = mData.m_BurnDamageFrequency,
            m_Duration = mData.m_BurnDuration,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(BurnEffect),
        };

        mBlindData = new BlindEffectData {
            m_Caster = mCaster,
            mMissChance = mData.m_MissChance,
            m_Duration = mData.m_BlindDuration,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(BlindEffect),
        };

        mWaitToWhite = new WaitForSeconds(mData.m_WhiteFlareDelay);

        StartCoroutine("SunburnSequence");
    }

    private IEnumerator SunburnSequence() {
        float duration = mData.m_WhiteFlareDelay;

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX, 1f, 0f);

        PlayPowerFX(mData.m_SunGlareFX, mCaster.VisualReference.OverheadTransform.position, Vector3.zero, duration + mData.m_WaitingTimeFadeParticules, duration, false);

        yield return mWaitToWhite;

        AddWhiteFlash();

        StartBurnAllEnemies();

        // The loop sound plays only if at least one enemy was affected.
        if (mBurningEnemies.Count > 0) {
            mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1f, 0f);
            if (mLoopSFX) {
                mLoopSFX.SetPlayingCompleteCallback((aAudioObject) => {
                    mLoopSFX = null;
                });
            }
        }

        // Polls until the coroutine is stopped; when the count is zero, including when no enemy
        // was found, it requests the end of the power on each check.
        while (true) {
            if (mNumOfBurns == 0) {
                BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.GenericData.PowerID); 
            }

            yield return mCheckEnemyList;
        }
    }

    private void AddWhiteFlash() {
        CameraFlashController camFlash = MonoSingleton<CombatManager>.Instance.GetCamera.GetComponent<CameraFlashController>();

        if(camFlash) {
            camFlash.m_FlashDuration = mData.m_WhiteFlareDuration;
            camFlash.WhiteFlash();
        }
    }

    /// <summary>
    /// An enemy that already has a burn or blind effect keeps it without a new Init, but still
    /// counts toward mNumOfBurns.
    /// </summary>
    private void StartBurnAllEnemies() {
        mBurningEnemies = CombatEnemyUtil.GetTargetableEnemyList();

        for(int i = 0; i < mBurningEnemies.Count; i++) {
            CharacterController cc = mBurningEnemies[i];

            cc.DeathReached += EnemyBurnedToDeath;
            BurnEffect effect = cc.GetComponent<BurnEffect>();
            if (effect == null) {
                effect = cc.AddStatusEffect<BurnEffect>(mPowerData.PowerColor, false);
                if (effect) {
                    effect.Init(mBurnData);
                }
            }

            BlindEffect bEffect = cc.GetComponent<BlindEffect>();
            if (bEffect == null) {
                bEffect = cc.AddStatusEffect<BlindEffect>(mPowerData.PowerColor, false);
                if (bEffect) {
                    bEffect.Init(mBlindData);
                }
            }
        }

        mNumOfBurns = mBurningEnemies.Count;
    }

    /// <summary>
    /// Unsubscribes first so each enemy lowers the count only once.
    /// </summary>
    private void EnemyBurnedToDeath(CharacterController aBurntEnemy) {
        aBurntEnemy.DeathReached -= EnemyBurnedToDeath;

        mNumOfBurns--;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        StopCoroutine("SunburnSequence");

        // Zeroing the count keeps a later check from seeing stale burns.
        mNumOfBurns = 0;

        if (mLoopSFX) {
            mLoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        if(mBurningEnemies != null) {
            for(int i = 0; i < mBurningEnemies.Count; i++) {
                mBurningEnemies[i].DeathReached -= EnemyBurnedToDeath;

                BurnEffect burnEffect = mBurningEnemies[i].GetComponent<BurnEffect>();
                if(burnEffect) {
                    burnEffect.EndEffect();
                }

                BlindEffect blindEffect = mBurningEnemies[i].GetComponent<BlindEffect>();
                if (blindEffect) {
                    blindEffect.EndEffect();
                }
            }

            mBurningEnemies.Clear();
            mBurningEnemies = null;
        }
    }
    #endregion
    #endregion
}
