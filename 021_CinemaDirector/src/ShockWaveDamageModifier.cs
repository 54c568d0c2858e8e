/*
 * Swaps ComboPowerManager's global shock wave damage modifier for the data's value while the
 * effect lasts, and puts the value saved in Init back when it ends. It also plays one FX per entry
 * of the data's FX list, attaches each to the matching transform, optionally recolors it, and
 * pools them all in EffectDone.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ShockWaveDamageModifier : StatusEffect
{
	private List<PlayingFX> m_FxList;
    private float			m_LastShockWaveDamage;

    public override void Init(StatusEffectData aData)
    {
		base.Init(aData);
	
		ShockWaveDamageModifierData data = aData as ShockWaveDamageModifierData;

        m_LastShockWaveDamage = MonoSingleton<ComboPowerManager>.Instance.ShockWaveDamageModifier;
        MonoSingleton<ComboPowerManager>.Instance.ShockWaveDamageModifier = data.m_ShockWaveDamageModifier;

		m_FxList = new List<PlayingFX>();

		if (data.m_SpecificFxList != null) {
			// m_SpecificFxTransformList is read at the same index, so it needs at least as many
			// entries as the FX list; the color list may be shorter, and FX without a color entry
			// keep their color.
			for (int i = 0; i < data.m_SpecificFxList.Count; i++)
            {
                PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(data.m_SpecificFxList[i],	data.m_SpecificFxTransformList[i].position, Vector3.zero,
                                                                                data.m_Duration, data.m_PoolName, data.m_FadeTime);

				// Parenting keeps the world position; local rotation is then zeroed to match the
				// parent.
				playingFX.transform.SetParent(data.m_SpecificFxTransformList[i], true);
				playingFX.transform.localEulerAngles = Vector3.zero;

				FXStartColor fxRecolor = playingFX.GetComponent<FXStartColor>();
				if (fxRecolor == null)
					fxRecolor = playingFX.GetComponentInChildren<FXStartColor>();

				if (fxRecolor != null && data.m_SpecificFxColorList.Count - 1 >= i)
				    fxRecolor.SetColor(data.m_SpecificFxColorList[i]);

				m_FxList.Add(playingFX);
			}
		}
    }

    protected override void EffectDone() 
    {
		base.EffectDone();

		if (m_FxList != null && m_FxList.Count > 0)
		{
			int count = m_FxList.Count;
			for (int i = 0; i < count; ++i)
			{
				m_FxList[i].AddToPool();
			}
			m_FxList.Clear();
			m_FxList = null;
		}

		MonoSingleton<ComboPowerManager>.Instance.ShockWaveDamageModifier = m_LastShockWaveDamage;
	}
}
