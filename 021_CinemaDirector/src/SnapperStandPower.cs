/*
 * Drops a bouncing shell from above the combat zone and explodes it when its hits run out. Cast
 * registers UnleashPower with the caster. UnleashPower spawns the shell, its shadow and its
 * falling sound, then initializes the shell and starts it falling. The shell's OnLifeCompleted
 * event leads to ShellExplode, which plays a coloured explosion, pools the shell, waits, pools the
 * explosion and forces the power done. If the power ends first, a cancel pools the shell directly,
 * and a normal end runs the explosion without forcing done. AddToPool nulls m_Shell, so later
 * calls skip it.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;
using System;

public class SnapperStandPower : Power
{
    private SnapperStandData mTypedPowerData;
    private SnapperStandShell m_Shell;
    private PlayingFX m_Explosion;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as SnapperStandData;
        // Register to enter in Casting mode
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Play FX
        m_Shell = PlayPowerFX(mTypedPowerData.m_ShellFX, GetScreenCenterPos(), Vector3.zero, 0f, -1, false).GetComponent<SnapperStandShell>();
        // The shadow sits just above the ground at the shell's x/z, so it marks the landing spot
        // while the shell falls.
        PlayPowerFX(mTypedPowerData.m_ShadowFX, new Vector3(m_Shell.transform.position.x, 0.2f, m_Shell.transform.position.z), Vector3.zero, mTypedPowerData.m_ShadowDuration, -1, false);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_FallingSFX, m_Shell.transform.position, 0f, 500f);

        // The shell collider is re-enabled on every unleash because a pooled shell may come back
        // with it disabled.
        Collider lShellCollider = m_Shell.GetComponentInChildren<Collider>();
        lShellCollider.enabled = true;
        m_Shell.GetComponent<SnapperStandShell>().Init(mTypedPowerData, mCaster);
        m_Shell.StartMoving(true);
        // This subscription is removed in OnShellLifeCompleted and in AddToPool, so a reused shell
        // does not call back into an older power.
        m_Shell.OnLifeCompleted += new Action(OnShellLifeCompleted);
		}

    /// <summary>
    /// Uses the current combat zone's centre, or the caster's position when there is no zone. The
    /// height is then lifted to m_FallingHeight and clamped into the arena.
    /// </summary>
    protected Vector3 GetScreenCenterPos()
    {
        Vector3 lPos;
        if (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone() == null)
        {
            lPos = mCaster.transform.position;
        }
        else
        {
            lPos = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        }
        lPos.y = mTypedPowerData.m_FallingHeight;

        // The clamp uses this power's own collider and the raised point, so the shell starts
        // inside the arena bounds.
        lPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), lPos);
        return lPos;
    }
    #region Shell
    private void OnShellLifeCompleted()
    {
        // The handler is unsubscribed first so later enemy hits on a zero count cannot start a
        // second explosion.
        m_Shell.OnLifeCompleted -= new Action(OnShellLifeCompleted);
        m_Shell.IsCollisionCollider(false);
        m_Shell.m_Rigidbody.Sleep();
        StartCoroutine(ShellExplode(true));
    }

    /// <summary>
    /// aForcePowerDone is true only on the shell-life path. ManagePowerDone passes false so the
    /// power-done path does not call ForcePowerDone again.
    /// </summary>
    IEnumerator ShellExplode(bool aForcePowerDone)
    {
        //Change FX particle circle to have a given color
        m_Explosion = PlayPowerFX(mTypedPowerData.m_ExplosionFX, m_Shell.transform.position, Vector3.zero, 0f, -1, false);
        m_Explosion.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_ExplosionFXColor);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_ExplodeSFX, m_Explosion.transform.position, 0f, 500f);

        // The shell is pooled right after its position is read for the explosion, so it disappears
        // as the explosion starts.
        AddToPool();

        yield return new WaitForSeconds(mTypedPowerData.m_ExplodeDuration);

        m_Explosion.AddToPool();
        if (aForcePowerDone)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }
    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Shell != null)
        {
            if (a_IsPowerCanceled)
            {
                AddToPool();
            }
            else
            {
                // A normal end still explodes the shell, and the coroutine runs on the
                // CoroutineManager singleton instead of this component.
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ShellExplode(false));
            }
        }
    }

    private void AddToPool()
    {
        if (m_Shell)
        {
            // The trail renderer is switched back on before pooling so the next use of this shell
            // shows its trail.
            m_Shell.GetComponentInChildren<TrailRenderer>(true).enabled = true;
            m_Shell.OnLifeCompleted -= new Action(OnShellLifeCompleted);
            m_Shell.GetComponent<PlayingFX>().AddToPool();
            m_Shell = null;
        }
    }

}
