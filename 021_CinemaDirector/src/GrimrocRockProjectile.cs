/*
 * Rock projectile held in a hand until it is thrown. Init parks it kinematic under a parent, and
 * Shoot detaches it onto a ballistic path. The first hit while active, or a five-second timeout,
 * breaks the rock. Breaking deals one strong hit to each hitable object within 2 units on the
 * layer opposing the thrower, then returns the rock to its effect pool. The thrower reacts to the
 * impact through that pool-return event.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class GrimrocRockProjectile : Projectile
{
    private CharacterController m_Thrower;
    private int m_Damage;
    /// <summary>
    /// False while held, so OnHit ignores contacts before the throw.
    /// </summary>
    private bool m_IsActive;

    private const string ROCKEXPLODE_SFX = "Grimroc_RockExplode_SFX";

    public void Init(Transform aParentTransform)
    {
        m_IsActive = false;
        GetComponent<Rigidbody>().isKinematic = true;
        transform.parent = aParentTransform;
    }

    public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower)
    {
        m_IsActive = true;
        GetComponent<Rigidbody>().isKinematic = false;
        transform.parent = null;
        TrajectoryPrediction trajectory = GetComponent<TrajectoryPrediction>();
        trajectory.enabled = true;
        trajectory.Init(string.Empty, true);

        m_Thrower = aThrower;
        m_Damage = aDamage;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        // Velocity is cleared before the ballistic velocity is set, so no earlier motion carries
        // over.
        GetComponent<Rigidbody>().velocity = trajectory.BallisticVel(aTarget, transform.position, 8f);
        GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f)));

        gameObject.layer = LayerConstants.PROJECTILE;
        if (aThrower != null)
        {
            // The collision mask is chosen from the thrower's side. With no thrower, the mask is
            // left unchanged.
            InitLayerMask(aThrower.IsAlly());
        }

        StartCoroutine(WaitAndActivateCollider());
        StartCoroutine(FailSafeKill());
    }

    IEnumerator WaitAndActivateCollider()
    {
        // The collider turns on 0.15 s after the throw.
        yield return new WaitForSeconds(0.15f);
        GetComponent<Collider>().enabled = true;
    }

    IEnumerator FailSafeKill()
    {
        yield return new WaitForSeconds(5f);
        BreakRock();
    }

    protected override void OnHit(Collider aOther)
    {
        if (m_IsActive)
        {
            BreakRock();
        }
    }

    private void BreakRock()
    {
        StopCoroutine(FailSafeKill());

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(ROCKEXPLODE_SFX, transform.position);
        // Ally throwers hit the enemy layer, and all other throwers hit the knight layer.
        Collider[] characters = Physics.OverlapSphere(transform.position, 2f, (m_Thrower.IsAlly()) ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT);
        HitData ourHit = new HitData(m_Damage, m_Thrower);
        ourHit.PowerColor = EPowerColor.NONE;
        ourHit.HitStrength = EHitStrength.STRONG;

        for (int i = 0; i < characters.Length; i++)
        {
            HitableObject hitableObject = characters[i].GetComponent<HitableObject>();
            if (hitableObject != null)
            {
                hitableObject.ReceiveHit(ourHit);
            }
        }

        Kill();
    }

    //ENEMY POOL METHODS
    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        // Stops the collider and fail-safe coroutines so neither runs on the pooled rock.
        StopAllCoroutines();
        PlayingFX playingFx = GetComponent<PlayingFX>();

        if (playingFx != null)
        {
            gameObject.SetActive(true);
            playingFx.AddToPool();
            playingFx = null;
        }
    }
    //ENEMY POOL METHODS END
}
