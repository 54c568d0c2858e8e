/*
 * Fires a prism beam toward the closest enemy. UnleashPower plays the prism effect at the caster
 * and finds its direct child named PrismRainbow. It turns that child horizontally toward the
 * nearest enemy, or along the caster's forward when there is none. Every MoveObjUntilCollision
 * under the prism is then given the power's colour, element and damage values. Nothing is cleaned
 * up when the power ends.
 */
using BelmeZa;
using UnityEngine;

public class PrismOfClarityData : PowerData
{
    public RData m_PrismFX;
    public int m_BaseFlatDamage = 100;
    public float m_AttackPowerPercent = 2.75f;
    public string m_ActivationSOund = "Power_PrismOfClarity";
}

public class PrismOfClarityPower : Power
{
    PrismOfClarityData m_TypedPowerData;
    PlayingFX m_Prism;
    GameObject m_Child;
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as PrismOfClarityData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }


    public override void UnleashPower()
    {
        base.UnleashPower();
        m_Prism = PlayPowerFX(m_TypedPowerData.m_PrismFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Only direct children of the effect are searched, and the first name match wins.
        foreach (Transform v_Transform in m_Prism.transform)
        {
            if (v_Transform.gameObject.name == "PrismRainbow")
            {
                m_Child = v_Transform.gameObject;
                break;
            }
        }
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSOund, mCaster.transform);

        // The child is activated before the component search below, because
        // GetComponentsInChildren skips inactive objects by default; it is deactivated again
        // afterwards.
        m_Child.SetActive(true);
        var v_Ennemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if ( v_Ennemy != null )
        {
            // Using the child's own height makes the child turn only around the vertical axis.
            Vector3 v_Target = new Vector3( v_Ennemy.transform.position.x, m_Child.transform.position.y, v_Ennemy.transform.position.z);
            m_Child.transform.LookAt(v_Target);
        }
        else
        {
            // With no enemy, the child aims at a point 10 units ahead of the caster.
            m_Child.transform.LookAt(mCaster.transform.position + mCaster.transform.forward * 10);
        }
        var v_PrismProgress = m_Prism.GetComponentsInChildren<MoveObjUntilCollision>();
        foreach (var progress in v_PrismProgress)
        {
            progress.Init(mPowerData.PowerColor, mPowerData.m_PowerElement, EPower.NONE);
            progress.SetDamage(m_TypedPowerData.m_BaseFlatDamage, m_TypedPowerData.m_AttackPowerPercent);
        }
        m_Child.SetActive(false);
    }
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }

}
