/*
 * Abstract base for scan flow controllers. It holds the Scanner and the mech podium positions,
 * declares the steps each flow must supply, and gives scan-only camera animations as defaults that
 * subclasses override. It also supplies a SmoothMove coroutine that eases a transform between two
 * points.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public abstract class ScanFlowController : MonoBehaviour
{
    protected Scanner m_Scanner;

    protected Vector3 m_MechPodiumPos = Vector3.zero;

    protected Vector3 m_MechOutPos = new Vector3(-20f, 0f, 0f);

    public virtual EScanFlowType FlowType { get; protected set; }

    public Vector3 MechInPos
    {
        get
        {
            // Falls back to (-4,0,0) when there is no controlled mech or no mech data; otherwise
            // it is the podium plus the mech's m_MechPodiumOffset, so a podium of (-4,0,0) with an
            // offset of (1,0,0) gives (-3,0,0).
            Vector3 mechInPos = new Vector3(-4f, 0f, 0f);
            if (MonoSingleton<CombatManager>.Instance.GetControlledMech() != null && MonoSingleton<CombatManager>.Instance.GetControlledMech().GetMechData() != null)
            {
                mechInPos = MechPodiumPos + MonoSingleton<CombatManager>.Instance.GetControlledMech().GetMechData().m_MechPodiumOffset;
            }
            return mechInPos;
        }
    }

    public Vector3 MechPodiumPos
    {
        get
        {
            return m_MechPodiumPos;
        }
    }

    public abstract void Init(Scanner aScanner);

    public abstract void PlayFlourishAnim();

    public abstract void CameraDownAnimCompleted();

    public abstract void OnCameraDownFromScanForReal();

    public abstract void OnEnterIntroState();

    public abstract void StartScanFX();

    public abstract void PlayGoUpAnim();

    public abstract void StartScanningState();

    public abstract void UpdateReadyToScanState();

    public abstract void ShowShield();

    public abstract void StartPlayerCharacterEntrance();

    public virtual void OnEnterPresentationState()
    {
    }

    public virtual void OnEnterEvalState()
    {
    }

    public virtual void HideEnemyAndPodiums()
    {
    }

    public virtual void DeleteCurrentMech()
    {
    }

    /// <summary>
    /// The default takes one frame and shows nothing.
    /// </summary>
    public virtual IEnumerator ShowPowerName()
    {
        yield return null;
    }

    public virtual void OnEnterReadyToScanState()
    {
    }

    public virtual void PlayGoDownFromScanAnim()
    {
        m_Scanner.m_WorldCamera.PlayGoDownScanOnly();
    }

    public virtual void StopSpecificCoroutines()
    {
    }

    protected virtual void PlayGoBackFromFightAnim()
    {
        m_Scanner.m_WorldCamera.PlayGoBackFromFightScanOnly();
    }

    protected virtual void PlayGoToFightAnim()
    {
        m_Scanner.m_WorldCamera.PlayGoToFightScanOnlyAnim();
    }

    /// <summary>
    /// t grows by deltaTime/seconds each frame, so 1 s at 60 fps takes about 60 frames. The loop
    /// runs until t passes 1, and since SmoothStep clamps t to 1 the last frame lands exactly on
    /// endpos. With seconds of 0, t becomes infinite and the move ends after one frame.
    /// </summary>
    protected IEnumerator SmoothMove(Transform aTransform, Vector3 startpos, Vector3 endpos, float seconds, System.Action aCallback = null)
    {
        float t = 0f;
        while (t <= 1f)
        {
            t += Time.deltaTime / seconds;
            // A null or destroyed transform is skipped, but the timing still runs and the callback
            // still fires.
            if (aTransform != null)
            {
                aTransform.position = Vector3.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, t));
            }
            yield return null;
        }
        // The callback fires only after the final frame has set the end position.
        if (aCallback != null)
        {
            aCallback();
        }
    }
}
