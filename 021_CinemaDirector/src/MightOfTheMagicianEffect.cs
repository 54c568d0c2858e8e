/*
 * Attaches a fire FX to the knight's shield bone, keeps it aimed at the nearest target, and
 * damages enemies inside it at a fixed interval. Init spawns the fire and a shield activation FX,
 * starts the HitEnemies coroutine and the fire loop sound, and sizes the fire's box collider.
 * Update turns the fire toward the closest target each frame, and EffectDone stops the sound and
 * coroutine and returns both FX to their pool.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MightOfTheMagicianEffect : StatusEffect
{
    HitData             mDamage;
    float               mHitFrequency;
    KnightController    mTarget;
    PlayingFX           mFireFX;
    PlayingFX mShieldActivationFX;
    CollisionSampler    mCollisionSampler;
	AudioObject			mFireLoop;

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);

        MightOfTheMagicianEffectData typedData = aData as MightOfTheMagicianEffectData;
        mHitFrequency = typedData.m_HitFrequency;
        mDamage = typedData.m_Damage;

        mTarget = GetComponent<KnightController>();
        mFireFX = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_MightOfMagicianFX, mTarget.transform.position,
            CombatEnemyUtil.GetClosestTargetDirection(mTarget), 0f, "Power");
	    
        // We attach and reposition the fire to the knight's Gfx
	    mFireFX.transform.parent = mTarget.GetShieldBone();
	    // Zeroing local position and rotation after parenting snaps the FX onto the bone instead
	    // of keeping its spawn offset.
	    mFireFX.transform.localPosition = Vector3.zero;
	    mFireFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        // We then attach a second asset to Knight to play activation anim
        mShieldActivationFX = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_ShieldActivationFX, mTarget.transform.position,
           CombatEnemyUtil.GetClosestTargetDirection(mTarget), 0f, "Power");
        mShieldActivationFX.transform.parent = mTarget.GetShieldBone();
        mShieldActivationFX.transform.localPosition = Vector3.zero;
        mShieldActivationFX.transform.localRotation = Quaternion.Euler(Vector3.zero);

        mCollisionSampler   = mFireFX.GetComponent<CollisionSampler>();
		// Unity runs a coroutine up to its first yield inside StartCoroutine, so the first damage
		// tick happens during Init; the name string must match HitEnemies for StopCoroutine to
		// find it.
		StartCoroutine("HitEnemies");
        mFireLoop = MonoSingleton<AudioManager>.Instance.PlaySound("MightoftheMagician_FireLoop_SFX", transform) as AudioObject;
		BoxCollider boxCollider = mFireFX.GetComponent<BoxCollider>();
		boxCollider.size = typedData.m_ColliderSize;
		// Centering the box at half its depth makes it start at the FX origin and reach forward: a
		// size Z of 6 gives center 3, covering 0 to 6 along local Z.
		boxCollider.center = new Vector3(0f, 0f, boxCollider.size.z * 0.5f);
    }

    protected override void Update()
    {
        if (mTarget != null)
        {
            Quaternion targetDirection = Quaternion.LookRotation(CombatEnemyUtil.GetClosestTargetDirection(mTarget));
            mFireFX.transform.rotation = targetDirection;
        }

        base.Update();
    }

    IEnumerator HitEnemies()
    {
        HitData hitData = mDamage;
        // Every tick uses this HitData with its strength set to WEAK, whatever strength the data
        // held.
        hitData.HitStrength = EHitStrength.WEAK;

        while (true)
        {
            List<GameObject> toHit = mCollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

            int toHitCount = toHit.Count;
            for (int i = toHitCount - 1; i >= 0; i--)
            {
                CharacterController target = toHit[i].GetComponent<CharacterController>();
                if (target != null)
                {
					MonoSingleton<AudioManager>.Instance.PlaySound("MightoftheMagician_HitEnemy_SFX", transform);
                    target.ReceiveHit(hitData);
                }
            }

            yield return new WaitForSeconds(mHitFrequency);
        }
    }

    protected override void EffectDone()
    {
		if(mFireLoop != null)
			mFireLoop.Stop();
        StopCoroutine("HitEnemies");

        if (mFireFX != null)
        {
            mFireFX.AddToPool();
            mFireFX = null;
        }

        if (mShieldActivationFX != null)
        {
            mShieldActivationFX.AddToPool();
            mShieldActivationFX = null;
        }

        base.EffectDone();
    }

}
