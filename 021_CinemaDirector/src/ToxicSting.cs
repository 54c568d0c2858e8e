/*
 * Drives the summoned scorpion through a timed state machine in Update. It waits, plays a spawn
 * effect at the caster, unburrows, then walks to the closest living enemy and attacks it until its
 * lifetime runs out. mTimer counts down, and a state's step runs only once it reaches zero; each
 * step sets the next wait and state. In the walk state the timer is not reset, so that step runs
 * every frame. Hits deal direct damage, apply or refresh poison, and apply a slow. ToxicStingPower
 * calls Init when it spawns the effect and OnPowerDeactivated when it ends.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class ToxicSting : MonoBehaviour
{
    /// <summary>
    /// The scorpion child object that appears, moves and attacks; it stays hidden until unburrow.
    /// </summary>
    public GameObject m_FireScorpion;
    public SkinnedMeshRenderer m_ScorpionRenderer;

    private ToxicStingData mData;
    private CharacterController mCaster;
    private PlayingFX mSpawnFX;
    private float mTimer;
    /// <summary>
    /// Scorpion lifetime, set in Init to the power duration minus 2 s and counted down only during
    /// the walk state.
    /// </summary>
    private float mDisappearTimer;
    private ToxicStingPowerState mState;

    private Vector3 mSpawnPosition;

    private bool mIsInitialized;
    private Animator m_Animator;
    private PlayingFX m_GlowFX;
    private CharacterController mEnemyToAttack;

    /// <summary>
    /// Blocks repeat attack triggers until OnEndOfAttack clears it.
    /// </summary>
    private bool mIsAttacking;

    private enum ToxicStingPowerState
    {
        NONE,
        INIT,
        ACTIVATE,
        SPAWN,
        SCORPION_APPEAR,
        SCORPION_WALK,
        SCORPION_ATTACK,
        SCORPION_DISAPPEAR,
        END
    }

    public void Init(ToxicStingPower aPower)
    {
        mData = aPower.TypedPowerData;
        mCaster = aPower.Caster;
        mTimer = aPower.TypedPowerData.ActivateTimer;
        // SpawnLocalPos is added in world space, so it is not rotated by the caster's facing.
        mSpawnPosition = (mCaster.VisualTransform).transform.position + mData.SpawnLocalPos;
        mState = ToxicStingPowerState.INIT;
        // With mTimer at zero, the first Update frame passes straight from INIT to ACTIVATE.
        mTimer = 0.0f;
        // For a 10 s power this gives 8 s of walking once the scorpion reaches the walk state, not
        // 8 s from cast.
        mDisappearTimer = aPower.GetDuration() - 2.0f;
        // Update does nothing until this flag is set.
        mIsInitialized = true;
        mIsAttacking = false;
        m_FireScorpion.SetActive(false);
        m_Animator = gameObject.GetComponent<Animator>();
        m_ScorpionRenderer.material.SetFloat("_Dissolve", 1);
    }

    private void Update()
    {
        if (mIsInitialized)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0f)
            {
                switch (mState)
                {
                    case ToxicStingPowerState.INIT:
                        mState = ToxicStingPowerState.ACTIVATE;
                        break;
                    case ToxicStingPowerState.ACTIVATE:
                        mTimer = mData.ActivateTimer;
                        mState = ToxicStingPowerState.SPAWN;
                        break;
                    case ToxicStingPowerState.SPAWN:
                        // Recomputed here so the spawn follows the caster's position at spawn
                        // time.
                        mSpawnPosition = mCaster.VisualTransform.transform.position + mData.SpawnLocalPos;
                        mSpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.SpawnFX, mSpawnPosition, Vector3.forward, 0f, "Power");
                        mTimer = mData.ScorpionAppearTimer;
                        mState = ToxicStingPowerState.SCORPION_APPEAR;
                        break;
                    case ToxicStingPowerState.SCORPION_APPEAR:
                        MonoSingleton<AudioManager>.Instance.PlaySound("ToxicSting_Unburrow");
                        m_Animator.SetTrigger("Unburrow");
                        mTimer = mData.WaitGoAttackTimer;
                        m_FireScorpion.SetActive(true);
                        m_FireScorpion.transform.position = mSpawnPosition;

                        // The glow lifetime matches the scorpion's remaining life, and it is
                        // parented to the scorpion so it follows its movement.
                        m_GlowFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.GlowFX, m_FireScorpion.transform.position, Vector3.zero, mDisappearTimer, "Power", mDisappearTimer - 2f);
                        m_GlowFX.gameObject.transform.parent = m_FireScorpion.transform;

                        mState = ToxicStingPowerState.SCORPION_WALK;
                        break;
                    case ToxicStingPowerState.SCORPION_WALK:
                        // mTimer is left negative here, so this branch runs every frame until
                        // GoToAttack changes the state.
                        GoToAttack();
                        mDisappearTimer -= Time.deltaTime;
                        break;
                    case ToxicStingPowerState.SCORPION_DISAPPEAR:
                        MonoSingleton<AudioManager>.Instance.PlaySound("ToxicSting_Disappear");
                        mState = ToxicStingPowerState.END;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void LookForEnemy()
    {
        mEnemyToAttack = CombatEnemyUtil.GetClosestEnemy(this.transform.position);
    }

    private IEnumerator ActivateScorpionAfter(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        m_FireScorpion.SetActive(true);
    }

    private void GoToAttack()
    {
        if (mDisappearTimer > 0f)
        {
            // A null or dead target makes the scorpion idle and search again on the next frame.
            if (mEnemyToAttack != null && !mEnemyToAttack.IsDead())
            {
                m_Animator.SetBool("OnFindEnemy", true);
                MoveToEnemy();

            }
            else
            {
                m_Animator.SetBool("OnFindEnemy", false);
                // The closest-enemy search is centered on this object's transform, not on the
                // scorpion child.
                LookForEnemy();
            }
        }
        else
        {
            mState = ToxicStingPowerState.SCORPION_DISAPPEAR;
        }
    }

    private void MoveToEnemy()
    {
        // For example, with AttackDistance 3 and MoveSpeed 5, the scorpion closes in at 5 units
        // per second until it is within 3 units.
        if (Vector3.Distance(m_FireScorpion.transform.position, mEnemyToAttack.transform.position) > mData.AttackDistance)
        {
            // Faces the enemy before stepping, so the model points along its path.
            m_FireScorpion.transform.forward = mEnemyToAttack.transform.position - m_FireScorpion.transform.position;
            m_FireScorpion.transform.position = Vector3.MoveTowards(m_FireScorpion.transform.position, mEnemyToAttack.transform.position, mData.MoveSpeed * Time.deltaTime);
        }
        else if (!mIsAttacking)
        {
            // The attack trigger fires once per attack; OnEndOfAttack allows the next one.
            m_Animator.SetTrigger("OnAttack");
            mIsAttacking = true;
        }
    }

    public void PlayAttackSFX()
    {     
        MonoSingleton<AudioManager>.Instance.PlaySound("ToxicSting_Strike");    
    }

    public void OnEndOfAttack()
    {
        mIsAttacking = false;
    }

    private void OnDamage()
    {
        // Damage applies only while the current target is alive.
        if (mEnemyToAttack != null && !mEnemyToAttack.IsDead())
        {
            HitData hitData = new HitData(mData.HitFlatDamage, mCaster, mData.GenericData.m_PowerElement)
            {
                AttackPowerPercent = mData.HitPercentDamage,
                PowerColor = mData.GenericData.PowerColor,
                FxPoolName = "Power"
            };
            mEnemyToAttack.ReceiveHit(hitData);

            PoisonEffect poisonEffect = mEnemyToAttack.GetComponent<PoisonEffect>();
            // An enemy that is already poisoned has its poison reset and returns early, so it gets
            // no new slow.
            if (poisonEffect != null)
            {
                poisonEffect.Reset();
                return;
            }
            else
            {
                poisonEffect = mEnemyToAttack.AddStatusEffect<PoisonEffect>(mData.GenericData.PowerColor);

                if (poisonEffect != null)
                {
                    PoisonStatusData poisonStatusData = new PoisonStatusData
                    {
                        m_PowerColor = mData.GenericData.PowerColor,
                        HitFrequency = mData.PoisonFrequency,
                        m_Duration = PowerUtil.GetDuration(mData.PoisonDuration, mData.GenericData.PowerColor),
                        m_PowerElement = mData.GenericData.m_PowerElement,
                        m_HitData = new HitData(mData.PoisonFlatDamage, mCaster, mData.GenericData.m_PowerElement)
                        {
                            AttackPowerPercent = mData.PoisonRatioDamage,
                            PowerColor = mData.GenericData.PowerColor
                        }
                    };
                    poisonEffect.Init(poisonStatusData);
                }
            }

            ChangeMoveSpeedEffect changeMoveSpeedEffect = mEnemyToAttack.AddStatusEffect<ChangeMoveSpeedEffect>(mData.GenericData.PowerColor);

            if (changeMoveSpeedEffect != null)
            {
                ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData()
                {
                    SpeedMultiplier = mData.SpeedModifierAttackPowerPercent,
                    m_Duration = mData.PoisonDuration,
                    m_StatusClass = typeof(ChangeMoveSpeedEffect),
                    m_PowerColor = mData.GenericData.PowerColor,
                    m_PowerElement = mData.GenericData.m_PowerElement
                };
                changeMoveSpeedEffect.Init(data);
            }
        }
    }

    public void OnPowerDeactivated()
    {
        if (mSpawnFX != null)
        {
            mSpawnFX.AddToPool();
            // Nulling prevents a second call from pooling the same effect again.
            mSpawnFX = null;
        }
    }
}
