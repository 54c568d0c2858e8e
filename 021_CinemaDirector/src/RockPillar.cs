/*
 * A breakable pillar that holds at most one enemy on its secure point. The first enemy entering
 * that trigger is registered and placed on the pillar. Breaking the pillar crumbles it, plays
 * effects and knocks that enemy off, after which the secure point is disabled.
 */
using UnityEngine;
using BelmeZa;

public class RockPillar : DestructableGPI
{
    public Animator m_Animator;
    
    public GameObject m_PhysicalCollider;
    public BoxCollider m_ClicCollider;

    public GameObject m_Aura;

    public bool m_IsBossPillar = false;

    [SerializeField]
    protected BoxColliderDelegate m_SecurePoint = null;

    protected EnemyController m_Enemy = null;

    protected virtual void Start()
    {
        m_SecurePoint.m_OnCollision += OnTriggerEnterDelegate;
        // Id 0 is passed back to OnTriggerEnterDelegate with each collision.
        m_SecurePoint.m_Id = 0;
    }

    public override void BreakGPI(Vector3 aOrigin)
    {
        // Breaks only while the collider object exists; Unity reports it as null once destroyed,
        // so later breaks do nothing.
        if(m_PhysicalCollider != null)
        {
            DestroyPillar();
            ExpulseEnemy(aOrigin);
        }
    }

    public override bool IsTargetable()
    {
        return false;
    }

    protected virtual void OnTriggerEnterDelegate(Collider aOther, int aId)
    {
        EnemyController aEnemy = aOther.gameObject.GetComponent<EnemyController>();
        SetEnemy(aEnemy);
    }

    public void SetEnemy(EnemyController aEnemy)
    {
        // Keeps the first enemy; later ones are ignored until the pillar breaks.
        if (!m_Enemy && aEnemy)
        {
            m_Enemy = aEnemy;
            m_Enemy.SetOnPillar(m_SecurePoint.transform.position);
        }
    }

    void DestroyPillar()
    {
        m_Aura.SetActive(false);
        Destroy(m_PhysicalCollider);
        m_ClicCollider.enabled = false;

        m_Animator.SetTrigger("Crumble");
        gameObject.layer = LayerConstants.DEFAULT;
        PlayPillarBreakSFX();
        PlayPillarBreakFX();
    }

    protected virtual void PlayPillarBreakSFX()
    {
        AudioManager.Instance.PlaySound("WallDestroyed_SFX", transform);
    }
    protected virtual void PlayPillarBreakFX()
    {
        PlayingFX tFX = FXManager.Instance.PlayFX(EFX.GPI_PILLAR_BREAK, 1.25f);
        tFX.transform.parent = transform;
        tFX.transform.localPosition = Vector3.zero;
    }

    void ExpulseEnemy(Vector3 aOrigin)
    {
        if (m_Enemy)
        {
            m_Enemy.RemoveFromPillar();

            Vector3 aDir = m_Enemy.transform.position - aOrigin;
            // Multiplying x by ten favours sideways knockback: (1, 0, 2) becomes (10, 0, 2).
            aDir.x *= 10;
            m_Enemy.KnockBack(aDir, 20);
        }

        m_Enemy = null;
        // No further enemy can be registered after the break.
        m_SecurePoint.SetEnabled(false);
    }

    public bool IsBossPillar()
    {
        return m_IsBossPillar;
    }
}
