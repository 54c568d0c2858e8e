/*
 * Pooled projectile that reports enemy hits to the archer that fired it. Fire stores that archer
 * and the piercing mode, places and orients the arrow, then launches it through Shoot. Each Update
 * reports hits before the base update runs. A normal arrow asks the collision sampler for
 * colliders on m_LayerMask. A piercing arrow reports the colliders collected by OnHit since its
 * previous report. Hit reports go to the archer stored by Fire, so Fire has to run before hits are
 * reported.
 */
using UnityEngine;
using System.Collections.Generic;

public class Arrow : DirectProjectile 
{
    public LayerMask m_LayerMask;
    public GameObject m_ArrowVisual;
    public float ArrowLifeDurationInSecond = 5f;

    protected float mSpawnTime = 0f;
    protected IArcher mFiringArcher = null;
    protected bool mIsPearcing = false;
    protected bool mIsComboFinal = false;
    /// <summary>
    /// Filled by OnHit and emptied after each report, so a piercing arrow hands over only the
    /// objects gathered since its previous Update.
    /// </summary>
    protected List<GameObject> mPierceEnnemyHitOnCurrentFrame = new List<GameObject>();

    public bool IsPearcingArrow
    {
        get
        {
            return mIsPearcing;
        }
    }

    public bool IsComboFinalHit
    {
        get
        {
            return mIsComboFinal;
        }
    }

    protected override void Update()
    {
        if (mIsPearcing)
        {
            ValidateEnnemyHitPiercingArrow();
        }
        else
        {
            ValidateEnnemyHitNormalArrow();
        }

        base.Update();
    }

    /// <summary>
    /// Returns the arrow to the pool through the PlayingFX component on the same object rather than
    /// destroying it.
    /// </summary>
    public override void Kill()
    {
        gameObject.GetComponent<PlayingFX>().AddToPool();
    }

    public void Fire(IArcher aArcher, Vector3 aPosition, Vector3 aDirection, float aVelocityInMeterPerSec, bool aIsPearcing = false)
    {
        mFiringArcher = aArcher;
        mIsPearcing = aIsPearcing;

        mSpawnTime = Time.time;

        transform.forward = aDirection;
        transform.position = aPosition;

        m_ArrowVisual.SetActive(true);

        // Cleared because a pooled arrow may still hold hits from its previous flight.
        mPierceEnnemyHitOnCurrentFrame.Clear();

        Shoot(aDirection, aVelocityInMeterPerSec);
    }

    protected override void OnHit(Collider aEnnemy)
    {
        mPierceEnnemyHitOnCurrentFrame.Add(aEnnemy.gameObject);
    }

    private void ValidateEnnemyHitNormalArrow()
    {
        List<GameObject> lCollisions = m_CollisionSampler.GetCollisions(m_LayerMask);
        // A null or empty result means nothing on the layer mask was touched, and no report is
        // made this frame.
        if (lCollisions != null && lCollisions.Count > 0)
        {
            mFiringArcher.OnArrowHit(this, lCollisions);
        }
    }

    private void ValidateEnnemyHitPiercingArrow()
    {
        if (mPierceEnnemyHitOnCurrentFrame.Count > 0)
        {
            mFiringArcher.OnArrowHit(this, mPierceEnnemyHitOnCurrentFrame);
            mPierceEnnemyHitOnCurrentFrame.Clear();
        }
    }

    public override void OnEnterPool()
    {
        // Stops the rigidbody and hides the visual before the base pool logic runs; Fire turns the
        // visual back on when the arrow is reused.
        m_RigidBody.velocity = Vector3.zero;
        m_ArrowVisual.SetActive(false);

        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }
}
