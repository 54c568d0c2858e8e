/*
 * Shows a power's upgrade cost beside two shields, one for the current level and one for the next,
 * and runs a callback when OK is pressed. InitInfos unpacks an object array holding, in order, the
 * power, the level, the cost as a float and the callback. UpdateShield adds one sprite reference
 * per filled shield. OKButtonClick releases those references, destroys the sprite manager, calls
 * the callback and hides the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.UI;

public class NexoChargePopup : UIScreen {

    [Serializable]
	public struct NexoChargeShield
	{
		public Image	m_ShieldIcon;
		public List<GameObject> m_Stars;
	}

	public NexoChargeShield[] m_Shields;
	public TMPro.TextMeshProUGUI m_CostLabel;
	public TMPro.TextMeshProUGUI m_TimerLabel;

	EPower m_Power;
	GenericPowerData m_PowerData;
	int m_PowerLevel;
	int m_PowerUpgradeCost;
	System.Action m_Callback;

	public override void InitInfos(object a_Infos)
	{
		object[] infos = (object[]) a_Infos;
		m_Power = (EPower) infos[0];
		m_PowerLevel = (int) infos[1];
		// infos[2] must be a boxed float for this cast, and the cost is rounded to the nearest
		// whole number.
		m_PowerUpgradeCost = Mathf.RoundToInt((float)infos[2]);
		m_Callback = (System.Action) infos[3];

		m_CostLabel.text = m_PowerUpgradeCost.ToString();

		m_PowerData = PowerUtil.GetPowerData(m_Power);

		UpdateShield(m_Shields[0], m_PowerData.PowerColor, m_PowerLevel);
		UpdateShield(m_Shields[1], m_PowerData.PowerColor, m_PowerLevel + 1);
	}

	void UpdateShield(NexoChargeShield aShield, EPowerColor aPowerColor, int aLevel)
	{
		for(int i = 0; i < aShield.m_Stars.Count; ++i)
		{
			// Only the star whose index equals the power colour's numeric value is shown, labelled
			// with the level. A level of 0 or less hides every star.
			if(i == (int)aPowerColor && aLevel > 0)
			{
				aShield.m_Stars[i].SetActive(true);
				aShield.m_Stars[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = aLevel.ToString();
			}
			else
				aShield.m_Stars[i].SetActive(false);
		}

		aShield.m_ShieldIcon.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(m_PowerData.PowerNameID));
	}

	public void OKButtonClick()
	{
		// References are released before the manager is destroyed, because UnLoadShieldIcon goes
		// through that manager.
		UnLoadShieldIcon();

		if (MonoSingleton<SpriteResourcesManager>.IsInstantiated)
		{
			GameObject.Destroy(MonoSingleton<SpriteResourcesManager>.Instance);
		}

		if(m_Callback != null)
			m_Callback();

		m_CostLabel = null;
		m_TimerLabel = null;

		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	public void UnLoadShieldIcon()
	{
		// One release per shield entry, each for the same icon path that UpdateShield referenced.
		for(int i = 0; i < m_Shields.Length; ++i)
		{
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(m_PowerData.PowerNameID));
		}
	}
}
