/*
 * Fires a gamma ray from a knight. Init plays the ray FX parented to the knight's shield bone,
 * sizes its BoxCollider from the data and builds a BlindEffectData for the FX's EffectZone. Update
 * turns the ray each frame toward CombatEnemyUtil's closest-target direction. The HitEnemies
 * coroutine applies the blind status to the zone once and then hits every character in the zone at
 * the data's hit frequency. It is started by name so that EffectDone can stop it by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BelmeZa;

public class GammaRaysEffect : StatusEffect {
    GammaRaysEffectData mStatusData;
    const float RAY_TIMING = 0.8f;

    /// <summary>
    /// Built once in Init and yielded on every pass of HitEnemies rather than allocated each time.
    /// </summary>
    WaitForSeconds mHitFrequency;
    KnightController mTarget;
    PlayingFX mRayFX;
    EffectZone mZone;
    BlindEffectData mBlindEffect;

	public override void Init (StatusEffectData aData){
        base.Init( aData );
        mStatusData = aData as GammaRaysEffectData;
        mHitFrequency = new WaitForSeconds(mStatusData.m_HitFrequency);
        mTarget = GetComponent<KnightController>();

        // The Actual Gamma Ray
        mRayFX = FXManager.Instance.PlayFX(mStatusData.m_GammaRaysFX, mTarget.transform.position, CombatEnemyUtil.GetClosestTargetDirection(mTarget), mStatusData.m_Duration, "Power", mStatusData.m_Duration - mStatusData.m_FadeOutTime, false, false);
        // Parenting to the shield bone with zero local position and rotation makes the ray follow
        // the knight; Update then overrides only its world rotation.
        mRayFX.transform.parent = mTarget.GetShieldBone();
        mRayFX.transform.localPosition = Vector3.zero;
        mRayFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        // Setting Up the Red Rays 
        mZone = mRayFX.GetComponent<EffectZone>();
        // The blind status takes the caster, colors and element of this effect, but its own
        // duration (m_BlindDuration) and miss chance.
        mBlindEffect = new BlindEffectData{ m_Caster = mStatusData.m_Caster, mMissChance = mStatusData.m_MissChance, 
            m_Color = mStatusData.m_Color, m_Duration = mStatusData.m_BlindDuration, m_PowerColor = mStatusData.m_PowerColor, m_PowerElement = mStatusData.m_PowerElement, m_StatusClass = typeof( BlindEffect ) };

        BoxCollider lBC = mRayFX.GetComponent<BoxCollider>();
        lBC.size = mStatusData.m_ColliderSize;
        // Shifting the center forward by half the depth makes the box run from the ray origin
        // outward. For example, a depth of 10 gives center z 5, so the box spans z 0 to 10.
        lBC.center = new Vector3(0f, 0f, lBC.size.z * 0.5f);	// Moving center of collider - center of gamma ray is front part not center.

        StartCoroutine("HitEnemies");
    }

	//------------------------------------------------------
	protected override void Update() {

        if(mTarget != null ){

            Quaternion lRotation = Quaternion.LookRotation(CombatEnemyUtil.GetClosestTargetDirection(mTarget));
            mRayFX.transform.rotation = lRotation;
        }

        base.Update();
    }

    //------------------------------------------------------
    IEnumerator HitEnemies(){
        yield return new WaitForSeconds(RAY_TIMING);    // Making Hit as only first pair of red rays hit.
        mZone.AddStatus(mBlindEffect);

        // Built once and reused for every hit, so its damage, attack power percent and element
        // stay fixed while the ray lasts.
        HitData lHitData = new HitData(mStatusData.m_Damage, mTarget, mStatusData.m_PowerElement){ AttackPowerPercent = mStatusData.m_DamageAP, PowerColor = mStatusData.m_PowerColor, HitStrength = EHitStrength.WEAK };
        
        while( true ){

            // Iterates over a copy of the zone's keys, so ReceiveHit calls that change
            // ListCharacterAffected cannot disturb the loop. Null entries are skipped.
            List<CharacterController> toHit = new List<CharacterController>(mZone.ListCharacterAffected.Keys);
            for (int i = toHit.Count - 1; i >= 0; i--) {
                CharacterController lController = toHit[i];
                if (lController != null) {
                    lController.ReceiveHit(lHitData);
                }
            }

            yield return mHitFrequency;
        }
    }

	//------------------------------------------------------
	protected override void EffectDone() {
        // The name-based stop matches the name-based StartCoroutine in Init and ends the damage
        // ticks before base.EffectDone runs.
        StopCoroutine("HitEnemies");
        base.EffectDone();
	}
}

//---------------------------------------------------------------------------------------------
// GammaRaysEffectData
//---------------------------------------------------------------------------------------------
public class GammaRaysEffectData : StatusEffectData {

    public int m_Damage;
    public float m_DamageAP;

    public float m_HitFrequency;
    public float m_MissChance;
    public float m_BlindDuration;
    public float m_FadeOutTime;
    [Tooltip("X is the Width, Y the height and Z is the Range, depth.")] public Vector3 m_ColliderSize;

    public RData m_GammaRaysFX;

		//---------------------------------------------------------------------------------------------
		public GammaRaysEffectData() {
		}
}
