/*
 * Screen for the mech combat HUD. It holds the scene references for the combo triangulator,
 * cooldown indicators and arena panel elements, routes the combo power button press, and lets the
 * whole HUD be hidden or shown. The dash and shockwave handlers have empty bodies.
 */
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MechCombatHUD : UIScreen
{
	private void Start()
	{
	}

	public void DashButtonPressed()
	{
	}

	public void ShockwaveButtonPressed()
	{
	}

	/// <summary>
	/// Triggers the combo power while the mech is not repaired; once it is repaired, the same
	/// button sends a knight to the mech instead.
	/// </summary>
	public void ComboPowerButtonPressed()
	{
		if (!MonoSingleton<CombatManager>.Instance.IsMechRepaired())
		{
			MonoSingleton<ComboPowerManager>.Instance.ExecuteComboPower();
		}
		else
		{
			MonoSingleton<CombatManager>.Instance.GetKnightToGotoMech();
		}
	}

	/// <summary>
	/// Turns off rendering of the first Canvas found on this object or its children, the FX panel
	/// and the triangulator's animator, without deactivating the HUD object.
	/// </summary>
	public void Show(bool aShow)
	{
		base.GetComponentInChildren<Canvas>().enabled = aShow;
		this.m_PanelFXs.SetActive(aShow);
		this.m_Triangulator.m_Animator.enabled = aShow;
	}

	public ComboTriangulator m_Triangulator;

	public GraphicRaycaster m_GraphicRaycaster;

	public MechCooldownIndicators m_Cooldowns;

	public GameObject m_PanelFXs;

	public GameObject m_ArenaPanel;

	public Slider m_InfectionSlider;

	public GameObject m_MerlokPoint1Disabled;

	public GameObject m_MerlokPoint1Active;

	public GameObject m_MerlokPoint2Disabled;

	public GameObject m_MerlokPoint2Active;

	public GameObject m_MonstroxPoint1Disabled;

	public GameObject m_MonstroxPoint1Active;

	public GameObject m_MonstroxPoint2Disabled;

	public GameObject m_MonstroxPoint2Active;

	public GameObject m_MerlokYellowBar;

	public GameObject m_MonstroxGreenBar;

	public CanvasGroup m_MerlokWhiteBarFlash;

	public CanvasGroup m_MonstroxWhiteBarFlash;

	public Animator m_MerlokAbilityAnimator;

	public TextMeshProUGUI m_MerlokAbilityText;

	public Animator m_MonstroxAbilityAnimator;

	public TextMeshProUGUI m_MonstroxAbilityText;

	public CanvasGroup m_ArenaPanelCanvas;

	public GameObject m_ArenaPanelSlider;

	public GameObject m_MerlokAbilityFX;

	public GameObject m_MonstroxAbilityFX;
}
