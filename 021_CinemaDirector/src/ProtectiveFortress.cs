/*
 * Drops a fortress that the knight occupies for the power's duration. UnleashPower plays the
 * fortress effect, pulls its animator and blocker collider through FXReference, prepares the taunt
 * settings and starts WaitAndKnockBack. After m_LandDelay, that coroutine shows the HUD progress
 * bar, knocks back nearby enemies and calls OnKnightEnter. OnKnightEnter lifts the knight onto the
 * tower; disables its physics, input and targetability; heals it; and starts taunting every
 * non-boss enemy each m_UpdateTauntDelay. The blocker turns on shortly afterwards. ManagePowerDone
 * undoes all of this and plays the exit animation.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// References exposed by the fortress prefab, fetched through FXReference slot 0.
/// </summary>
public class ProtectiveFortressComponents : MonoBehaviour
{
    public Animator m_Animator;
    public Collider m_Blocker;
}

public class ProtectiveFortressData : PowerData
{
    [Header("FX's")]
    public RData m_SmokePuffFX;
    public RData m_FortressFX;
    public RData m_CrackFX;
    public RData m_TeleportOutFX;
    public RData m_TeleportInFX;

    [Header("Heal Percent")]
    public float m_HealPercent = 0.04f;

    [Header("KnockBack Values")]
    public float m_KnockBackForce = 10f;

    /// <summary>
    /// Upward component set on the knockback direction before it is normalized.
    /// </summary>
    public float m_KnockBackHeight = 1f;
    /// <summary>
    /// Radius around the fortress within which enemies are knocked back.
    /// </summary>
    public float m_KnockBackRange = 3.18f;

    [Header("Tower Values")]
    public float m_TowerHeight = 4f;

    /// <summary>
    /// Seconds from the fortress appearing to the knockback. It also sizes the caster glow (twice
    /// this value) and both teleport effects.
    /// </summary>
    public float m_LandDelay = .8f;

    /// <summary>
    /// Seconds between taunt refreshes. A single WaitForSeconds built from this value is cached and
    /// reused.
    /// </summary>
    public float m_UpdateTauntDelay = .25f;
}

public class ProtectiveFortressPower : Power
{
    #region Constants

    private const string APPEAR_SFX = "ProtectiveFortress_Appear";
    private const string FALL_SFX = "ProtectiveFortress_Fall";
    private const string HIT_SFX = "ProtectiveFortress_Hit";
    private const string ENTER_SFX = "ProtectiveFortress_Enter";
    private const float SPAWN_IN_DELAY = .5f;
    /// <summary>
    /// Gap between the knight entering and the blocker collider turning on.
    /// </summary>
    private const float COLLIDER_ACTIVATION_DELAY = .25f;
    /// <summary>
    /// Every taunt is applied under this id, so ReleaseAllTaunts can find and remove exactly those
    /// taunts.
    /// </summary>
    private const string CC_ID = "FortressTaunt";

    #endregion Constants

    #region Variables

    private ProtectiveFortressData m_PowerData;
    private TauntParams m_TauntParams;
    private Animator m_Animator;
    private PlayingFX m_Fortress;
    private Collider m_Blocker;
    private GameObject m_ProgressBar;
    private WaitForSeconds m_UpdateDelay;
    private CombatHUD m_CombatHud;
    private SliderIgloo m_Slider;
    #endregion Variables

    #region Methods

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as ProtectiveFortressData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(FALL_SFX);

        // The fortress effect lasts the power's duration plus the particle fade time.
        m_Fortress = PlayPowerFX(m_PowerData.m_FortressFX, GetRandomPositionAroundCenter(0f,0f,null, 0.2f),
            Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Slot 0 of the prefab's FXReference must hold a ProtectiveFortressComponents; otherwise
        // the as-cast gives null.
        var components = m_Fortress.GetComponentInChildren<FXReference>().GetSpecificScript(0) as ProtectiveFortressComponents;

        m_Animator = components.m_Animator;
        m_Blocker = components.m_Blocker;
        m_UpdateDelay = new WaitForSeconds(m_PowerData.m_UpdateTauntDelay);

        // Points taunted enemies at the fortress for the power's duration. It is built once and
        // reused by every taunt tick.
        m_TauntParams = new TauntParams
        {
            m_TauntTransform = m_Fortress.transform,
            m_DistanceBufferRange = 1f,
            m_Duration = GetDuration()
        };

        // The blocker stays off until WaitAndKnockBack enables it after the knockback.
        m_Blocker.enabled = false;
        m_Animator.enabled = true;

        StartCoroutine("WaitAndKnockBack");
    }

    /// <summary>
    /// Shows or hides the HUD power bar, looking up the HUD and its slider once and caching them.
    /// Showing resets the slider to 0 and starts UpdateProgress; hiding sets the slider full and
    /// the alpha to 0.
    /// </summary>
    private void SetProgressBar(bool aTrigger)
    {
        if (m_CombatHud == null)
        {
            m_CombatHud = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CombatHUD).m_Screen) as CombatHUD;
        }
        
        if (m_CombatHud != null)
        {
            m_ProgressBar = m_CombatHud.m_PowerProgressBar;
            if (m_Slider == null)
            {
                m_Slider = m_ProgressBar.GetComponent<SliderIgloo>();
            }
            m_ProgressBar.SetActive(aTrigger);

            m_ProgressBar.GetComponent<CanvasGroup>().alpha = aTrigger ? 1f : 0f;

            m_Slider.value = aTrigger ? 0f : 1f;

            if (aTrigger)
            {
                StartCoroutine("UpdateProgress");
            }
        }        
    }

    private IEnumerator UpdateProgress()
    {
        // Remaining time is snapshotted at the start, and each frame shows the fraction left. For
        // example, 6 s remaining of 8 gives 0.75.
        var time = RemainingTime;

        // Ends once the activation manager reports no active power, or when StopAllCoroutines
        // runs.
        while (MonoSingleton<PowerActivationManager>.Instance.PowerIsCurrentlyActive)
        {
            m_Slider.value = RemainingTime / time;

            yield return null;
        }
    }

    #endregion Methods

    #region Coroutine

    /// <summary>
    /// The enemy list is queried again at each tick, so enemies that appear during the power are
    /// taunted within one delay.
    /// </summary>
    private IEnumerator UpdateTauntedEnemies()
    {
        while (true)
        {
            TauntAllEnemeies();
            yield return m_UpdateDelay;
        }
    }

    #endregion Coroutine


    private IEnumerator WaitAndKnockBack()
    {
        // The teleport-in effect plays at the caster for the landing delay plus the collider
        // delay.
        PlayPowerFX(m_PowerData.m_TeleportInFX, mCaster.Position, Vector3.zero,
                         m_PowerData.m_LandDelay + COLLIDER_ACTIVATION_DELAY);

        mCaster.AddGlowEffect(true, m_PowerData.m_LandDelay * 2 , Color.white, 0.5f, 0.5f); 

        yield return new WaitForSeconds(m_PowerData.m_LandDelay);
        SetProgressBar(true);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, m_Fortress.transform.position, 0f, 500f);
        PlayPowerFX(m_PowerData.m_CrackFX, m_Fortress.transform.position, Vector3.zero, 3f)
            .transform.localScale = new Vector3(2f, 2f, 2f);
        
        var enemies = CombatEnemyUtil.FindEnemiesInRange(m_Fortress.transform.position,
            m_PowerData.m_KnockBackRange);

        for (int i = 0; i < enemies.Count; i++)
        {
            var m_Enemy = enemies[i];
            if (m_Enemy != null)
            {
                // The direction is the reverse of the enemy's facing, not away from the fortress.
                // For example, facing (0, 0, 1) with height 1 gives (0, 1, -1), which normalizes
                // to about (0, 0.71, -0.71).
                var direction = -m_Enemy.transform.forward;
                direction.y = m_PowerData.m_KnockBackHeight;
                direction.Normalize();
                m_Enemy.KnockBack(direction, m_PowerData.m_KnockBackForce);
            }
        }
        // The knight enters after the knockback, and the blocker is enabled 0.25 s later.
        OnKnightEnter();
        yield return new WaitForSeconds(COLLIDER_ACTIVATION_DELAY);
        m_Blocker.enabled = true;
        
    }

    private void OnKnightEnter()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(ENTER_SFX,mCaster.Position, 0f, 500f);
        StartCoroutine("UpdateTauntedEnemies");

        var tower = m_Fortress.transform.position;
        // Only the height changes: the knight stands at the fortress's x and z, at m_TowerHeight.
        tower.y = m_PowerData.m_TowerHeight;

        mCaster.transform.position = tower;
        // The knight is set idle before its physics, input and targeting are turned off, so it
        // stays still on the tower.
        mCaster.GoIdle();
        EnableKnight(false);
        
        var healing = new HealEffectData(GetEffect(m_PowerData.m_HealPercent), 1, 0f)
        {
            m_StatusClass = typeof(HealEffect),
            m_Caster = mCaster,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Duration = GetDuration()
        };

        // The heal lasts the power's duration, and Init runs only when a HealEffect was returned.
        var healingEffect = mCaster.AddStatusEffect<HealEffect>(healing.m_PowerColor, true);
        if (healingEffect)
        {
            healingEffect.Init(healing);
        }

        PlayPowerFX(m_PowerData.m_TeleportOutFX, mCaster.Position, Vector3.zero,
                        m_PowerData.m_LandDelay + COLLIDER_ACTIVATION_DELAY);
    }
    

    private void TauntAllEnemeies()
    {
        // Bosses are excluded from the taunt.
        var enemies = CombatEnemyUtil.GetTragetableEnemiesExceptBoss();

        for (int i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            if (enemy != null)
            {
                // A new taunt with STUNNED priority is applied under CC_ID on every tick.
                enemy.GetCrowdControlled(new CrowdControlledInfo(
                    CC_ID,
                    typeof(TauntBehaviour),
                    ECrowdControlPriority.STUNNED,
                    mPowerData.PowerColor,
                    m_TauntParams));
            }
        }        
    }

    private void ReleaseAllTaunts()
    {
        var enemies = CombatEnemyUtil.GetTragetableEnemiesExceptBoss();

        for (var i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            if (enemy != null)
            {
                // Only enemies holding this power's taunt are released.
                if (enemy.IsCrowdControlled(CC_ID))
                {
                    enemy.ReleaseCrowdControl(CC_ID);
                }
            }
        }
    }

    /// <summary>
    /// Toggles physics, targetability and input together; passing true restores all three.
    /// </summary>
    private void EnableKnight(bool aIsEnable)
    {
        if (mCaster != null)
        {
            if (!aIsEnable)
            {
                mCaster.DisablePhysics();
            }
            else
            {
                mCaster.EnablePhysics();
            }
            
            mCaster.IsKnightTargetable = aIsEnable;
            mCaster.IsListeningInput = aIsEnable;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Coroutines are stopped first so no taunt tick reapplies a taunt after the release.
        StopAllCoroutines();
        ReleaseAllTaunts();
        SetProgressBar(false);

        if (m_Blocker != null)
        {
            m_Blocker.enabled = false;
        }
        
        if (m_PowerData != null)
        {
            // The smoke puff plays where the knight stands on the tower, before it is moved back
            // down.
            PlayPowerFX(m_PowerData.m_SmokePuffFX, mCaster.Position, Vector3.zero, 3f);
        }

        EnableKnight(true);

        if (mCaster != null)
        {
            // The knight is put back at the fortress base and faced along world forward.
            mCaster.transform.position = m_Fortress.transform.position;
            mCaster.transform.forward = Vector3.forward;
        }

        if (m_Animator != null)
        {
            m_Animator.SetTrigger("to_out");
        }
    }
}
