/*
 * Pooled projectile that damages and stuns a knight on contact. Init must run before the orb is
 * shot, because it supplies the damage, stun length, hit effect, sound and hitter that OnHit uses.
 * Any collision ends the orb, and so does its lifetime running out once it has been shot.
 */
using BelmeZa;
using UnityEngine;

public class JestroFBElectricOrb : DirectProjectile
{
    private int m_Damage;
    private float m_StunDuration;
    private RData m_HitFx;
    private string m_HitSFX;
    private CharacterController m_Hitter;

    public void Init(int aDamage, float aStunDuration, RData aHitFx, CharacterController aHitter, string aHitSFX)
    {
        m_Damage = aDamage;
        m_StunDuration = aStunDuration;
        m_HitFx = aHitFx;
        m_Hitter = aHitter;
        m_HitSFX = aHitSFX;
    }

    /// <summary>
    /// Non-knight colliders skip the damage block but still reach Kill.
    /// </summary>
    protected override void OnHit(Collider aOther)
    {
        KnightController knight = aOther.GetComponent<KnightController>();
        if (knight != null)
        {
            HitData hitData = new HitData(m_Damage, m_Hitter);
            hitData.HitFX = m_HitFx;
            hitData.FxPoolName = "CombatSpecific";
            knight.ReceiveHit(hitData);

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_HitSFX, transform.position);

            // The stun is set up only when AddStatusEffect returns an effect; a null result leaves
            // the hit applied without a stun.
            StunnedEffect stunnedEffect = knight.AddStatusEffect<StunnedEffect>();
            if (stunnedEffect != null)
            {
                StatusEffectData statusEffectData = new StatusEffectData();
                statusEffectData.m_Duration = m_StunDuration;
                statusEffectData.m_StatusClass = typeof(StunnedEffect);
                stunnedEffect.Init(statusEffectData);
            }
        }
        Kill();
    }

    protected override void CheckLifeTime()
    {
        // The countdown is paused until the orb has been shot, so a spawned but unfired orb does
        // not expire here.
        if (HasBeenShot)
        {
            m_LifeTimeLeft -= Time.deltaTime;
            if (m_LifeTimeLeft <= 0f)
            {
                Kill();
            }
        }
    }

    public override void Kill()
    {
        // Without a PlayingFX component this method does nothing and leaves the object active.
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            gameObject.SetActive(value: true);
            playingFX.AddToPool();
            playingFX = null;
        }
    }
}
