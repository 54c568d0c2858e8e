/*
 * Holds a damage-over-time zone on the ground. Init enables the zone with the given status and
 * subscribes to the activation manager. When the duration ends for MASSIVE_FAJITAS, the zone is
 * disabled. On cancel, the zone is disabled and the puddle effect goes back to the pool. Each
 * handler unsubscribes on its first call, even for another power. Entering the pool removes both
 * subscriptions.
 */
using BelmeZa;
using UnityEngine;

public class MassiveFajitasPuddle : MonoBehaviour, IPoolableObject {

    public EffectZone m_Zone;

    public void Init(DamageOverTimeData aData)
    {
        m_Zone.enabled = true;
        m_Zone.AddStatus(aData);
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
    }

    private void OnPowerDurationDone(EPower aPOwer) {
        // Unsubscribed before the power check, so a different power finishing also ends this
        // listener.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        if (aPOwer == EPower.MASSIVE_FAJITAS && m_Zone != null) {
            m_Zone.enabled = false;
        }
    }

    private void OnPowerDone(EPower aPower)
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerDone;
        if (aPower == EPower.MASSIVE_FAJITAS)
        {
            if (m_Zone != null) {
                m_Zone.enabled = false;
            }

            // The puddle is returned to the pool only on cancel, and only if it carries a
            // PlayingFX.
            PlayingFX lFx = this.GetComponent<PlayingFX>();
            if (lFx != null)
            {
                lFx.AddToPool();
                lFx = null;
            }
        }
    }

    #region IPoolableObject Implementation

    public void OnEnterPool()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerDone;
    }

    public void OnExitPool()
    {

    }

    #endregion
}
