/*
 * Shows a central power surrounded by its linked powers, counts how many linked powers give a
 * bonus, and plays the unlock sequence when one is earned. Setup places the supplied icons, the
 * first in the centre and the rest in linked slots, then sets each slot's Animator state and the
 * bonus labels. AnimateAllPowerUnlock starts one AnimatePowerUnlock per newly lit slot, staggered
 * by m_Delay_Animation1. Each of these runs a timed chain of link animation, star tween and label
 * update, then reopens grid navigation. m_IndexesToAnimate records the animated slots and is
 * handed to the bonus-stats popup, while m_NbAnimationPlaying decides which animation opens that
 * popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MerlockPowerDisplay : MonoBehaviour
{
    /// <summary>
    /// Trigger names take a 1-based slot number: slot index 2 formats to PowerLink03_In.
    /// </summary>
    private const string ANIM_LINK_IN = "PowerLink0{0}_In";
    private const string ANIM_LINK_OUT = "PowerLink0{0}_IdleOut";
    private const string ANIM_LINK_IDLE_IN = "PowerLink0{0}_IdleIn";
    private const string ANIM_STAR_UP = "BonusStarsIncrement";
    private const string ANIM_BONUS_OFF = "StatsStarDefault";
    private const string ANIM_BONUS_INCREASE = "StatsStarIncrease";
    private const string ANIM_BONUS_ON = "StatsStarIncreased";
    private const string MERLOK_POPUP_OPEN_SFX = "MerlokRewardPopUp_SFX";
    

    public List<Transform> m_PowerIconParentList;
    public Transform m_CentralPowerIconParent;
    public List<Transform> m_StarsStartParentList;
    public Transform m_StarsEndParent;
    public ButtonIgloo m_InfoButton;

    public TextMeshProUGUI m_BonusLabel;
    public TextMeshProUGUI m_StatBonusLabel;
    public Animator m_Animator;
    public GameObject m_PrefabStarFX;
    public GameObject m_PrefabPowerIcon;
    public PowerGrid m_PowerGrid;

    [Tooltip("Delay between animations if multiple unlocks happens at the same time")]
    public float m_Delay_Animation1;
    
    [Tooltip("Delay between end of unlock animation and start of link animation")]
    public float m_Delay_Animation2;
    
    [Tooltip("Delay between start of link animation and the creation of the StarFX")]
    public float m_Delay_Animation3;
    
    [Tooltip("Duration of the tween for the StarFX")]
    public float m_Delay_Animation4;
    
    [Tooltip("Delay between creation of the StarFX and Destruction of the StarFX")]
    public float m_Delay_Animation5;
    
    [Tooltip("Delay between Destruction of the StarFX and display/modification of the bonus labels")]
    public float m_Delay_Animation6;
    
    [Tooltip("Delay between display/modification of the bonus labels and display of the MerlokBonusPopup")]
    public float m_Delay_Animation7;

    private PowerIconCollection m_CentralPowerIcon;
    private GenericPowerData m_MerlokPowerData;
    /// <summary>
    /// Count of linked powers currently giving a bonus; set in Setup and raised by one per finished
    /// unlock animation.
    /// </summary>
    private int m_NbBonus = 0;
    private List<PowerIcon> m_LinkedPowerIcons = new List<PowerIcon>();
    /// <summary>
    /// Number of AnimatePowerUnlock coroutines that have started and not yet reached their end.
    /// </summary>
    private int m_NbAnimationPlaying = 0;

    private List<int> m_IndexesToAnimate = new List<int>();

    /// <summary>
    /// Expects the central icon at powericons[0] and the linked icons after it. The number of slots
    /// filled is the smaller of the parent list count and the linked power count, so 5 parents and
    /// 3 linked powers fill slots from powericons[1..3]. Clearing the lists and counter first lets
    /// the display be set up again for another power.
    /// </summary>
    public PowerIconCollection Setup(EPower aPower, PowerIconCollection[] powericons)
    {
        m_MerlokPowerData = PowerUtil.GetPowerData(aPower);
        m_LinkedPowerIcons.Clear();
        m_NbAnimationPlaying = 0;
        m_IndexesToAnimate.Clear();
        if (m_MerlokPowerData != null)
        {
            m_NbBonus = 0;

            m_CentralPowerIcon = powericons[0];
            m_CentralPowerIcon.transform.SetParent(m_CentralPowerIconParent, false);
            m_CentralPowerIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            m_CentralPowerIcon.transform.localPosition = Vector3.zero;
            m_CentralPowerIcon.transform.localScale = Vector3.one;
            m_CentralPowerIcon.SetPower(aPower, false, false);
            m_CentralPowerIcon.SetMerlokBorder(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower), false);
            m_CentralPowerIcon.gameObject.SetActive(true);

            m_InfoButton.interactable = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower);

            for (int i = 0; i < m_PowerIconParentList.Count && i < m_MerlokPowerData.m_LinkedPowers.Length; i++)
            {
                PowerIcon icon = powericons[i + 1];
                m_LinkedPowerIcons.Add(icon);
                icon.transform.SetParent(m_PowerIconParentList[i], false);
                icon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
                icon.transform.localPosition = Vector3.zero;
                icon.SetPower(m_MerlokPowerData.m_LinkedPowers[i].LinkedPower, false, false);
                icon.gameObject.SetActive(true);

                // A slot counts toward the bonus only if both the central and the linked power are
                // unlocked and neither is the power just unlocked; otherwise it is left in the out
                // state.
                if (ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aPower) &&
                    ProgressionManager.PowerProgressionManager.IsPowerUnlocked(m_MerlokPowerData.m_LinkedPowers[i]
                        .LinkedPower)
                    && PowerSelectorManager.PowerUnlocked != m_MerlokPowerData.m_LinkedPowers[i].LinkedPower
                    && PowerSelectorManager.PowerUnlocked != m_MerlokPowerData.PowerID)
                {
                    m_NbBonus++;
                    m_Animator.SetTrigger(string.Format(ANIM_LINK_IDLE_IN, i + 1));
                    icon.AutoSetMerlokBorder();
                }
                else
                {
                    m_Animator.SetTrigger(string.Format(ANIM_LINK_OUT, i + 1));
                    icon.SetMerlokBorder(false, false);
                }
            }

            m_Animator.SetTrigger(m_NbBonus > 0 ? ANIM_BONUS_ON : ANIM_BONUS_OFF);

            // Labels read +N and N/5; for example, two lit slots give +2 and 2/5.
            int nbBonus = PowerSelectorManager.PowerUnlocked == m_MerlokPowerData.PowerID ? 0 : m_NbBonus;
            m_StatBonusLabel.text = "+" + nbBonus;
            m_BonusLabel.text = nbBonus + "/5";
        }
        return m_CentralPowerIcon;
    }

    public void Show(bool aShow = true)
    {
        gameObject.SetActive(aShow);
    }

    /// <summary>
    /// Hiding only fires the off trigger. Showing counts the unlocked linked powers of the power's
    /// linked central power when it has one, otherwise of the power itself.
    /// </summary>
    public void HandleBonusStats(EPower aPower, bool aShow)
    {
        if (aShow == false)
        {
            m_Animator.SetTrigger(ANIM_BONUS_OFF);
            return;
        }
        
        EPower merlokPower = PowerUtil.GetLinkedMerlokPower(aPower);
        if (merlokPower != EPower.NONE)
        {
            m_StatBonusLabel.text = "+" + PowerUtil.GetNumberOfUnlockedLinkedPowers(merlokPower);
        }
        else
        {
            m_StatBonusLabel.text = "+" + PowerUtil.GetNumberOfUnlockedLinkedPowers(aPower);
        }
        
        m_Animator.SetTrigger(ANIM_BONUS_ON);
    }

    public IEnumerator AnimateAllPowerUnlock(PowerIcon aPowerIcon)
    {
        // Clearing PowerUnlocked marks the pending unlock as handled before the sequence runs.
        m_CentralPowerIcon.SetMerlokBorder(true, false);
        PowerSelectorManager.PowerUnlocked = EPower.NONE;

        m_PowerGrid.TriggerFamilyIconSequence(aPowerIcon.PowerData);

        // Unlocking the central power lights every linked slot whose power is already unlocked,
        // one after another. Unlocking a linked power animates only its own slot.
        if (m_CentralPowerIcon.Power == aPowerIcon.Power)
        {
            for (int i = 0; i < m_LinkedPowerIcons.Count; i++)
            {
                if (BelmeZa.MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(m_LinkedPowerIcons[i].Power))
                {
                    m_IndexesToAnimate.Add(i);
                    StartCoroutine(AnimatePowerUnlock(m_LinkedPowerIcons[i]));
                    yield return new WaitForSeconds(m_Delay_Animation1);
                }
            }
            // With no slot to animate, no AnimatePowerUnlock will reopen navigation, so it is
            // reopened here.
            if (m_IndexesToAnimate.Count == 0)
            {
                m_PowerGrid.UnlockNavigation();
                m_PowerGrid.m_IsInUnlockSequence = false;
            }
        }
        else
        {
            // Yielding the nested enumerator makes this coroutine run the whole single-slot
            // sequence before it finishes.
            m_IndexesToAnimate.Add(m_LinkedPowerIcons.IndexOf(aPowerIcon));
            yield return AnimatePowerUnlock(aPowerIcon);
        }
    }
    
    public IEnumerator AnimatePowerUnlock(PowerIcon aPowerIcon)
    {
        // The delays run in order: wait Delay2, then the link-in trigger; wait Delay3, then a star
        // spawned and tweened over Delay4; wait Delay5, then the star destroyed; wait Delay6, then
        // the labels raised; wait Delay7, then the popup and navigation.
        m_NbAnimationPlaying++;
        int index = m_LinkedPowerIcons.IndexOf(aPowerIcon);
        
        yield return new WaitForSeconds(m_Delay_Animation2);
        m_Animator.SetTrigger(string.Format(ANIM_LINK_IN, index + 1));
        
        yield return new WaitForSeconds(m_Delay_Animation3);
        // The star starts under the slot's own start parent and moves in world space to the shared
        // end point.
        GameObject star = Instantiate(m_PrefabStarFX, m_StarsStartParentList[index], false);
        star.transform.localScale = Vector3.one;
        aPowerIcon.SetMerlokBorder(true, true);
        TweenPosition tween = star.GetComponent<TweenPosition>();
        tween.worldSpace = true;
        tween.from = m_StarsStartParentList[index].position;
        tween.to = m_StarsEndParent.position;
        tween.duration = m_Delay_Animation4;
        tween.enabled = true;
        
        yield return new WaitForSeconds(m_Delay_Animation5);
        Destroy(star);
        
        yield return new WaitForSeconds(m_Delay_Animation6);
        m_NbBonus++;
        m_StatBonusLabel.text = "+" + m_NbBonus;
        m_BonusLabel.text = m_NbBonus + "/5";
        m_Animator.SetTrigger(ANIM_STAR_UP);
        m_Animator.SetTrigger(ANIM_BONUS_INCREASE);
        
        yield return new WaitForSeconds(m_Delay_Animation7);
        // Only an animation that finds no other still running opens the popup, so overlapping
        // unlocks show it from the last one to finish.
        if (m_NbAnimationPlaying <= 1)
        {
            OnBtnInfoClick();
        }

        m_PowerGrid.UnlockNavigation();
        m_PowerGrid.m_IsInUnlockSequence = false;
        
        m_NbAnimationPlaying--;
    }

    public void OnBtnInfoClick()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(MERLOK_POPUP_OPEN_SFX, 1f, 0f);

        // The popup reads this array as the power data at index 0 and the animated slot indexes at
        // index 1.
        MonoSingleton<PopupManagerGame>.Instance.ShowMerlokPowerStatPopup(
            new object[] { m_MerlokPowerData, m_IndexesToAnimate });
    }
}
