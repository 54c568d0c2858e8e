/*
 * One power slot in a selector. SetPower shows a power's icon, its XP on a slider and a mastered
 * shine, and flips the slider for forbidden powers. SetSelectedPower spawns a highlight effect
 * parented to the slot and plays the icon's scale tween forward. UnSelectPower returns the effect
 * to the pool and plays the tween in reverse. The outline on the effect follows whether the power
 * is forbidden.
 */
using UnityEngine;
using BelmeZa;

public class PowerSelectorSlot : MonoBehaviour 
{
  public GenericPowerIcon m_PowerIcon;
  public ButtonIgloo m_Button;
  public TweenScale m_tweenScale;
  public SliderIgloo m_XpSlider;
  public GameObject m_PowerMasterShineFX;

  /// <summary>
  /// These flags are set only when SetPower receives a real power. For NONE they keep the values
  /// from the previous power.
  /// </summary>
  private bool m_IsForbidden;
  private bool m_IsMerlokPower;
  public bool IsMerlokPower { get { return m_IsMerlokPower; } }

  public void SetPower(EPower aPower, bool aForceSelect = true)
  {
    if (aPower != EPower.NONE)
    {
      GenericPowerData data = EPowerMap.GetPowerData(aPower);
      m_IsForbidden = data.m_IsForbiddenPower;
      m_IsMerlokPower = data.m_IsMerlokPower;
      m_PowerIcon.SetPower(aPower, false, false);


      // Without progression data the slider shows 0 and there is no shine.
      PowerProgression prog = ProgressionManager.PowerProgressionManager.GetProgression(aPower);

      m_XpSlider.gameObject.SetActive(true);
      m_XpSlider.value = prog != null ? prog.PowerXP : 0;
      m_PowerMasterShineFX.SetActive(prog != null ? prog.IsPowerMastered : false);
    }
    else
    {
      m_XpSlider.gameObject.SetActive(true);
      m_XpSlider.value = 0;
      m_PowerMasterShineFX.SetActive(false);
    }

    // Set the XP bar's position and rotation
    if (m_IsForbidden)
    {
      // Forbidden powers get the slider turned 180° at y 0.5; other powers get it upright at 0.6.
      m_XpSlider.gameObject.transform.localPosition = new Vector3(0, 0.5f, 0);
      m_XpSlider.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180);
    }
    else
    {
      m_XpSlider.gameObject.transform.localPosition = new Vector3(0, 0.6f, 0);
      m_XpSlider.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    // Enable the Outline FX on the current slot
    if (mSelectedFX != null)
    {
      PowerChargedFX ExplodingFX = mSelectedFX.gameObject.GetComponent<PowerChargedFX>();
      ExplodingFX.m_Outline.SetActive(!m_IsForbidden);
      ExplodingFX.m_ForbiddenOutline.SetActive(m_IsForbidden);
    }

    // Selects by default only when no effect exists yet, so calling SetPower on a selected slot
    // just refreshes its outline.
    if (mSelectedFX == null && aForceSelect)
      SetSelectedPower();
  }

  /// <summary>
  /// Holds the highlight effect while the slot is selected; null means not selected.
  /// SetSelectedPower reuses an existing effect instead of spawning another.
  /// </summary>
  private PlayingFX mSelectedFX;

  public void SetSelectedPower()
  {
    if (mSelectedFX == null)
    {
      // Start visual fx
      mSelectedFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0, "UISpecific", -1, false, false);
      // Parenting happens first, so the offset and scale below are relative to the slot.
      mSelectedFX.transform.parent = transform;
      mSelectedFX.transform.localPosition = Vector3.zero;

      mSelectedFX.transform.localPosition = new Vector3(0, -150, 0);
      mSelectedFX.transform.localScale = new Vector3(700, 700, 500);

      PowerChargedFX ExplodingFX = mSelectedFX.gameObject.GetComponent<PowerChargedFX>();
      ExplodingFX.m_Outline.SetActive(!m_IsForbidden);
      ExplodingFX.m_ForbiddenOutline.SetActive(m_IsForbidden);
    }

    // activate scale on power
    m_tweenScale.enabled = true;
    m_tweenScale.PlayForward();
  }


  public void UnSelectPower()
  {
    if (mSelectedFX != null)
    {
      // Undoes the 700×700×500 scale set in SetSelectedPower before the effect goes back to the
      // pool.
      mSelectedFX.transform.localScale = Vector3.one;
      mSelectedFX.AddToPool();
      mSelectedFX = null;
    }

    // de-select current power
    // revert scale on power
    m_tweenScale.enabled = true;
    // The reverse tween plays even when no effect existed.
    m_tweenScale.PlayReverse();
  }

  /// <summary>
  /// Only enables or disables the button component; the visuals are unchanged.
  /// </summary>
  public void SetAvailable(bool aAvailable)
  {
    m_Button.enabled = aAvailable;
  }
}
