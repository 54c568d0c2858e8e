/*
 * Rotates the presented garage vehicle around Y with a three-state machine. AUTO spins it
 * steadily, MANUAL follows a mouse drag begun from the rotation start button, and DECCELERATE lets
 * the released drag coast down before AUTO resumes. Start waits for the garage manager and screen,
 * subscribes to vehicle and screen part changes, then enters AUTO. Update ticks the machine only
 * while the vehicle transform exists and is active, and the garage is not in build mode. This
 * object's own rotation holds the vehicle's rotation at drag start as the reference for the drag.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class VehicleEquipmentInteraction : MonoBehaviour 
{
    public float m_FullScreenRotation = 720;
    public float m_AutoRotationSpeedDegSec = 20f;
    public float m_MaxLooseRotationSpd = 2f;
    public float m_DecelSpd = 1f;
    public bool m_ReverseDrag = true;

    private enum EState
    {
        AUTO,
        MANUAL,
        DECCELERATE
    }

    private float m_StartDragXPos;
    private float m_LastXPos;

    private float m_CurRotSpeed;

    private float m_LastRotationY;
    /// <summary>
    /// Direction of the AUTO spin, set from the last coasting speed so the vehicle keeps turning
    /// the way it was flung.
    /// </summary>
    private float m_LastRotationSign = 1;
    private Transform m_TransformToUse = null;

    private AbstractGarageScreenPart m_GarageScreenPart = null;
	
    private StateMachineGame m_StateMachine = null;

    private IEnumerator Start ()
    {
        m_StateMachine = new StateMachineGame();
        InitStateMachine();
        while (!GarageManager.IsInstantiated || GarageManager.Instance.GarageScreen == null)
            yield return null;

        if(GarageManager.Instance.GarageScreen.CurrentGarageScreenPart != null)
            GarageManager.Instance.GarageScreen.CurrentGarageScreenPart.m_RotationStartRestricter.StateUpdated += RotationStartButtonStateUpdated;

        GarageManager.Instance.GarageScreen.OnNewGarageScreenPartShown += OnNewGarageScreenPartShown;

        GarageManager.Instance.OnNewVehiclePresented += OnNewVehiclePresented;
        if(GarageManager.Instance.CurrentVehicule != null)
            m_TransformToUse = GarageManager.Instance.CurrentVehicule.transform;
        m_StateMachine.SetState(EState.AUTO);
    }

    private void InitStateMachine()
    {
        m_StateMachine.AddState(EState.AUTO, StateMachineGame.TypeActionState.Update, OnUpdateAuto);

        m_StateMachine.AddState(EState.MANUAL, StateMachineGame.TypeActionState.OnEnter, OnEnterManual);
        m_StateMachine.AddState(EState.MANUAL, StateMachineGame.TypeActionState.Update, OnUpdateManual);

        m_StateMachine.AddState(EState.DECCELERATE, StateMachineGame.TypeActionState.Update, OnUpdateDeccelerate);
    }

    private void OnDestroy()
    {
        if (GarageManager.IsInstantiated)
            GarageManager.Instance.OnNewVehiclePresented -= OnNewVehiclePresented;
        if (m_GarageScreenPart != null && m_GarageScreenPart.m_RotationStartRestricter != null)
            m_GarageScreenPart.m_RotationStartRestricter.StateUpdated -= RotationStartButtonStateUpdated;
    }

    private void OnNewVehiclePresented(GameObject aNewVehicle)
    {
        m_TransformToUse = aNewVehicle.transform;
    }
	
	private void Update () 
    {
        if (m_TransformToUse == null || !m_TransformToUse.gameObject.activeInHierarchy || GarageManager.Instance.IsInBuildMode())
            return;

        m_StateMachine.SMUpdate();
	}

    /// <summary>
    /// Moves the button subscription from the previous screen part to the new one; showing the same
    /// part again is ignored.
    /// </summary>
    private void OnNewGarageScreenPartShown(AbstractGarageScreenPart aNewGarageScreen)
    {
        if (m_GarageScreenPart == aNewGarageScreen)
            return;

        if (m_GarageScreenPart != null && m_GarageScreenPart.m_RotationStartRestricter != null)
            m_GarageScreenPart.m_RotationStartRestricter.StateUpdated -= RotationStartButtonStateUpdated;

        m_GarageScreenPart = aNewGarageScreen;
        if(aNewGarageScreen != null && aNewGarageScreen.m_RotationStartRestricter != null)
            aNewGarageScreen.m_RotationStartRestricter.StateUpdated += RotationStartButtonStateUpdated;
    }

    /// <summary>
    /// Only a PRESS on the rotation start button, outside build mode, starts a manual drag.
    /// </summary>
    private void RotationStartButtonStateUpdated(int aStateIndex, bool aBool)
    {
        if (aStateIndex != (int)GarageScreenPartInteractableButton.ActionState.PRESS)
            return;

        if (GarageManager.Instance.IsInBuildMode())
            return;

        m_StateMachine.SetState(EState.MANUAL);
    }
    #region StateMachine
    private void OnUpdateAuto()
    {
        m_TransformToUse.Rotate(0, m_LastRotationSign * m_AutoRotationSpeedDegSec * Time.deltaTime, 0);
    }

    private void OnEnterManual()
    {
        m_StartDragXPos = Input.mousePosition.x;
        m_CurRotSpeed = 0;
        m_TransformToUse = GarageManager.Instance.CurrentVehicule.transform;
        transform.rotation = m_TransformToUse.rotation;
        m_LastRotationY = transform.rotation.eulerAngles.y;
    }

    private void OnUpdateManual()
    {
        if (!Input.GetMouseButton(0))
        {
            m_StateMachine.SetState(EState.DECCELERATE);
            return;
        }

        // Example: on a 1000 px wide screen, dragging 250 px right gives 0.25 × 720 = 180°,
        // applied as -180° when m_ReverseDrag is set. m_CurRotSpeed is the frame's Y change
        // divided by deltaTime, taken with the opposite sign.
        if (m_LastXPos != Input.mousePosition.x)
        {
            m_LastXPos = Input.mousePosition.x;
            float sizeDrag = (m_LastXPos - m_StartDragXPos);
            float realRotAngle = sizeDrag / Screen.width;

            m_TransformToUse.rotation = transform.rotation * Quaternion.Euler(0, realRotAngle * m_FullScreenRotation * (m_ReverseDrag? -1: 1), 0);
            m_CurRotSpeed = (m_LastRotationY - m_TransformToUse.localEulerAngles.y) / Time.deltaTime;
            m_LastRotationY = m_TransformToUse.localEulerAngles.y;
        }
    }

    private void OnUpdateDeccelerate()
    {
        // The carried speed is capped at m_MaxLooseRotationSpd and then used as degrees per frame
        // in Rotate. Coasting ends when the frame's decrease exceeds the frame's motion, that is
        // when the absolute speed drops below m_DecelSpd. Starting from 2 with m_DecelSpd 1 at 60
        // fps, that takes about 60 frames.
        m_CurRotSpeed = Mathf.Min(m_MaxLooseRotationSpd, Mathf.Abs(m_CurRotSpeed)) * Mathf.Sign(m_CurRotSpeed);
        float incOnFrame = m_DecelSpd * Time.deltaTime;

        if (Mathf.Abs(incOnFrame) > Mathf.Abs(m_CurRotSpeed * Time.deltaTime))
        {
            m_StateMachine.SetState(EState.AUTO);
            return;
        }

		m_CurRotSpeed -= incOnFrame * Mathf.Sign(m_CurRotSpeed)  ;
        m_LastRotationSign = ((-m_CurRotSpeed) >= 0) ? 1 : -1;

        m_TransformToUse.Rotate(0, -m_CurRotSpeed, 0);
    }
    #endregion
}
