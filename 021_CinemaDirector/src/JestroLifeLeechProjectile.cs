/*
 * A dark projectile that stays still after Init until Shoot enables its collider and launches it.
 * Only a collider carrying a KnightController stops it. That knight takes the stored damage
 * credited to the thrower and is knocked back along the projectile's direction. Kill turns off the
 * collider and returns the projectile to its pool.
 */
using BelmeZa;
using UnityEngine;

public class JestroLifeLeechProjectile : DirectProjectile
{
    private int mDamage = 3;

    private CharacterController mJestro = null;

    public Collider m_Collider;

    public void Init(CharacterController aJestro, int aDamage)
    {
        mJestro = aJestro;
        m_Speed = 0f;
        m_RigidBody.velocity = Vector3.zero;

        mDamage = aDamage;
    }

    protected override void OnHit(Collider aOther)
    {
        KnightController lKnight = aOther.gameObject.GetComponent<KnightController>();
        if (lKnight != null)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Hit_DarkEnergy_Ball", lKnight.transform.position, null);
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.DARK_PROJECTILE_IMPACT, lKnight.transform.position, Vector3.forward);
            lKnight.ReceiveHit(new HitData(mDamage, mJestro));
            // The knockback uses the normalized flight direction with a force of 15, so the knight
            // is pushed the way the shot was travelling.
            lKnight.KnockBack(m_Direction.normalized, 15f);
            // Kill is only reached for knights, so other colliders do not stop the projectile.
            Kill();
        }
    }

    public override void Shoot(Vector3 aDirection, float aSpeed)
    {
        m_Collider.enabled = true;
        base.Shoot(aDirection, aSpeed, 5f);
    }

    public override void Kill()
    {
        //Avoid double Kill
        if (!gameObject.activeInHierarchy)
            return;

        m_Collider.enabled = false;
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }
}
