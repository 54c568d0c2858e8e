/*
 * Sends a grasshopper FX hopping from enemy to enemy. Cast reads GrasshopperData and passes
 * UnleashPower to the caster. UnleashPower builds the hit data and camera shake, spawns the FX
 * near the caster, gets its Animator and starts AttackEnemy. That coroutine performs m_TotalJump
 * jumps, each toward the closest enemy or toward a random spot near the caster, and it hits around
 * the target once per jump through ReceiveHit. After the last jump it plays the exit animation,
 * waits a second and forces the power done; ManagePowerDone has nothing to undo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class GrasshopperPower : Power
{
    private GrasshopperData m_TypedPowerData;
    private PlayingFX m_GrosshopperFX;

    /// <summary>
    /// Number of jumps made so far; the jump loop stops once it reaches m_TotalJump.
    /// </summary>
    private int m_JumpCounter = 0;
    private const float SPAWN_OFFSET = 3.0f;
    private const float HIT_DURATION = 1.0f;
    
    private Animator m_Animator;

    private HitData m_HitData;
    /// <summary>
    /// Target of the current jump, or null when no enemy was found; ReceiveHit centres its blast on
    /// this target's position.
    /// </summary>
    private CharacterController m_Target;
    private CombatCamera m_Cam;
    private CamShake m_CamShake;
    private const float ONE_SECOND = 1.0f;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as GrasshopperData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
        
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_CamShake = new CamShake(m_TypedPowerData.m_CameraShakeDuration, m_TypedPowerData.m_CameraShakeIntensity, m_TypedPowerData.m_CameraShakeDamping);
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement) { PowerColor = mPowerData.PowerColor, AttackPowerPercent = m_TypedPowerData.m_AP };
        // The FX appears SPAWN_OFFSET units along world forward from the caster, not along the
        // caster's facing.
        Vector3 spawnPos = mCaster.Position + Vector3.forward * SPAWN_OFFSET;
        PlayPowerFX(m_TypedPowerData.m_CastingFX, spawnPos, mCaster.transform.forward, 1.0f, -1, false);
        m_GrosshopperFX = PlayPowerFX(m_TypedPowerData.m_GrasshopperFX, spawnPos, mCaster.transform.forward, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        // The Animator sits on the first specific child of the FX's FXReference; AttackEnemy
        // drives it with the to_jump and to_out triggers.
        m_Animator =  m_GrosshopperFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();
        StartCoroutine(AttackEnemy());

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, m_GrosshopperFX.transform, 1.0f, 0.0f);
    }

    private IEnumerator AttackEnemy()
    {
        // One second passes before the first jump.
        yield return new WaitForSeconds(ONE_SECOND);
        // Holds at most the previous target and is passed to GetClosestEnemy on each jump.
        List<CharacterController> attackedEnemies = new List<CharacterController>();
        m_Animator.ResetTrigger("to_out");
        while (m_JumpCounter < m_TypedPowerData.m_TotalJump)
        {
            float currentTime = 0.0f;
            bool playDust = true;

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_JumpSFX, m_GrosshopperFX.transform, 1.0f, 0f);
            
            m_Animator.ResetTrigger("to_jump");
            // With one enemy or none alive the list is emptied, so a lone survivor is not in it
            // when the next target is picked.
            if (CombatEnemyUtil.GetAliveEnemyList().Count <= 1) //Only one or no enemy
            {
                attackedEnemies.Clear();
            }
            m_Target = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, attackedEnemies, true);
            
            m_JumpCounter++;
            m_Animator.SetTrigger("to_jump");
            if (m_Target != null)
            {
                attackedEnemies.Clear();
                attackedEnemies.Add(m_Target);
                m_GrosshopperFX.transform.LookAt(m_Target.transform);
            }
            // Without a target, the jump goes to a random point around the caster, and the landing
            // plays the no-hit dust instead of calling ReceiveHit.
            Vector3 jumpPos = (m_Target != null) ? m_Target.Position : CombatEnemyUtil.GetRandomPositionAroundPosition(mCaster.Position, SPAWN_OFFSET, 2.0f, 0.7f);
            
            while (currentTime < m_TypedPowerData.m_JumpDuration)
            {
                currentTime += Time.deltaTime;
                // Lerping from the current position rather than from the start makes the move ease
                // out. Because Lerp clamps t at 1, the FX sits exactly on jumpPos once currentTime
                // reaches m_JumpDuration.
                Vector3 newPos = Vector3.Lerp(m_GrosshopperFX.transform.position, jumpPos, currentTime / m_TypedPowerData.m_JumpDuration);
                m_GrosshopperFX.transform.position = newPos;
                // The landing effects fire once per jump, on the first frame past m_DustDelay.
                // With a jump duration of 1 and a delay of 0.6, they fire at about 0.6s into the
                // jump.
                if (playDust && currentTime > m_TypedPowerData.m_DustDelay)
                {
                    playDust = false;
                    if(m_Target != null)
                    {
                        ReceiveHit();
                        PlayPowerFX(m_TypedPowerData.m_DustLand_HitFX, m_GrosshopperFX.transform.position, Vector3.zero, 1.0f, -1, false);
                    }
                    else
                    {
                        PlayPowerFX(m_TypedPowerData.m_DustLand_NoHitFX, m_GrosshopperFX.transform.position, Vector3.zero, 1.0f, -1, false);
                    }
                    PlayPowerFX(m_TypedPowerData.m_LandingFX, m_GrosshopperFX.transform.position, Vector3.zero, 1.0f, -1, false);
                    if (m_Cam != null)
                    {
                        m_Cam.AddCameraShake(m_CamShake);
                    }
                    MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LandingSFX, m_GrosshopperFX.transform, 1.0f, 0.0f);
                }
                yield return null;
            }
        }
        // After the last jump comes the exit animation, then a one-second wait, then
        // ForcePowerDone ends the power.
        m_Animator.SetTrigger("to_out");
        yield return new WaitForSeconds(ONE_SECOND);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void ReceiveHit()
    {
        // The blast is centred on the target's current position with radius m_LandingRadius. Every
        // enemy inside takes the same m_HitData, a knockback and a hit sound.
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(m_Target.transform.position, m_TypedPowerData.m_LandingRadius);
        if (enemiesInRange != null)
        {
            for (int i = 0; i < enemiesInRange.Count; i++)
            {
                Vector3 directionFromGroppper = m_GrosshopperFX.transform.forward - enemiesInRange[i].transform.forward;
                enemiesInRange[i].ReceiveHit(m_HitData);
                enemiesInRange[i].KnockBack(directionFromGroppper, m_TypedPowerData.m_KnockBackForce);
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HitSFX, enemiesInRange[i].transform, 1.0f, 0);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {}
}
