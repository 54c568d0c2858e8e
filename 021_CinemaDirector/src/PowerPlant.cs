/*
 * Summons a biting plant near the nearest enemy. PowerPlantPower's UnleashPower picks a ground
 * point up to m_CastingRange toward the closest enemy, or under the caster's weapon bone when no
 * enemy is found. It plays ground and spawn effects, waits briefly, then plays the plant effect
 * and hands the shared settings to the PowerPlantPlant inside it. The plant loops: after a first
 * delay, every cooldown it looks for the closest enemy in bite range, faces it and triggers the
 * attack animation. That animation's end event deals area damage around the target. Ending the
 * power stops both the spawn coroutine and the plant's loop.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class PowerPlantData : PowerData
{
    /// <summary>
    /// Filled at runtime by UnleashPower and used as the damage source in Hit.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;

    public RData m_PlantFX;
    public RData m_SpawnFX;
    public RData m_GroundHitFX;
    public RData m_PlantHitFX;
    /// <summary>
    /// Both values go into each bite's HitData; how they combine is left to the damage code.
    /// </summary>
    public int m_FlatBaseDmg = 50;
    public float m_AttackPowerPercent = 2.5f;
    /// <summary>
    /// Radius around the plant within which a bite target is chosen.
    /// </summary>
    public float m_BiteRange = 2f;
    public float m_AttackCooldown = 2f;
    /// <summary>
    /// Radius around the bitten target within which every enemy is hit.
    /// </summary>
    public float m_AttackAoe = 1f;
    public float m_DelayBeforeFirstAttack = .3f;
    /// <summary>
    /// Longest step from the power's position toward the nearest enemy when placing the plant.
    /// </summary>
    public float m_CastingRange = 3f;
    public string m_ActivationSound = "PowerPlant_SFX";
    public string m_HitSound = "PowerPlant_Hit_SFX";
}

public class PowerPlantPlant : MonoBehaviour
{
    #region Constants

    private const string IDLE_ANIM = "Plant_Idle";
    private const string BITE_ANIM = "Plant_Bite";

    #endregion Constants

    #region Variables

    private PowerPlantData m_Data;
    private Animator m_Animatior;
    /// <summary>
    /// Last target found by GetTarget. Update keeps facing it, and Hit uses it as the centre of the
    /// damage area.
    /// </summary>
    private CharacterController m_Target;

    #endregion Variables

    #region Methods

    /// <summary>
    /// Must be called before anything else, because the attack loop and Hit read m_Data.
    /// </summary>
    public void Init(PowerPlantData aData)
    {
        m_Data = aData;
        m_Animatior = GetComponent<Animator>();
        StartCoroutine(AttackEnemyInRange());
    }

    /// <summary>
    /// Stops the attack loop so no further bites start.
    /// </summary>
    public void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        if (m_Target != null)
        {
            transform.LookAt(m_Target.transform);
        }
    }

    private void Attack()
    {
        // The target is refreshed on every attack; if the lookup returns null, no animation is
        // triggered.
        GetTarget();
        if (m_Target != null)
        {
            transform.LookAt(m_Target.transform);
            m_Animatior.SetTrigger("Attack");
        }
    }

    private void GetTarget()
    {
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_BiteRange);
    }

    private Vector3 GetTargetDirection()
    {
        return transform.position - m_Target.transform.position;
    }
    
    private void Hit()
    {
        // The HitData is built on every bite, so each bite carries the current settings.
        HitData hit = new HitData(m_Data.m_FlatBaseDmg, m_Data.m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = m_Data.GenericData.PowerColor
        };

        // Checked again here because a later GetTarget may have cleared the target between the
        // trigger and the animation event.
        if (m_Target != null)
        {          
            // Every enemy that the range query returns around the target is hit with the same
            // HitData.
            var targets = CombatEnemyUtil.GetEnemiesInRange(m_Target.transform.position, m_Data.m_AttackAoe);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_HitSound, m_Target.transform);
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PlantHitFX, m_Target.transform.position, Vector3.zero, 2f, "Power", 1f);

            for (var i = 0; i < targets.Count; i++)
            {
                targets[i].ReceiveHit(hit);
            }
        }
    }

    #endregion Methods

    #region Coroutines

    private IEnumerator AttackEnemyInRange()
    {
        // With the default values, bites start at 0.3 s, 2.3 s, 4.3 s and so on after Init.
        yield return new WaitForSeconds(m_Data.m_DelayBeforeFirstAttack);

        // Runs until StopAllCoroutines is called or the plant's GameObject is deactivated.
        while (true)
        {
            Attack();
            yield return new WaitForSeconds(m_Data.m_AttackCooldown);
        }
    }

    #endregion Coroutines

    #region Animations Events

    /// <summary>
    /// Damage lands here rather than in Attack, so the hit coincides with the bite animation.
    /// </summary>
    private void OnAttackAnimEnd()
    {
        Hit();
    }

    #endregion Animations Events 
}

public class PowerPlantPower : Power
{
    #region Variables

    private PowerPlantData m_TypedPowerData;
    private PlayingFX mPlantFX;
    private PowerPlantPlant mPlant;

    #endregion Variables

    #region Methods

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as PowerPlantData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_TypedPowerData.m_Caster = mCaster;
        // The closest enemy is searched from this component's position, while the fallback uses
        // the caster's weapon bone.
        CharacterController target = CombatEnemyUtil.GetClosestEnemy(transform.position);
        Vector3 spawnPos = new Vector3();
        if (target != null)
            {
                // Example: with the power at the origin and CastingRange 3, an enemy 5 units away
                // gives a point 3 units toward it, and an enemy 2 units away gives the enemy's own
                // position.
                spawnPos = Vector3.MoveTowards(transform.position, target.transform.position, m_TypedPowerData.m_CastingRange);
            }
        else
            {
                spawnPos = mCaster.GetWeaponBone().position;
            }
        
        // Flattened to ground height so the plant sits on the floor.
        spawnPos.y = 0;
        StartCoroutine(SpawnPlant(spawnPos));
    }
    #endregion Methods

    #region Coroutines

    private IEnumerator SpawnPlant(Vector3 aSpawnPos)
    {
        const float WAIT_TIME_FOR_SPAWN = .3f;
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSound, mCaster.transform);
        // The ground-hit and spawn effects last 3 s plus the fade time; the plant appears 0.3 s
        // after they start.
        PlayPowerFX(m_TypedPowerData.m_GroundHitFX, aSpawnPos, Vector3.zero, 3f + m_TypedPowerData.m_WaitingTimeFadeParticules, 3f);
        PlayPowerFX(m_TypedPowerData.m_SpawnFX, aSpawnPos, Vector3.zero, 3f + m_TypedPowerData.m_WaitingTimeFadeParticules, 3f);
        yield return new WaitForSeconds(WAIT_TIME_FOR_SPAWN);

        var realDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        mPlantFX = PlayPowerFX(m_TypedPowerData.m_PlantFX, aSpawnPos, Vector3.zero, realDuration, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
        
        // GetComponentInChildren also checks the effect's root object, not only its children.
        mPlant = mPlantFX.GetComponentInChildren<PowerPlantPlant>();
        mPlant.Init(m_TypedPowerData);
    }
    #endregion Coroutines

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        // Stopping coroutines first keeps a pending SpawnPlant from creating a plant after the
        // power has ended.
        StopAllCoroutines();

        if (mPlant != null)
        {
            mPlant.ManagePowerDone(aIsPowerCanceled);
        }
    }
}
