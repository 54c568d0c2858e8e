/*
 * Runs the wind behaviour phase: InitialisePhase spawns two tornado FX at this object's position
 * and initialises one to travel left and one right. The tornado components then work on their own,
 * so ActivateEffects and ManagePhaseDone do nothing.
 */
using UnityEngine;

public class WindBehavior : ComboPowerBehavior
{
    #region Fields

    private WindBehaviorData m_TypedData;
    
    private PlayingFX m_LeftTornado;
    private PlayingFX m_RightTornado;

    #endregion Fields

    #region MonoBehaviour implementation

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as WindBehaviorData;

        InitialiseDoubleTornado(aPowerData);
    }
    
    private void InitialiseDoubleTornado(GenericPowerData aPowerData)
    {
        m_LeftTornado = PlayComboFX(
            m_TypedData.m_TornadoFX
            , transform.position
            , Vector3.zero
            , m_RemainingTime
            , m_RemainingTime - 1
        );
        // The left tornado gets the full remaining time; its FX was spawned with remaining time
        // minus one as the last argument.
        m_LeftTornado.GetComponentInChildren<WindBehaviorTornado>().Init(
            m_TypedData
            , Vector3.left
            , transform.position
            , m_RemainingTime
            , aPowerData
            , m_Caster
        );

        m_RightTornado = PlayComboFX(
            m_TypedData.m_TornadoFX
            , transform.position 
            ,Vector3.zero
            , m_RemainingTime
            , 0
        );
        // The right tornado gets remaining time minus one, and its FX was spawned with 0 as the
        // last argument.
        m_RightTornado.GetComponentInChildren<WindBehaviorTornado>().Init(
            m_TypedData
            , Vector3.right
            , transform.position
            , m_RemainingTime - 1
            , aPowerData
            , m_Caster
        );
    }

    public override void ActivateEffects() { }

    public override void ManagePhaseDone(bool aIsPhaseCanceled) { }
    #endregion MonoBehaviour implementation
}
