/*
 * Holds the hammer power's effect and impact settings and animates the hammer weapon. The animator
 * switches between move and attack states, and the hammer aims at its target during the attack.
 */
using BelmeZa;
using UnityEngine;

public class HammerTimeData : AbstractWeaponData
{
	public RData m_HammerActivateFX;
    public RData m_HammerImpactFX;

    public float m_AoeOnHit = 1.0f;
}


public class HammerTimeHammer : AbstractWeapon
{
    private const string MOVE_TRIGGER = "EnterMoveCycle";
    private const string ATTACK_TRIGGER = "Attack";

    private Animator m_Anim;

    public override void Init(AbstractWeaponData aWeaponData, GameObject aFollowingTarget)
    {
        // Fetched before the base Init runs.
        m_Anim = GetComponent<Animator>();
        base.Init(aWeaponData, aFollowingTarget);
    }

    protected override Vector3 GetAttackTargetPosition()
    {
        // Stops two units short of the target along the hammer's forward, the same distance
        // HammerTimePower adds back to find the impact point.
        return m_AttackTarget.transform.position - transform.forward * 2.0f;
    }

    protected override void OnExitWeaponAppear()
    {
        m_Anim.SetTrigger(MOVE_TRIGGER);
    }

    protected override void OnEnterWeaponAttack()
    {
        base.OnEnterWeaponAttack();
        m_Anim.SetTrigger(ATTACK_TRIGGER);
    }

    protected override void OnUpdateWeaponAttack()
    {
        // The hammer keeps facing the target until attack time reaches the attack duration. For
        // example, at 0.3 of 0.6 seconds the ratio is 0.5 and it still turns.
        float ratio = m_AttackTime / m_WeaponData.m_AttackDuration;
        ratio = ratio > 1.0f ? 1.0f : ratio;
        if (ratio < 1.0f)
            this.transform.LookAt(m_AttackTarget.transform.position, Vector3.up);

        base.OnUpdateWeaponAttack();
    }

    protected override void OnExitWeaponAttack()
    {
        m_Anim.SetTrigger(MOVE_TRIGGER);
    }
}
