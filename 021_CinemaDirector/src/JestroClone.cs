/*
 * A clone enemy that stays near the controlled knight and repeatedly throws a life-leech
 * projectile at its target. Update counts down a shoot timer while the clone is idle or fleeing.
 * If the target is out of range, the clone switches to moving, and OnUpdateMoving returns it to
 * idle once it is in range. If the target is in range and the timer has expired, the clone enters
 * the throw state. That state spawns the projectile on the visual's projectile anchor and keeps
 * aiming for two seconds. The public OnThrowProjectile releases the projectile, and
 * OnThrowProjectileDone returns to idle, which re-arms the timer. Life is a hit counter rather
 * than health.
 */
using UnityEngine;
using BelmeZa;

public class JestroClone : EnemyController
{
    /// <summary>
    /// The timer starts at 3 whatever cooldown Init later sets, so the first throw comes after 3
    /// seconds of counting.
    /// </summary>
    private float mShootTimeLeft = 3f, mShootCooldown = 3f;

    private int mCloneDamage = 3;
    /// <summary>
    /// IsDead reads only this counter, so it must be raised by Init or SetupEnemy before the clone
    /// counts as alive.
    /// </summary>
    private int mHitToVanish = 0;
    private float mProjectileSpeed = 0;
    private float mRange = 0;

    private Vector3 m_ProjectileDirection;
    private JestroLifeLeechProjectile m_Projectile;

    #region New methods
    /// <summary>
    /// The shoot timer is left alone, so the new cooldown only applies from the first re-arm in
    /// OnEnterIdle.
    /// </summary>
    public void Init(float aShootCooldown, int aHitToVanish, int aCloneDamage, float aProjectileSpeed, float aRange)
    {
        mShootCooldown = aShootCooldown;

        mHitToVanish = aHitToVanish;
        mCloneDamage = aCloneDamage;
        mProjectileSpeed = aProjectileSpeed;
        mRange = aRange;
    }
    #endregion

    #region Overriden methods
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // SetupEnemy also writes the hit counter, so whichever of SetupEnemy and Init runs last
        // decides it.
        mHitToVanish = 1;
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
    }
    #endregion

    #region State changes
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        LookAtTarget();

        //Check if any knight is near
        KnightController lKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        float lDistance = Vector3.Distance(lKnight.transform.position, transform.position);
        // The flee radius is a fixed 6 units, independent of the projectile range.
        if (lDistance <= 6f)
        {
            ChangeState(ENEMY_STATE.FLEE);
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        //If has reached the projectile range
        float lDistance = Vector3.Distance(transform.position, m_Target.transform.position);
        // Back in idle, Update resumes the shoot countdown.
        if (lDistance <= mRange)
        {
            ChangeState(CHARACTER_STATE.IDLE);
        }
    }
    #endregion

    #region Update functions
    /// <summary>
    /// Example: with cooldown 4, the target in range and the clone idle, the timer reaches zero
    /// after about 4 seconds and the throw starts. KO and dead clones never count down.
    /// </summary>
    protected override void Update()
    {
        //Check if can fire projectile
        if (CompareState(CHARACTER_STATE.IDLE) || CompareState(ENEMY_STATE.FLEE))
        {
            if (!CompareState(ENEMY_STATE.KO) && !IsDead())
            {
                //Cooldown
                mShootTimeLeft -= Time.deltaTime;
                //Check if knight in range
                float lDistance = Vector3.Distance(transform.position, m_Target.transform.position);
                // Being out of range wins even while fleeing. The timer has already ticked this
                // frame, so an expired timer fires on the first in-range idle frame.
                if (lDistance > mRange)
                {
                    ChangeState(CHARACTER_STATE.MOVE);
                }
                else if (mShootTimeLeft <= 0f) //Check if can throw
                {
                    ChangeState(JESTRO_STATE.THROW_FIRE);
                }
            }
        }
        base.Update();
    }
    #endregion

    #region State machine
    protected override void InitStateMachine()
    {
        // The base call registers the remaining states after the throw handlers are added.
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterThrowFire);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.Update, OnUpdateThrowFire);
        mStateMachine.AddState(JESTRO_STATE.THROW_FIRE, StateMachineGame.TypeActionState.OnExit, OnExitThrowFire);
        base.InitStateMachine();
    }

    #region Fire projectile
    protected virtual void OnEnterThrowFire()
    {
        LookAtTarget();
        mAnimator.SetTrigger("ShootProjectile");

        //Spawn LifeLeechProjectile
        Transform lTransform = (VisualReference as JestroVisualReference).ProjectileTransform;
        PlayingFX lFX = MonoSingleton<FXManager>.Instance.PlayFX(FXToRDataMapper.Value[EFX.JESTRO_PROJECTILE], lTransform.position, Vector3.zero, 0f, "CombatSpecific");
        // Parenting makes the projectile follow the anchor until OnThrowProjectile detaches it.
        lFX.transform.parent = lTransform;

        m_Projectile = lFX.GetComponent<JestroLifeLeechProjectile>();
        // Init zeroes speed and velocity, so the projectile waits at the anchor until Shoot.
        m_Projectile.Init(this,mCloneDamage);
    }

    protected virtual void OnUpdateThrowFire()
    {
        // Aim follows the target only during the first two seconds of the state. The flattened y
        // keeps the shot horizontal.
        if (mStateMachine.StateTimer < 2f) //Update angle target
        {
            LookAtTarget();
            m_ProjectileDirection = VisualTransform.forward;
            m_ProjectileDirection.y = 0f;
        }
    }

    protected virtual void OnExitThrowFire()
    {
        //If enemy got KOed while attacking
        if (m_Projectile != null && !m_Projectile.HasBeenShot)
        {
            m_Projectile.Kill();
            m_Projectile = null;
        }
    }

    public virtual void OnThrowProjectile()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_Fireball_SFX", transform);
        if (m_Projectile != null)
        {
            // The direction is the last one captured in OnUpdateThrowFire, so a release after two
            // seconds uses aim frozen at that point.
            m_Projectile.Shoot(m_ProjectileDirection, mProjectileSpeed);
            m_Projectile.transform.parent = null;
        }
    }

    protected override void OnEnterIdle()
    {
        // The timer is re-armed only if it has expired. Example: with 1.5 seconds left, a detour
        // through moving brings the clone back to idle still at 1.5.
        if (mShootTimeLeft <= 0f)
        {
            mShootTimeLeft = mShootCooldown;
        }
        base.OnEnterIdle();
    }
    #endregion
    #endregion

    #region Receive attacks

    //If 0 or under -> clone leaves
    public override void ReceiveHit(HitData aHitData)
    {
        // A charged hit costs 5 and a normal hit costs 1, so a counter of 10 vanishes after two
        // charged hits. Hits taken while crowd-controlled still count but cause no reaction.
        mHitToVanish -= aHitData.IsCharged ? 5 : 1;
        if (!IsCrowdControlled())
        {
            if (IsDead())
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Hit_SFX", transform);
                GoKO();
            }
            else if (aHitData.HitStrength > mHitStrenghtResistance)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Hit_SFX", transform);
                GetHurt();
            }
        }
    }
    #endregion

    #region Animator callbacks

    //Projectile life leech shot is complete
    public virtual void OnThrowProjectileDone()
    {
        ChangeState(CHARACTER_STATE.IDLE);
    }
    #endregion

    public override bool IsDead()
    {
        return mHitToVanish <= 0;
    }

    protected override void CancelAttackForCutscene()
    {
        // Unlike OnExitThrowFire, this also removes a projectile that was already shot.
        if (m_Projectile != null)
        {
            m_Projectile.Kill();
            m_Projectile = null;
        }
    }
}
