/*
 * Whip weapon visuals: switches the child animation between idle and attack at the weapon's state
 * hooks, and restarts a particle burst during the second half of the attack.
 */
using UnityEngine;

public class Whip : AbstractWeapon
{
    private const string WHIP_IDLE_ANIMATION = "WhipIdle";
    private const string WHIP_ATTACK_ANIMATION = "WhipHit";

    public ParticleSystem m_Triangles;

    private Animation mWhipAnim;
    
    public override void Init(AbstractWeaponData aWeaponData, GameObject aFollowingTarget)
    {
        mWhipAnim = GetComponentInChildren<Animation>();        
        base.Init(aWeaponData, aFollowingTarget);
    }

    protected override void OnExitWeaponAppear()
    {
        mWhipAnim.Play(WHIP_IDLE_ANIMATION);
    }

    protected override void OnEnterWeaponAttack()
    {
        base.OnEnterWeaponAttack();
        mWhipAnim.Play(WHIP_ATTACK_ANIMATION);        
    }

    protected override void OnUpdateWeaponAttack()
    {
        // Progress is clamped to 1; e.g. 0.3 s into a 0.6 s attack gives 0.5.
        float L_WeaponAttackProgress = m_AttackTime / m_WeaponData.m_AttackDuration;        
        L_WeaponAttackProgress = (L_WeaponAttackProgress > 1f) ? 1f : L_WeaponAttackProgress;
        // From the halfway point until the hit is marked done, the burst is cleared and restarted
        // on every update, before the base attack update runs.
        if(L_WeaponAttackProgress >= 0.5f && !m_AttackHitDone )//particule du fouet play
        {
            m_Triangles.Clear();
            m_Triangles.Stop();
            m_Triangles.Play();   
        }

        base.OnUpdateWeaponAttack();
    }
    
    protected override void OnExitWeaponAttack()
    {
        mWhipAnim.Play(WHIP_IDLE_ANIMATION);
    }
}
