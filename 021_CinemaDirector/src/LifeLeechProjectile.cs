/*
 * Moves a projectile in a straight line every frame and, on collision, deals a prepared hit to its
 * stored target. Init must run first: it builds the hit payload and picks the collision layer from
 * the hitter's side. When the collider struck is the hitter itself, it is ignored. If the target
 * is targetable, it takes the hit, an impact effect plays at the target, and the projectile goes
 * back to its pool.
 */
using BelmeZa;
using UnityEngine;

public class LifeLeechProjectile : Projectile
{
    [SerializeField] private float mSpeed = 15f;
    [SerializeField] private int mDamage = 10;

    private RData mImpactEffect;
    private GameObject mTarget;
    private Vector3 mDirection;
    private HitData m_HitData;

    private LavaSorcerer mHitter;


    public void Init(GameObject aTarget, RData aImpactEffect, LavaSorcerer aHitter, Vector3 aDirection, float aSpeed = 15f, int aDamage = 10, float aLifeTime = 5f)
    {
        mTarget = aTarget;
        mImpactEffect = aImpactEffect;
        mDirection = aDirection;
        mSpeed = aSpeed;
        mDamage = aDamage;
        mHitter = aHitter;

        // Damage and hitter are captured here, so setting Damage later through the property does
        // not change the hit that is dealt.
        m_HitData = new HitData(mDamage, mHitter);

        // An allied hitter collides with the enemy layer; any other collides with the knight
        // layer.
        m_CollisionSampler.m_LayerMask = (int)(mHitter.IsAlly() ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT);
    }

    private void Update()
    {
        MoveProjectile();
    }

    private void MoveProjectile()
    {
        // Frame-rate independent: at speed 15 and a 0.02 s frame it moves 0.3 units times
        // mDirection's length.
        transform.position += mDirection * mSpeed * Time.deltaTime;
    }

    protected override void OnHit(Collider aOther)
    {
        CharacterController controller = aOther.GetComponent<CharacterController>();

        if (controller != null && m_HitData.Hitter == controller)
        {
            return;
        }

        // The stored target takes the hit whatever collider triggered this; if it is not
        // targetable, the projectile keeps flying.
        CharacterController target = mTarget.GetComponent<CharacterController>();

        if (target != null && target.IsTargetable())
        {
            target.ReceiveHit(m_HitData);

            FXManager.Instance.PlayFX(mImpactEffect, mTarget.transform.position, Vector3.zero, 1f, "CombatSpecific");

            DestroyProjectile();
        }
    }

    public override void Bounce(Vector3 aDirection)
    {
        // Negating speed reverses travel along mDirection, and a second bounce restores the
        // original heading.
        mSpeed = -mSpeed;
    }

    public override void Kill()
    {
        DestroyProjectile();
    }

    public void DestroyProjectile()
    {
        // Instead of being destroyed, the object returns to the pool through its PlayingFX
        // component.
        GetComponent<PlayingFX>().AddToPool();
    }

    public GameObject Target
    {
        get { return mTarget; }
        set { mTarget = value; }
    }

    public Vector3 Direction
    {
        get { return mDirection; }
        set { mDirection = value; }
    }

    public int Damage
    {
        get { return mDamage; }
        set { mDamage = value; }
    }

    public float Speed
    {
        get { return mSpeed; }
        set { mSpeed = value; }
    }
}
