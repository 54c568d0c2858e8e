/*
 * Grows and strengthens the caster each time an enemy dies while the power runs. UnleashPower
 * resets the stack count, records the shield and weapon material colours, subscribes DeathReached
 * on every living enemy, starts the CheckEnemies loop, plays the start FX and adds a giant-growth
 * status effect. Each death unsubscribes that enemy, plays grow and impact FX, removes it from
 * m_Enemies and calls UpdateStack, which heals, grows, raises damage and glows the caster.
 * ManagePowerDone stops the loop, undoes visuals only on cancel, and unsubscribes from the enemies
 * still tracked.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostOfVictoryPower : Power
{
    private const float ACTIVATE_DURATION = 5f;
    private const float CASTING_DURATION = 4f;
    private const float IMPACT_DURATION = 1f;
    private const float GROW_DURATION = 1.5f;
    private const float CHECK_ENEMIES_FREQUENCE = 3f;
    private const float FADE_OUT_LOOP = 2f;

    private BoostOfVictoryData m_TypedPowerData;
    private PlayingFX m_CastingFX;
    private PlayingFX m_ActivateFX;
    private PlayingFX m_AuraFX;
    private PlayingFX m_GrowFX;
    private List<CharacterController> m_Enemies;
    private Color m_InitialShieldMatColor;
    private Color m_InitialWeaponMatColor;
    private bool m_IsNotGlowed;
    private int m_Stacks;
    private AudioObject m_LoopSFX;
    private AudioObject m_GrowSFX;
    private AaronCharacterController m_AaronController;

    public override void Cast()
    {
        this.m_TypedPowerData = this.mPowerData.SpecificData as BoostOfVictoryData;
        this.mCaster.CastPower(this.m_TypedPowerData.GenericData.PowerID, new System.Action(this.UnleashPower), null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        this.m_Stacks = 0;
        this.m_AaronController = this.mCaster as AaronCharacterController;
        this.m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(this.m_TypedPowerData.m_LoopSFX, this.mCaster.transform, 1f, 0.0f);
        if (this.m_LoopSFX != null)
            this.m_LoopSFX.SetPlayingCompleteCallback((aAudioObject => this.m_LoopSFX = null));
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(this.m_TypedPowerData.m_AppearSFX, this.mCaster.transform, 1f, 0.0f);
        this.m_IsNotGlowed = true;
        // Recorded so StopGlow can restore the shield and weapon colours after a canceled power.
        this.m_InitialShieldMatColor = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        this.m_InitialWeaponMatColor = this.mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        this.InitEnemiesList();
        // Unity coroutines started by name must be stopped by name. Stopping first keeps a single
        // CheckEnemies loop running.
        this.StopCoroutine("CheckEnemies");
        this.StartCoroutine("CheckEnemies");
        this.PlayStartFX();
        this.AddGiantGrowthEffect();
    }

    /// <summary>
    /// While tracked enemies remain, the loop only sleeps CHECK_ENEMIES_FREQUENCE seconds. Once
    /// every tracked enemy has died and the list is empty, it queries again each frame until a new
    /// group is found. Example: three enemies are killed, Count reaches 0, and the next frame
    /// subscribes to whatever enemies are alive then.
    /// </summary>
    private IEnumerator CheckEnemies()
    {
        while (true)
        {
            if (this.m_Enemies.Count == 0)
            {
                this.InitEnemiesList();
                yield return null;
            }
            else
                yield return new WaitForSeconds(CHECK_ENEMIES_FREQUENCE);
        }
    }

    private void InitEnemiesList()
    {
        // Replaces the list and subscribes DeathReached on every returned enemy. ManagePowerDone
        // later unsubscribes from this same list.
        this.m_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(null);
        for (int index = 0; index < this.m_Enemies.Count; ++index)
            this.m_Enemies[index].DeathReached += new System.Action<CharacterController>(this.DeathReached);
    }

    private void PlayStartFX()
    {
        this.m_ActivateFX = this.PlayPowerFX(this.m_TypedPowerData.m_ActivateFX, this.mCaster.Position, Vector3.zero, ACTIVATE_DURATION, -1f, false);
        this.m_ActivateFX.transform.SetParent(this.mCaster.transform);
        this.m_CastingFX = this.PlayPowerFX(this.m_TypedPowerData.m_GenericFX, this.mCaster.Position, Vector3.zero, CASTING_DURATION, CASTING_DURATION - this.m_TypedPowerData.m_WaitingTimeFadeParticules, false);
        this.m_CastingFX.transform.SetParent(this.mCaster.transform);
        this.m_CastingFX.GetComponent<FXStartColor>().SetColor(this.m_TypedPowerData.m_GenericCasting_Color);
        this.m_AuraFX = this.PlayPowerFX(this.m_TypedPowerData.m_AuraFX, this.mCaster.Position, Vector3.zero, this.GetDuration(), -1f, false);
        this.m_AuraFX.transform.SetParent(this.mCaster.transform);
    }

    private void DeathReached(CharacterController aEnemy)
    {
        // Unsubscribing first means each enemy's death is counted at most once.
        aEnemy.DeathReached -= new System.Action<CharacterController>(this.DeathReached);
        // Only one grow FX exists at a time: the previous one is pooled before the next starts.
        if (this.m_GrowFX != null)
            this.m_GrowFX.AddToPool();
        this.m_GrowFX = this.PlayPowerFX(this.m_TypedPowerData.m_GrowFX, this.mCaster.Position, Vector3.zero, GROW_DURATION, -1f, false);
        PlayingFX impactFX = this.PlayPowerFX(this.m_TypedPowerData.m_ImpactFX, aEnemy.transform.position, Vector3.zero, IMPACT_DURATION, -1f, false);
        impactFX.GetComponent<FXStartColor>().SetColor(this.m_TypedPowerData.m_GenericCasting_Color);
        this.m_GrowFX.transform.SetParent(this.mCaster.transform);
        // Removing the dead enemy lets the list drain to empty, which is what makes CheckEnemies
        // fetch new enemies.
        this.m_Enemies.Remove(aEnemy);
        this.UpdateStack();
    }

    private void UpdateStack()
    {
        // The heal is truncated to an int: 0.03 × 1000 MaxHP adds 30, while 0.03 × 20 adds 0.
        this.mCaster.HP += (int)(this.m_TypedPowerData.m_StackHealRatio * this.mCaster.MaxHP);
        this.UpdateGiantEffect();
        if (this.m_IsNotGlowed)
            this.mCaster.AddGlowEffect(false, MonoSingleton<PowerActivationManager>.Instance.RemainingTime + this.m_TypedPowerData.m_WaitingTimeFadeParticules, Color.white, -1f, -1f);
        // Only one grow sound plays at a time. Its completion callback clears m_GrowSFX so the
        // next kill can start another.
        if (!(this.m_GrowSFX == null))
            return;
        this.m_GrowSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(this.m_TypedPowerData.m_GrowSFX, this.mCaster.transform, 1f, 0.0f);
        if (!(this.m_GrowSFX != null))
            return;
        this.m_GrowSFX.SetPlayingCompleteCallback((aAudioObject => this.m_GrowSFX = null));
    }

    private void AddGiantGrowthEffect()
    {
        // If the caster already has a GiantGrowthEffect, it is left alone and the power element is
        // not set either.
        GiantGrowthEffect existingGrowthEffect = this.mCaster.GetComponent<GiantGrowthEffect>();
        if (existingGrowthEffect != null)
            return;
        // The effect starts with speed and damage multipliers of 0 and a scale of one, with
        // m_MaxScale passed as the size limit. UpdateGiantEffect raises these values with each
        // kill.
        GiantGrowthEffect giantGrowthEffect = this.mCaster.AddStatusEffect<GiantGrowthEffect>(this.m_TypedPowerData.GenericData.PowerColor, true);
        if (giantGrowthEffect != null)
        {
            giantGrowthEffect.Init(new GiantGrowthEffectData()
            {
                m_Duration = this.GetDuration(),
                m_StatusClass = typeof (GiantGrowthEffect),
                m_SpeedMultiplier = 0.0f,
                m_DamageMultiplier = 0.0f,
                m_ScaleUpDuration = this.m_TypedPowerData.m_ScaleUpDuration,
                m_ScaleDownDuration = this.m_TypedPowerData.m_ScaleDownDuration,
                m_BaseFlatDamage = this.m_TypedPowerData.m_FlatBaseDamage,
                m_NewScale = Vector3.one,
                m_MaxScale = new Vector3(this.m_TypedPowerData.m_MaxScale, this.m_TypedPowerData.m_MaxScale, this.m_TypedPowerData.m_MaxScale),
                m_Target = this.mCaster,
                m_GiantStepFX = null,
                m_PowerColor = this.mPowerData.PowerColor,
                m_PowerElement = this.mPowerData.m_PowerElement
            });
        }
        this.mCaster.m_PowerElement = this.mPowerData.m_PowerElement;
    }

    private void UpdateGiantEffect()
    {
        GiantGrowthEffect giantGrowthEffect = this.mCaster.GetComponent<GiantGrowthEffect>();
        if (giantGrowthEffect != null)
        {
            // Each kill passes the fixed ratios, 0.2 for scale and 0.4 for damage by default. A
            // stack is counted only when the effect is present.
            giantGrowthEffect.UpdateScale(this.m_TypedPowerData.m_StackBiggerRatio);
            giantGrowthEffect.UpdateDamageMultiplier(this.m_TypedPowerData.m_StackDamageRatio);
            ++this.m_Stacks;
        }
        // From the fifth stack on, Aaron's shooting offset is turned off; ManagePowerDone turns it
        // back on.
        if (this.m_Stacks < 5 || !(this.m_AaronController != null))
            return;
        this.m_AaronController.WantShootingOffset = false;
    }

    /// <summary>
    /// The shield materials get the recorded shield colour with alpha forced to 1. The other parts'
    /// _PermaFresnel is set to zero, and the weapon's _GlowColor gets the recorded weapon colour.
    /// </summary>
    private void StopGlow()
    {
        Material shieldMaterial = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material shieldSecondMaterial = this.mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
        Material helmetMaterial = this.mCaster.KnightVisualRef.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material chestMaterial = this.mCaster.KnightVisualRef.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material baseMaterial = this.mCaster.KnightVisualRef.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Material weaponMaterial = this.mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];
        Color color = this.m_InitialShieldMatColor;
        color.a = 1f;
        shieldMaterial.SetColor("_Color", color);
        shieldSecondMaterial.SetColor("_Color", color);
        helmetMaterial.SetFloat("_PermaFresnel", 0.0f);
        chestMaterial.SetFloat("_PermaFresnel", 0.0f);
        baseMaterial.SetFloat("_PermaFresnel", 0.0f);
        weaponMaterial.SetFloat("_PermaFresnel", 0.0f);
        weaponMaterial.SetColor("_GlowColor", this.m_InitialWeaponMatColor);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Ends CheckEnemies, so no further enemy queries or subscriptions happen.
        this.StopAllCoroutines();
        if (this.m_AaronController != null)
            this.m_AaronController.WantShootingOffset = true;
        this.m_IsNotGlowed = true;
        // Only a cancel removes the glow, FX and growth effect early. On a normal finish they are
        // left to their own durations.
        if (a_IsPowerCanceled)
        {
            this.StopGlow();
            if ((bool) this.m_ActivateFX)
                this.m_ActivateFX.AddToPool();
            if ((bool) this.m_CastingFX)
                this.m_CastingFX.AddToPool();
            if ((bool) this.m_AuraFX)
                this.m_AuraFX.AddToPool();
            if (this.mCaster != null)
            {
                GiantGrowthEffect giantGrowthEffect = this.mCaster.GetComponent<GiantGrowthEffect>();
                if (giantGrowthEffect != null)
                {
                    giantGrowthEffect.EndEffect();
                    this.mCaster.m_PowerElement = null;
                }
            }
        }
        // Unsubscribing the remaining enemies stops later deaths from calling into this power
        // after it has ended.
        if (this.m_Enemies != null)
        {
            for (int index = 0; index < this.m_Enemies.Count; ++index)
            {
                if (this.m_Enemies[index] != null)
                    this.m_Enemies[index].DeathReached -= new System.Action<CharacterController>(this.DeathReached);
            }
            this.m_Enemies.Clear();
            this.m_Enemies = null;
        }
        if (!(this.m_LoopSFX != null))
            return;
        this.m_LoopSFX.FadeOut(FADE_OUT_LOOP);
    }
}
