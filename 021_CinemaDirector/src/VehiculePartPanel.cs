/*
 * Shows one vehicle part in the garage menu: owned blueprints against the requirement, a fill
 * meter, the part picture, and whether the part still needs work or is complete.
 * GarageMenuScreenPart calls DisplayPart for each panel and listens to the two events, which pass
 * the part and this panel's m_Index. DisplayPart must run before the other methods, because they
 * read the part, knight and progression it stores.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VehiculePartPanel : BelmeZa.UnityBehaviour
{
	/// <summary>
	/// {0} takes the knight type name and {1} takes the part type value plus one.
	/// </summary>
	private const string PART_IMAGE_NAME = "UiVehicle{0}Part{1}_Ui";

	public TextMeshProUGUI m_BluePrintNum = null;
	public ImageIgloo m_PartPicture = null;
	public TextMeshProUGUI m_CostLabel = null;
	public GameObject m_ButtonUpgrade = null;
	public GameObject m_ButtonBuild = null;
	public GameObject m_ButtonUpgrade_MissBlueprints = null;
	public GameObject m_Panel = null;
	public GameObject m_MeterBuildUp = null;
	public GameObject m_CompletedVisual = null;
	public TextMeshProUGUI m_CompletedLabel = null;
	public GameObject m_BluePrintPanel = null;

	public ImageIgloo PartUpgradeMeter = null;
	public TextMeshProUGUI PartUpgradeText = null;
	public GameObject m_NotifIcon = null;

	public event Action<VehiculePart, int> ButtonBuildClicked;
	public event Action<VehiculePart, int> ButtonBuildNotEnoughBlueprint;

	private VehiculePart mVehiculePart = null;
	
	[HideInInspector]
	public int m_Index = 0;

	private VehiculePartProgression mVehiculePartProgression = null;
	EKnightType m_KnightType;


	public ImageIgloo m_IconBluePrint = null;
	public LinkImageIgloo m_CostIcon = null;
	public Animator m_Animator = null;

	#region InfoDisplay
	public void DisplayPart(EKnightType aKnightType, VehiculePart aVehiculeData, VehiculePartProgression aPartProgression)
	{		
		m_CompletedLabel.text = GarageManager.Instance.m_CompletedID.Text.ToUpper();
		mVehiculePart = aVehiculeData;
		m_KnightType = aKnightType;
		mVehiculePartProgression = aPartProgression;
		m_IconBluePrint.ChangeSprite(aVehiculeData.m_BlueprintSprite);
		m_CostIcon.ChangeSprite(aVehiculeData.m_BlueprintSprite);


		Color BluePrintNumColor = GarageManager.Instance.m_NotEnoughBluePrint;

		// BluePrintCount is the amount owned, while BlueprintCount, which differs only in case, is
		// the amount required.
		int BluePrintCount = InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(aKnightType, aVehiculeData.PartType);
		int BlueprintCount = mVehiculePart.BlueprintCountRequired;

		if (BluePrintCount >= BlueprintCount)
		{
			BluePrintNumColor = GarageManager.Instance.m_EnoughBluePrint;
		}

		// For example, 3 owned of 5 required gives a fill of 0.6, the not-enough colour and the
		// label 3/5.
		PartUpgradeMeter.fillAmount = (float)BluePrintCount/BlueprintCount;

		// The notification icon is only switched off here and is never switched back on.
		if (mVehiculePartProgression.IsBuilded)
		{
			m_NotifIcon.gameObject.SetActive(false);
		}

		// The animator flag becomes true once the owned blueprints reach the requirement.
		m_Animator.SetBool("State",PartUpgradeMeter.fillAmount >= 1f);
		m_BluePrintNum.text = "<color=" + ColorUtil.ColorToHex(BluePrintNumColor) + ">" + BluePrintCount.ToString() + "/" + BlueprintCount + "</color>";

		// For example, a part type whose value is 0 loads the sprite named with Part1.
		m_PartPicture.ChangeSprite(string.Format(PART_IMAGE_NAME, aKnightType.ToString(), ((int)aVehiculeData.PartType + 1)));

		UpdateProgressionVisual(aKnightType, aVehiculeData, aPartProgression);
	}

	public void UpdateProgressionVisual(EKnightType aKnightType, VehiculePart aVehiculeData, VehiculePartProgression aPartProgression)
	{
		// A part counts as done only when it is both built and placed on the vehicle; otherwise
		// the upgrade button shows and the requirement is checked again against the inventory.
		if (mVehiculePartProgression.IsBuilded == false || mVehiculePartProgression.IsPlacedOnVehicule == false)
		{
			m_BluePrintPanel.SetActive(true);
			m_ButtonUpgrade.GetComponent<Button>().interactable = true;
			m_ButtonUpgrade.SetActive(true);
			// The missing-blueprints overlay is hidden first and shown again only when the count
			// is short, so a redraw after the player gains blueprints clears it.
			m_ButtonUpgrade_MissBlueprints.SetActive(false);
			m_ButtonBuild.SetActive(false);
			m_CostLabel.text = aVehiculeData.BlueprintCountRequired.ToString();

			if (InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(aKnightType, aVehiculeData.PartType) < aVehiculeData.BlueprintCountRequired)
			{
				m_ButtonUpgrade.GetComponent<Button>().interactable = false;
				m_ButtonUpgrade_MissBlueprints.SetActive(true);
			}

			m_CompletedVisual.SetActive(false);
		}
		else
		{
			m_BluePrintPanel.SetActive(false);
			m_CompletedVisual.SetActive(true);
			// A completed part shows a full meter whatever its blueprint count.
			PartUpgradeMeter.fillAmount = 1f;
			m_ButtonBuild.SetActive(false);
			m_ButtonUpgrade.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the upgrade button for one frame with interactable forced on, then restores its
	/// previous active and interactable state, and also hides the missing-blueprints object if the
	/// button ends up inactive.
	/// </summary>
	private System.Collections.IEnumerator WaitOneFrame()
	{
		ButtonIgloo btn = m_ButtonUpgrade.GetComponent<ButtonIgloo>();
		bool isBtnInteractable = btn.interactable;
		bool isBtnActive = m_ButtonUpgrade.activeSelf;
		btn.interactable = true;
		btn.gameObject.SetActive(false);

		yield return null;

		btn.gameObject.SetActive(isBtnActive);
		btn.interactable = isBtnInteractable;
		if (isBtnActive == false && m_ButtonUpgrade_MissBlueprints.activeSelf)
		{
			m_ButtonUpgrade_MissBlueprints.SetActive(false);
		}
	}
	#endregion

	#region Listener
	public void ButtonUpgradeClick()
	{
		// The count is checked again at click time instead of relying on the last display.
		if (InventoryManager.Instance.GetBlueprintCountForVehiculeSlot(m_KnightType, mVehiculePart.PartType) >= mVehiculePart.BlueprintCountRequired)
		{
			if (ButtonBuildClicked != null)
			{
				ButtonBuildClicked(mVehiculePart, m_Index);
			}
		}
		else if (!mVehiculePartProgression.IsBuilded && ButtonBuildNotEnoughBlueprint != null)
		{
			// When blueprints are short, this event fires only for a part that is not yet built.
			ButtonBuildNotEnoughBlueprint(mVehiculePart, m_Index);
		}
	}
	
	public void ButtonBuildClick()
	{
		// Logs the purchase and plays the sound before raising the same event as a successful
		// upgrade click.
		AnalyticsManager.ScreenAnalytics.OnVehicleUpgradeBought((int)m_KnightType);
							
		BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Upgrade_Equipment");
		if (ButtonBuildClicked != null)
		{
			ButtonBuildClicked(mVehiculePart, m_Index);
		}
	}
	#endregion

	#region MonoBehaviour fonctions
	protected void OnDestroy()
	{
		Clean();
		base.OnDestroy();
	}

	/// <summary>
	/// Resets the panel to its default visuals and stops its coroutines; the menu calls this before
	/// switching vehicles.
	/// </summary>
	public void Clean()
	{
		m_MeterBuildUp.SetActive(false);
		m_Panel.SetActive(true);
		StopAllCoroutines();
	}
	#endregion
}
