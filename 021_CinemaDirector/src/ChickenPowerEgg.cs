/*
 * Implements an egg projectile for the chicken power. EggAttackData holds the hit values together
 * with the caster and the generic power data. Init stores that data and the egg data, sets
 * gravity, adds a random spin and turns the trails on after a delay. Without gravity, Update moves
 * the egg down at a fixed speed. Hitting the ground or an enemy returns it to the pool and sets
 * off the explosion, which hits and slows every enemy in the radius. OnEnterPool resets the egg so
 * the pool can reuse it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Data container to pass to the Egg
/// </summary>
[System.Serializable]
public struct EggAttackData
{
    public int ExplosionFlatBaseDamage;
    public float ExplosionAttackPowerPercent;
    public float PoisonDuration;

    /// <summary>
    /// Passed through PowerUtil.GetEffect and negated to give the slow's speed multiplier.
    /// </summary>
    public float SpeedModifierAttackPowerPercent;

    [HideInInspector]
    public GenericPowerData PowerData;
    [HideInInspector]
    public CharacterController Caster;
    /// <summary>
    /// The parameter order differs from the field order: explosion damage, caster, power data,
    /// explosion ratio, poison duration, speed ratio.
    /// </summary>
    public EggAttackData(int aExplosionDamage, CharacterController aCaster, GenericPowerData aPowerData, float aExplosionAPRatio, float aPosionDuration, float aSpeedAPRatio)
    {
        this.ExplosionFlatBaseDamage = aExplosionDamage;
        this.Caster = aCaster;
        this.PowerData = aPowerData;
        this.ExplosionAttackPowerPercent = aExplosionAPRatio;
        this.PoisonDuration = aPosionDuration;
        this.SpeedModifierAttackPowerPercent = aSpeedAPRatio;
    }
}

public class ChickenPowerEgg : Projectile
{
    public Rigidbody m_RigidBody;
    /// <summary>
    /// The trails are switched off in OnEnterPool and switched back on by WaitAndActivateTrail.
    /// </summary>
    public GameObject[] m_Trails;

    private bool m_IsMerlokPower;
    private ChickenPowerEggData m_EggData;
    private EggAttackData _mPowerAttackData;
    /// <summary>
    /// Passed to each hit as MerlokPowerWeakness. It defaults to EPower.NONE.
    /// </summary>
    private EPower m_MerlokPowerUsed;

    private const float TRAIL_HACK_TIMER = 0.4f;

    /// <summary>
    /// Maps the power data's fields onto a new EggAttackData with no Merlok power, then calls the
    /// other Init.
    /// </summary>
    public void Init(ChickenPowerEggData aEggData, ChickenPowerData aPowerData)
    {
        EggAttackData pEggAttackData = new EggAttackData(
            aPowerData.m_ExplosionFlatBaseDamage,
            aPowerData.m_Caster,
            aPowerData.GenericData,
            aPowerData.m_ExplosionAttackPowerPercent,
            aPowerData.m_PoisonDuration,
            aPowerData.m_SpeedModifierAttackPowerPercent);

        this.Init(aEggData, pEggAttackData);
    }

    public void Init(ChickenPowerEggData aEggData, EggAttackData aEggAttackData, EPower aMerlokPowerUsed = EPower.NONE)
    {
        m_MerlokPowerUsed = aMerlokPowerUsed;
        /*
        Somehow the particles of the trail start playing before we can turn off the GameObject,
        so we have to start a timer, turn off the gameobject and then turn it back on. Work around UNITY BS
         */
        StartCoroutine(WaitAndActivateTrail());
        m_EggData = aEggData;
        this._mPowerAttackData = aEggAttackData;

        // When gravity is off, Update moves the egg down instead.
        m_RigidBody.useGravity = m_EggData.m_UseGravity;
        // Spins the egg around Y with a random torque between 0 and 100.
        m_RigidBody.AddTorque(new Vector3(0.0f, Random.Range(0.0f, 100.0f), 0.0f));

    }

    private IEnumerator WaitAndActivateTrail()
    {
        // The trails come on only after TRAIL_HACK_TIMER, that is 0.4 s after Init.
        yield return new WaitForSeconds(TRAIL_HACK_TIMER);
        for (int i = 0; i < m_Trails.Length; i++)
        {
            m_Trails[i].SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // we simulate the gravity fall
        if(m_EggData != null &&  !m_EggData.m_UseGravity)
        {

            // The egg falls at a fixed speed that does not depend on the frame rate. For example,
            // a speed of 5 and a deltaTime of 0.02 move it 0.1 units down in that frame.
            transform.position += Vector3.down * m_EggData.m_EggSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// here we get area hit on collision enter
    /// </summary>
    /// <param name="aOther"></param>
    protected override void OnHit(Collider aOther)
    {
        // Only ground and enemy layers set the egg off. Other colliders are ignored and the egg
        // keeps falling.
        if (aOther.gameObject.layer == LayerConstants.GROUND || aOther.gameObject.layer == LayerConstants.ENEMY)
        {
            Kill();
            EggExplode(aOther);
        }
    }

    #region Egg Explosion

    /// <summary>
    /// Get enemy on Egg Explosion
    /// </summary>
    /// <param name="aOther"></param>
    private void EggExplode(Collider aOther)
    {
        // The explosion uses the closest point on the hit collider's bounds, with its height
        // forced to 0.1 so it sits near the ground.
        Vector3 pExplosionPos = aOther.ClosestPointOnBounds(transform.position);
        pExplosionPos.y = 0.1f;
        MonoSingleton<FXManager>.Instance.PlayFX(m_EggData.m_Explosion, pExplosionPos, Quaternion.identity.eulerAngles, m_EggData.m_ExplosionDuration, "Power", -1.0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("EggExplode", pExplosionPos, 0f, 500f);
        // we have to check enemies around explosion place
        List<CharacterController> pEnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(pExplosionPos, this.m_EggData.m_ExplosionRadius);
        // One HitData is built and shared by every enemy in range.
        HitData pHitData = new HitData(this._mPowerAttackData.ExplosionFlatBaseDamage, this._mPowerAttackData.Caster, this._mPowerAttackData.PowerData.m_PowerElement)
        {
            AttackPowerPercent = this._mPowerAttackData.ExplosionAttackPowerPercent,
            PowerColor = this._mPowerAttackData.PowerData.PowerColor,
            HitStrength = EHitStrength.MEDIUM,
            MerlokPowerWeakness = m_MerlokPowerUsed
        };

        
        for (int i = 0; i < pEnemiesInRange.Count; i++)
        {
            //Apply damage on hit
            pEnemiesInRange[i].ReceiveHit(pHitData);

            // The slow's duration is PoisonDuration passed through PowerUtil.GetEffect with the
            // power colour.
            float pEffectDuration = PowerUtil.GetEffect(this._mPowerAttackData.PoisonDuration, this._mPowerAttackData.PowerData.PowerColor);
            ChangeGlobalSpeedEffect pChangeSpeedEffect = pEnemiesInRange[i].AddStatusEffect<ChangeGlobalSpeedEffect>(this._mPowerAttackData.PowerData.PowerColor, false);
            // AddStatusEffect can return null. Then the enemy takes the hit but gets no slow.
            if (pChangeSpeedEffect != null)
            {
                ChangeGlobalSpeedEffectData pChangeSpeedEffectData = new ChangeGlobalSpeedEffectData()
                {
                    m_SpeedMultiplier = -PowerUtil.GetEffect(
                    this._mPowerAttackData.SpeedModifierAttackPowerPercent,
                    this._mPowerAttackData.PowerData.PowerColor),
                    m_Duration = pEffectDuration,
                    m_StatusClass = typeof(ChangeMoveSpeedEffect),
                    m_PowerColor = _mPowerAttackData.PowerData.PowerColor,
                    m_PowerElement = this._mPowerAttackData.PowerData.m_PowerElement
                };

                pChangeSpeedEffect.Init(pChangeSpeedEffectData);
            }
        }
    }
    #endregion

    #region Kill & Destroy

    public override void Kill()
    {
        // Kill only returns the egg to the pool through its PlayingFX. An egg without a PlayingFX
        // is left as it is.
        PlayingFX pPlayingFX = this.GetComponent<PlayingFX>();

        if (pPlayingFX != null)
        {
            pPlayingFX.AddToPool();
            pPlayingFX = null;
        }

    }

    /// <summary>
    /// This override is empty, so an egg never bounces.
    /// </summary>
    public override void Bounce(Vector3 aDirection)
    {
    }
    #endregion


    /// <summary>
    /// Called when added back into the pool
    /// </summary>
    public override void OnEnterPool()
    {
        StopAllCoroutines();
        // Velocity and rotation are cleared so that a reused egg starts still and upright.
        m_RigidBody.velocity = Vector3.zero;
        m_RigidBody.rotation = Quaternion.identity;

        for (int i = 0; i < m_Trails.Length; i++)
        {
            m_Trails[i].SetActive(false);
        }
        base.OnEnterPool();
    }
}
