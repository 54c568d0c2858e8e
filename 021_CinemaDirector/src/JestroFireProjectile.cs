/*
 * A fireball that damages the first knight it touches and can also give that knight a burn status
 * with the duration, frequency and per-hit damage passed to Init. Init stores the settings and
 * holds the fireball still. Shoot enables the collider and launches it. Any contact ends in Kill,
 * which turns off the collider and returns the fireball to its pool.
 */
using BelmeZa;
using UnityEngine;

public class JestroFireProjectile : DirectProjectile
{
    private bool mAddBurnEffect = false;
    private int mDamage = 1;
    private float mBurnDuration = 10f;
    private float mBurnHitFrequency = 2f;
    private int mDamagePerHit = 1;

    private CharacterController mJestro = null;

    public Collider m_Collider;

    public void Init(bool aBurnEffect, int aDamage, int aDamagePerHit, float aBurnDuration, float aBurnFrequency, CharacterController aJestro)
    {
        mJestro = aJestro;
        mAddBurnEffect = aBurnEffect;
        mDamage = aDamage;
        mDamagePerHit = aDamagePerHit;
        mBurnDuration = aBurnDuration;
        mBurnHitFrequency = aBurnFrequency;
        // Zeroing speed and velocity makes a reused pooled instance start at rest until Shoot.
        m_Speed = 0f;
        m_RigidBody.velocity = Vector3.zero;
    }

    protected override void OnHit(Collider aOther)
    {
        KnightController lKnight = aOther.gameObject.GetComponent<KnightController>();
        if (lKnight != null)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Hit_Fireball", lKnight.gameObject.transform.position, null);
            lKnight.ReceiveHit(new HitData(mDamage, mJestro));
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIREBALL_IMPACT, lKnight.transform.position, Vector3.forward);
            if (mAddBurnEffect)
            {
                // AddStatusEffect may return null, in which case the knight takes the impact
                // damage but no burn.
                BurnEffect lEffect = lKnight.AddStatusEffect<BurnEffect>(EPowerColor.NONE, false);
                if (lEffect != null)
                {
                    BurnStatusData lData = new BurnStatusData();
                    // The burn settings come straight from Init: how often it hits, how much each
                    // hit deals, and how long it lasts.
                    lData.HitFrequency = mBurnHitFrequency;
                    lData.DamagePerHit = mDamagePerHit;
                    lData.m_DamageColor = EPowerColor.NONE;
                    lData.m_Duration = mBurnDuration;
                    lData.m_StatusClass = typeof(BurnEffect);
                    lData.PoolName = "CombatSpecific";
                    lEffect.Init(lData);
                }
            }
        }

        // Kill sits outside the knight check, so touching any collider destroys the fireball.
        Kill();
    }

    public override void Shoot(Vector3 aDirection, float aSpeed)
    {
        // The collider is re-enabled here because Kill turned it off on the previous use.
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
