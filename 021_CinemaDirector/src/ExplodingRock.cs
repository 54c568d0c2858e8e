/*
 * A rock that explodes after a blinking fuse when broken, or after a short delay when caught in
 * another rock's blast. LightFuse blinks faster in each phase and then calls Explode. Explode
 * damages characters by a share of their max HP, chains ExplodeDelayed into nearby rocks and later
 * breaks other destructibles in range. m_Exploding stops the chain from exploding a rock twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ExplodingRock : DestructableGPI
{
    public MeshRenderer m_DemidomeTopRenderer;
    public MeshRenderer m_DemidomeLineRenderer;

    public GameObject m_Explosion;
    public GameObject m_Aura;
    public GameObject m_Barrel;

    private bool m_Exploding = false;
    private Coroutine m_FuseCoroutine;

    public float m_ExplosionRadius = 10.0f;
    public float m_ExplosionDamagePercent = 0.5f;

    /// <summary>
    /// Applied to the Rigidbody in Start, overriding the mass set in the inspector.
    /// </summary>
    public float m_Mass = 75.0f;

    [Header("Timing")]
    public float m_FuseTimeTotal = 4.5f;
    public float m_FuseTimePhase = 1.5f;
    /// <summary>
    /// Number of colour swaps per phase during phase one; phase n swaps n times faster.
    /// </summary>
    public float m_BlinkSpeed = 4.0f;
    /// <summary>
    /// Delay before chained rocks explode and before other destructibles break. It has to stay
    /// under the 1 s destroy delay, or the breaking coroutine is stopped along with the object.
    /// </summary>
    public float m_SmallExplosionDelay = 0.5f;

    const int PLAYER_ENEMY_LAYER_MASK = 1 << 16;

    #region MonoBehaviour
    void Start()
    {
        Rigidbody tRidigbody = GetComponent<Rigidbody>();
        tRidigbody.mass = m_Mass;
    }

    #endregion

    #region DestructableGPI
    public override void BreakGPI(Vector3 aOrigin)
    {
        if (!m_Exploding)
        {
            m_FuseCoroutine = StartCoroutine(LightFuse());
        }
    }
    #endregion

    IEnumerator LightFuse()
    {
        // Blink
        int tFusePhaseNumber = 0;
        bool tOriginalColor = true;
        float tTimer = 0.0f;

        AudioManager.Instance.PlaySound("ExplosiveRock_Tictoc", transform);
        while (tTimer < m_FuseTimeTotal)
        {
            ++tFusePhaseNumber;

            float tPhaseTimer = 0.0f;
            float tColorTimer = 0.0f;
            while (tPhaseTimer < m_FuseTimePhase)
            {
                if (tColorTimer <= 0.0f)
                {
                    // The first swap turns the dome black, because tOriginalColor starts as true.
                    SwapColor(tOriginalColor = !tOriginalColor);
                    // With the defaults the interval is 1.5 / 4 = 0.375 s. Because the timer
                    // drains at deltaTime times the phase number, phase 2 swaps every 0.1875 s and
                    // phase 3 every 0.125 s.
                    tColorTimer = m_FuseTimePhase / m_BlinkSpeed;
                }

                tColorTimer -= Time.deltaTime * tFusePhaseNumber;
                tPhaseTimer += Time.deltaTime;
                tTimer += Time.deltaTime;

                yield return null;
            }
        }

        Explode();
    }

    public void ExplodeDelayed()
    {
        if (!m_Exploding)
        {
            // Set before the delay, so a second blast or a BreakGPI call in the meantime does
            // nothing.
            m_Exploding = true;
            Invoke("Explode", m_SmallExplosionDelay);
        }
    }

    IEnumerator GpiExplodeDelayed(List<DestructableGPI> aGpis)
    {
        // Delaying the breaks makes them happen after this rock's own blast.
        yield return new WaitForSeconds(m_SmallExplosionDelay);

        for (int i = 0; i < aGpis.Count; i++)
        {
            aGpis[i].BreakGPI(transform.position);
        }

    }

    private void Explode()
    {
        m_Exploding = true;
        m_Aura.SetActive(false);

        if (m_FuseCoroutine != null)
        {
            // Stops the blinking when the explosion comes from a chain rather than from the fuse.
            StopCoroutine(m_FuseCoroutine);
        }

        // Crush all enemies in blast
        Collider[] tHits = Physics.OverlapSphere(transform.position, m_ExplosionRadius, PLAYER_ENEMY_LAYER_MASK);

        for (int i = 0; i < tHits.Length; ++i)
        {
            CharacterController tChar = tHits[i].GetComponent<CharacterController>();

            if (tChar != null)
            {
                // Deal damage based on % of HP
                DealDamage(tChar.gameObject, m_ExplosionDamagePercent);
            }
            else
            {
                ExplodingRock tRock = tHits[i].GetComponent<ExplodingRock>();
                if (tRock)
                {
                    // Neighbouring rocks explode after m_SmallExplosionDelay rather than at once,
                    // and each only once.
                    tRock.ExplodeDelayed();
                }
            }
        }

        List<DestructableGPI> gpis = CombatEnemyUtil.GetDestructiblesInRange(transform.position, m_ExplosionRadius);

        // The coroutine runs on this object, which Destroy removes after 1 s.
        StartCoroutine(GpiExplodeDelayed(gpis));

        AudioManager.Instance.PlaySound("ExplosiveRock_Explosion", transform);

        Destroy();
        CombatManager.Instance.BigCameraShake();
    }

    void Destroy()
    {
        m_Explosion.SetActive(true);
        m_Barrel.SetActive(false);

        Destroy(gameObject, 1.0f);
    }

    void DealDamage(GameObject aGameObject, float aDamage)
    {
        HitableObject tHitableObject = aGameObject.GetComponent<HitableObject>();
        if (tHitableObject != null && tHitableObject != GetComponent<HitableObject>())
        {
            HitData tHitData = new HitData(GetDamagePercent(aGameObject), null);
            tHitData.HitStrength = EHitStrength.STRONG;
            tHitableObject.ReceiveHit(tHitData);
        }
    }

    int GetDamagePercent(GameObject aGameObject)
    {
        CharacterController tCharCtrl = aGameObject.GetComponent<CharacterController>();
        if (tCharCtrl)
        {
            // The result is truncated: a MaxHP of 250 at 0.5 deals 125, and a MaxHP of 3 at 0.5
            // deals 1.
            return (int)(tCharCtrl.MaxHP * m_ExplosionDamagePercent);
        }
        // Objects without a CharacterController take zero damage.
        return 0;
    }

    private void SwapColor(bool aOriginal)
    {
        // true shows red and false shows black on the first material of both dome renderers.
        m_DemidomeTopRenderer.materials[0].color = aOriginal ? Color.red : Color.black;
        m_DemidomeLineRenderer.materials[0].color = aOriginal ? Color.red : Color.black;
    }

    #region HitableObject
    public override bool IsTargetable()
    {
        return false;
    }
    #endregion

    #region Debug
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the blast radius in the editor.
        Gizmos.DrawWireSphere(transform.position, m_ExplosionRadius);
    }
    #endregion Debug
}
