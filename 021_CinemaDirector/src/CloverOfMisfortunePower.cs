/*
 * Buffs the caster for the power's duration with three status effects: a damage-dealt modifier,
 * damage reduction and a recharge bonus. It also plays feedback whenever the caster strikes an
 * enemy. Cast resolves CloverOfMisfortuneData and hands UnleashPower to the caster as a callback;
 * UnleashPower starts the sounds, hooks the caster's OnHitEnemy event and adds the effects. Each
 * hit plays an impact sound and FX. At most once per m_FxUICooldown window, a hit also sends one
 * UI element from the struck enemy's screen position to every power slot on the combat HUD, with
 * an explode FX wherever an element pauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CloverOfMisfortunePower : Power
{
    /// <summary>
    /// Must match the DoFxCoolingDown method name: the coroutine is started and stopped by this
    /// string, and StopCoroutine by name only stops coroutines started by name.
    /// </summary>
    private const string DO_FX_COOLING_DOWN = "DoFxCoolingDown";

    private CloverOfMisfortuneData m_TypedPowerData;
    private List<CombatPowerUI> m_PowerUIList;
    /// <summary>
    /// Reset in UnleashPower because stopping DoFxCoolingDown early leaves it true.
    /// </summary>
    private bool m_IsFxCoolingDown = false;

    private AudioObject m_LoopSFX;

    public CloverOfMisfortunePower()
			: base()
	{
	}

	public override void Cast()
	{
        m_TypedPowerData = mPowerData.SpecificData as CloverOfMisfortuneData; 
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
        base.UnleashPower();
        MonoSingleton<AudioManager>.Instance.PlaySound(m_TypedPowerData.m_SFX_Rise_Linkage);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_SFX_Ambient_Linkage);
        mCaster.OnHitEnemy += OnHitEnemy;
        m_IsFxCoolingDown = false;
        // Captured once per cast; CreateUIFX sends one element to each entry.
        m_PowerUIList = MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.PowerUI;
        // Each Add method returns early when the caster already has that effect component, so
        // recasting while it is active neither restarts nor stacks the effect.
        AddDamageDealtModifierEffect(mCaster);
        AddReceivedDamageModifierEffect(mCaster);
        AddRechargeBonusEffect(mCaster);

        // Lasts the power's duration plus the particle fade time, and is parented to the caster so
        // it follows them.
        PlayingFX FXComponent = PlayPowerFX(m_TypedPowerData.m_FxRise, mCaster.transform.position, Vector3.forward,
                                            GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        FXComponent.transform.SetParent(mCaster.transform); 
	}

    private void AddDamageDealtModifierEffect(CharacterController aCharacter)
    {
        DamageDealtModifier Cdmg = aCharacter.GetComponent<DamageDealtModifier>();
        if (Cdmg != null)
        {
            return;
        }
        Cdmg = aCharacter.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor);

        // If AddStatusEffect returns null, the effect is skipped with no error.
        if (Cdmg != null)
        {
            DamageDealtModifierEffectData data = new DamageDealtModifierEffectData();
            data.m_Duration = GetDuration();
            data.m_PoolName = "Power";
            // Multiplier and flat damage are copied straight from the data; of the three effects,
            // only the recharge modifier goes through GetEffect.
            data.DamageMultiplier = m_TypedPowerData.m_DamageMultiplier;
            data.m_FlatDamage = m_TypedPowerData.m_FlatDamage;
            data.m_StatusClass = typeof(DamageDealtModifier);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            Cdmg.Init(data);
        }
    }

    private void AddReceivedDamageModifierEffect(CharacterController aCharacter)
    {
        ReceivedDamageModifierEffect Crdme = aCharacter.GetComponent<ReceivedDamageModifierEffect>();
        if (Crdme != null)
        {
            return;
        }
        Crdme = aCharacter.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor);

        if (Crdme != null)
        {
            ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
            data.DamageReduction = m_TypedPowerData.m_DamageReduction;
            data.m_Duration = GetDuration();
            data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            Crdme.Init(data);
        }
    }

    private void AddRechargeBonusEffect(CharacterController aCharacter)
    {
        RechargeBonusEffect Crbe = aCharacter.GetComponent<RechargeBonusEffect>();
        if (Crbe != null)
        {
            return;
        }
        Crbe = aCharacter.AddStatusEffect<RechargeBonusEffect>(mPowerData.PowerColor);

        if (Crbe != null)
        {
            RechargeBonusEffectData data = new RechargeBonusEffectData();
            data.m_Duration = GetDuration();
            // Scaled through GetEffect, the same call CloningPower applies to clone HP.
            data.m_RechargeModifier = GetEffect(m_TypedPowerData.m_RechargeModifier);
            data.m_StatusClass = typeof(RechargeBonusEffect);
            data.m_PowerColor = mPowerData.PowerColor;
            data.m_PowerElement = mPowerData.m_PowerElement;
            Crbe.Init(data);
        }
    }
    /// <summary>
    /// Sound and impact FX play on every hit. The UI burst also needs an EnemyController that is
    /// not immune to this power's color, and no cooldown running.
    /// </summary>
    private void OnHitEnemy(GameObject aCharacter, HitData aDamage)
    {
        EnemyController Ccontroller = aCharacter.GetComponent<EnemyController>();
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SFX_Hit_Linkage, aCharacter.transform);

        CreateFXImpact();

        if (!m_IsFxCoolingDown && Ccontroller != null && !Ccontroller.IsImmuneToColor(mPowerData.PowerColor))
        {
            CreateUIFX(aCharacter);
            m_IsFxCoolingDown = true;
            // Restarted by name so only one cooldown runs at a time.
            StopCoroutine(DO_FX_COOLING_DOWN);
            StartCoroutine(DO_FX_COOLING_DOWN);
        }
    }

    /// <summary>
    /// Counts frame time until m_FxUICooldown has passed, then allows the UI burst again. With a
    /// value of 2, hits during those 2 seconds get only the sound and impact FX.
    /// </summary>
    private IEnumerator DoFxCoolingDown()
    {
        float time = 0f;
        while (time < m_TypedPowerData.m_FxUICooldown)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        m_IsFxCoolingDown = false;
    }

    private void CreateFXImpact()
    {
        // The caster's rotation is copied onto the FX and it is parented to the caster, so it
        // moves with them.
        PlayingFX FXComponent = PlayPowerFX(m_TypedPowerData.m_FxImpact, mCaster.transform.position, Vector3.zero, m_TypedPowerData.m_FxHitDuration);
        FXComponent.transform.rotation = mCaster.transform.rotation;
        FXComponent.transform.parent = mCaster.transform;
    }

    private void CreateUIFX(GameObject aCharacter)
    {
        // Play UI Element animation and repeat for each UI element
        int count = m_PowerUIList.Count;
        PlayingFX FXComponent = null;
        CloverOfMisfortuneUIElement uiElement;

        float lerpDuration;
        float fxDuration;
        for (int i = 0; i < count; ++i)
        {
	        // Each element gets its own random flight time, so the elements arrive at different
	        // moments.
	        lerpDuration = UnityEngine.Random.Range(m_TypedPowerData.m_FxLerpMinDuration, m_TypedPowerData.m_FxLerpMaxDuration);
            // Total life is flight + offset + explode + appear. For example 0.5 + 0.2 + 0.3 + 0.25
            // gives 1.25, and the last argument below becomes 1.25 - 0.3 = 0.95.
            fxDuration = lerpDuration + m_TypedPowerData.m_FxUIDynamicTimeOffset + m_TypedPowerData.m_FxUIExplodeDuration + m_TypedPowerData.m_FxUIDynamicAppearDuration;

            FXComponent = PlayPowerFX(m_TypedPowerData.m_FxUIDynamic, aCharacter.transform.position, Vector3.forward, fxDuration, fxDuration - m_TypedPowerData.m_FxUIExplodeDuration);
            uiElement = FXComponent.GetComponent<CloverOfMisfortuneUIElement>();
            // One subscription per element; OnAnimationPaused removes it again.
            uiElement.OnAnimationPaused += OnAnimationPaused;
            uiElement.Init(m_TypedPowerData.m_FxUIDynamicAppearDuration, lerpDuration, CreateStartingPosition(aCharacter.transform), m_PowerUIList[i].m_MiddleTransform.position);
            uiElement.Play();
        }
    }

    /// <summary>
    /// Projects the target to screen coordinates through the combat camera, then back out through
    /// the first HUD screen camera one unit in front of it. The element therefore starts over the
    /// enemy as seen on screen.
    /// </summary>
    private Vector3 CreateStartingPosition(Transform a_Transform)
    {
        Camera worldCamera = MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0];
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(MonoSingleton<CombatManager>.Instance.GetCamera, a_Transform.position);
        return worldCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 1f));
    }

    /// <summary>
    /// Unsubscribes so the element does not keep this handler if it is reused; the explode FX plays
    /// where the element paused.
    /// </summary>
    private void OnAnimationPaused(CloverOfMisfortuneUIElement a_Element, Vector3 a_Position)
    {
        a_Element.OnAnimationPaused -= OnAnimationPaused;
        MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FxUIExplode, a_Position, Vector3.forward, m_TypedPowerData.m_FxUIExplodeDuration, "Power",  -1f, false);
    }

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(1f);
        }
        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
        }

        // Stopped by name to match how OnHitEnemy starts it.
        StopCoroutine(DO_FX_COOLING_DOWN);
        if (a_IsPowerCanceled && m_TypedPowerData != null)
        {
            StopCoroutine(WaitUntilDone());
        }
        else if (m_TypedPowerData != null)
        {
            MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
            MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
        }
	}
	
	/// <summary>
	/// Only waits m_WaitingTimeFadeParticules, counted per frame.
	/// </summary>
	private IEnumerator WaitUntilDone()
	{
        if(m_TypedPowerData != null)
        {
            float time = 0f;
            while(time < m_TypedPowerData.m_WaitingTimeFadeParticules)
            {
                time += Time.deltaTime;
                yield return 0;
            }
        }
	}
}
