/*
 * Pooled cinematic camera that, when enabled during combat, takes over from the combat camera: it
 * copies that camera's pose, turns its rendering off, points the controlled knight at this camera
 * and starts an out-and-back move. The coroutine blends to m_MoveOutCoords offset from the current
 * combat zone centre with m_MoveOutRotation, waits, then blends back to the combat camera's live
 * pose. StopMerlokCamera, called when the object enters the pool, undoes the takeover and gives
 * the knight Camera.main again.
 */
using System.Collections;
using UnityEngine;

public class MerlokPowerCamera : MonoBehaviour, BelmeZa.IPoolableObject
{
    public Vector3 m_MoveOutCoords;
    public Vector3 m_MoveOutRotation;
    public float m_PauseBetweenOutAndIn;

    private CombatCamera m_CombatCamera;
    public Camera m_MerlokCamera;
    PlayerKnightController m_PlayerKnightController = null;

    private Coroutine m_CameraMovementCoroutine;

    /// <summary>
    /// Shared length in seconds of each leg, out and back.
    /// </summary>
    public static float TransitionDuration = .75f;

    public void OnEnable()
    {
        // Without a combat camera nothing is taken over and no move starts.
        if (!BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera)
        {
            return;
        }

        m_MerlokCamera.enabled = true;

        m_CombatCamera = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        gameObject.transform.position = m_CombatCamera.gameObject.transform.position;
        gameObject.transform.rotation = m_CombatCamera.gameObject.transform.rotation;

        m_CombatCamera.DeactivateCameraRendering();
        m_PlayerKnightController = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetComponent<PlayerKnightController>();
        m_PlayerKnightController.SetCurrentCamera(m_MerlokCamera);

        // Re-enabling during a move restarts it from the current pose.
        if (m_CameraMovementCoroutine != null)
        {
            StopCoroutine(m_CameraMovementCoroutine);
        }

        m_CameraMovementCoroutine = StartCoroutine(CameraMovement());
    }

    IEnumerator CameraMovement()
    {
        CombatZone lZone = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        if (lZone == null)
        {
            // With no current combat zone the camera stays at the copied pose until stopped.
            yield break;
        }

        Vector3 lCenterPos = lZone.m_Center.position;

        Vector3 lOriginPos = gameObject.transform.position;
        Vector3 lTargetPos = m_MoveOutCoords + lCenterPos;

        Quaternion lOriginRot = gameObject.transform.rotation;
        Quaternion lTargetRot = Quaternion.Euler(m_MoveOutRotation);

        float lTimer = 0f;
        float lDuration = TransitionDuration;

        while (lTimer < lDuration)
        {
            float lTimePercent = lTimer / lDuration;
            // Unscaled time keeps the legs moving while time is slowed or paused.
            lTimer += Time.unscaledDeltaTime;

            transform.position = Vector3.Lerp(lOriginPos, lTargetPos, lTimePercent);
            transform.rotation = Quaternion.Slerp(lOriginRot, lTargetRot, lTimePercent);

            yield return null;
        }

        lTimer = 0f;

        // The pause between legs is measured in scaled time.
        while (lTimer < m_PauseBetweenOutAndIn)
        {
            lTimer += Time.deltaTime;
            yield return null;
        }

        lTimer = 0f;

        // The return leg starts wherever the out leg ended and aims at the combat camera's pose
        // read each frame, so it follows a moving camera.
        lOriginPos = gameObject.transform.position;
        lOriginRot = gameObject.transform.rotation;

        while (lTimer < lDuration)
        {
            float lTimePercent = lTimer / lDuration;
            lTimer += Time.unscaledDeltaTime;

            transform.position = Vector3.Lerp(lOriginPos, m_CombatCamera.transform.position, lTimePercent);
            transform.rotation = Quaternion.Slerp(lOriginRot, m_CombatCamera.transform.rotation, lTimePercent);
            yield return null;
        }

        // Null means no move is running, which OnEnable and StopMerlokCamera check.
        m_CameraMovementCoroutine = null;
    }

    public void StopMerlokCamera()
    {
        if (m_CameraMovementCoroutine != null)
        {
            StopCoroutine(m_CameraMovementCoroutine);
        }

        m_CameraMovementCoroutine = null;

        // Reverses OnEnable: the combat camera renders again and the knight uses Camera.main.
        m_CombatCamera.ActivateCameraRendering();
        m_MerlokCamera.enabled = false;
        m_PlayerKnightController.SetCurrentCamera(Camera.main);
    }

    #region BelmeZa.IPoolableObject Members

    public void OnEnterPool()
    {
        StopMerlokCamera();
    }

    public void OnExitPool()
    {
        //Do Nothing
    }

    #endregion
}
