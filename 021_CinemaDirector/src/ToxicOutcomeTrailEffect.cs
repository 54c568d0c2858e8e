/*
 * Applies a trail status effect that poisons characters who step into the dropped trail. Init
 * reads the typed data and sets the drop rate. It builds one hit data object credited to the
 * controlled knight, recolours the trail's child fx if colours are given, and sets _Dissolve to 1
 * on every trail material. Entering the trail gives a character a damage-over-time effect, or
 * resets the one it has. Leaving ends that effect. When the effect is done, dropping stops but the
 * trail lingers for m_TrailDurationAdded seconds before the base cleanup runs.
 */
using System;
using System.Collections;
using BelmeZa;
using UnityEngine;

public class ToxicOutcomeTrailEffect : TrailEffect
{
  /// <summary>
  /// Optional callback given the position of each character that gets poisoned.
  /// </summary>
  public Action<Vector3> AddDoTFx;
    private ToxicOutcomeTrailEffectData m_TypedData;
    private HitData m_HitData;

  public override void Init(StatusEffectData aData)
  {
    base.Init(aData);
    m_TypedData = aData as ToxicOutcomeTrailEffectData;

    m_DropFrequency = m_TypedData.m_DropFrequency;

    // Damage is credited to the controlled knight, not to the character carrying the trail.
    m_HitData = new HitData(m_TypedData.m_Damage, MonoSingleton<CombatManager>.Instance.GetControlledKnight(), m_StatusElement)
    {
      HitFX = m_TypedData.m_HitFx,
      HitFXColors = m_TypedData.m_HitFxColorArray,
      HitSoundName = m_TypedData.m_HitSfx,
      FxPoolName = "Power",
      PowerColor = m_TypedData.m_PowerColor
    };

    if (m_TypedData.m_TrailFxColorArray != null)
    {
      GameObject childFx = mTrailFX.gameObject.GetComponent<FXReference>().ChildFx;
      childFx.GetComponent<FXStartColor>().SetColor(m_TypedData.m_TrailFxColorArray);
    }
    Renderer[] rendererArray = mTrailFX.gameObject.GetComponentsInChildren<Renderer>();
    if (rendererArray != null)
    {
      for (int i = 0; i < rendererArray.Length; ++i)
      {
        Renderer renderer = rendererArray[i];
        if (renderer != null)
        {
          for (int j = 0; j < renderer.materials.Length; ++j)
          {
            // Renderer.materials returns this renderer's own material instances, so the dissolve
            // value changes only this trail.
            renderer.materials[j].SetFloat("_Dissolve", 1f);
          }
        }
      }
    }
  }

  protected override void CharacterEnteredTrail(CharacterController aCharacter)
  {
    AddDamageOverTimeEffect(aCharacter);

    base.CharacterEnteredTrail(aCharacter);
  }
  private void AddDamageOverTimeEffect(CharacterController aCharacter)
  {
    // Null or untargetable characters get neither the callback nor a DoT.
    if (aCharacter == null || !aCharacter.IsTargetable())
    {
      return;
    }

    if (AddDoTFx != null)
    {
      AddDoTFx(aCharacter.Position);
    }

    // Any existing DoT is reset instead of a new one being stacked, whichever caster applied it.
    DamageOverTimeEffect statusEffect = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
    if (statusEffect != null)
    {
      statusEffect.Reset();
    }
    else
    {
      statusEffect = aCharacter.AddStatusEffect<DamageOverTimeEffect>(m_TypedData.m_PowerColor, false);
      if (statusEffect != null)
      {
        var statusEffectData = new DamageOverTimeData
        {
          m_Duration = PowerUtil.GetDuration(m_TypedData.m_EffectDuration, m_TypedData.m_PowerColor),
          HitFrequency = m_TypedData.m_HitFrequency,
          m_HitData = m_HitData,
          m_StatusClass = typeof(DamageOverTimeEffect),
          m_PowerColor = m_TypedData.m_PowerColor,
          m_PowerElement = m_StatusElement
        };

        statusEffect.Init(statusEffectData);
      }
    }
  }

  protected override void CharacterLeavedTrail(CharacterController aCharacter)
  {
    RemoveDamageOverTimeEffect(aCharacter);

    base.CharacterLeavedTrail(aCharacter);
  }
  private void RemoveDamageOverTimeEffect(CharacterController aCharacter)
  {
    // Ends the first DoT component found, whether or not this trail applied it.
    DamageOverTimeEffect statusEffect = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
    if (statusEffect != null)
    {
      statusEffect.EndEffect();
    }
  }

  protected override void EffectDone()
  {
    StopDroppingColliders();

    // Restarting the coroutine means a repeated EffectDone restarts the linger wait instead of
    // running two waits.
    StopCoroutine("WaitUntilDone");
    StartCoroutine("WaitUntilDone");
  }

  private IEnumerator WaitUntilDone()
  {
    // The base completion runs only after the extra linger time, for example 3 s with the default
    // data.
    yield return new WaitForSeconds(m_TypedData.m_TrailDurationAdded);
    base.EffectDone();
  }
}
