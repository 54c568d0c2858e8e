/*
 * Turns the player's knight into a glowing metal giant for the length of the power. UnleashPower
 * plays the icon FX and the appear sound, saves the chest material's alternate texture and fresnel
 * value, and swaps all four armour parts to the metal texture. It also hooks attack and hit sounds
 * and starts MetalTransformation. After a short delay, that coroutine starts the loop sound, adds
 * and configures a GiantGrowthEffect, applies the glow colours, and starts MaterialsUpdate to
 * tween the dissolve value in and back out. ManagePowerDone reverses these steps: it ends the
 * growth, restores the textures, unhooks the events, resets the dissolve and glow, and re-enables
 * Aaron's shooting offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class MetalMinotaurData : PowerData
{
    [HeaderAttribute("Size Modifiers")]
    public int m_FlatBaseDamage;
    public float m_DamageMultiplier;

    public float m_ScaleDownDuration;
    public float m_ScaleUpDuration;
    /// <summary>
    /// Read on a 0–255 scale; PowerGlowShield divides it by 255 to get the shield's alpha.
    /// </summary>
    public float m_SheildAlpha;
    public float m_fullGlow;
    public Vector3 m_NewScale;

    [HeaderAttribute("Colour Settings")]
    public Color m_SilverGlow;
    public Texture m_MetalTexture;

    [HeaderAttribute("\n\n")]
    public BelmeZa.RData m_IconFX;
    public BelmeZa.RData m_GroundDustFX;
}

public class MetalMinotaurPower : Power 
{
	/// <summary>
	/// Sound names passed to GameAudioManager.
	/// </summary>
	const string APP_SFX = "MetalMinotaur_Appear_SFX";
	const string LOOP_SFX = "MetalMinotaur_Loop_SFX";
	const string TF_SFX = "MetalMinotaur_Transform_SFX";
	const string ATT_SFX = "MetalMinotaur_Attack_SFX";
	const string HIT_SFX = "MetalMinotaur_Hit_SFX";

	/// <summary>
	/// Shader property names set on the knight's part materials.
	/// </summary>
	const string ALTTEXT_ID = "_AltTex";
	const string FRESNEL_ID = "_FresnelPower";
	const string DISSOLVE_ID = "_Dissolve";
	const string GLOW_ID = "_GlowColor";
	const string FULL_GLOW_ID = "_FullGlow";
	const string COLOR_ID = "_Color";

	/// <summary>
	/// The dissolve value tweens between REMOVED_VALUE (-0.5) and ADDED_VALUE (1.5) over
	/// TWEEN_DURATION seconds.
	/// </summary>
	const float ADDED_VALUE = 1.5f;
	const float REMOVED_VALUE = -0.5f;
	const float TWEEN_DURATION = 1f;
	const float VALUE_INCREMENTER = 2f;
	const float FRESNEL_POWER_OVERRIDE = 20f;
	const float WAIT_BEFORE_GROWTH = 0.8f;
	const float FX_DURATION = 1.5f;

	MetalMinotaurData m_Data;
	KnightVisualReference m_KnightVisualReference;
	AaronCharacterController m_AaronController;

	/// <summary>
	/// Values captured when the power starts, so SwapMetalAndGoldTextures(false) can put them back.
	/// </summary>
	Texture m_TextureHolder;
	float m_FresnelValueHolder;

    private GiantGrowthEffect m_GiantGrowthEffect;

    private Color m_InitialShieldMatColor;
    private Color m_InitialWeaponMatColor;
    private AudioObject m_LoopSFX;

    public MetalMinotaurPower() {}

	public override void Cast ()
	{
        m_Data = mPowerData.SpecificData as MetalMinotaurData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

        // The icon FX is parented to the caster so it follows the caster for the whole duration.
        PlayPowerFX(m_Data.m_IconFX, mCaster.Position, Vector3.zero, GetDuration()).SetParent(mCaster.transform);

        //Play SFX
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, mCaster.Position, 0, 500f);

		m_KnightVisualReference = mCaster.KnightVisualRef;

		//Store values
		m_TextureHolder = m_KnightVisualReference.m_ChestPart.materials[0].GetTexture(ALTTEXT_ID);
		m_FresnelValueHolder = m_KnightVisualReference.m_ChestPart.materials[0].GetFloat(FRESNEL_ID);

		SwapMetalAndGoldTextures(true);

		// Both handlers are removed in ManagePowerDone; without that they would keep playing
		// sounds after the power ends.
		mCaster.OnAttack += OnAttack;
		mCaster.OnHitEnemy += OnEnemyHit;

		StartCoroutine("MetalTransformation");
	}

	#region SFX
	private void OnEnemyHit(GameObject go, HitData hd)
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, mCaster.Position, 0, 500f);
	}

	private void OnAttack()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(ATT_SFX, mCaster.Position, 0, 500f);
	}
	#endregion

	/// <summary>
	/// Tweens the dissolve value up, holds it, then tweens it down, so the effect fades out during
	/// the last TWEEN_DURATION seconds of the power.
	/// </summary>
	IEnumerator MaterialsUpdate()
	{
		float time = 0;

		while(time < TWEEN_DURATION)
		{
			// Time advances before the lerp, and Mathf.Lerp clamps its t argument, so the final
			// frame can overshoot time without overshooting the value. For example, at time 0.5
			// the value is -0.5 + 0.5 × 2 = 0.5.
			time += Time.deltaTime;
			
			SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(REMOVED_VALUE, ADDED_VALUE, time/TWEEN_DURATION));

			yield return null;
		}

		// Snaps to the exact end value after frame-step rounding.
		SetFloatMaterials(DISSOLVE_ID, ADDED_VALUE);

		// Holds until one second or less of the power remains.
		while(RemainingTime > TWEEN_DURATION)
		{
			yield return null;
		}

		time = 0;

		while(time < TWEEN_DURATION)
		{
			time += Time.deltaTime;
			
			SetFloatMaterials(DISSOLVE_ID, Mathf.Lerp(ADDED_VALUE, REMOVED_VALUE, time/TWEEN_DURATION));

			yield return null;
		}

		SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);
	}

	/// <summary>
	/// True swaps all four parts to the metal texture with a fresnel of 20; false restores the
	/// saved values. Does nothing when no visual reference was captured.
	/// </summary>
	private void SwapMetalAndGoldTextures(bool IsActivatingPower)
	{
		if(m_KnightVisualReference != null)
		{
			if(IsActivatingPower)
			{
				m_KnightVisualReference.m_BasePart.materials[0].SetTexture(ALTTEXT_ID, m_Data.m_MetalTexture);
				m_KnightVisualReference.m_BasePart.materials[0].SetFloat(FRESNEL_ID, FRESNEL_POWER_OVERRIDE);
				m_KnightVisualReference.m_HelmetPart.materials[0].SetTexture(ALTTEXT_ID, m_Data.m_MetalTexture);
				m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat(FRESNEL_ID, FRESNEL_POWER_OVERRIDE);
				m_KnightVisualReference.ChestPart.materials[0].SetTexture(ALTTEXT_ID, m_Data.m_MetalTexture);
				m_KnightVisualReference.ChestPart.materials[0].SetFloat(FRESNEL_ID, FRESNEL_POWER_OVERRIDE);
				m_KnightVisualReference.m_WeaponPart.materials[0].SetTexture(ALTTEXT_ID, m_Data.m_MetalTexture);
				m_KnightVisualReference.m_WeaponPart.materials[0].SetFloat(FRESNEL_ID, FRESNEL_POWER_OVERRIDE);
			}
			else
			{
				m_KnightVisualReference.m_BasePart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
				m_KnightVisualReference.m_BasePart.materials[0].SetFloat(FRESNEL_ID, m_FresnelValueHolder);
				m_KnightVisualReference.m_HelmetPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
				m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat(FRESNEL_ID, m_FresnelValueHolder);
				m_KnightVisualReference.ChestPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
				m_KnightVisualReference.ChestPart.materials[0].SetFloat(FRESNEL_ID, m_FresnelValueHolder);
				m_KnightVisualReference.m_WeaponPart.materials[0].SetTexture(ALTTEXT_ID, m_TextureHolder);
				m_KnightVisualReference.m_WeaponPart.materials[0].SetFloat(FRESNEL_ID, m_FresnelValueHolder);
			}
		}
	}

	/// <summary>
	/// Writes the same float to the first material of the base, helmet, chest and weapon parts.
	/// </summary>
	private void SetFloatMaterials(string a_Id, float a_Value)
	{
		m_KnightVisualReference.m_BasePart.materials[0].SetFloat(a_Id, a_Value);
		m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat(a_Id, a_Value);
		m_KnightVisualReference.ChestPart.materials[0].SetFloat(a_Id, a_Value);
		m_KnightVisualReference.m_WeaponPart.materials[0].SetFloat(a_Id, a_Value);
	}

	IEnumerator MetalTransformation()
	{
        // The shield and weapon colours are captured before any glow changes, so StopGlow can
        // restore them.
        m_InitialShieldMatColor = mCaster.KnightVisualRef.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        m_InitialWeaponMatColor = mCaster.KnightVisualRef.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0].color;
        
        yield return new WaitForSeconds(WAIT_BEFORE_GROWTH);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1f);

        if (m_LoopSFX)
        {
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }

        m_GiantGrowthEffect = mCaster.AddStatusEffect<GiantGrowthEffect>(mPowerData.PowerColor);
        // When the status cannot be added, no glow or dissolve tween runs, but ManagePowerDone
        // still performs its restores.
        if (m_GiantGrowthEffect != null)
        {
            GiantGrowthEffectData giantGrowthData = new GiantGrowthEffectData();
            // The growth ends before the power's fade window. For example, a 10 s duration with a
            // 1 s particle fade gives 10 − (0.8 + 1) = 8.2 s.
            giantGrowthData.m_Duration = GetDuration() - (WAIT_BEFORE_GROWTH + m_Data.m_WaitingTimeFadeParticules);
            giantGrowthData.m_StatusClass = typeof(GiantGrowthEffect);
            // A multiplier of 0 is passed for the caster's move speed during the growth.
            giantGrowthData.m_MoveSpeedMultiplier = 0f;
            giantGrowthData.m_DamageMultiplier = GetEffect(m_Data.m_DamageMultiplier);
            giantGrowthData.m_ScaleUpDuration = m_Data.m_ScaleUpDuration;
            giantGrowthData.m_ScaleDownDuration = m_Data.m_ScaleDownDuration;
            giantGrowthData.m_BaseFlatDamage = m_Data.m_FlatBaseDamage;
            giantGrowthData.m_NewScale = m_Data.m_NewScale;

            giantGrowthData.m_WantCustomSFX = true;
            giantGrowthData.m_GiantStepFX = m_Data.m_GroundDustFX;
            giantGrowthData.m_GrowthSFXName = TF_SFX;
            giantGrowthData.m_Target = mCaster;
            giantGrowthData.m_PowerColor = mPowerData.PowerColor;
            giantGrowthData.m_PowerElement = mPowerData.m_PowerElement;

            m_GiantGrowthEffect.Init(giantGrowthData);

            mCaster.AddGlowEffect(false, GetDuration(), GetGlowColor());
            AdjustKnightFullGlowColor();
            PowerGlowShield(GetGlowColor());

            // Started by name so ManagePowerDone can stop it with
            // StopCoroutine("MaterialsUpdate").
            StartCoroutine("MaterialsUpdate");
		}
	}

	private void AdjustKnightFullGlowColor()
	{
		Material helmetMat = m_KnightVisualReference.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material chestMat = m_KnightVisualReference.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material baseMat = m_KnightVisualReference.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material weaponMat = m_KnightVisualReference.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];

		helmetMat.SetFloat(FULL_GLOW_ID, m_Data.m_fullGlow);
		chestMat.SetFloat(FULL_GLOW_ID, m_Data.m_fullGlow);
		baseMat.SetFloat(FULL_GLOW_ID, m_Data.m_fullGlow);

		// Only the weapon gets the glow colour; the other parts get only the full-glow amount.
		weaponMat.SetColor(GLOW_ID, GetGlowColor());
		weaponMat.SetFloat(FULL_GLOW_ID, m_Data.m_fullGlow);
	}

	private void PowerGlowShield(Color aColor)
	{
		Material shieldMaterial = m_KnightVisualReference.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
		Material trailMaterial = m_KnightVisualReference.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];

		Color color = aColor;
		// For example, m_SheildAlpha = 128 gives an alpha of about 0.502. The shield's first two
		// materials (the body and the trail) both receive it.
		color.a = m_Data.m_SheildAlpha / 255;
		shieldMaterial.SetColor(COLOR_ID, color);
		trailMaterial.SetColor(COLOR_ID, color);
	}

	private void StopGlow()
	{
		if(m_KnightVisualReference != null)
		{
			Material shieldMaterial = m_KnightVisualReference.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[0];
			Material trailMaterial = m_KnightVisualReference.m_ShieldPart.GetComponent<SkinnedMeshRenderer>().materials[1];
			Material helmetMat = m_KnightVisualReference.m_HelmetPart.GetComponent<SkinnedMeshRenderer>().materials[0];
			Material chestMat = m_KnightVisualReference.ChestPart.GetComponent<SkinnedMeshRenderer>().materials[0];
			Material baseMat = m_KnightVisualReference.m_BasePart.GetComponent<SkinnedMeshRenderer>().materials[0];
			Material weaponMat = m_KnightVisualReference.WeaponPart.GetComponent<SkinnedMeshRenderer>().materials[0];

			// The original shield colour is restored with its alpha forced to 1, not to the alpha
			// it had before.
			Color color = m_InitialShieldMatColor;
			color.a = 1;

			shieldMaterial.SetColor(COLOR_ID, color);
			trailMaterial.SetColor(COLOR_ID, color);

			helmetMat.SetFloat(FULL_GLOW_ID, 0f);
			chestMat.SetFloat(FULL_GLOW_ID, 0f);
			baseMat.SetFloat(FULL_GLOW_ID, 0f);
			weaponMat.SetFloat(FULL_GLOW_ID, 0f);
			weaponMat.SetColor(GLOW_ID, m_InitialWeaponMatColor);
		}

	}

	/// <summary>
	/// Always returns m_SilverGlow. For Aaron it also turns off WantShootingOffset and keeps the
	/// controller, so ManagePowerDone can turn the offset back on.
	/// </summary>
	private Color GetGlowColor()
	{
		Color color = Color.blue;

		if (mCaster.GetKnightType() == EKnightType.Aaron)
        {
			m_AaronController = mCaster as AaronCharacterController;

			m_AaronController.WantShootingOffset = false;
		}

		color = m_Data.m_SilverGlow;
		
		return color;
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// If the power ends during the 0.8 s wait, this stops growth from being added afterwards.
		StopCoroutine("MetalTransformation");

		if (m_GiantGrowthEffect)
			m_GiantGrowthEffect.EndEffect();

		SwapMetalAndGoldTextures(false);

		if (mCaster != null)
		{
			mCaster.OnAttack -= OnAttack;
			mCaster.OnHitEnemy -= OnEnemyHit;
		}

		//When we force the power cancel
		if(a_IsPowerCanceled)
		{
			StopCoroutine("MaterialsUpdate");
		}

		SetFloatMaterials(DISSOLVE_ID, REMOVED_VALUE);

		if (m_LoopSFX)
		{
			// A cancelled power stops the loop sound at once; otherwise it fades over 1 s.
			m_LoopSFX.Stop(a_IsPowerCanceled? 0f : 1f);
		}

		if(m_AaronController != null)
			m_AaronController.WantShootingOffset = true;

		StopGlow();
	}
}
