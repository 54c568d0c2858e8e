/*
 * Drops a sword effect from above the caster, moves it down each frame until it sinks below a set
 * height, then spawns an explosion whose sphere collider and EffectZone carry a damage-dealt and a
 * critical-damage modifier status. Cast stores the typed data and asks the caster to cast, and the
 * caster's callback runs UnleashPower, which starts the looping sound, spawns the sword and starts
 * PowerDuration. Update, OnSwordLanding and PowerDuration share m_SwordFX, m_SwordPosition and
 * m_SphereCollider. PowerDuration later dissolves the sword and disables the collider, and
 * ManagePowerDone stops every coroutine and drops the effect references.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SwordOfStrengthAndSupremacyData : PowerData
{
	public BelmeZa.RData	m_Explosion_FX;
	public BelmeZa.RData	m_Glow_FX;
	public BelmeZa.RData	m_Sword_FX;

	public float				m_FadeoutStartTime = 10f;
	/// <summary>
	/// Vertical offset added to the caster position when the sword spawns, and the y value the fall
	/// counts down from.
	/// </summary>
	public float				m_StartingHeight = 5f;
	public float				m_SwordFallingSpeed = 20f;
	/// <summary>
	/// Compared against the sword's world y, not against an offset from the caster, so the fall
	/// ends at the same height wherever the caster stands.
	/// </summary>
	public float				m_SwordDepthInGround = -2f;
	public float				m_SwordAnimationDelay = 2f;

	public float				m_BuffRange = 6.5f;

	/// <summary>
	/// Run through GetEffect before it becomes the status multiplier, so this is the base value and
	/// not the final one.
	/// </summary>
	public float				m_DamageMultiplier = 0.15f;
	public float				m_CritDamageMultiplier = 0.25f;
}

public class SwordOfStrengthAndSupremacyPower : Power
{
	private PlayingFX			m_SwordFX = null;
	private PlayingFX			m_ExplosionFX = null;

	private SwordOfStrengthAndSupremacyData		mTypedPowerData;

	#region	Fields
	private const string POWER_SOUND = "Power_SwordOfStrengthAndSupremacy";
	private const string SWORD_HITS_GROUND_SOUND = "SwordOfStrengthAndSupremacy_SwordHitsGround";
	private const string SWORD_ZAPS_OUT_SOUND = "SwordOfStrengthAndSupremacy_SwordZapsOut";
	
	private AudioObject	 m_SwordLoopingSound;
	#endregion
	#region	Accessors
	#endregion

	/// <summary>
	/// Sends a request to cast a Power.
	/// The casting is done by the server.
	/// We wait for the server answer to cast the Power.
	/// </summary>
	#region	Methods
	public override void Cast()
	{
		// The specific data must be a SwordOfStrengthAndSupremacyData, because every later step
		// reads fields from this typed reference.
		mTypedPowerData = mPowerData.SpecificData as SwordOfStrengthAndSupremacyData;
		// UnleashPower runs only when the caster invokes this callback, so nothing is spawned
		// until then.
		mCaster.CastPower(mPowerData.PowerID, () => UnleashPower());
	}

	#region Public methods
	/// <summary>
	/// Unleashes the Power.
	/// </summary>
	public override void UnleashPower()
	{
		// Call Parent Method
		base.UnleashPower();

		// Play Looping Power SFX
		m_SwordLoopingSound = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform, 1f, GetDuration());

		// Set Playing Complete Callback
		if (m_SwordLoopingSound != null)
		{
			// Clearing the reference when playback ends keeps PowerDuration from calling Stop on a
			// sound that has already finished.
			m_SwordLoopingSound.SetPlayingCompleteCallback((aAudioObject) => {
				m_SwordLoopingSound = null;
			});
		}

		// The sword outlives the power by the animation delay plus the fade wait. For example,
		// duration 10, delay 2 and fade 1 give a 13 second lifetime, with 12 passed as the second
		// timing argument.
		float duration = GetDuration() + mTypedPowerData.m_SwordAnimationDelay + mTypedPowerData.m_WaitingTimeFadeParticules;
		// Holds only the offset here. Update then overwrites x and z with the sword's own position
		// and lowers y from this value: with height 5, speed 20 and depth -2 the sword falls 7
		// units in about 0.35 s.
		m_SwordPosition = new Vector3(0f, mTypedPowerData.m_StartingHeight, 0f);
		m_SwordFX = PlayPowerFX(mTypedPowerData.m_Sword_FX, mCaster.transform.position + m_SwordPosition, Vector3.zero, duration, GetDuration() + mTypedPowerData.m_SwordAnimationDelay);
		// Sets every sword material to the value FadeEffectAfterTime counts down from, so a reused
		// effect starts with its dissolve at 1.
		ResetDissolve();

		StartCoroutine("PowerDuration", GetDuration() + mTypedPowerData.m_SwordAnimationDelay);
	}

	private bool m_SwordStarted = false;
	private float m_CircuitsDelayFX = 0f;

	void Update()
	{
		// Unity's bool conversion is false for a null or destroyed effect. m_SwordStarted latches
		// so OnSwordLanding runs once per sword.
		if (m_SwordFX && !m_SwordStarted)
		{
			if (m_SwordFX.transform.position.y >= mTypedPowerData.m_SwordDepthInGround)
			{
				// Adds up the fall time. PowerDuration reads this field once, when it first runs,
				// as its initial wait.
				m_CircuitsDelayFX += Time.deltaTime;

				m_SwordPosition.x = m_SwordFX.transform.position.x;
				m_SwordPosition.y -= mTypedPowerData.m_SwordFallingSpeed * Time.deltaTime;
				m_SwordPosition.z = m_SwordFX.transform.position.z;

				m_SwordFX.transform.position = m_SwordPosition;
			}
			else
			{
				m_SwordStarted = true;
				OnSwordLanding();
			}
		}
	}

	private Vector3 m_SwordPosition;
	private SphereCollider	m_SphereCollider;

	private void OnSwordLanding()
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORD_HITS_GROUND_SOUND, mCaster.transform, 1f, 0f);

		float duration = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;
		// Lifts the explosion back up by the ground depth plus one unit. A sword stopped at y -2.3
		// with depth -2 gives -2.3 + 2 + 1 = 0.7.
		Vector3 explosionPosition = new Vector3(m_SwordFX.transform.position.x,
			m_SwordFX.transform.position.y - mTypedPowerData.m_SwordDepthInGround + 1f,
			m_SwordFX.transform.position.z);
		m_ExplosionFX = PlayPowerFX(mTypedPowerData.m_Explosion_FX, explosionPosition, Vector3.zero, duration, GetDuration());
		EffectZone effectZone = m_ExplosionFX.GetComponent<EffectZone>();
		m_SphereCollider = m_ExplosionFX.GetComponent<SphereCollider>();
		// The collider is resized to the buff range and enabled here. PowerDuration and
		// ManagePowerDone are the places that disable it again.
		m_SphereCollider.radius = mTypedPowerData.m_BuffRange;
		m_SphereCollider.enabled = true;

		// Each status description is built fresh and handed to the explosion's EffectZone,
		// together with the caster, element and glow effect.
		DamageDealtModifierEffectData damageEffect = new DamageDealtModifierEffectData();
		if (damageEffect != null)
		{
			damageEffect.m_Caster = mCaster;
			damageEffect.DamageMultiplier = GetEffect(mTypedPowerData.m_DamageMultiplier);
			damageEffect.m_PoolName = "Power";
			damageEffect.m_StatusEffectFX = mTypedPowerData.m_Glow_FX;
			damageEffect.m_PowerElement = mPowerData.m_PowerElement;
			damageEffect.m_StatusClass = typeof(DamageDealtModifier);
			effectZone.AddStatus(damageEffect);
		}

		CriticalModifierEffectData damageCritEffect = new CriticalModifierEffectData();
		if (damageCritEffect != null)
		{
			damageCritEffect.m_Caster = mCaster;
			damageCritEffect.m_CriticalDamageBonus = GetEffect(mTypedPowerData.m_CritDamageMultiplier);
			damageCritEffect.m_StatusClass = typeof(CriticalModifierEffect);
			effectZone.AddStatus(damageCritEffect);
		}
	}

	private IEnumerator PowerDuration(float a_Duration)
	{
		// The circuits child found by this name must exist on the sword effect, or Find returns
		// null and the call throws.
		yield return new WaitForSeconds(m_CircuitsDelayFX);
		m_SwordFX.transform.Find("SwordCircuits_IN").gameObject.SetActive(true);

		// The argument is the power duration plus the animation delay, passed in by UnleashPower.
		yield return new WaitForSeconds(a_Duration);

		// If the looping SFX is still playing, stop it
		if (m_SwordLoopingSound != null)
		{
			m_SwordLoopingSound.Stop();
		}

		// The fade runs in parallel, so the circuits switch off in the same frame the dissolve
		// starts.
		StartCoroutine(FadeEffectAfterTime());
		m_SwordFX.transform.Find("SwordCircuits_IN").gameObject.SetActive(false);

		// The explosion stays active through the particle fade wait. Only after that does the zap
		// sound play and the collider switch off.
		yield return new WaitForSeconds(mTypedPowerData.m_WaitingTimeFadeParticules);

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SWORD_ZAPS_OUT_SOUND, mCaster.transform, 1f, 0f);

		m_SphereCollider.enabled = false;
	}

	private void ResetDissolve()
	{
		MeshRenderer swordMesh = m_SwordFX.GetComponentInChildren<MeshRenderer>();
		float dissolve = 1;
		// Renderer.materials returns the renderer's own material instances, so changing them
		// affects only this sword.
		Material[] materials = swordMesh.materials;
		
		for (int i = 0; i < materials.Length; ++i)
		{
			materials[i].SetFloat("_Dissolve", dissolve);
		}
	}

	private IEnumerator FadeEffectAfterTime()
	{
		MeshRenderer swordMesh = m_SwordFX.GetComponentInChildren<MeshRenderer>();
		float dissolve = 1;
		Material[] materials = swordMesh.materials;
		
		while (dissolve > 0f)
		{
			// Drops by one unit per second, so the fade takes about one second. Its last written
			// value can fall slightly below zero.
			dissolve -= Time.deltaTime;
			
			for (int i = 0; i < materials.Length; ++i)
			{
				materials[i].SetFloat("_Dissolve", dissolve);
			}
			
			yield return null;
		}
	}
	#endregion
	#region Protected methods
	// Actions to execute when the Power is done
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stopping the coroutines can cut PowerDuration off before it disables the collider, which
		// is why the collider is disabled here as well.
		StopAllCoroutines();

		if (m_SphereCollider != null)
		{
			m_SphereCollider.enabled = false;
		}

		m_SwordFX = null;
		m_ExplosionFX = null;
	}

	#endregion
	#endregion
}
