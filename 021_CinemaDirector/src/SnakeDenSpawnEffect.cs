/*
 * A one-shot status applied by the snake den zone. On Init it forces a green color and hits its
 * controller once, using the given HitData or one built from m_Damage. It then plays an impact FX
 * and listens for cancellation of the snake den power, which pools that FX early. EffectDone
 * removes the listener.
 */
using BelmeZa;
using UnityEngine;

public class SnakeDenSpawnEffect : StatusEffect
{
    PlayingFX m_FX_Impact;

	public override void Init(StatusEffectData aStatusData)
	{
		// The color on the passed data is overwritten before base.Init receives it.
		aStatusData.m_Color = Color.green;

		base.Init(aStatusData);

		SnakeDenSpawnStatusData data = aStatusData as SnakeDenSpawnStatusData;

        HitData hitData;
        if (data.m_Hitdata != null)
        {
            hitData = data.m_Hitdata;
        }
        else
        {
            hitData = new HitData(data.m_Damage, m_Caster, m_StatusElement) { PowerColor = data.m_PowerColor };
        }

        // The sound name is written onto the HitData object itself, including one supplied by the
        // data.
        hitData.HitSoundName = "Power_SnakeDen_Snake";

		m_Controller.ReceiveHit(hitData);
        m_FX_Impact = FXManager.Instance.PlayFX(data.m_FX_Impact, m_Controller.transform.position, Vector3.forward, 1, "Power",-1,false,false);

		PowerActivationManager.Instance.PowerCanceled += onPowerCanceled;
	}

    void onPowerCanceled(EPower aPower)
    {
		// Cancels of other powers are ignored, and the listener stays subscribed.
		if(aPower!=EPower.SNAKE_DEN)
			return ;

		if (PowerActivationManager.IsInstantiated)
            PowerActivationManager.Instance.PowerCanceled -= onPowerCanceled;

        if(m_FX_Impact!=null){
           m_FX_Impact.AddToPool();
           m_FX_Impact = null;
		}
    }

	protected override void EffectDone()
	{
        if (PowerActivationManager.IsInstantiated)
            PowerActivationManager.Instance.PowerCanceled -= onPowerCanceled;

		base.EffectDone();
	}
}
