/*
 * Shield status effect that shows one power's texture on a knight's shield until that power's
 * duration ends. Init must run first: it stores the visual controller, swaps the texture and
 * subscribes to the activation manager. EffectDone unsubscribes and restores the default texture.
 */
using UnityEngine;

public class ShieldPower : StatusEffect
{
    #region Private fields
    private KnightVisualController mVisualController;
    private EPower mPower;
    #endregion 


    #region Methods
    public void Init (EPower aPowerToShow, KnightVisualController aVisualController)
    {
        mVisualController = aVisualController;

        mPower = aPowerToShow;
        Texture2D shieldPowerTex = PowerUtil.GetPowerShieldTexture(aPowerToShow);
           
        aVisualController.ChangeShieldTexture(shieldPowerTex);

        
		BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
    }

    void OnPowerDurationDone(EPower aPower)
    {
        // The event fires for every power, so only the power passed to Init ends this effect.
        if (aPower == mPower)
        {
            EffectDone();
        }
    }

    protected override void EffectDone ()
    {
		BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        mVisualController.ChangeShieldTextureBackToDefault();
        base.EffectDone ();
    }

    #endregion
}
