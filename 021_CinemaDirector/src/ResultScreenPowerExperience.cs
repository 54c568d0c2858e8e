/*
 * Shows one power slot of the result screen and animates its XP bar. SetupPower records the power,
 * loads its icon sprite, captures its current XP as the starting value and lays the frame out
 * flipped for forbidden powers or upright for the rest. Later, AddPowerExperience animates the
 * slider from that starting value to the progression's current XP while moving a sparkle effect.
 * SetPowerExperience instead jumps straight to that XP and cuts a running animation short. Either
 * path raises NeedLevelUp when the XP changed and ended at the maximum power upgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BelmeZa;

/// <summary>
/// Display and update a power progression bar
/// </summary>
public class ResultScreenPowerExperience : MonoBehaviour
{
        #region PUBLIC_FIELDS
        /// <summary>
        /// The power icon.
        /// </summary>
        public Image m_PowerIcon;

        /// <summary>
        /// The power xp.
        /// </summary>
        public SliderIgloo m_XpSlider;

        /// <summary>
        /// The star sprite when mastered.
        /// </summary>
        public ImageIgloo m_Star;

        public ImageIgloo m_Frame;

        public ImageIgloo m_AnimatedStar;

        /// <summary>
        /// The power mastery celebration.
        /// </summary>
        public GameObject m_MasteryCelebration;

        public Transform m_FrameIcon;

        public Transform m_FrameGlow;

        public ImageIgloo m_FrameExp;

        [HideInInspector]
        public EPower m_Power;
        #endregion

        #region PROTECTED_FIELDS
        /// <summary>
        /// The initial xp.
        /// </summary>
        protected int m_InitialXp;

        /// <summary>
        /// True while this slot holds a sprite reference from SpriteResourcesManager that must be
        /// released when the slot is cleared.
        /// </summary>
        protected bool m_IsSpriteLoaded;

        /// <summary>
        /// Set when an XP change ends exactly at the maximum power upgrade; only Awake clears it.
        /// </summary>
        protected bool m_NeedLevelUp;

        /// <summary>
        /// Set by SetPowerExperience and checked on each step of AddPowerExperience, which clears
        /// it when it starts.
        /// </summary>
        protected bool m_SkipAnim;

        private const string XP_INCREASE_SFX = "ResultScreenXPIncrease";

        /// <summary>
        /// Below this slider value the sparkle's x scale follows the value.
        /// </summary>
        private const int BOTTOM_SECTION = 30;

        /// <summary>
        /// Multiplier from slider value to sparkle x scale; a value of 10 gives a scale of 160.
        /// </summary>
        private const int XP_TO_X_SCALE_CONVERSION = 16;

        /// <summary>
        /// Seconds before the sparkle is returned to its pool.
        /// </summary>
        private const float SPARKLE_REMOVE_DELAY = 0.2f;

        /// <summary>
        /// XP per second that the slider moves during the animation.
        /// </summary>
        private const int XP_INCREMENT_SPEED = 40;

        private const string FRAME_IMAGE_NOTACTIVE = "UiPowerSlotNormal_Ui";
        #endregion

        #region UNITY_FUNCTIONS
        /// <summary>
        /// Awake this instance
        /// </summary>
        protected void Awake()
        {
            m_IsSpriteLoaded = false;
            m_NeedLevelUp = false;
        }
        #endregion

        #region PUBLIC_FUNCTIONS
        /// <summary>
        /// Setups the power.
        /// </summary>
        /// <param name="aPower">A power.</param>
        public void SetupPower(EPower aPower)
        {
            // The previous power is kept so its sprite reference can be released when the slot is
            // emptied.
            EPower previousPower = m_Power;

            m_Power = aPower;
            GenericPowerData powerData = PowerUtil.GetPowerData(aPower);

            // Clearing the slot releases the old icon reference only if one was taken, then shows
            // the inactive frame sprite and hides the slider.
            if (aPower == EPower.NONE) {
                if (previousPower != EPower.NONE && m_IsSpriteLoaded) {
                    BelmeZa.MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(BelmeZa.MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(PowerUtil.GetPowerData(previousPower).PowerNameID));
                    m_IsSpriteLoaded = false;
                }
                m_Frame.ChangeSprite(FRAME_IMAGE_NOTACTIVE);
                m_XpSlider.gameObject.SetActive(false);
            } else {
                // Takes a reference for the icon path; the matching DeleteReference runs when the
                // slot is later set to NONE.
                m_PowerIcon.sprite = BelmeZa.MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference(BelmeZa.MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(powerData.PowerNameID));
                m_IsSpriteLoaded = true;
            }

            PowerProgression powerProgression = ProgressionManager.PowerProgressionManager.GetProgression(aPower);

            // With no progression the starting XP is 0; this value is the origin for
            // AddPowerExperience and is what InitialXp returns.
            m_InitialXp = powerProgression != null ? powerProgression.PowerXP : 0;
            m_XpSlider.value = m_InitialXp;

            // Forbidden powers get the icon, glow and slider rotated 180 degrees and moved up,
            // with the fill origin set to 1. Other powers are reset upright and centred, so a
            // reused slot does not keep the flipped layout.
            if (powerData != null && powerData.m_IsForbiddenPower) {
                m_FrameIcon.localPosition = new Vector3(0f, 14.1f, 0f);
                m_FrameIcon.localRotation = Quaternion.Euler(0f, 0f, 180);
                m_FrameGlow.localPosition = new Vector3(0f, 14.1f, 0f);
                m_FrameGlow.localRotation = Quaternion.Euler(0f, 0f, 180);
                m_XpSlider.gameObject.transform.localPosition = new Vector3(0f, 13.2f, 0f);
                m_XpSlider.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 180);
                m_FrameExp.fillOrigin = 1;
            } else {
                m_FrameIcon.localRotation = Quaternion.Euler(0f, 0f, 0f);
                m_FrameIcon.localPosition = Vector3.zero;
                m_FrameGlow.localRotation = Quaternion.Euler(0f, 0f, 0f);
                m_FrameGlow.localPosition = Vector3.zero;
                m_XpSlider.gameObject.transform.localPosition = new Vector3(0f, 0.9f, 0f);
                m_XpSlider.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                m_FrameExp.fillOrigin = 0;
            }

            if (powerData != null) {
                m_Star.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(powerData));
                m_AnimatedStar.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(powerData));
            }

            // A mastered power shows the star and the celebration; an unmastered one at or above
            // the maximum upgrade shows only the star. These objects are only switched on here.
            if (powerProgression != null && powerProgression.IsPowerMastered) {
                m_Star.gameObject.SetActive(true);
                m_MasteryCelebration.SetActive(true);
            } else if (powerProgression != null && powerProgression.PowerXP >= ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade && !powerProgression.IsPowerMastered) {
                m_Star.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Coroutine for adding a power experience.
        /// </summary>
        /// <returns>
        /// The power experience.
        /// </returns>
        /// <param name="aBarSparkleFX">A bar sparkle F x.</param>
        public IEnumerator AddPowerExperience(PlayingFX aBarSparkleFX)
        {
            m_SkipAnim = false;
            // Reads the progression again, so the XP must have been granted between SetupPower and
            // this call for anything to animate.
            PowerProgression newProgression = ProgressionManager.PowerProgressionManager.GetProgression(m_Power);
            if (newProgression != null) {
                int newXp = newProgression.PowerXP;
                // The gap is kept as an absolute amount and the direction as a sign; going from 20
                // to 35 gives a gap of 15 and a sign of +1.
                float amountGap = newXp - m_InitialXp;
                float sign = Mathf.Sign(amountGap);
                amountGap = Mathf.Abs(amountGap);

                if (m_InitialXp != newXp) {
                    MonoSingleton<GameAudioManager>.Instance.Play2DSound(XP_INCREASE_SFX, 1f);

                    // Level up is flagged only when the new XP equals the maximum exactly.
                    if (newXp == ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade) {
                        m_NeedLevelUp = true;
                    }

                    while (m_XpSlider.value != newXp) {
                        if (m_SkipAnim) {
                            break;
                        }

                        // Once fewer than 3 XP remain, the slider snaps to the target. Otherwise
                        // each step moves Time.deltaTime * 40 XP, so a 0.02 s step moves 0.8 XP.
                        if (amountGap < 3) {
                            m_XpSlider.value = newXp;
                            break;
                        }

                        float amount = Time.deltaTime * XP_INCREMENT_SPEED;
                        amountGap -= amount;
                        m_XpSlider.value += amount * sign;
                        // The sparkle's local y follows the slider as value*2-100: 0 gives -100,
                        // 50 gives 0 and 100 gives 100.
                        float yPosition = m_XpSlider.value * 2 - 100;
                        aBarSparkleFX.transform.localPosition = new Vector2(0, yPosition);
                        if (m_XpSlider.value < BOTTOM_SECTION) {
                            aBarSparkleFX.transform.localScale = new Vector3(m_XpSlider.value * XP_TO_X_SCALE_CONVERSION, 1);
                        }
                        // An overshoot is clamped to newXp, which ends the loop without another
                        // wait.
                        if (m_XpSlider.value >= newXp) {
                            m_XpSlider.value = newXp;
                        } else {
                            yield return new WaitForFixedUpdate();
                        }
                    }

                    // A skipped animation leaves the sparkle where it is; otherwise the sparkle
                    // goes back to its pool after a short delay.
                    if (m_SkipAnim == false) {
                        StartCoroutine(RemoveBarFX(aBarSparkleFX));
                    }
                } else {
                    m_XpSlider.value = newXp;
                }
            }
        }

        /// <summary>
        /// Sets the power experience to the end of the progression
        /// </summary>
        public void SetPowerExperience()
        {
            // Setting the flag makes a running AddPowerExperience stop at its next step. That
            // coroutine clears the flag when it starts, so this only cuts short an animation
            // already under way.
            m_SkipAnim = true;
            PowerProgression newProgression = ProgressionManager.PowerProgressionManager.GetProgression(m_Power);
            if (newProgression != null) {
                int newXp = newProgression.PowerXP;

                // level up event
                if (m_InitialXp != newXp && newXp == ProgressionManager.PowerProgressionManager.m_MaxPowerUpgrade) {
                    m_NeedLevelUp = true;
                }

                // update the power xp
                m_XpSlider.value = newXp;
            }
        }
        #endregion

        #region PROPERTIES
        public bool NeedLevelUp {
            get {
                return m_NeedLevelUp;
            }
        }

        public int InitialXp {
            get {
                return m_InitialXp;
            }
        }

        /// <summary>
        /// NONE marks a slot that SetupPower left empty.
        /// </summary>
        public bool IsEmpty {
            get {
                return m_Power == EPower.NONE;
            }
        }
        #endregion

        #region COROUTINES
        /// <summary>
        /// Removes the bar FX.
        /// </summary>
        /// <returns>The bar FX.</returns>
        /// <param name="a_BarFX">A bar FX.</param>
        private IEnumerator RemoveBarFX(PlayingFX a_BarFX)
        {
            yield return new WaitForSeconds(SPARKLE_REMOVE_DELAY);

            // The effect is pooled only if it still exists and is active; setting a_BarFX to null
            // only affects the local parameter.
            if (a_BarFX != null && a_BarFX.gameObject.activeInHierarchy) {
                a_BarFX.AddToPool();
                a_BarFX = null;
            }
        }
        #endregion
}
