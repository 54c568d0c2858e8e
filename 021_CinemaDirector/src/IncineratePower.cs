/*
 * While active, this power drops an Incinerate fireball every half second at a random zone target
 * within m_RainDiameter of the caster. It stops once PowerActivationManager reports one second or
 * less remaining, or when ManagePowerDone stops the coroutine.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IncineratePower : Power {
    const float Y_OFFSET = 20.0f;
    IncinerateData m_TypedPowerData;

    #region Public Functions

    public IncineratePower() : base() { }


    public override void Cast() {
        m_TypedPowerData = mPowerData.SpecificData as IncinerateData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower() {

        base.UnleashPower();
        

        StartCoroutine(SpawnFireBall());


    }

    IEnumerator SpawnFireBall() {
        while (true) {
            var targetPos = CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_TypedPowerData.m_RainDiameter, (int)LayerMaskConstants.ENEMY, 15f);

            //forward is specified so FX isn't rotated

            PlayingFX ballFX = PlayPowerFX(m_TypedPowerData.m_fireball, targetPos, Vector3.forward);
            // Prediction is switched off on these fireballs, which Init then aims at the default
            // ENEMY mask.
            var trajectoryPrediction = ballFX.GetComponentsInChildren<TrajectoryPrediction>();
            for (int i = 0; i < trajectoryPrediction.Length; i++){
                trajectoryPrediction[i].enabled = false;
            }
            
            IncinerateFireBall fireBall = ballFX.GetComponent<IncinerateFireBall>();

            fireBall.Init(m_TypedPowerData);

            yield return new WaitForSeconds(0.5f);


            // Checked after each wait, so at least one fireball is spawned before the first check.
            if (MonoSingleton<PowerActivationManager>.Instance.RemainingTime <= 1)
                break;
        }
    }
    #endregion


    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        StopAllCoroutines();
    }
}
