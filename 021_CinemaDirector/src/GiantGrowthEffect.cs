/*
 * Grows a character and buffs it for the status duration. Init stores the data, starts the Growth
 * coroutine by name and plays a growth sound. It also lowers move speed by m_SpeedMultiplier, adds
 * a dealt-damage multiplier and, for a knight, adds flat damage and a walk-step FX hook.
 * UpdateScale and UpdateDamageMultiplier let callers raise the target scale and damage while the
 * effect runs. EffectDone clears the knight's power element and starts Shrink, which waits, scales
 * back to the size saved in Init, reverses the stat changes and destroys the component.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class GiantGrowthEffect : StatusEffect {

    const string GROW_SFX = "GiantGrowth_SFX";
    const string SHRINK_SFX = "GiantGrowth_SFX_V2";
    const string GROWTH_ID = "Growth";
    const string SHRINK_ID = "Shrink";
    const float STEP_FX_DURATION = 1f;


    Vector3 m_NewScale;
    Vector3 m_BaseScale;

    RData m_GiantStepFX;

    int m_BaseFlatDamage;
    float m_SpeedMultiplier;
    float m_DamageMultiplier;
    float m_ScaleUpDuration;
	float m_ScaleDownDuration;
    bool m_WantCustomSFX;
    Vector3 m_MaxScale;

    CharacterController m_Target;
    KnightController m_Knight;
    int m_MultipliedCounter;

	public override void Init(StatusEffectData aData){
		base.Init(aData);
        GiantGrowthEffectData lEffectData = (aData as GiantGrowthEffectData);
        m_Target = lEffectData.m_Target;
        m_SpeedMultiplier = lEffectData.m_SpeedMultiplier;
        m_DamageMultiplier = lEffectData.m_DamageMultiplier;
        m_ScaleUpDuration = lEffectData.m_ScaleUpDuration;
		m_ScaleDownDuration = lEffectData.m_ScaleDownDuration;
        m_BaseFlatDamage = lEffectData.m_BaseFlatDamage;
        m_WantCustomSFX = lEffectData.m_WantCustomSFX;
        m_NewScale = lEffectData.m_NewScale;
        m_MaxScale = lEffectData.m_MaxScale;
        // Captured before Growth starts so that Shrink can return to the size the target had
        // before the effect.
        m_BaseScale = m_Target.transform.localScale;
        m_GiantStepFX = lEffectData.m_GiantStepFX;

        // Stopping and then starting by the same name keeps only one Growth running. Each restart
        // lerps from the current scale, not from the base scale.
        StopCoroutine(GROWTH_ID);
        StartCoroutine(GROWTH_ID);

        if(m_WantCustomSFX) {
            GameAudioManager.Instance.Play2DSound(lEffectData.m_GrowthSFXName);
        } else {
            GameAudioManager.Instance.Play2DSound(GROW_SFX);
        }

        // Passed negated here and positive in Shrink, so the two calls cancel out.
        m_Target.ChangeMoveSpeed(-m_SpeedMultiplier);
        m_Target.AddDealtDamageMultiplier(m_DamageMultiplier);

        m_Knight = m_Target.GetComponent<KnightController>();
        if (m_Knight != null ) {
            m_Knight.AddFlatDamage(m_BaseFlatDamage);
            // Unsubscribed in Shrink. On each walk step, SpawnStepFX plays a one-second FX at this
            // object's position when m_GiantStepFX is set.
            m_Knight.OnWalkStep += SpawnStepFX;
        }

        if (m_DamageMultiplier > 0 )
            m_Knight.m_PowerElement = lEffectData.m_PowerElement;
	}

    /// <summary>
    /// Adds aNewScale to every axis of the target scale, clamped per axis by m_MaxScale unless
    /// m_MaxScale is zero, and restarts Growth only if the target changed. Example: target (2,2,2),
    /// step 0.5 and max (2.2,3,3) give (2.2,2.5,2.5). Once every axis is at its max, the call does
    /// nothing.
    /// </summary>
    public void UpdateScale(float aNewScale) {
        if (m_MaxScale != Vector3.zero) {
            Vector3 vMax = new Vector3 {
                x = Mathf.Min(m_NewScale.x + aNewScale, m_MaxScale.x),
                y = Mathf.Min(m_NewScale.y + aNewScale, m_MaxScale.y),
                z = Mathf.Min(m_NewScale.z + aNewScale, m_MaxScale.z)
            };

            if (vMax != m_NewScale) {
                m_NewScale = vMax;

                StopCoroutine(GROWTH_ID);
                StartCoroutine(GROWTH_ID);
            }
        } else {
            // With no maximum, the scale grows without bound and Growth restarts on every call.
            m_NewScale = new Vector3(m_NewScale.x + aNewScale, m_NewScale.y + aNewScale, m_NewScale.z + aNewScale);

            StopCoroutine(GROWTH_ID);
            StartCoroutine(GROWTH_ID);
        }
    }

    /// <summary>
    /// Removes the multiplier added so far, then adds aDamageMult times the call count. Example
    /// with an Init value of 0.5 and aDamageMult 0.3: the first call removes 0.5 and adds 0.3, the
    /// second removes 0.3 and adds 0.6, and the third removes 0.6 and adds 0.9.
    /// </summary>
    public void UpdateDamageMultiplier(float aDamageMult) {
        if (m_MultipliedCounter > 0) {
            m_Target.AddDealtDamageMultiplier(-aDamageMult * m_MultipliedCounter);
        } else {
            m_Target.AddDealtDamageMultiplier(-m_DamageMultiplier);
        }

        m_MultipliedCounter ++;

        m_DamageMultiplier = aDamageMult * m_MultipliedCounter;
        m_Target.AddDealtDamageMultiplier(m_DamageMultiplier);
    }

	IEnumerator Growth(){
        Vector3 startingScale = m_Target.transform.localScale;

        // A knight is immune to crowd control and status effects only while scaling; both flags
        // are cleared when the lerp ends.
        if( m_Knight ){
            m_Knight.IsImmuneToCrowdControl = true;
            m_Knight.IsImmuneToStatusEffect = true;
        }

        float time = 0f;
		float ratio = 0f;
		while (time < m_ScaleUpDuration) {
			time += Time.deltaTime;
			// The ratio is clamped to 1 because the last frame's deltaTime can overshoot. A zero
			// m_ScaleUpDuration skips the loop entirely and the scale just snaps to the target
			// below.
			ratio = time / m_ScaleUpDuration;
            ratio = ratio > 1.0f ? 1.0f : ratio;
            m_Target.transform.localScale = Vector3.Lerp(startingScale, m_NewScale, ratio);
			yield return 0;
		}

        if( m_Knight ){
            m_Knight.IsImmuneToCrowdControl = false;
            m_Knight.IsImmuneToStatusEffect = false;
        }

        m_Target.transform.localScale = m_NewScale;
	}

	IEnumerator Shrink(){
        // Waits STEP_FX_DURATION (one second) before shrinking begins.
        yield return new WaitForSeconds(STEP_FX_DURATION);

        if (m_Knight){
            m_Knight.IsImmuneToCrowdControl = true;
            m_Knight.IsImmuneToStatusEffect = true;
        }

        // When custom SFX is on, no shrink sound plays.
        if (!m_WantCustomSFX) {
            GameAudioManager.Instance.Play2DSound(SHRINK_SFX);
        }

        Vector3 startingScale = m_Target.transform.localScale;
        float time = 0f;
        float ratio = 0f;
        while (time < m_ScaleDownDuration) {
            time += Time.deltaTime;
            ratio = time / m_ScaleDownDuration;
            ratio = ratio > 1.0f ? 1.0f : ratio;
            m_Target.transform.localScale = Vector3.Lerp(startingScale, m_BaseScale, ratio);
            yield return 0;
        }
        m_Target.transform.localScale = m_BaseScale;

        // Reverses Init's speed change, damage multiplier, flat damage and step hook.
        // m_DamageMultiplier here includes any increase made by UpdateDamageMultiplier.
        m_Target.ChangeMoveSpeed(m_SpeedMultiplier);
        m_Target.AddDealtDamageMultiplier(-m_DamageMultiplier);
        if (m_Knight != null ) {
            m_Knight.AddFlatDamage(-m_BaseFlatDamage);
            m_Knight.OnWalkStep -= SpawnStepFX;
            m_Knight.IsImmuneToCrowdControl = false;
            m_Knight.IsImmuneToStatusEffect = false;
        }

        m_MultipliedCounter = 0;
        // Removes this component once every change is undone.
        Destroy(this);
	}

    public void SpawnStepFX() {
        if (m_GiantStepFX != null) {
            FXManager.Instance.PlayFX(m_GiantStepFX, transform.position, Vector3.zero, STEP_FX_DURATION, "Power");
        }
    }

    /// <summary>
    /// Does not call base.EffectDone; Shrink removes the component instead.
    /// </summary>
    protected override void EffectDone() {
        m_Knight.m_PowerElement = null;
		StopCoroutine(SHRINK_ID);
		StartCoroutine(SHRINK_ID);
    }
}
