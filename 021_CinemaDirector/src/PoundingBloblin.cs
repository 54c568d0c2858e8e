/*
 * Drives a jumping enemy's pound attack and its split into smaller enemies. PoundAttack fixes the
 * landing spot on the target, shows a danger zone there, plays a sound and triggers the animation.
 * OnJump records the start point, disables physics and slides the enemy toward the landing spot.
 * OnLand clears the danger zone, plays impact FX and pounds the area, choosing a hit or miss
 * sound. OnBounceBack moves the enemy partway back and then restores physics and idle. The danger
 * zone is also cleared on KO, crowd control, stun and strong hits. DestroyAndSpawnGoblin replaces
 * the enemy with a ring of knocked-up spawns.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoundingBloblin : EnemyController
{
    /// <summary>
    /// Set only through InitPoundingGoblin.
    /// </summary>
    protected float m_PoundDuration;
    protected int m_PoundAttackDamage;
    protected int m_NbGloblinToSpawn;
    private EEnemy m_SpawnedGloblinType;
    private Vector3 mJumpPos;
    private PlayingFX mDangerZoneFX;
    private Vector3 mBeforeJumpPos;

    protected void InitPoundingGoblin(float aPoundDuration, int aPoundAttackDamage)
    {
        // No spawning: the count is 0 and the type is NONE.
        InitPoundingGoblin(aPoundDuration, aPoundAttackDamage, 0, EEnemy.NONE);
    }

    protected void InitPoundingGoblin(float aPoundDuration, int aPoundAttackDamage, int aNbGloblinToSpawn, EEnemy aSpawnedGloblinType)
    {
        m_PoundDuration         = aPoundDuration;
        m_PoundAttackDamage     = aPoundAttackDamage;
        m_NbGloblinToSpawn      = aNbGloblinToSpawn;
        m_SpawnedGloblinType    = aSpawnedGloblinType;
    }

    protected void PoundAttack()
    {
        LookAtTarget();

        // The target's position is captured now; the target must be non-null. SetNextJumpPos can
        // move this spot and the danger zone later.
        mJumpPos = m_Target.transform.position;
        // Kept so ReturnTargetFXToPool can release it later.
        mDangerZoneFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DANGER_ZONE, mJumpPos, Vector3.forward, 0f, "CombatGeneric");
        MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_Attack_SFX", transform.position);

        mAnimator.SetTrigger("PoundAttack");
    }

    protected virtual void OnJump()
    {
        // A dead or crowd-controlled enemy skips the jump, and physics stays on.
        if (IsDead() || IsCrowdControlled())
        {
            return;
        }

        mBeforeJumpPos = transform.position;
        // Started by name, the same way BounceBack is started and later stopped by name.
        StartCoroutine("MoveOverTarget");
        DisablePhysics(true, true, true);
    }

    IEnumerator MoveOverTarget()
    {
        float progress = 0;
        // A snapshot, so moving the jump spot during the jump does not redirect it.
        Vector3 targetPos = mJumpPos;

        while(progress < 1)
        {
            progress += Time.deltaTime / 0.4f;
            // Each frame closes a fixed 10% of the remaining distance, and the loop ends after 0.4
            // seconds. At 60 fps that is about 24 frames, leaving roughly 8% of the gap, so the
            // enemy may not reach the spot exactly.
            transform.position = Vector3.Lerp(transform.position, targetPos, 0.1f);

            yield return null;
        }
    }

    protected virtual void OnLand()
    {
        // Cleared before the death check, so the danger zone goes away even on a miss.
        ReturnTargetFXToPool();
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.BLOBLIN_MELEE_ATTACK, transform.position, Vector3.forward, 1.5f);
        
        if (IsDead() || IsCrowdControlled()) //Enemy got killed / crowd controlled just before the animation event played
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_MissAttack_SFX", transform);

            return;
        }

        // This overload returns whether anything was hit, which selects the sound.
        if (PoundAttack(transform.position, 1.5f, m_PoundAttackDamage, m_PoundDuration))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_HitAttack_SFX", transform);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_MissAttack_SFX", transform);
        }
    }

    protected virtual void OnBounceBack()
    {
        if (IsDead() || IsCrowdControlled()) //Enemy got killed / crowd controlled just before the animation event played
        {
            return;
        }

        StartCoroutine("BounceBack");
    }

    IEnumerator BounceBack()
    {
        // The offset back to the start point is capped at 4 units. For example, a start point 10
        // units away yields a point 4 units along that direction.
        Vector3 targetPos = mBeforeJumpPos - transform.position;

        if (targetPos.magnitude > 4)
        {
            targetPos.Normalize();
            targetPos *= 4;
        }

        targetPos += transform.position;

        float progress = 0;
        while (progress < 1)
        {
            progress += Time.deltaTime / 0.3f;
            // Lerping by the growing progress puts the enemy exactly on target once progress
            // reaches 1, after 0.3 seconds.
            transform.position = Vector3.Lerp(transform.position, targetPos, progress);

            yield return null;
        }

        // Reached only if the coroutine finishes. OnEnterKO stops it, so a KO skips this.
        EnablePhysics();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected void ReturnTargetFXToPool()
    {
        if (mDangerZoneFX != null)
        {
            mDangerZoneFX.AddToPool();
            mDangerZoneFX = null;
        }
    }

    public IEnumerator DestroyAndSpawnGoblin()
    {
        ReturnTargetFXToPool();
        
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.SMOKE_POOF, transform.position, Vector3.forward, 2f);

        yield return new WaitForSeconds(0.1f);

        // With a count of 0 this divides by zero, but the loop below never runs. With 4 spawns the
        // spacing is a quarter turn, placing them 2 units out along ±x and ±z.
        float angleBetweenSpawn = (Mathf.PI * 2) / m_NbGloblinToSpawn;

        if (m_SpawnedGloblinType != EEnemy.NONE)
        {
            for (int i = 0; i < m_NbGloblinToSpawn; i++)
            {
                float angle = angleBetweenSpawn * i;

                float x = 2f * Mathf.Cos(angle) + transform.position.x;
                // Holds the world z coordinate, not the height.
                float y = 2f * Mathf.Sin(angle) + transform.position.z;

                // Height is fixed at 1 regardless of the ground.
                Vector3 spawnPosition = new Vector3(x, 1, y);

                EnemyController spawnedEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(m_SpawnedGloblinType, spawnPosition, null, EPowerColor.NONE, true, false, true, false);

                Vector3 normalizedKnockBackDirection = UnityEngine.Random.insideUnitSphere.normalized;
                // The vertical part is made non-negative, so spawns are knocked up or level, never
                // down.
                normalizedKnockBackDirection.y = Mathf.Abs(normalizedKnockBackDirection.y);

                spawnedEnemy.KnockBack(normalizedKnockBackDirection, 10);
                spawnedEnemy.GetCrowdControlled(new CrowdControlledInfo("SpawnedFromBloblin", typeof(KnockedInAirNotTargetableBehavior), ECrowdControlPriority.KNOCKED_IN_AIR, EPowerColor.NONE));
            }
        }

        // Runs after all spawns are placed, using the position from before the return.
        ReturnToPool(true);
    }

    protected void SetNextJumpPos(Vector3 aPosition)
    {
        mJumpPos = aPosition;

        if (mDangerZoneFX != null)
        {
            // Keeps the danger zone over the new spot.
            mDangerZoneFX.transform.position = aPosition;
        }
    }

    protected override void OnEnterKO()
    {
        ReturnTargetFXToPool();
        // Stopped so that BounceBack cannot re-enable physics or force idle after the KO.
        StopCoroutine("BounceBack");

        base.OnEnterKO();
    }

    protected override void CancelAttackForCutscene()
    {

    }

    public override bool GetCrowdControlled(CrowdControlledInfo aInfo)
    {
        bool result = base.GetCrowdControlled(aInfo);
        if (result)
        {           
            // A jump may have left physics disabled, so it is restored here.
            EnablePhysics();
            ReturnTargetFXToPool();
        }

        return result;
    }

    public override void ReceiveHit(HitData aHitData)
    {
        // Hits at or below the resistance leave the attack and its danger zone in place.
        if (aHitData.HitStrength > mHitStrenghtResistance)
        {
            ReturnTargetFXToPool();
        }

        base.ReceiveHit(aHitData);
    }

    public override bool GoStun(float aStunDuration, EPowerColor aPowerColor)
    {
        // The base call always gets NONE, whatever colour is passed in.
        if (!base.GoStun(aStunDuration, EPowerColor.NONE))
        {
            return false;
        }

        ReturnTargetFXToPool();

        return true;
    }
}
