/*
 * Shows a single reward coming out of a chest in a popup. InitInfos reads a positional object
 * array: entry 0 is the reward title, 1 the amount or identifier, 2 the reward type, an optional 3
 * the description, 4 the power for a new-power reward and an optional 5 the chest color. It opens
 * the chest with a rarity taken from that color and activates only the matching reward group.
 * Closing unregisters the back button, fires the dialog callbacks, asks the screen manager to hide
 * the popup and raises OnPopupClosed once the screen animator signals completion. Disabling the
 * object hides every reward group again, so the next InitInfos starts with no group shown.
 */
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class RewardScreen : UIScreen
{

    /// <summary>
    /// Raised from OnAnimComplete once m_Animator reports completion after a close.
    /// </summary>
    public Action OnPopupClosed;
    #region PUBLIC_FIELDS
    public LootChestInScreen m_LootChest;
    /// <summary>
    /// The screen title label.
    /// </summary>
    public TextMeshProUGUI m_ScreenTitleLabel;

    /// <summary>
    /// The reward title label.
    /// </summary>
    public TextMeshProUGUI m_RewardTitleLabel;

    /// <summary>
    /// The memory bit gained label.
    /// </summary>
    public TextMeshProUGUI m_MemoryBitGainedLabel;

    public TextMeshProUGUI m_PowerDamageGainedLabel;

    public TextMeshProUGUI m_DefenseGainedLabel;

    public TextMeshProUGUI m_SpeedGainedLabel;

    public TextMeshProUGUI m_DamageGainedLabel;

    public TextMeshProUGUI m_HealthGainedLabel;

    public TextMeshProUGUI m_LuckGainedLabel;

    public TextMeshProUGUI m_NewMissionGainedLabel;

    public TextMeshProUGUI m_RewardDescriptionLabel;

    public GenericPowerIcon m_PowerIcon;

    public Animator m_AnimatorToEnable;

    /// <summary>
    /// Invoked on close, before the hide is requested; OnDialogDoneForPowerReward also receives the
    /// power shown by m_PowerIcon.
    /// </summary>
    public System.Action OnDialogDone;
    public Action<EPower> OnDialogDoneForPowerReward;

    public GameObject m_ChestGlowFX;
    public Renderer m_ChestRenderer;
    
    public BluePrintIcon m_BluePrintIcon;
    #endregion
    //Chest colors related
    public Material m_NormalMaterial;
    public Material m_BronzeMaterial;
    public Material m_SilverMaterial;
    public Material m_GoldMaterial;
    public Material m_PlatinumMaterial;
    /// <summary>
    /// The chest glow delay.
    /// </summary>
    public float m_ChestGlowDelay = 0.5f;

    /// <summary>
    /// Reward groups: OnDisable turns all of them off, and InitInfos turns exactly one on, or none
    /// for an unlisted type.
    /// </summary>
    public GameObject m_MemoryBitsReward;
    public GameObject m_DamageReward;
    public GameObject m_HealthReward;
    public GameObject m_SpeedReward;
    public GameObject m_NewPowerReward;
    public GameObject m_LuckReward;
    public GameObject m_NewMissionReward;
    public GameObject m_PowerDamageReward;
    public GameObject m_DefenseReward;
    public GameObject m_BluePrintReward;

    public LegoNexScreenAnimator m_Animator;
    #region PRIVATE_FIELDS
    /// <summary>
    /// The reward title text identifier.
    /// </summary>
    private const string REWARD_TITLE_TXT_ID = "Reward/Reward";

    /// <summary>
    /// The stats gained format.
    /// </summary>
    private const string STATS_GAINED_FORMAT = "+{0}";
        #endregion

        #region UNITY_FUNCTIONS
        /// <summary>
        /// Awake this instance
        /// </summary>
        private void Awake()
        {
            // The title comes from the localization term and can be replaced later by SetTitle;
            // the other labels stay empty until InitInfos fills them.
            m_ScreenTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(REWARD_TITLE_TXT_ID);
            m_MemoryBitGainedLabel.text = string.Empty;
            m_RewardDescriptionLabel.text = string.Empty;
            m_RewardTitleLabel.text = string.Empty;

            // Back acts like the close button; OnCloseButtonClicked removes this registration
            // again.
            MonoSingleton<InputManager>.Instance.RegisterBackButton(OnCloseButtonClicked);
        }

    private void Start()
    {
        m_AnimatorToEnable.enabled = true;
    }
    protected void OnDestroy()
    {
        // Removes the completion handler in case the screen is destroyed after a close but before
        // the animator reported completion.
        if (m_Animator != null) {
            m_Animator.OnAnimComplete -= OnAnimComplete;
        }
        base.OnDestroy();
        
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
        {
            // Restarts the delayed glow every time the object is enabled; Unity stops the
            // coroutine if the GameObject is deactivated during the delay.
            StartCoroutine(DelayChestGlowFX());
        }

        /// <summary>
        /// Raises the disable event.
        /// </summary>
        private void OnDisable()
        {
            // Resets the popup so that a later enable shows no reward until InitInfos runs again;
            // it also releases the blueprint icon's reference.
            m_ChestGlowFX.SetActive(false);

            m_MemoryBitsReward.SetActive(false);
            m_DamageReward.SetActive(false);
            m_HealthReward.SetActive(false);
            m_SpeedReward.SetActive(false);
            m_NewPowerReward.SetActive(false);
            m_LuckReward.SetActive(false);
            m_NewMissionReward.SetActive(false);
            m_PowerDamageReward.SetActive(false);
            m_DefenseReward.SetActive(false);
            m_BluePrintIcon.DeleteReference();
            // Bug93096 Sometimes reward shows a blueprint material when showing the wrong reward screen
            m_BluePrintReward.SetActive(false);
        }
        #endregion

        #region PUBLIC_FUNCTIONS
        /// <summary>
        /// Inits the rewards infos.
        /// </summary>
        /// <param name="a_Infos">A infos.</param>
        public override void InitInfos(object a_Infos)
        {
            // A null array skips all setup but still reaches base.InitInfos.
            object[] infos = (object[])a_Infos;

            if (infos != null) {
                m_RewardTitleLabel.text = (string)infos[0];

                // Without a sixth entry the chest is bronze. Only Gold and Silver map to their own
                // rarity; every other color, Platinum and Normal included, shows a BRONZE chest.
                ERewardColor chestColor = infos.Length > 5 ? (ERewardColor)infos[5] : ERewardColor.Bronze;
                ERarity rarity = ERarity.BRONZE;
                if (chestColor == ERewardColor.Gold)
                {
                    rarity = ERarity.GOLD;
                }
                else if (chestColor == ERewardColor.Silver)
                {
                    rarity = ERarity.SILVER;
                }
                m_LootChest.DisplayChest(rarity);
                m_LootChest.Open();

                // Entry 2 must be a boxed ERewardType. Stat rewards cast entry 1 to string and
                // scale it with FormatStatsGained, memory bits and missions just call ToString on
                // it, and a blueprint reward passes it to the icon as a string.
                switch ((ERewardType)infos[2]) {
                    case ERewardType.REWARD_MEMORY_BITS:
                        m_MemoryBitGainedLabel.text = infos[1].ToString();
                        m_MemoryBitsReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_DAMAGE:
                        m_DamageGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_DamageReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_HEALTH:
                        m_HealthGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_HealthReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_SPEED:
                        m_SpeedGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_SpeedReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_NEW_POWER:
                        m_NewPowerReward.SetActive(true);
                        // Only this case reads entry 4, so a new-power reward needs at least five
                        // entries.
                        m_PowerIcon.SetPower((EPower)infos[4]);
                        break;
                    case ERewardType.REWARD_LUCK:
                        m_LuckGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_LuckReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_NEW_MISSION:
                        m_NewMissionGainedLabel.text = infos[1].ToString();
                        m_NewMissionReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_POWER_DAMAGE:
                        m_PowerDamageGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_PowerDamageReward.SetActive(true);
                        break;
                    case ERewardType.REWARD_DEFENSE:
                        m_DefenseGainedLabel.text = FormatStatsGained((string)infos[1]);
                        m_DefenseReward.SetActive(true);
                        break;
                case ERewardType.REWARD_BLUEPRINT:
                    m_BluePrintReward.SetActive(true);
                    m_BluePrintIcon.Init((string)infos[1]);
                    break;
				default: break;
                }

                // The description is optional and only read when a fourth entry exists.
                if (infos.Length > 3) {
                    m_RewardDescriptionLabel.text = infos[3].ToString();
                }
        }
            base.InitInfos(a_Infos);
        }
        /// <summary>
        /// Gets the material/color of the chest
        /// </summary>
        UnityEngine.Material GetMaterial(ERewardColor a_RewardColor)
        {
            // Platinum and Normal have materials of their own here, unlike the rarity mapping in
            // InitInfos; an unlisted color falls back to the normal material.
            if (a_RewardColor == ERewardColor.Bronze)
            {
                return m_BronzeMaterial;
            }
            else if (a_RewardColor == ERewardColor.Silver)
            {
                return m_SilverMaterial;
            }
            else if (a_RewardColor == ERewardColor.Gold)
            {
                return m_GoldMaterial;
            }
            else if (a_RewardColor == ERewardColor.Platinum)
            {
                return m_PlatinumMaterial;
            }
            else if (a_RewardColor == ERewardColor.Normal)
            {
                return m_NormalMaterial;
            }

            return m_NormalMaterial;
        }

        /// <summary>
        /// Formats the stats gained.
        /// </summary>
        /// <returns>The stats gained.</returns>
        /// <param name="a_AmountString">A amount string.</param>
        private string FormatStatsGained(string a_AmountString)
        {
            // The string is parsed with the current culture's number format, and the scaled value
            // is truncated toward zero: "0.15" becomes 15 and returns +15.
            double amount = Convert.ToDouble(a_AmountString);
            return string.Format(STATS_GAINED_FORMAT, (int)(amount * 100));
        }
        #endregion
        #region COROUTINES
        /// <summary>
        /// Delays the chest glow FX.
        /// </summary>
        /// <returns>The chest glow FX.</returns>
        private IEnumerator DelayChestGlowFX()
        {
            yield return new WaitForSeconds(m_ChestGlowDelay);
            m_ChestGlowFX.SetActive(true);
        }
        #endregion

        /// <summary>
        /// Public function callable from the tuto to set the title of the screen.
        /// </summary>
        /// <param name="aTitle">Title of the screen.</param>
        public void SetTitle(string aTitle)
        {
            // Overwrites the localized title set in Awake.
            m_ScreenTitleLabel.text = aTitle;
        }

        /// <summary>
        /// Closes the screen
        /// </summary>
        public void OnCloseButtonClicked()
        {
        // The back handler is removed first, then OnDialogDone and OnDialogDoneForPowerReward run,
        // and the completion handler is attached before the hide is requested.
        MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnCloseButtonClicked);
        if (OnDialogDone != null)
            {
                OnDialogDone();
            }

            if (OnDialogDoneForPowerReward != null)
            {
                OnDialogDoneForPowerReward(m_PowerIcon.Power);
            }

        // Attached only on close, so animator completions that come earlier do not raise
        // OnPopupClosed.
        m_Animator.OnAnimComplete += OnAnimComplete;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.RewardPopup);
        MonoSingleton<AudioManager>.Instance.StopCategory(SoundCategory.SFX.ToString()); //Bug-88153        
    }

    private void OnAnimComplete(UIScreen a_UIScreen)
    {
        // Detaches itself before raising the event, so a close that attached it once produces a
        // single OnPopupClosed call.
        m_Animator.OnAnimComplete -= OnAnimComplete;
        if(OnPopupClosed != null)
        {
            OnPopupClosed();
        }
    }
}
