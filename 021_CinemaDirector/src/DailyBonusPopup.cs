/*
 * Lets the player pick one daily bonus chest and reports the reward after the popup's hide
 * animation ends. ClickChest acts only on the first click. It plays a sound, draws the loot,
 * restarts the persisted wait timer, stores the chosen chest, subscribes to the animator's
 * completion event and hides the screen. OnAnimComplete then unsubscribes and passes a six-item
 * reward description to OnPopupClosed. The property setters write to ProgressionManager and save
 * the game on every assignment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;
using BelmeZa;

public class DailyBonusPopup : UIScreen
{
    private const string DAILY_REWARD_DESCRIPTION_ID = "DailyReward/Desc";
    private const string DAILY_SFX_LINKAGE = "DailyBonus";

    /// <summary>
    /// Receives the array [empty string, image name, reward type, localized description,
    /// EPower.NONE, ERewardColor.Gold].
    /// </summary>
    public Action<object[]> OnPopupClosed;

    public RData m_DailyBonusDataRData;
    public LegoNexScreenAnimator m_Animator;

    private bool m_ButtonSelected;
    private DailyBonusData m_DailyBonusData;
    private DailyBonusLoot m_DailyBonusLoot;

    public List<DailyBonusChest> m_DailyBonusChest = new List<DailyBonusChest>();

    private void Awake()
    {
        // The target must be a DailyBonusData; `as` yields null otherwise, and ClickChest would
        // then throw.
        m_DailyBonusData = m_DailyBonusDataRData.target as DailyBonusData;
        m_DailyBonusLoot = null;
        m_ButtonSelected = false;
    }

    protected void OnDestroy()
    {
        if (m_Animator != null)
        {
            // Removes the handler in case the popup is destroyed before the animation completes.
            m_Animator.OnAnimComplete -= OnAnimComplete;
        }
        base.OnDestroy();
    }

    private void OnAnimComplete(UIScreen a_UIScreen)
    {
        m_Animator.OnAnimComplete -= OnAnimComplete;

        // For a currency reward the image name is the quantity as text, for example 50 gives "50";
        // otherwise it is the blueprint's sprite name.
        string rImageName = m_DailyBonusLoot.m_ItemType == EItemType.Currency ? m_DailyBonusLoot.m_QuantityGiven.ToString() : m_DailyBonusLoot.m_BlueprintGiven.m_SpriteName;
        ERewardType rRewardType = m_DailyBonusLoot.m_ItemType == EItemType.Currency ? ERewardType.REWARD_MEMORY_BITS : ERewardType.REWARD_BLUEPRINT;

        if (OnPopupClosed != null)
        {
            OnPopupClosed(new object[] {
                string.Empty,
                rImageName,
                rRewardType,
                LocalizationManager.GetTermTranslation(DAILY_REWARD_DESCRIPTION_ID),
                EPower.NONE,
                ERewardColor.Gold
            });
        }
    }

    public override void InitInfos(object a_Infos) {}

    public void ClickChest(int aChestID)
    {
        if (!m_ButtonSelected)
        {
            GameAudioManager.Instance.Play2DSound(DAILY_SFX_LINKAGE);
            m_DailyBonusLoot = m_DailyBonusData.GiveRealLoot();
            // Start is called on the object returned by the getter, so no save happens here; the
            // ChoosedChest setter on the next line saves afterwards.
            DailyBonusTimer.Start(m_DailyBonusData.DailyBonusWaitTime);
            ChoosedChest = aChestID;
            m_ButtonSelected = true;
            // Subscribes before hiding so that the completion of the hide animation is caught.
            m_Animator.OnAnimComplete += OnAnimComplete;
            UnityScreenManagerGame.Instance.HideWidgetScreen(this);
        }
    }

    /// <summary>
    /// Each setter below stores the value in ProgressionManager and immediately calls SaveGameData.
    /// </summary>
    private int ChoosedChest
    {
        get { return ProgressionManager.Instance.m_DailyBonusChoosedChest; }
        set
        {
            ProgressionManager.Instance.m_DailyBonusChoosedChest = value;
            SaveManager.Instance.SaveGameData();
        }
    }

    private PersistentTimer DailyBonusTimer
    {
        get { return ProgressionManager.Instance.m_DailyBonusTimer; }
        set
        {
            ProgressionManager.Instance.m_DailyBonusTimer = value;
            SaveManager.Instance.SaveGameData();
        }
    }

    private bool DailyBonusTutorialDone
    {
        get { return ProgressionManager.Instance.m_DailyBonusTutorialDone; }
        set
        {
            ProgressionManager.Instance.m_DailyBonusTutorialDone = value;
            SaveManager.Instance.SaveGameData();
        }
    }
}
