using UnityEngine;

/// <summary>
/// Status Effect. This is a status effect that is spawned after status effect, stone armor
///     is done. It's just a timer that instantiate another stone armor effect after a certain duration. 
/// </summary>
public class StoneArmorRebuildTimer : StatusEffect {

    #region Methods

    /// <summary>
    /// Called right before before the effect is destroyed.
    /// </summary>
    protected override void EffectDone() {
        // The rebuild is skipped for a dead controller, which ends the regeneration cycle.
        if (!m_Controller.IsDead()) {
            StoneArmorEffect stoneArmorEffect = m_Controller.AddStatusEffect<StoneArmorEffect>(EPowerColor.NONE);

            StoneArmorEffectData stoneArmorData = new StoneArmorEffectData();
            stoneArmorData.m_Color = Color.gray;
            // A duration of -1 keeps the new armour until something else ends it. m_IsRegenerating
            // is set to true so that the next break starts another timer, which makes the cycle
            // endless.
            stoneArmorData.m_Duration = -1;
            stoneArmorData.m_StatusClass = typeof(StoneArmorEffect);
            stoneArmorData.m_PowerColor = EPowerColor.NONE;
            stoneArmorData.m_PowerElement = m_StatusElement;

            stoneArmorData.m_IsRegenerating = true;

            if (stoneArmorEffect != null) {
                stoneArmorEffect.Init(stoneArmorData);
            }
        }
        base.EffectDone();
    }
    #endregion
}
