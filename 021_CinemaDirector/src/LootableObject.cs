/*
 * Pooled pickup that is thrown upward on spawn, then, after touching the ground layer or after a
 * timeout, floats, waits for the controlled knight to come within loot range, flies to it and is
 * collected. SpawnAt applies a random ballistic impulse; OnCollisionEnter or Update sets
 * m_HitGround and starts the Float, TrackPlayerAndMagnet and SpendLife coroutines. Collection,
 * lifetime expiry or the ON_COMBAT_END message release the object through a PlayingFX on it. The
 * combat-end listener is added on leaving the pool and removed on entering it or on destroy, so
 * overrides of the pool hooks need to call the base versions.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class LootableObject : MonoBehaviour, IPoolableObject
{
    protected bool m_HitGround;
    protected float m_ActivationTimer;
    /// <summary>
    /// Square of m_LootDistance, set by SetDistanceToLoot before tracking, so the per-frame range
    /// test compares against sqrMagnitude with no square root.
    /// </summary>
    private float m_SqrLootDistance;

    public Transform m_FloatingTransform;
    public float m_LootDistance = 8.0f;

    protected string mPoolGroupName = "CombatGeneric";

    public float m_LifeTime = 5.0f;
    public bool m_WantFloating = true;
    protected float m_BlinkTime = 2.0f;
    /// <summary>
    /// -1 means no wait before the range check; any other value is a delay in seconds applied by
    /// DelayMagnet.
    /// </summary>
    protected float m_TimeBeforeLootable = -1.0f;
    /// <summary>
    /// Seconds after which Update starts the landed behaviour even without ground contact; OnEnable
    /// puts it back to 7.
    /// </summary>
    protected float m_ActivationTime = 7.0f;

    private Vector3 m_HelperVectorAB = new Vector3();

    private ESFX m_LootSound = ESFX.Loot;

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        // Reset on every enable because pooled objects are reused, not recreated.
        m_HitGround = false;
        m_ActivationTimer = 0;
        m_ActivationTime = 7f;
    }

    public virtual void SpawnAt(Vector3 aStartPos, bool aExplode = false, float aExplosionForce = 0.0f)
    {
        Vector3 pos = aStartPos;
        // The loot starts 1.8 units above the given point.
        pos.y += 1.8f;
        transform.position = pos;

        gameObject.SetActive(true);

        m_HitGround = false;

        Vector3 jumpVector = new Vector3();

        if (aExplode)
        {
            jumpVector = Random.insideUnitSphere;
            jumpVector *= aExplosionForce;

            // Exploding loot uses integer angles 35 to 86 (the integer Range leaves out 87) and
            // lands 2 to 7 units away; the plain case below is steeper and closer, 75 to 86
            // degrees and 2 to 4 units.
            float lJumpAngle = Random.Range( 35, 87 );//degre

            //Move toward the point a little at the same time
            Vector3 lRandomTrajectory = new Vector3( Random.Range( -100, 100 ), 0f, Random.Range( -100, 100 ) );
            // Normalising a random XZ vector gives a random horizontal direction, then it is
            // scaled to the landing distance and made absolute.
            lRandomTrajectory.Normalize();

            lRandomTrajectory *= Random.Range( 2f, 7f );
            lRandomTrajectory += transform.position;
            jumpVector = BalisticTrajectory( lJumpAngle, lRandomTrajectory );
        }
        else
        {
            float lJumpAngle = Random.Range( 75, 87 );//degre

            //Move toward the point a little at the same time
            Vector3 lRandomTrajectory = new Vector3( Random.Range( -100, 100 ), 0f, Random.Range( -100, 100 ) );
            lRandomTrajectory.Normalize();
            lRandomTrajectory *= Random.Range( 2f, 4f );
            lRandomTrajectory += transform.position;
            jumpVector = BalisticTrajectory( lJumpAngle, lRandomTrajectory );
        }

        // Keeps the impulse from ever pushing the loot downward.
        if (jumpVector.y < 0)
        {
            jumpVector.y *= -1;
        }

        // Impulse mode changes velocity by force divided by mass, so the computed speed is reached
        // as is only with a unit-mass Rigidbody.
        GetComponent<Rigidbody>().AddForce(jumpVector, ForceMode.Impulse);
    }

    protected virtual void OnCollisionEnter(Collision aOther)
    {
        // Only the first ground-layer contact starts the landed coroutines; later bounces do
        // nothing.
        if (aOther.gameObject.layer == LayerConstants.GROUND && m_HitGround == false && !m_HitGround)
        {
            m_HitGround = true;
            StartCoroutine(Float());
            StartCoroutine(TrackPlayerAndMagnet());
            StartCoroutine(SpendLife());
        }
    }

    private void Update()
    {
        // Fallback for loot that never touches the ground layer: once the timer passes
        // m_ActivationTime it starts the same three coroutines as a ground hit.
        if (m_HitGround == false && m_ActivationTimer > m_ActivationTime)
        {
            m_HitGround = true;
            StartCoroutine(Float());
            StartCoroutine(TrackPlayerAndMagnet());
            StartCoroutine(SpendLife());
        }
        else
        {
            m_ActivationTimer += Time.deltaTime;
        }
    }

    IEnumerator Float()
    {
        // Height is taken once, so the bob is relative to where the loot landed.
        float basePositionY = transform.position.y;
        var offsetPosition = Vector3.zero;
        float groundOffset = 0;
        float sinIncrement = 0.0f;
        while (m_WantFloating)
        {
            // Rises 0.01 per frame up to 0.5 above the base, plus a sine bob of plus or minus 0.2;
            // the phase grows by pi per second, so one bob lasts two seconds.
            groundOffset += 0.01f;
            groundOffset = Mathf.Min(groundOffset, 0.5f);
            offsetPosition.y = Mathf.Sin(sinIncrement) * 0.2f + groundOffset;
            sinIncrement += Mathf.PI * Time.deltaTime;

            // With a separate floating transform only that child moves and spins, and the root
            // stays put.
            if (m_FloatingTransform != null)
            {
                m_FloatingTransform.position = new Vector3(m_FloatingTransform.position.x, basePositionY + offsetPosition.y, m_FloatingTransform.position.z);
            m_FloatingTransform.Rotate(0, 45 * Time.deltaTime, 0);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, basePositionY + offsetPosition.y, transform.position.z);
                transform.Rotate(0, 45 * Time.deltaTime, 0);
            }

            yield return null;
        }
    }

    IEnumerator TrackPlayerAndMagnet()
    {
        // -1 means lootable at once; otherwise wait m_TimeBeforeLootable seconds first.
        if (m_TimeBeforeLootable != -1.0f)
        {
            //Wait until the loot is lootable
            yield return StartCoroutine(DelayMagnet());
        }

        // waiting untill player is close enough
        CharacterController target = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        FortrexController m_WorldmapFortrex = null;

        if (BelmeZa.MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            m_WorldmapFortrex = BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex;
        }

        // Recomputed here so a change to m_LootDistance made before landing still counts.
        SetDistanceToLoot();

        // Polls once per frame until the knight is inside loot range; if no knight is controlled
        // the loop is skipped and the pull starts at once.
        while (target != null)
        {
            m_HelperVectorAB = target.transform.position;
            m_HelperVectorAB -= transform.position;
            if (m_HelperVectorAB.sqrMagnitude < m_SqrLootDistance)
            {
                break;
            }

            target = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledKnight();
            yield return null;
        }

        //interpolate toward target
        float totalTime = 0.30f;
        // The pull lasts a fixed 0.3 s, lerping from the start position to one unit above the
        // target, read again each frame so a moving knight is followed. With no knight it heads
        // for m_WorldmapFortrex; if neither exists timeDone does not grow, so the loop waits until
        // one does.
        float timeDone = 0;

        OnMagnetStart();

        Vector3 startPos = transform.position;

        StopCoroutine(Float());

        while (timeDone < totalTime)
        {
            target = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledKnight();

            if (target != null)
            {
                Vector3 targetPosition = target.transform.position;
                targetPosition.y++;

                transform.position = Vector3.Lerp(startPos, targetPosition, timeDone / totalTime);

                timeDone += Time.deltaTime;
            }
            else
            {
                if (m_WorldmapFortrex != null)
                {
                    Vector3 targetPosition = m_WorldmapFortrex.transform.position;
                    targetPosition.y++;

                    transform.position = Vector3.Lerp(startPos, targetPosition, timeDone / totalTime);

                    timeDone += Time.deltaTime;
                }
            }

            yield return null;
        }

        //looted!
        OnLooted(target, m_LootSound);
    }

    public void SetDistanceToLoot()
    {
        // Example: the default distance 8 is stored as 64.
        m_SqrLootDistance = m_LootDistance * m_LootDistance;
    }

    protected virtual void OnMagnetStart()
    {
    }

    protected IEnumerator DelayMagnet()
    {
        yield return new WaitForSeconds(m_TimeBeforeLootable);

        yield break;
    }

    IEnumerator SpendLife()
    {
        // A lifetime of -1 means the loot never expires.
        if (m_LifeTime == -1.0f)
        {
            yield break;
        }

        yield return new WaitForSeconds(m_LifeTime);

        // After the lifetime, the renderer is toggled about every 0.1 s for m_BlinkTime seconds,
        // around 20 toggles for the default 2 s, before release.
        float totalBlinkTime = m_BlinkTime;

        float upTime = 0;
        while (totalBlinkTime > 0)
        {
            upTime += Time.deltaTime;
            if (upTime >= 0.1f)
            {
                if (GetComponent<Renderer>() != null)
                {
                    GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
                }
                else
                {
                    // Uses the first child renderer when the root has none.
                    GetComponentInChildren<Renderer>().enabled = !GetComponentInChildren<Renderer>().enabled;
                }

                upTime = 0;
            }

            totalBlinkTime -= Time.deltaTime;
            yield return null;
        }

        {
            // Release happens only through a PlayingFX on this object; without one nothing is
            // released here.
            PlayingFX fx = GetComponent<PlayingFX>();
            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }
        }
    }

    void OnDestroy()
    {
        BelmeZa.Messenger.RemoveListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
        StopAllCoroutines();
    }

    #region BelmeZa.IPoolableObject Members

    public virtual void OnEnterPool()
    {
        // Pairs with the AddListener in OnExitPool, so loot sitting in the pool ignores combat
        // end.
        BelmeZa.Messenger.RemoveListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
        StopAllCoroutines();
    }

    public virtual void OnExitPool()
    {
        // Blinking can leave the renderer off, so it is turned back on each time the loot leaves
        // the pool.
        Renderer rend = GetComponent <Renderer>();
        if (rend == null)
        {
            rend = GetComponentInChildren<Renderer>();
        }
        
        if (rend != null)
        {
            rend.enabled = true;
        }

        BelmeZa.Messenger.AddListener(EventConstants.ON_COMBAT_END, OnCombatEnd);
    }

    #endregion

    void OnCombatEnd()
    {
        // Combat end drops any uncollected loot at once, with no loot sound or collect FX.
        StopAllCoroutines();

        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    protected virtual void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
    {
        // Stops floating, lifetime and blinking so none of them acts after collection.
        StopAllCoroutines();

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(aLootSound.ToString(), transform.position, 0f, 500f);

        if (aLootedBy != null)
        {
            AddCollectedFx(aLootedBy.Position);
        }

        {
            PlayingFX fx = GetComponent<PlayingFX>();
            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }
        }
    }

    protected void AddCollectedFx(Vector3 a_Pos)
    {
        // Uses the "Map" pool group when a world map manager exists, else the combat group.
        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.LOOT_COLLECT, a_Pos, Vector3.one, 2.0f, BelmeZa.MonoSingleton<WorldMapManager>.IsInstantiated ? "Map" : "CombatGeneric");
    }

    private Vector3 BalisticTrajectory(float aAngle, Vector3 aTarget)
    {
        //Position of the projectile
        Vector3 lSource = transform.position;

        // Holds tan(aAngle), the slope of the launch direction.
        float lAngleInRad = Mathf.Tan(aAngle * Mathf.Deg2Rad);
        //Compute distance

        Vector3 lVectToTarget = aTarget - lSource;

        float lHeight = lVectToTarget.y;

        lVectToTarget.y = 0.0f;

        float lDistance = lVectToTarget.magnitude;

        // The launch direction is horizontal distance d with height d times tan(angle), so it
        // points along the launch angle.
        lVectToTarget.y = lDistance * lAngleInRad;

        // Corrects the range for a target at another height by height / tan(angle); the spawn
        // targets sit at the loot's own height, so here this adds nothing.
        lDistance += lHeight / lAngleInRad;

        // Range formula R = v² sin(2θ) / g solved for v. Example: d = 4, θ = 75°, g = 9.81 gives
        // sin 150° = 0.5 and v = sqrt(4 * 9.81 / 0.5), about 8.86.
        float lSpeed = Mathf.Sqrt(lDistance * Physics.gravity.magnitude / (Mathf.Sin(2 * aAngle * Mathf.Deg2Rad)));

        return lSpeed * lVectToTarget.normalized;
    }
}
