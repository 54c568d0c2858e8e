/*
 * Shows the reward icon matching a reward kind, rarity and color by toggling a fixed set of prefab
 * panels in Setup. The memory-bits panel also shows the numeric amount.
 */
using TMPro;
using UnityEngine;

public class WeeklyEventPanelReward : MonoBehaviour
{
	public enum EState
	{
		Stud = 0,
		Blueprint,
		MemoryBits,
	}

	public GameObject m_PanelBlueprint_Bronze;
	public GameObject m_PanelBlueprint_Silver;
	public GameObject m_PanelBlueprint_Gold;
	public TextMeshProUGUI m_PanelMemoryBits;

	public GameObject m_PanelStud_Red;
	public GameObject m_PanelStud_Blue;
	public GameObject m_PanelStud_Green;
	public GameObject m_PanelStud_Yellow;
	public GameObject m_PanelStud_White;
	public GameObject m_PanelStud_Bronze;
	public GameObject m_PanelStud_Silver;
	public GameObject m_PanelStud_Gold;

	/// <summary>
	/// Every panel is set active or inactive on each call, so a reused instance keeps no earlier
	/// state; for example, (Blueprint, 0, SILVER) activates only the silver blueprint panel.
	/// </summary>
	public void Setup(EState aState, int aValue = 0, EChallengeRarity aChallengeRarity = EChallengeRarity.COMMON, EPowerColor aPowerColor = EPowerColor.NONE)
	{
		// Colored stud panels depend only on COMMON rarity and the color, not on aState; the
		// default NONE color shows none of them.
		m_PanelStud_Red.SetActive(aChallengeRarity == EChallengeRarity.COMMON && aPowerColor == EPowerColor.RED);
		m_PanelStud_Blue.SetActive(aChallengeRarity == EChallengeRarity.COMMON && aPowerColor == EPowerColor.BLUE);
		m_PanelStud_Green.SetActive(aChallengeRarity == EChallengeRarity.COMMON && aPowerColor == EPowerColor.GREEN);
		m_PanelStud_Yellow.SetActive(aChallengeRarity == EChallengeRarity.COMMON && aPowerColor == EPowerColor.YELLOW);
		m_PanelStud_White.SetActive(aChallengeRarity == EChallengeRarity.COMMON && aPowerColor == EPowerColor.WHITE);

		// Metal stud and blueprint panels need a non-COMMON rarity, so they never show alongside a
		// colored stud panel.
		m_PanelStud_Bronze.SetActive(aState == EState.Stud && aChallengeRarity == EChallengeRarity.BRONZE);
		m_PanelStud_Silver.SetActive(aState == EState.Stud && aChallengeRarity == EChallengeRarity.SILVER);
		m_PanelStud_Gold.SetActive(aState == EState.Stud && aChallengeRarity == EChallengeRarity.GOLD);

		m_PanelBlueprint_Bronze.SetActive(aState == EState.Blueprint && aChallengeRarity == EChallengeRarity.BRONZE);
		m_PanelBlueprint_Silver.SetActive(aState == EState.Blueprint && aChallengeRarity == EChallengeRarity.SILVER);
		m_PanelBlueprint_Gold.SetActive(aState == EState.Blueprint && aChallengeRarity == EChallengeRarity.GOLD);

		m_PanelMemoryBits.gameObject.SetActive(aState == EState.MemoryBits);
		// The text is written even when the panel is hidden.
		m_PanelMemoryBits.text = aValue.ToString();
	}
}
