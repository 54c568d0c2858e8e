/*
 * Ranged caster that keeps its distance. From idle it shields a random living ally with a
 * protective dome, fires a projectile, closes in, or flees, in that order of priority. Two
 * countdowns lowered in UpdateCooldowns gate the dome and the attack; after setup, each is
 * refilled only when its action finishes or is abandoned. A dome lowers the ally's received damage
 * through a multiplier that is added on cast and taken back when the dome returns to the pool.
 * mAlliesWithDome tracks who is shielded, so an already shielded ally is not picked again.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class LavaSorcerer : EnemyController
{
    protected LavaSorcererVisualReference mVisualReference;
    protected LavaSorcererData mData;
    protected float mAttackCooldown;
    protected float mProtectiveDomeCooldown;
    protected int mDarkProjectileDamage;
    /// <summary>
    /// Allies currently shielded by this sorcerer; filled in ApplyProtectiveDome and emptied by
    /// RemoveDomedAllie.
    /// </summary>
    protected List<CharacterController> mAlliesWithDome = new List<CharacterController>();
    protected Vector3 mDir;

    /// <summary>
    /// 12 units, squared to 144 so it compares directly with the x/z squared distance.
    /// </summary>
    protected float ATTACK_RANGE_SQUARED = 12.0f * 12.0f;

    protected CharacterController m_AllyTarget;

    protected PlayingFX m_ProtectiveDome;

    public enum LAVA_SORCERER_STATE
    {
        ATTACK = 10,
        PROTECTIVE_DOME,
    }

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_SORCERER_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        mStateMachine.AddState(LAVA_SORCERER_STATE.PROTECTIVE_DOME, StateMachineGame.TypeActionState.OnEnter, OnEnterProtectiveDome);

        m_AllowedPillarState.Add(LAVA_SORCERER_STATE.ATTACK);

        base.InitStateMachine();

        if (!IsCrowdControlled())
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
        GoIdle();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mVisualReference = GetComponent<LavaSorcererVisualReference>();
        mData = GetEnemyData() as LavaSorcererData;

        // A sleep threshold of 0 keeps the Rigidbody from going to sleep.
        GetComponent<Rigidbody>().sleepThreshold = 0.0f;

        // The dome waits its full cooldown after spawn, 10 seconds with the default data, while
        // the first attack waits a random 2.5 to 4 seconds.
        ProtectivedomeCooldownReset();
        RandomizeAttackCountDown();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        mDarkProjectileDamage = GetEnemyStat("Dark_Projectile");
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        if (m_Target != null)
        {
            LookAtTarget();

            // Height is ignored: at dx 9 and dz 9 the value is 162, above 144, so a ready sorcerer
            // moves closer instead of attacking.
            float squared = (transform.position.x - m_Target.transform.position.x) * (transform.position.x - m_Target.transform.position.x) + (transform.position.z - m_Target.transform.position.z) * (transform.position.z - m_Target.transform.position.z);

            // A ready dome takes priority over attacking unless the sorcerer is on a pillar; from
            // a pillar it attacks at any range.
            if (mProtectiveDomeCooldown <= 0.0f && !IsOnPillar())
            {
                ChangeState(LAVA_SORCERER_STATE.PROTECTIVE_DOME);
            }
            else if(mAttackCooldown <= 0.0f)
            {
                if (squared < ATTACK_RANGE_SQUARED || IsOnPillar())
                {
                    ChangeState(LAVA_SORCERER_STATE.ATTACK);
                }
                else
                {
                    ChangeState(CHARACTER_STATE.MOVE);
                }
            }
            else
            {
                // Fleeing happens only while the attack is still cooling down, and never from a
                // pillar.
                if (squared < m_FleeRange_squared && !m_IsOnPillar)
                {
                    ChangeState(ENEMY_STATE.FLEE);
                }
            }
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        if (m_Target != null)
        {
            float squared = (transform.position.x - m_Target.transform.position.x) * (transform.position.x - m_Target.transform.position.x) + (transform.position.z - m_Target.transform.position.z) * (transform.position.z - m_Target.transform.position.z);

            if (mAttackCooldown <= 0.0f && squared < ATTACK_RANGE_SQUARED)
            {
                ChangeState(LAVA_SORCERER_STATE.ATTACK);
            }
            else if (mProtectiveDomeCooldown <= 0.0f)
            {
                // A ready dome sends the sorcerer back to IDLE, where the dome is cast if it is
                // not on a pillar.
                ChangeState(CHARACTER_STATE.IDLE);
            }
            else if (squared < m_FleeRange_squared)
            {
                ChangeState(ENEMY_STATE.FLEE);
            }
        }
    }

    private void RandomizeAttackCountDown()
    {
        mAttackCooldown = UnityEngine.Random.Range(mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
    }

    private void OnEnterAttack()
    {
        LookAtTarget();

        mAnimator.SetTrigger("EnergyProjectile");
    }

    private void OnLaunchProjectile()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Enemy_LavaSorcerer_Attack", transform, 1.0f, 0.0f, 0.0f);

        PlayingFX energyBolt = MonoSingleton<FXManager>.Instance.PlayFX(mData.mDarkEnergyBolt, mVisualReference.mProjectileSpawn.position, Vector3.zero, 5);
        Vector3 dir;
        // On a pillar the bolt is aimed straight at the target, height included; otherwise it
        // leaves along VisualTransform.forward.
        if(m_IsOnPillar)
            dir = (m_Target.transform.position - transform.position).normalized;
        else
            dir = VisualTransform.forward;

        // The spawned FX must carry a LifeLeechProjectile, and m_Target must be set for Init.
        LifeLeechProjectile projectile = energyBolt.GetComponent<LifeLeechProjectile>();

        projectile.Init(m_Target.gameObject, mData.mDarkEnergyBoltImpactEffect, this, dir, mData.mDarkProjectileSpeed, mDarkProjectileDamage, 5.0f);
    }

    protected virtual void OnAttackDone()
    {
        // Rerolling here makes the attack cooldown count from the end of the attack, not its
        // start.
        RandomizeAttackCountDown();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    private void ProtectivedomeCooldownReset()
    {
        mProtectiveDomeCooldown = mData.mProtectivedomeCooldown;
    }

    private void OnEnterProtectiveDome()
    {
        // Candidates are the combat manager's living enemies that are not already in
        // mAlliesWithDome; one of them is chosen at random.
        ReadOnlyCollection<CharacterController> enemyList = MonoSingleton<CombatManager>.Instance.GetEnemyList();
        List<CharacterController> enemyFiltered = FilterListForProtectiveDome(enemyList);
        m_AllyTarget = AllieToProtect(enemyFiltered);
        // With no candidate, or one that already has a ProtectiveDome child, the cast is dropped
        // and the full cooldown restarts, so the next try comes a whole cooldown later.
        if (m_AllyTarget != null && m_AllyTarget.GetComponentInChildren<ProtectiveDome>() == false)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(mData.mProtectiveDomeCast, transform.position, Vector3.zero, 3f);
            mAnimator.SetTrigger("ProtectiveDome");
        }
        else
        {
            ProtectivedomeCooldownReset();
            GoIdle();
        }
    }

    protected virtual void OnProtectiveDomeCast()
    {
        ApplyProtectiveDome(m_AllyTarget);
    }

    private List<CharacterController> FilterListForProtectiveDome(ReadOnlyCollection<CharacterController> aEnemyList)
    {
        List<CharacterController> enemyToProtectList = new List<CharacterController>();
        for (int i = aEnemyList.Count - 1; i >= 0; --i)
        {
            if (!aEnemyList[i].IsDead() && !mAlliesWithDome.Contains(aEnemyList[i]))
            {
                enemyToProtectList.Add(aEnemyList[i]);
            }
        }

        return enemyToProtectList;
    }

    private CharacterController AllieToProtect(List<CharacterController> aEnemyList)
    {
        if (aEnemyList.Count == 0)
            return null;

        return aEnemyList[UnityEngine.Random.Range(0, aEnemyList.Count)];
    }

    protected virtual void ApplyProtectiveDome(CharacterController aTarget)
    {
        if (aTarget == null)
            return;

        ProtectiveDome[] domes = aTarget.GetComponentsInChildren<ProtectiveDome>();
        for (int i = 0; i < domes.Length; ++i)
        {
            PlayingFX playingDome = domes[i].GetComponent<PlayingFX>();
            if (playingDome != null)
            {
                playingDome.AddToPool();
            }
        }
            
        MonoSingleton<AudioManager>.Instance.StopSound("Enemy_LavaSorcerer_SpecialAttack");

        // The dome sits half a unit above the ally and is passed mProtectiveDomeDuration and that
        // value minus one, 60 and 59 with the default data.
        m_ProtectiveDome = MonoSingleton<FXManager>.Instance.PlayFX(mData.mProtectiveDome, aTarget.transform.position + new Vector3(0.0f, 0.5f, 0.0f), Vector3.zero, mData.mProtectiveDomeDuration, "CombatSpecific", mData.mProtectiveDomeDuration - 1.0f);
        m_ProtectiveDome.transform.SetParent(aTarget.transform);
        m_ProtectiveDome.GetComponent<ProtectiveDome>().Init(aTarget);
        // RemoveDomedAllie runs on OnAddedToPool to undo this cast, and the death hook pools any
        // domes left under the ally.
        m_ProtectiveDome.OnAddedToPool += RemoveDomedAllie;

        aTarget.DeathReached += RemoveDomesOnDefeatedAllie;

        mAlliesWithDome.Add(aTarget);
        // mProtectiveDomeDamageReduction is added here and its negative is added on removal: -0.25
        // then +0.25 leaves the multiplier where it began.
        aTarget.AddReceivedDamageMultiplier(mData.mProtectiveDomeDamageReduction);
        MonoSingleton<AudioManager>.Instance.PlaySound("Enemy_LavaSorcerer_SpecialAttack", transform, 1.0f, 0.0f, 0.0f);
    }

    protected virtual void RemoveDomedAllie(PlayingFX aDomeFX)
    {
        // Reads from the FX passed in, which is the dome being returned to the pool.
        CharacterController domed = aDomeFX.GetComponent<ProtectiveDome>().GetTarget();


        // Both handlers are unhooked before the reduction is undone, so they do not fire again for
        // this dome.
        aDomeFX.OnAddedToPool -= RemoveDomedAllie;
        aDomeFX.GetComponent<ProtectiveDome>().Kill();
        domed.DeathReached -= RemoveDomesOnDefeatedAllie;

        MonoSingleton<AudioManager>.Instance.StopSound("Enemy_LavaSorcerer_SpecialAttack");

        domed.AddReceivedDamageMultiplier(-mData.mProtectiveDomeDamageReduction);
        mAlliesWithDome.Remove(domed);
    }

    protected void RemoveDomesOnDefeatedAllie(CharacterController aAllie)
    {
        // Unsubscribes first, then sends every dome under the fallen ally back to the pool.
        aAllie.DeathReached -= RemoveDomesOnDefeatedAllie;
        ProtectiveDome[] domes = aAllie.GetComponentsInChildren<ProtectiveDome>();
        for (int i = 0; i < domes.Length; ++i)
        {
            PlayingFX playingDome = domes[i].GetComponent<PlayingFX>();
            if (playingDome != null)
            {
                playingDome.AddToPool();
            }
        }
    }

    protected virtual void OnProtectiveDomeDone()
    {
        // The dome cooldown restarts only once the cast completes here.
        ProtectivedomeCooldownReset();
        ChangeState(CHARACTER_STATE.IDLE);
    }

    protected override void UpdateCooldowns()
    {
        // Both values keep falling below zero; the checks use <= 0, so -0.3 still counts as ready.
        mAttackCooldown -= Time.deltaTime;
        mProtectiveDomeCooldown -= Time.deltaTime;

        base.UpdateCooldowns();
    }

    protected void OnDestroy()
    {
        mData.mDarkEnergyBolt.Dispose();
        mData.mProtectiveDomeCast.Dispose();
        mData.mProtectiveDome.Dispose();
        base.OnDestroy();
    }

    protected override void CancelAttackForCutscene()
    {
    }

}
