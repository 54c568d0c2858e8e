/*
 * A boulder that is thrown when broken and rolled when pushed, crushing or knocking back
 * characters on layer 16. BreakGPI first counts a miss and may explode the boulder. Otherwise it
 * aims at the farthest enemy in a cone and launches on a ballistic arc. WaitUntilGroundedThenHit
 * then arms crush damage while the boulder is in the air and squishes characters on landing, which
 * raises the hit count. PushGPI, also triggered by a dashing mech in OnCollisionStart, rolls the
 * boulder along the ground while WaitUntilVelocityNull arms push damage. The two
 * m_IsColliderActive flags are the state these coroutines share with OnTriggerEnter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class Boulder : DestructableGPI
{
    public Animator m_Animator;

    public GameObject m_ActivateFX;
    public GameObject m_RayTexture;

    /// <summary>
    /// Uniform scale multiplier applied once in Awake; a value of 2 makes the boulder twice as big,
    /// and changing it later has no effect.
    /// </summary>
    public float m_Size = 1.0f;
    public int m_CrushDamage = 1000;
    public int m_PushDamage = 100;
    /// <summary>
    /// Search range for GetFarthestEnemyInCone, which only considers enemies within this distance
    /// and within m_FieldOfView.
    /// </summary>
    public float m_MaxLaunchRadius = 20.0f;
    /// <summary>
    /// BreakGPI pushes the aim point farther out for targets closer than this distance.
    /// </summary>
    public float m_MinLaunchRadius = 8.0f;
    public float m_SquishDuration = 1.5f;

    /// <summary>
    /// Explosion thresholds that TakeTamageIsFatal compares against m_NumberOfHit and
    /// m_NumberOfMiss.
    /// </summary>
    public int m_MaxNumberOfHit = 1;
    public int m_MaxNumberOfMiss = 3;
    /// <summary>
    /// Elevation in degrees used by every ballistic launch and bounce; 65 gives a high, lobbed arc.
    /// </summary>
    public float m_LaunchAngle = 65.0f;
    public float m_PushForce = 30.0f;
    public float m_FieldOfView = 70.0f;

    /// <summary>
    /// Upward speed used when the launch target equals the boulder's position, so the boulder goes
    /// straight up and drops back.
    /// </summary>
    const float MAX_AIR_DISTANCE = 15.0f;

    /// <summary>
    /// Single-layer bit masks, tested as (1 &lt;&lt; layer &amp; mask) != 0: layer 16 is
    /// characters, 15 is the dashing mech and 20 is ground.
    /// </summary>
    const int PLAYER_ENEMY_LAYER_MASK = 1 << 16;
    const int KNIGHT_DASH_LAYER_MASK = 1 << 15;
    const int GROUNDS_LAYER_MASK = 1 << 20;

    /// <summary>
    /// m_NumberOfHit counts characters squished on landing; m_NumberOfMiss counts every BreakGPI
    /// call, whether or not it hits.
    /// </summary>
    int m_NumberOfHit;
    int m_NumberOfMiss;
    /// <summary>
    /// Each flag is set only while its coroutine runs, so OnTriggerEnter deals crush damage during
    /// flight and push damage while rolling.
    /// </summary>
    bool m_IsColliderActiveCrush;
    bool m_IsColliderActivePush;
    /// <summary>
    /// Stops a single mech dash from pushing the boulder again before the current roll ends.
    /// </summary>
    bool m_PushOnceDone;

    Rigidbody m_Body;
    CollisionSampler m_CollisionSampler;

    void Awake()
    {
        m_CollisionSampler = GetComponent<CollisionSampler>();
        // Collisions reported by the sampler are routed into dash pushes and ground bounces.
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        transform.localScale *= m_Size;

        m_Body = GetComponent<Rigidbody>();
    }

    public override void BreakGPI(Vector3 aOrigin)
    {
        // Every break counts as a miss, and once a threshold is reached the boulder explodes
        // instead of being thrown.
        bool tTakeDamage = TakeTamageIsFatal();
        if (!tTakeDamage)
        {
            Vector3 tTarget = transform.position;
            // Turning away from the breaker makes the cone search look forward, away from the hit.
            LookOposite(aOrigin);
            CharacterController tFarthestChar = GetFarthestEnemyInCone();
            if (tFarthestChar)
            {
                tTarget = tFarthestChar.transform.position;
                float sqrDistance = (transform.position - tTarget).sqrMagnitude;
                // Moves a close target outward along the horizontal direction. With a minimum
                // radius of 8 and an enemy 6 away (squared distance 36), jump is sqrt(64 - 36) ≈
                // 5.29, so on level ground the aim point ends up about 11.3 units away.
                if (sqrDistance < m_MinLaunchRadius * m_MinLaunchRadius)
                {
                    Vector3 dir = tTarget - transform.position;
                    dir.y = 0;
                    float jump = Mathf.Sqrt(m_MinLaunchRadius * m_MinLaunchRadius - sqrDistance);
                    tTarget += dir.normalized * jump;
                }

            }
            else
                tTarget += transform.forward * 5f;

            AudioManager.Instance.PlaySound("ThrowBoulder_SFX", transform);
            // Only an aim point equal to the current position uses the straight-up launch, which
            // avoids a zero horizontal distance in BallisticVelocity.
            bool aMayFallImmediatlyLock = tTarget == transform.position;
            m_Body.velocity = aMayFallImmediatlyLock ? Vector3.up * MAX_AIR_DISTANCE : BallisticVelocity(tTarget, transform.position);
            // The coroutine arms crush damage once the boulder is airborne and calls Hit when it
            // lands.
            StartCoroutine(WaitUntilGroundedThenHit());
        }
    }

    public override void PushGPI(Vector3 aPushOrigin)
    {
        // By default the boulder rolls straight away from the push origin.
        Vector3 dir = transform.position - aPushOrigin;

        LookOposite(aPushOrigin);

        CharacterController tFarthestChar = GetFarthestEnemyInCone();
        if (tFarthestChar)
        {
            // When an enemy is in the cone, the roll heads toward that enemy instead.
            dir = -(transform.position - tFarthestChar.transform.position);
        }
        AudioManager.Instance.PlaySound("ThrowBoulder_SFX", transform);
        KnockBack(m_Body, dir, m_PushForce);
        // Arms push damage while the boulder rolls and clears m_PushOnceDone when it stops.
        StartCoroutine(WaitUntilVelocityNull());
    }

    /// <summary>
    /// Returns the launch velocity for a projectile fired at m_LaunchAngle that lands on aTarget,
    /// using the range formula R = v² sin(2a) / g.
    /// </summary>
    Vector3 BallisticVelocity(Vector3 aTarget, Vector3 aFrom)
    {
        Vector3 direction = aTarget - aFrom;
        float h = direction.y;
        direction.y = 0;
        float distance = direction.magnitude;
        float a = m_LaunchAngle * Mathf.Deg2Rad;
        // Rebuilds the direction with a rise of distance * tan(a), so it points upward at the
        // launch angle.
        direction.y = distance * Mathf.Tan(a);
        // Corrects the range for the height difference h; a lower target (negative h) shortens it.
        distance += h / Mathf.Tan(a);

        Vector3 gravity = Physics.gravity;
        FakeGravity tFakeGravity = GetComponent<FakeGravity>();
        if (tFakeGravity != null)
        {
            // Adds the FakeGravity strength to the vertical gravity so the arc matches what that
            // component applies.
            gravity.y += tFakeGravity.Strength;
        }
        // calculate velocity
        float velocity = Mathf.Sqrt(distance * gravity.magnitude / Mathf.Sin(2 * a));
        // Example: a distance of 10, h of 0, an angle of 65° and g of 9.81 give sqrt(10 * 9.81 /
        // sin 130°) ≈ 11.3 along the direction. A negative value under the root produces NaN
        // components, which Bounce checks for.
        return velocity * direction.normalized;
    }

    IEnumerator WaitUntilGroundedThenHit()
    {
        // wait until it exits the ground
        while (IsGrounded())
            yield return new WaitForFixedUpdate();


        // Crush damage is armed only after the boulder leaves the ground, so characters next to it
        // at launch are not crushed.
        m_IsColliderActiveCrush = true;
        // wait until it touch the ground
        while (!IsGrounded())
            yield return new WaitForFixedUpdate();

        // Disarmed on touchdown; Hit then squishes characters within 1.5 units.
        m_IsColliderActiveCrush = false;

        Hit();
    }

    IEnumerator WaitUntilVelocityNull()
    {
        // wait until it get a speed != 0
        while (m_Body.velocity.sqrMagnitude < 0.1f)
            yield return new WaitForFixedUpdate();

        // A squared speed of 0.1 is about 0.32 units per second, so push damage is armed only once
        // the boulder actually moves.
        m_IsColliderActivePush = true;
        // wait until it stops
        while (m_Body.velocity.sqrMagnitude > 0.1f)
            yield return new WaitForFixedUpdate();

        m_IsColliderActivePush = false;
        // Resetting this flag lets the next mech dash push the boulder again.
        m_PushOnceDone = false;
    }

    void Hit()
    {
        // Crush all enemies in impact
        Collider[] tHits = Physics.OverlapSphere(transform.position, 1.5f, PLAYER_ENEMY_LAYER_MASK);

        // Each character that receives the squish effect adds one to m_NumberOfHit, which can make
        // the next break fatal.
        for (int i = 0; i < tHits.Length; ++i)
        {
            CharacterController tChar = tHits[i].GetComponent<CharacterController>();

            if (tChar != null)
            {
                // Characters for which AddStatusEffect returns null are neither initialised here
                // nor counted.
                SquishedEffect tSquishEffect = tChar.AddStatusEffect<SquishedEffect>(EPowerColor.NONE, false);
                if (tSquishEffect != null)
                {
                    StatusEffectData tData = new StatusEffectData();
                    tData.m_StatusClass = typeof(SquishedEffect);
                    tData.m_Duration = m_SquishDuration;

                    tSquishEffect.Init(tData);
                    m_NumberOfHit++;
                }
            }
        }

        CombatManager.Instance.MediumCameraShake();

    }

    void OnTriggerEnter(Collider aGameObject)
    {
        int tLayer = aGameObject.gameObject.layer;
        // The crush and push checks are independent, so a character entering while both flags are
        // set takes both damages.
        if (m_IsColliderActiveCrush && (1 << tLayer & PLAYER_ENEMY_LAYER_MASK) != 0)
        {
            DealDamage(aGameObject.gameObject, m_CrushDamage);
        }
        if (m_IsColliderActivePush && (1 << tLayer & PLAYER_ENEMY_LAYER_MASK) != 0)
        {
            DealDamage(aGameObject.gameObject, m_PushDamage);
            // Push hits also shove the character horizontally away from the boulder.
            KnockBackEnemy(aGameObject.gameObject);
        }
    }

    void OnCollisionStart(GameObject aGameObject)
    {
        if ((1 << aGameObject.layer & KNIGHT_DASH_LAYER_MASK) != 0)
        {
            MechController tMechController = aGameObject.GetComponent<MechController>();
            // Only a mech that is dashing can push the boulder, once per roll, and its dash is
            // ended with GoIdle.
            if (tMechController && tMechController.IsDashing() && !m_PushOnceDone)
            {
                m_PushOnceDone = true;
                tMechController.GoIdle();
                PushGPI(tMechController.transform.position);
            }
        }
        // Ground contact relaunches the boulder toward the centre of the combat zone.
        if ((1 << aGameObject.layer & GROUNDS_LAYER_MASK) != 0)
        {
            Bounce();
        }
    }

    public override bool IsTargetable()
    {
        return false;
    }

    void DealDamage(GameObject aGameObject, int aDamage)
    {
        HitableObject tHitableObject = aGameObject.GetComponent<HitableObject>();
        // Skips the boulder's own HitableObject so it never damages itself.
        if (tHitableObject != null && tHitableObject != GetComponent<HitableObject>())
        {
            HitData tHitData = new HitData(aDamage, null);
            tHitData.HitStrength = EHitStrength.STRONG;
            tHitableObject.ReceiveHit(tHitData);
        }
    }

    void KnockBack(Rigidbody aBody, Vector3 aDirection, float aForce)
    {
        // Setting y to 3 before normalizing gives an upward kick whose steepness depends on the
        // horizontal length: (1,0,0) becomes about (0.32, 0.95, 0), while (10,0,0) becomes about
        // (0.96, 0.29, 0).
        aDirection.y = 3.0f;
        aDirection.Normalize();
        // VelocityChange adds aForce units of speed regardless of the body's mass.
        aBody.AddForce(aDirection * aForce, ForceMode.VelocityChange);
    }

    void KnockBackEnemy(GameObject aGameObject)
    {
        Rigidbody tBody = aGameObject.GetComponent<Rigidbody>();
        if (tBody)
        {
            // The direction is flattened so that only KnockBack sets the upward part.
            Vector3 v = FunctionUtil.uSetY(tBody.position - transform.position, 0f);
            KnockBack(tBody, v, m_PushForce);
        }
    }

    CharacterController GetFarthestEnemyInCone()
    {
        List<CharacterController> tEnemies = CombatEnemyUtil.GetEnemiesInCone(transform, m_FieldOfView, m_MaxLaunchRadius);
        CharacterController aFarthestCharCtrl = null;
        // Starting at 0 means an empty list returns null, and on ties the first enemy found is
        // kept.
        float maxSqrDist = 0;
        for (int i = 0; i < tEnemies.Count; i++)
        {
            float sqrDist = (transform.position - tEnemies[i].transform.position).sqrMagnitude;
            if (sqrDist > maxSqrDist)
            {
                maxSqrDist = sqrDist;
                aFarthestCharCtrl = tEnemies[i];
            }
        }

        return aFarthestCharCtrl;
    }

    void LookOposite(Vector3 aOrigin)
    {
        // 2p - o is the origin mirrored through the boulder, so the boulder's forward points away
        // from aOrigin.
        transform.LookAt(2 * transform.position - aOrigin);
    }

    void ChangeColor()
    {
        m_Animator.SetTrigger("Phase1");
    }

    void Destroy()
    {
        // Leaves 3 seconds for the explode animation and effects to play before the object is
        // removed.
        Destroy(gameObject, 3f);
    }

    bool TakeTamageIsFatal()
    {
        // Incremented on every call. With the defaults, the third break explodes the boulder, or
        // the break after a landing that squished someone.
        ++m_NumberOfMiss;
        ChangeColor();
        // Explodes once hits reach m_MaxNumberOfHit or misses reach m_MaxNumberOfMiss.
        if (m_NumberOfHit >= m_MaxNumberOfHit || m_NumberOfMiss >= m_MaxNumberOfMiss)
        {
            if (m_NumberOfHit >= m_MaxNumberOfHit || m_NumberOfMiss >= m_MaxNumberOfMiss)
            {
                Explode();
                Destroy();
                return true;
            }
        }

        return false;
    }

    private void Explode()
    {
        m_ActivateFX.SetActive(true);
        m_RayTexture.SetActive(false);
        // Resets the rotation so the explosion plays upright regardless of the turn made by
        // LookOposite.
        transform.localRotation = Quaternion.identity;
        m_Animator.SetTrigger("Explode");

        AudioManager.Instance.PlaySound("BoulderDestroyed_SFX", transform);

        CombatManager.Instance.MediumCameraShake();
    }

    void Bounce()
    {
        if (CombatManager.Instance)
        {
            // A bounce needs an active combat zone; without one, ground contact leaves the
            // velocity unchanged.
            var zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
            if (zone)
            {
                // Aims halfway between the zone centre and the boulder, pulling it back inward.
                Vector3 target = (zone.m_Center.position + transform.position) * 0.5f;
                Vector3 v = BallisticVelocity(target, transform.position);
                // A NaN component comes from a negative value under the square root in
                // BallisticVelocity; in that case the current velocity is kept.
                if (!float.IsNaN(v.x) && !float.IsNaN(v.y) && !float.IsNaN(v.z))
                {
                    m_Body.velocity = v;
                }
            }
        }
    }
}
