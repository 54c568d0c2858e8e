/*
 * Popup that lists the mastered power count and equipped gem bonus for each of five power colors.
 * InitInfos sets the localized title and sizes m_FamilyBonus to match the bonus labels. It then
 * registers the back button and fills the stats. After 0.5 seconds, only bonus labels of at least
 * 1 are shown. Cancel or back unregisters the handler and hides the popup.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;
using BelmeZa;
using TMPro;
using UnityEngine.UI;

public class GemStatsPopup : UIScreen
{
	public ButtonIgloo m_CancelButtonIgloo;

	public GraphicRaycaster m_GraphicRaycaster;

	public TextMeshProUGUI m_PowerStatsTitle;

	public TextMeshProUGUI[] m_PowerStats;

	public TextMeshProUGUI[] m_PowerStatsBonus;

	private const float MINIMUM_BONUS_VALUE = 1f;

	private const string BONUS_FORMAT = "+{0}";

	private const string LOC_ID_POWER_STATS_TITLE = "Crafting/Equip/Info1";

	private const float DELAY_BONUS_TIME = 0.5f;

	private Coroutine m_DelayBonusVisual;

	private int[] m_FamilyBonus;

	public override void InitInfos(object aInfos)
	{
		base.InitInfos(aInfos);
		m_PowerStatsTitle.text = LocalizationManager.GetTermTranslation(LOC_ID_POWER_STATS_TITLE);
		m_FamilyBonus = new int[m_PowerStatsBonus.Length];
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCancelButtonPressed);
		SetPowerStats();
		StartBonusDelay();
	}

	public void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCancelButtonPressed);
	}

	public void SetPowerStats()
	{
		// Power colors 1–5 map to slots 0–4, so each stats array and m_FamilyBonus need at least
		// five entries.
		for (int i = 1; i < 6; i++)
		{
			EPowerColor powerColor = (EPowerColor)i;
			int slot = i - 1;
			m_FamilyBonus[slot] = MonoSingleton<CraftingManager>.Instance.GetEquippedGemPowerBoost(powerColor);
			m_PowerStatsBonus[slot].text = GetBonusString(m_FamilyBonus[slot]);
			int masteredPowerCountByColor = PowerUtil.GetMasteredPowerCountByColor(powerColor, true);
			m_PowerStats[slot].text = masteredPowerCountByColor.ToString();
		}
	}

	public string GetBonusString(int aBonus)
	{
		return string.Format(BONUS_FORMAT, aBonus);
	}

	private void StartBonusDelay()
	{
		// Stops a delay already in progress so that only one coroutine updates the labels.
		if (m_DelayBonusVisual != null)
		{
			StopCoroutine(m_DelayBonusVisual);
		}
		m_DelayBonusVisual = StartCoroutine(DelayBonusVisual());
	}

	private IEnumerator DelayBonusVisual()
	{
		yield return new WaitForSeconds(DELAY_BONUS_TIME);
		for (int i = 0; i < m_PowerStatsBonus.Length; i++)
		{
			// Bonuses below 1, such as 0, keep their label hidden.
			bool active = m_FamilyBonus[i] >= MINIMUM_BONUS_VALUE;
			m_PowerStatsBonus[i].gameObject.SetActive(active);
		}
	}

	public void OnCancelButtonPressed()
	{
		// The handler is removed here and again in OnDestroy, so closing by either path leaves it
		// unregistered.
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCancelButtonPressed);
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}
}
