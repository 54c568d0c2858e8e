/*
 * Casts the centaur charge power: Cast asks the caster to play the cast and calls UnleashPower
 * back, which sets the duration, spawns the centaur FX in front of the caster and starts its
 * CentaurChargeHorseman. When the horseman reports its last leap, OnCentaurDone shuts it down and
 * ends the power two seconds later through PowerActivationManager. ManagePowerDone pools the
 * centaur FX and detaches from the horseman.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class CentaurChargePower : Power {

    private const string APP = "Appear_SFX";
    private const float FX_DURATION = 2.0f;
    private const float CENTAUR_SPAWN_DISTANCE = 3;

    private CentaurChargeData m_Data;
    private CentaurChargeHorseman m_Centaur;
    private PlayingFX m_CentaurFX;

    public override void Cast() {
        this.m_Data = this.mPowerData.SpecificData as CentaurChargeData;
        this.mCaster.CastPower(this.mPowerData.PowerID, this.UnleashPower);
    }

    public override void UnleashPower() {
        // Duration estimate: 3 jumps with 1 s cooldown, 0.5 s leap timing and 0.5 s start timing
        // give 3 × 2 + 2 = 8 s; this counts the leap timing once per jump, although the horseman
        // waits for it only once. Set before the base reads it, so GetDuration() gives it.
        this.m_Data.Duration = this.m_Data.m_MaxJumps * (this.m_Data.m_CentaurLeapCooldown
                                                        + this.m_Data.m_CentaurLeapTiming
                                                        + this.m_Data.m_CentaurStartLeapTiming)
        + FX_DURATION;
        base.UnleashPower();

        // The centaur spawns CENTAUR_SPAWN_DISTANCE (3) units along the caster's forward direction
        // and lasts for the full power duration.
        this.m_CentaurFX = PlayPowerFX(this.m_Data.m_CentaurFX, this.mCaster.Position + this.mCaster.transform.forward.normalized * CENTAUR_SPAWN_DISTANCE, Vector3.zero, this.GetDuration());
        GameAudioManager.Instance.Play3DSound(APP, this.mCaster.Position, 0, 500);

        PlayPowerFX(this.m_Data.m_CastFX, this.mCaster.Position, Vector3.zero, this.GetDuration()).SetParent(this.mCaster.transform);

        this.m_Centaur = this.m_CentaurFX.GetComponent<CentaurChargeHorseman>();
        PlayPowerFX(this.m_Data.m_CastFX, this.m_CentaurFX.transform.position, Vector3.zero, FX_DURATION).SetParent(this.m_CentaurFX.transform);
        // Subscribing after Init is enough, because the horseman's first action is a timed wait.
        this.m_Centaur.Init(this.m_Data, this.mCaster);
        this.m_Centaur.m_OnSequenceFinished += OnCentaurDone;
    }
	
	private void OnCentaurDone() {
        // The check keeps a late callback from acting after ManagePowerDone has cleared m_Centaur.
        if ((bool)this.m_Centaur) {
            this.m_Centaur.m_OnSequenceFinished -= OnCentaurDone;
            this.m_Centaur.KillHorseman();
            this.StartCoroutine("EndPowerAfterDelay");
        }
    }

    private IEnumerator EndPowerAfterDelay() {
        yield return new WaitForSeconds(2f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        // Stops a pending delayed end, so it does not call ForcePowerDone after cleanup has run.
        base.StopCoroutine("EndPowerAfterDelay");
        if ((bool)m_CentaurFX) {
            this.m_CentaurFX.AddToPool();
            this.m_CentaurFX = null;
        }

        if ((bool)m_Centaur) {
            this.m_Centaur.m_OnSequenceFinished -= OnCentaurDone;
            this.m_Centaur.KillHorseman();
            this.m_Centaur = null;
        }
    }
}
