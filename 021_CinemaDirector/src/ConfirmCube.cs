/*
 * Runs a three-state machine for a map node that offers a confirm prompt when the Fortrex comes
 * near. Start builds the states and registers the node with WorldMapManager; the public
 * UpdateDistanceVariables refreshes the squared distance, the closeness flag and the particle
 * display, and each Update ticks the machine when CanUpdateConfirmCube allows. INACTIVE moves to
 * PENDING when close, PENDING to ACTIVE once no confirm is showing, and ACTIVE back to INACTIVE
 * when the Fortrex leaves; subclasses supply the screen shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using BelmeZa;

public class ConfirmCube : MonoBehaviour
{
    /// <summary>
    /// Raised by UpdateDistanceVariables only while the node is displayed.
    /// </summary>
    public event Action<ConfirmCube> OnUpdateClosestNode;
    [HideInInspector]
    public float TimeToUpdate;
    /// <summary>
    /// Squared distance on the x-z plane, not a true distance.
    /// </summary>
    public float m_DistanceWithFortrex;

    protected StateMachineGame m_StateMachine;
    protected float m_DetectionDistance;
    private bool m_IsCloseEnough;
    private bool m_Displayed;
    /// <summary>
    /// Compared with the squared distance, so nodes farther than about 70.7 units stop their
    /// particles.
    /// </summary>
    private const float M_DETECTION_DISTANCE_REALLY_FAR = 5000f;
    public List<ParticleSystem> ListFxParticlesSystem = new List<ParticleSystem>();

    /// <summary>
    /// The first factor scales squared distance into TimeToUpdate; the second multiplies it when
    /// the node cannot update.
    /// </summary>
    private float FacteurTempDistanceUpdate = 0.0005f;
    private float TimeFactorCantUpdate = 10f;

    //--------------------------------------------------------------
    // Methods
    //---------

    private void Start()
    {
        // create the combat cube state machine
        m_StateMachine = new StateMachineGame();
        // PENDING adds a confirm on entry and removes it on exit, so the manager's count follows
        // the nodes in that state.
        m_StateMachine.AddState(ConfirmCubeState.INACTIVE, StateMachineGame.TypeActionState.Update, OnUpdateInactive);
        m_StateMachine.AddState(ConfirmCubeState.PENDING, StateMachineGame.TypeActionState.OnEnter, OnEnterPending);
        m_StateMachine.AddState(ConfirmCubeState.PENDING, StateMachineGame.TypeActionState.Update, OnPendingUpdate);
        m_StateMachine.AddState(ConfirmCubeState.PENDING, StateMachineGame.TypeActionState.OnExit, OnExitPending);
        m_StateMachine.AddState(ConfirmCubeState.ACTIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterActive);
        m_StateMachine.AddState(ConfirmCubeState.ACTIVE, StateMachineGame.TypeActionState.Update, OnUpdateActive);
        m_StateMachine.SetState(ConfirmCubeState.INACTIVE);


        TimeToUpdate = 0f;
        MonoSingleton<WorldMapManager>.Instance.AddNode(this);
        SetDistance();
        // Starting as displayed lets the first far reading stop the particles.
        m_Displayed = true;
    }

    void OnDestroy()
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            MonoSingleton<WorldMapManager>.Instance.RemoveNode(this);
        }
    }

    protected virtual void SetDistance()
    {
        m_DetectionDistance = MonoSingleton<WorldMapManager>.Instance.m_CombatCubeDetectionDistance;
    }

    protected virtual void Update()
    {
        if (CanUpdateConfirmCube())
            m_StateMachine.SMUpdate();
    }

    public void UpdateDistanceVariables()
    {
        if (MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            // Example: 30 units off in x and 40 in z gives 2500, TimeToUpdate 1.25, or 12.5 when
            // CanUpdateConfirmCube is false; height is ignored.
            m_DistanceWithFortrex = (MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position.x - this.transform.position.x)
                * (MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position.x - this.transform.position.x)
                  + (MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position.z - this.transform.position.z)
                * (MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position.z - this.transform.position.z);

            TimeToUpdate = m_DistanceWithFortrex * FacteurTempDistanceUpdate;
            if (!CanUpdateConfirmCube())
                TimeToUpdate *= TimeFactorCantUpdate;

            // mark cube to pending state if fortrex is close enough
            m_IsCloseEnough = m_DistanceWithFortrex < m_DetectionDistance;

            bool TooFar = m_DistanceWithFortrex > M_DETECTION_DISTANCE_REALLY_FAR;
            // Particles are stopped or played only when the displayed flag flips, not on every
            // call.
            if (TooFar && m_Displayed)
            {
                //desactivate
                m_Displayed = false;
                for (int i = 0; i < ListFxParticlesSystem.Count; i++)
                {
                    ListFxParticlesSystem[i].Stop();
                }

            }
            else if (!TooFar && !m_Displayed)
            {
                //activate


                m_Displayed = true;
                for (int i = 0; i < ListFxParticlesSystem.Count; i++)
                {
                    ListFxParticlesSystem[i].Play();
                }
            }

            if (m_Displayed && OnUpdateClosestNode != null)
                OnUpdateClosestNode(this);
        }
    }

    private void OnUpdateInactive()
    {
        if (m_IsCloseEnough)
            m_StateMachine.SetState(ConfirmCubeState.PENDING);
    }

    private void OnEnterPending()
    {
        MonoSingleton<WorldMapManager>.Instance.AddConfirm();
    }

    /// <summary>
    /// While close, the node waits in PENDING as long as m_ShowingConfirm is true, so it holds back
    /// while another confirm is showing.
    /// </summary>
    private void OnPendingUpdate()
    {
        if (m_IsCloseEnough)
        {
            if (!MonoSingleton<WorldMapManager>.Instance.m_ShowingConfirm)
                m_StateMachine.SetState(ConfirmCubeState.ACTIVE);
        }
        else
            m_StateMachine.SetState(ConfirmCubeState.INACTIVE);
    }

    private void OnExitPending()
    {
        MonoSingleton<WorldMapManager>.Instance.RemoveConfirm();
    }

    private void OnEnterActive()
    {
        ShowScreen();
    }

    private void OnUpdateActive()
    {
        if (!m_IsCloseEnough)
        {
            HideScreen();
            m_StateMachine.SetState(ConfirmCubeState.INACTIVE);
        }
    }

    /// <summary>
    /// The base allows every update; subclasses narrow it.
    /// </summary>
    protected virtual bool CanUpdateConfirmCube()
    {
        return true;
    }

    /// <summary>
    /// Raises the shared m_ShowingConfirm flag that keeps other pending nodes waiting; subclasses
    /// then open their own prompt.
    /// </summary>
    protected virtual void ShowScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.m_ShowingConfirm = true;
    }

    protected virtual void HideScreen()
    {

    }
}
