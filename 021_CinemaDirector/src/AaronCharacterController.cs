using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// The archer knight: each attack hit shoots an arrow at the target (the combo's final one glows),
/// the charged attack shoots a piercing arrow; enemies an arrow reaches take the knight's hit.
/// Powers can swap the projectile for a while.
/// </summary>
public class AaronCharacterController : KnightController, IArcher
{
    private RData m_ProjectileFX;
    private string m_ProjectilePoolName;
    private bool m_WantShootingOffset = true;

    /// <summary>
    /// Arrows leave from the bow's spawn point; off, they leave from the knight's chest height
    /// (used while the knight is scaled).
    /// </summary>
    public bool WantShootingOffset
    {
        get { return m_WantShootingOffset; }
        set { m_WantShootingOffset = value; }
    }

    public override EKnightType GetKnightType()
    {
        return EKnightType.Aaron;
    }

    public override string GetKnightStepSFX()
    {
        return "Aaron_Run_FootStep_SFX";
    }

    public void ChangeAaronProjectileFX(RData aProjectileFX, string aPoolName)
    {
        m_ProjectileFX = aProjectileFX;
        m_ProjectilePoolName = aPoolName;
    }

    public void ResetAaronProjectileFX()
    {
        m_ProjectileFX = null;
        m_ProjectilePoolName = null;
    }

    protected override void OnMeleeHit()
    {
        if (!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
        {
            bool lIsFinalAttack = (mType == KNIGHT_ATTACK_TYPE.BIG);
            DispatchAttackEvent(lIsFinalAttack);
            ShootArrow(lIsFinalAttack, false);
            mCanChainNextCombo = true;
            UpdateNextCombo();
        }
    }

    protected override void ChargeAttackHit()
    {
        ShootArrow(false, true);
    }

    private void ShootArrow(bool aIsFinalHit, bool aIsCharged)
    {
        AaronData lData = GetData() as AaronData;
        RData lFX = m_ProjectileFX ?? lData.m_ArrowFX;
        string lPool = m_ProjectilePoolName ?? FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
        PlayingFX lPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(lFX, 0f, lPool);
        if (lPlayingFX == null)
        {
            return;
        }
        Arrow lArrow = lPlayingFX.GetComponent<Arrow>();
        AaronArrow lAaronArrow = lArrow as AaronArrow;
        if (lAaronArrow != null)
        {
            lAaronArrow.Init();
            if (aIsCharged)
            {
                lAaronArrow.SetCharged();
            }
            else
            {
                lAaronArrow.SetFinalHit(aIsFinalHit);
            }
        }

        AaronVisualReference lVisualRef = KnightVisualRef as AaronVisualReference;
        Vector3 lFrom = m_WantShootingOffset && lVisualRef != null && lVisualRef.m_ArrowSpawnReference != null
            ? lVisualRef.m_ArrowSpawnReference.position : transform.position + Vector3.up;
        Vector3 lDirection = mEnemyTarget != null && !aIsCharged ? mEnemyTarget.transform.position - transform.position : transform.forward;
        lDirection.y = 0f;
        lArrow.Fire(this, lFrom, lDirection.normalized, lData.m_ArrowSpeedInMeterPerSecond, aIsCharged);
    }

    public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
    {
        HitEnemies(aEnemyList, aArrow.transform.position, aArrow.IsPearcingArrow, aArrow.IsComboFinalHit);
        if (!aArrow.IsPearcingArrow)
        {
            aArrow.Kill();
        }
    }
}
