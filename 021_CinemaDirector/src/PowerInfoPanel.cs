/*
 * Fills a power detail panel with the power's name, collection number, family star level, element
 * icons, attribute bars and effect keywords. SetPower is the entry point: it hides the panel for
 * EPower.NONE, and otherwise loads the power's data and passes it to the display methods and the
 * friend button. The bars and keywords do not read the given power directly but the card data of
 * the slot whose arrow guide is active. DisplayBar only stores target fractions, and Update eases
 * every bar toward them each frame through FillBar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using TMPro;
using System;
using I2.Loc;

public class PowerInfoPanel : MonoBehaviour {
	public TextMeshProUGUI 				m_PowerName;
	public ButtonIgloo					m_FriendButton;
	public ImageIgloo					m_AttackAttributesGreen;
	public ImageIgloo 					m_DefenseAttributesGreen;
	public ImageIgloo					m_HealingAttributesGreen;
	public ImageIgloo					m_AttackAttributesYellow;
	public ImageIgloo 					m_DefenseAttributesYellow;
	public ImageIgloo					m_HealingAttributesYellow;
	public Color						m_DefaultAttributeColor;
	public ImageIgloo					m_PowerFamilyLevelIcon;
	public TextMeshProUGUI					m_PowerFamilyLevelLabel;
	public TextMeshProUGUI 					m_PowerKeyWord;
	public TextMeshProUGUI 					m_PowerAddedKeyword;
	public PowerSelectorSlot[] 		m_PowerSlot;
	public List<GameObject>			ArrowGuides;
	public TextMeshProUGUI 					m_PowerCollectionIDLabel;
	public List<PowerElementUIInfo>	m_PowerElementIcon;
	/// <summary>
	/// Set at the end of SetInfoPanel, so it still holds the previous power after NONE is passed to
	/// SetPower.
	/// </summary>
	public EPower 					m_CurrentDisplayedPower;
	public int						m_PowerCount;
	/// <summary>
	/// Fill change per second while a bar animates, where 1 is a full bar.
	/// </summary>
	public float					m_ProgressBarFillAnimationSpeed = 0.1f;
    protected PowerProgression      m_CurrentPowerProgression;
    /// <summary>
    /// Target fill fractions for the green bars: each attribute divided by the max level.
    /// </summary>
    protected float					m_PowerCardAttackAmount;
	protected float					m_PowerCardDefenseAmount;
	protected float					m_PowerCardHealingAmount;
	/// <summary>
	/// Targets for the yellow bars: attribute plus bonus, clamped to the max level, as a fraction;
	/// 0 when the bonus is not positive.
	/// </summary>
	protected float					m_PowerCardAttackBonusAmount;
	protected float					m_PowerCardDefenseBonusAmount;
	protected float					m_PowerCardHealingBonusAmount;
	/// <summary>
	/// Below this gap a bar snaps to its target instead of easing.
	/// </summary>
	protected const float			MIN_AMOUT_DIFF = 0.15f;
	protected const float			MAX_LEVEL_ATTRIBUTES = 5f;
	protected const string 			SPACER_KEYWORD = ", ";
	protected const string 			KEYWORD_ID = "PowerCard/{0}";
	/// <summary>
	/// Mastered power count per color, indexed by the color's integer value; it is allocated in
	/// Start, so it is null before then.
	/// </summary>
	protected int[]					m_FamilyLevelByColor;
	protected GenericPowerData		m_PowerData;

	protected virtual void Start() {
		m_FamilyLevelByColor = new int[6];
		RefreshMasteredPowerLevels();
	}
	
	private void RefreshMasteredPowerLevels()
	{
		// DisplayFamilyLevel reads this array with (int)PowerColor, so the slot each color writes
		// here must equal that color's enum value.
		m_FamilyLevelByColor[0] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.NONE);
		m_FamilyLevelByColor[3] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.BLUE);
		m_FamilyLevelByColor[2] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.GREEN);
		m_FamilyLevelByColor[1] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.RED);
		m_FamilyLevelByColor[4] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.WHITE);
		m_FamilyLevelByColor[5] = PowerUtil.GetMasteredPowerCountByColor(EPowerColor.YELLOW);
	}

	public virtual void SetPower(EPower aPower) {
		// The progression is stored even for NONE, before the early return.
		m_CurrentPowerProgression = ProgressionManager.PowerProgressionManager.GetProgression(aPower);
		if (aPower == EPower.NONE) {
			m_PowerName.text = string.Empty;
			gameObject.SetActive(false);
			return;
		}
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		if (m_PowerData != null) {
			m_PowerData = null;
		}
		m_PowerData = PowerUtil.GetPowerData(aPower);
		
		SetInfoPanel(m_PowerData, aPower);
		
		SetButtons(aPower);
	}

	private void SetInfoPanel(GenericPowerData powerData, EPower aPower) {
	    m_PowerName.text = powerData.m_PowerNameLocID.Text;
	    // Display Power Card
	    DisplayPowerCard();
	    
	    // Display power icons
	    DisplayFamilyLevel(powerData);
	    // Display power element
	    DisplayElement(powerData);
	    
	    int id = powerData.CollectionID;
	    // The three-digit format pads with zeros: ID 7 shows as #007, while 1234 keeps all four
	    // digits.
	    m_PowerCollectionIDLabel.text = "#"+ id.ToString("000");
	    
	    // Set Current Power
	    m_CurrentDisplayedPower = aPower;
	}
	
	public virtual void SetButtons(EPower aPower) {
		PowerProgressionManager lPowerProgressionManager = ProgressionManager.PowerProgressionManager;
		if (m_FriendButton != null) {
			m_FriendButton.interactable = lPowerProgressionManager.IsPowerUnlocked(aPower);
		}
	}

	/// <summary>
	/// Each part reads the card data of the slot with the active arrow guide, not m_PowerData.
	/// </summary>
	public virtual void DisplayPowerCard() {
        //get max level
        const float MaxLevel = MAX_LEVEL_ATTRIBUTES;
        
	    // Display Attribute Bar , Green Bar as current level & Yellow as accessory bonus
		DisplayBar(MaxLevel);
		// Keyword
		DisplayKeyWord();
		// Added Keyword
		DisplayAddedKeyWord();
	}

	public virtual void DisplayBar(float aMaxLevel)
	{
        PowerCardData powerCardData = GetSelectedPowerCardData();
		// With no active guide or no matching card, the earlier targets stay and the bars keep
		// moving toward them.
		if (powerCardData == null)
	    {
	        return;
	    }

		m_PowerCardAttackAmount = powerCardData.m_AttackAttributes/aMaxLevel;
		m_PowerCardDefenseAmount = powerCardData.m_DefenseAttributes/aMaxLevel;
		m_PowerCardHealingAmount = powerCardData.m_HealingAttributes/aMaxLevel;
		// Example with max level 5: attack 3 and bonus 4 give green 0.6 and yellow Clamp(7, 0, 5)
		// / 5 = 1; with bonus 0 the yellow target is 0.
		m_PowerCardAttackBonusAmount = powerCardData.m_AttackAttributeBonus > 0 ? Mathf.Clamp((powerCardData.m_AttackAttributes + powerCardData.m_AttackAttributeBonus), 0, aMaxLevel) / aMaxLevel : 0;
		m_PowerCardDefenseBonusAmount = powerCardData.m_DefenseAttributeBonus > 0 ? Mathf.Clamp((powerCardData.m_DefenseAttributes + powerCardData.m_DefenseAttributeBonus), 0, aMaxLevel) / aMaxLevel : 0;
		m_PowerCardHealingBonusAmount = powerCardData.m_HealingAttributeBonus > 0 ? Mathf.Clamp((powerCardData.m_HealingAttributes + powerCardData.m_HealingAttributeBonus), 0, aMaxLevel) / aMaxLevel : 0;
	}

	/// <summary>
	/// Runs every frame, so bars keep easing after DisplayBar changes their targets; the yellow
	/// bars may be left unassigned and are then skipped, while the green ones are required.
	/// </summary>
	protected virtual void Update()
	{
		FillBar(m_AttackAttributesGreen, m_PowerCardAttackAmount);
		FillBar(m_DefenseAttributesGreen, m_PowerCardDefenseAmount);
		FillBar(m_HealingAttributesGreen, m_PowerCardHealingAmount);

		if (m_AttackAttributesYellow != null)
		{
			FillBar(m_AttackAttributesYellow, m_PowerCardAttackBonusAmount);
		}
		if (m_DefenseAttributesYellow != null)
		{
			FillBar(m_DefenseAttributesYellow, m_PowerCardDefenseBonusAmount);
		}
		if (m_HealingAttributesYellow != null)
		{
			FillBar(m_HealingAttributesYellow, m_PowerCardHealingBonusAmount);
		}
	}

	protected void FillBar(ImageIgloo aAttributeBar, float aAmount)
	{
		// Exact float equality ends the animation, and the snap below reaches it once a bar gets
		// close.
		if (aAttributeBar.fillAmount == aAmount)
		{
			return;
		}
		float amountDiff = aAmount- aAttributeBar.fillAmount;
		float sign = Mathf.Sign(amountDiff);
		amountDiff = Math.Abs (amountDiff);
		
		if (amountDiff < MIN_AMOUT_DIFF)
		{
			aAttributeBar.fillAmount = aAmount;
			return;
		}
		
		// Example: speed 0.1 and a 0.02 s frame move the bar 0.002 toward the target, so a gap of
		// 0.5 shrinks at that rate until it falls below 0.15 and the bar snaps.
		float delta = m_ProgressBarFillAnimationSpeed * Time.deltaTime;
		amountDiff -= delta;
		
		aAttributeBar.fillAmount += delta*sign;
	}

	public void UpdatePowerFamilyLevelDisplay(GenericPowerData aPowerData, bool aIsMasteredPower)
	{
		// Counts are re-read only when aIsMasteredPower is false; otherwise the cached counts from
		// the last refresh are shown.
		if (!aIsMasteredPower)
		{
			RefreshMasteredPowerLevels();
		}
		DisplayFamilyLevel(aPowerData);		
	}

	protected virtual void DisplayFamilyLevel(GenericPowerData aPowerData)
	{
		m_PowerFamilyLevelIcon.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(aPowerData));
		// Locked powers, and a panel whose Start has not run yet, show the star icon with an empty
		// label.
		if(m_FamilyLevelByColor != null && ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPowerData.PowerID))
		{
			m_PowerFamilyLevelLabel.text = m_FamilyLevelByColor[(int)aPowerData.PowerColor].ToString();
			m_PowerFamilyLevelLabel.fontMaterial = MonoSingleton<FontConfigManager>.Instance.GetLocalizedMaterial(EPowerColorMap.GetPowerColorData(aPowerData.PowerColor).m_TextOutlineMaterial);
		}
		else
		{
			m_PowerFamilyLevelLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Joins the translated effect terms with a comma and a space: effects A and B give the
	/// translations of PowerCard/A and PowerCard/B separated by ", ", and a null list leaves the
	/// text empty.
	/// </summary>
	protected virtual void DisplayKeyWord() {
        PowerCardData powerCardData = GetSelectedPowerCardData();
        if (powerCardData == null)
        {            
            m_PowerKeyWord.text = string.Empty;
            return;
        }

        List<EffectAttribute> effectAttributeList = powerCardData.m_Effect;
        m_PowerKeyWord.text = "";
        if (effectAttributeList != null)
        {
            for (int getEffect = effectAttributeList.Count, i = 0; i < getEffect; i++)
            {
                m_PowerKeyWord.text += LocalizationManager.GetTermTranslation(string.Format(KEYWORD_ID, effectAttributeList[i]));
                if (i < getEffect - 1)
                {
                    m_PowerKeyWord.text += SPACER_KEYWORD;
                }
            }
        }
    }

	/// <summary>
	/// Same joining as DisplayKeyWord, applied to m_AddedEffectsFromMerlokPowers.
	/// </summary>
	protected virtual void DisplayAddedKeyWord()
	{
        PowerCardData powerCardData = GetSelectedPowerCardData();

        if (powerCardData == null)
	    {
	        m_PowerAddedKeyword.text = string.Empty;
            return;
	    }

		List<EffectAttribute> effectAttributeList = powerCardData.m_AddedEffectsFromMerlokPowers;
		m_PowerAddedKeyword.text = "";
		if (effectAttributeList != null) {
			for (int getEffect = effectAttributeList.Count, i = 0; i < getEffect; i++) {
				m_PowerAddedKeyword.text += LocalizationManager.GetTermTranslation (string.Format (KEYWORD_ID, effectAttributeList [i]));
				if (i < getEffect - 1) {
					m_PowerAddedKeyword.text += SPACER_KEYWORD;
				}
			}
		}
	}

	/// <summary>
	/// Icon slot i shows element i of the power when that element exists and is not NONE; other
	/// slots hide, so a power with one element hides every slot after the first. Shown icons start
	/// in the not-effective state until UpdatePowerElementAgainstEliteWeakness runs.
	/// </summary>
	private void DisplayElement(GenericPowerData aPowerData)
	{
		for (int i = 0; i < m_PowerElementIcon.Count; i++)
		{
			if (aPowerData.m_PowerElement != null && i < aPowerData.m_PowerElement.Count && aPowerData.m_PowerElement[i] != EElement.NONE && m_PowerElementIcon[i] != null)
			{
				m_PowerElementIcon[i].m_Parent.SetActive(true);
				m_PowerElementIcon[i].m_Icon.ChangeSprite(PowerUtil.GetPowerElementLinkage(aPowerData.m_PowerElement[i]));
				// Stored so that the weakness check can compare elements without the power data.
				m_PowerElementIcon[i].m_Element = aPowerData.m_PowerElement[i];
				if (m_PowerElementIcon[i].m_NotEffectiveGO != null) {
					m_PowerElementIcon[i].m_NotEffectiveGO.SetActive(true);
				}
				if (m_PowerElementIcon[i].m_EffectiveGO != null) {
					m_PowerElementIcon[i].m_EffectiveGO.SetActive(false);
				}
			}
			else
			{
				m_PowerElementIcon[i].m_Parent.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Marks each icon effective when its stored element appears in the given weakness list, and
	/// not effective otherwise. It compares the m_Element values set by DisplayElement, so it needs
	/// SetPower to have run first.
	/// </summary>
	public void UpdatePowerElementAgainstEliteWeakness(GenericPowerData aPowerData, List<PowerElementUIInfo> aEliteElementWeakness )
	{
		for (int i = 0; i < m_PowerElementIcon.Count; i++)
		{
			bool find = false;
			for (int j = 0; j < aEliteElementWeakness.Count; j++) {
				if(m_PowerElementIcon[i].m_Element == aEliteElementWeakness[j].m_Element)
				{
					find = true;
					break;
				}
			}

			m_PowerElementIcon[i].m_EffectiveGO.SetActive(find);
			if (m_PowerElementIcon[i].m_NotEffectiveGO != null) {
				
				m_PowerElementIcon[i].m_NotEffectiveGO.SetActive(!find);
			}
		}
	}

	/// <summary>
	/// Collects the card data of each filled slot in slot order; empty slots are skipped, so array
	/// positions need not match slot indices.
	/// </summary>
	private PowerCardData[] GetPowerCardDataInPowerSlot()
	{
		List<PowerCardData> allPowerCardData = new List<PowerCardData>();
		for(int i = 0; i < m_PowerSlot.Length; i++)
		{
			EPower powerInCurrentSlot = m_PowerSlot[i].m_PowerIcon.Power;
			if (powerInCurrentSlot != EPower.NONE)
			{
				allPowerCardData.Add(PowerUtil.GetPowerData(powerInCurrentSlot).m_PowerCardData);
			}
		}
		return allPowerCardData.ToArray();
	}
	
	/// <summary>
	/// Returns the power's card data only when that same card object, compared by reference, sits
	/// in a filled slot; otherwise returns null.
	/// </summary>
	private PowerCardData GetPowerCardDataWithPower(EPower aPower)
	{
		PowerCardData[] allPowerCardData = GetPowerCardDataInPowerSlot();
		PowerCardData powerCardData = PowerUtil.GetPowerData(aPower).m_PowerCardData;
		for (int i =0 ;i < allPowerCardData.Length ; i++)
		{
			if(powerCardData == allPowerCardData[i])
			{
				return powerCardData;
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the first active arrow guide, where guide i maps to slot i, so each guide checked
	/// needs a matching slot. An active guide over an empty slot is skipped and the search goes on.
	/// </summary>
	protected virtual PowerCardData GetSelectedPowerCardData()
	{
		for (int i = 0 ;i < ArrowGuides.Count; i++)
		{
			if (ArrowGuides[i].activeSelf)
			{
				EPower powerInCurrentSlot = m_PowerSlot[i].m_PowerIcon.Power;
				if (powerInCurrentSlot != EPower.NONE)
				{
					return GetPowerCardDataWithPower(powerInCurrentSlot);
				}
			}
		}
		
		return null;
	}
	private void OnDestroy() {
		if (m_PowerData != null)
		{
			m_PowerData = null;
		}
	}
}
