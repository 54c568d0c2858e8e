using System.Collections;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Class for the Clapper Claw power.
/// </summary>
public class ClapperClawPower : Power
{
    ClapperClawData mTypedPowerData;

    public override void Cast()
    {
        // Null if the data is of another type; later steps use it unchecked.
        mTypedPowerData = mPowerData.SpecificData as ClapperClawData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        // Call the base class because it contains useful stuff
        base.UnleashPower();

        // launch FX
        PlayPowerFX(mTypedPowerData.m_FX_ClapperClaw_Activate, mCaster.transform.position, Vector3.zero, mTypedPowerData.Duration);

        //play sound
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_ClapperClaw");
        // select random ennemy

        EnemyController ctrl = CombatEnemyUtil.GetRandomEnemy() as EnemyController;

        // The enemy may be null when none is found; the coroutine then skips the hits but still
        // ends the power.
        StartCoroutine(HitTarget(ctrl));
    }

    /// <summary>
    /// Start the sequence to damage and play the Hit FX on a random target
    /// </summary>
    /// <param name="aEnemyController">Enemy controller.</param>
    IEnumerator HitTarget(EnemyController aEnemyController)
    {
        // One HitData instance is reused for every slash.
        HitData hit = new HitData(mTypedPowerData.m_FlatBaseDamagePerHit, mCaster, mPowerData.m_PowerElement);
        hit.PowerColor = mPowerData.PowerColor;
        hit.AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent_PerHit;
        hit.HitStrength = EHitStrength.STRONG;
        hit.HitSoundName = "ClapperClaw_Hit";

        yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeBeforeSlash);

        if (aEnemyController != null)
        {
            // Hits are spaced 0.2 s apart, so five hits take about one second.
            for (int i = 0; i < mTypedPowerData.m_AmountOfHit; i++)
            {
                // The position is re-read each hit so the FX follow a moving enemy.
                Vector3 pos = aEnemyController.transform.position;
                pos.z += 0.5f;
                pos.y += 0.5f;
                MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ClapperClaw_Hit, pos, Vector3.zero, mTypedPowerData.Duration, "Power");
                MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_FX_ClapperClaw_Slash, pos, Vector3.zero, mTypedPowerData.Duration, "Power");
                aEnemyController.ReceiveHit(hit);
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return null;

        // This power ends itself rather than waiting for the full duration.
        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    /// <summary>
    /// Manages the power done.
    /// </summary>
    /// <param name="a_IsPowerCanceled">If set to <c>true</c> power canceled.</param>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Empty !
    }
}
