/*
 * Positions the combat camera rig by priority. MoveTo and MoveToFollowTarget run the Move
 * coroutine, FollowTarget snaps at once, and LateUpdate then keeps a stored follow in step every
 * frame. Accepts reads the shared state m_Priority, m_IsMoving and m_Follow, so a request only
 * takes over when the rig is idle or when its priority is at least the current one. A finished
 * plain move drops back to LOW, while a move that ends in a follow keeps its priority. Shakes run
 * separately in FixedUpdate on the lens, and the side colliders can be switched on after a delay.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The combat camera rig (Camera.main's parent). It moves to a placement over a duration, follows a
/// target (position at target + offset, looking at the target, each capped by its max speed), or
/// stays idle. A move or follow of a lower priority than the running one is ignored. Shakes offset
/// the lens; the side colliders keep characters inside the view during a fight.
/// </summary>
public class CombatCamera : MonoBehaviour
{
    public Transform m_Lens;
    public Renderer m_BGRenderer;
    public GameObject m_LeftCombatCollider;
    public GameObject m_RightCombatCollider;
    public GameObject m_ShieldHUDCollider;

    /// <summary>
    /// Priority of the running move or follow. It only matters while m_IsMoving or m_Follow is set,
    /// and it goes back to LOW once the rig is idle.
    /// </summary>
    private CAM_PRIORITY m_Priority = CAM_PRIORITY.LOW;
    private bool m_IsMoving;
    private CamFollowTarget m_Follow;
    /// <summary>
    /// Lets LateUpdate pause tracking without dropping m_Follow; it starts true.
    /// </summary>
    private bool m_IsFollowingTarget = true;
    private Coroutine m_MoveRoutine;
    private Coroutine m_CollisionRoutine;

    private CamShake m_CamShake;
    private Vector3 m_LensRestPosition;

    private void Awake()
    {
        if (m_Lens != null)
        {
            // The rest position is read once here, so every shake returns the lens to the place it
            // had in the scene.
            m_LensRestPosition = m_Lens.localPosition;
        }
    }

    public bool IsFollowingTarget
    {
        get { return m_IsFollowingTarget; }
        set { m_IsFollowingTarget = value; }
    }

    /// <summary>
    /// An idle rig takes any request; otherwise an equal priority also wins. A higher-priority
    /// follow ignores a lower MoveTo, while a request of the same priority replaces the running
    /// one.
    /// </summary>
    private bool Accepts(CAM_PRIORITY aPriority)
    {
        return (!m_IsMoving && m_Follow == null) || aPriority >= m_Priority;
    }

    public void SetTransform(Transform aTransform)
    {
        transform.position = aTransform.position;
        transform.rotation = aTransform.rotation;
    }

    public void SetIdle()
    {
        // The move is stopped first so its coroutine cannot later set m_Follow or snap the rig
        // after it went idle.
        StopMove();
        m_Follow = null;
        m_Priority = CAM_PRIORITY.LOW;
    }

    public void MoveTo(CamMoveTo aMoveTo, CAM_PRIORITY aPriority)
    {
        if (!Accepts(aPriority))
        {
            return;
        }
        StopMove();
        // m_Follow is cleared so LateUpdate does not pull the rig back while the move runs.
        m_Follow = null;
        m_Priority = aPriority;
        m_MoveRoutine = StartCoroutine(Move(aMoveTo.m_Pos, aMoveTo.m_Ori, null));
    }

    public void FollowTarget(CamFollowTarget aFollow, CAM_PRIORITY aPriority)
    {
        if (!Accepts(aPriority))
        {
            return;
        }
        StopMove();
        m_Priority = aPriority;
        m_Follow = aFollow;
        // Snapping here, before LateUpdate's capped speeds apply, starts the follow exactly on
        // target; the rotation looks from the new position.
        transform.position = FollowPosition(aFollow);
        transform.rotation = FollowRotation(aFollow, transform.position);
        ApplyFOV(aFollow);
    }

    public void MoveToFollowTarget(CamFollowTarget aFollow, float aDuration, CAM_PRIORITY aPriority)
    {
        if (!Accepts(aPriority))
        {
            return;
        }
        StopMove();
        // m_Follow stays null until Move ends, so LateUpdate leaves the rig to the coroutine.
        m_Follow = null;
        m_Priority = aPriority;
        // This move has no destination transform. Move reads the follow placement every frame
        // instead, so aFollow must not be null. The same object serves as both halves, so position
        // and rotation share aDuration.
        CamMoveToBase lMove = new CamMoveToBase(null, aDuration, aPriority);
        m_MoveRoutine = StartCoroutine(Move(lMove, lMove, aFollow));
    }

    private void StopMove()
    {
        if (m_MoveRoutine != null)
        {
            StopCoroutine(m_MoveRoutine);
            m_MoveRoutine = null;
        }
        // Cleared even when no routine was running, so Accepts sees the rig as free of a move.
        m_IsMoving = false;
    }

    /// <summary>
    /// Moves from the current placement to aPos/aOri's destination (or to the follow placement
    /// when aFollow is given), along each half's curve, then follows aFollow if any.
    /// </summary>
    private IEnumerator Move(CamMoveToBase aPos, CamMoveToBase aOri, CamFollowTarget aFollow)
    {
        m_IsMoving = true;
        Vector3 lStartPos = transform.position;
        Quaternion lStartRot = transform.rotation;
        float lTime = 0f;
        // Runs until the longer half ends, and each half eases against its own duration. With
        // position at 1 s and orientation at 0.5 s, the rotation reaches its target at 0.5 s and
        // holds there while the position keeps moving.
        float lDuration = Mathf.Max(aPos.m_Duration, aOri.m_Duration);
        while (lTime < lDuration)
        {
            lTime += Time.deltaTime;
            // With a follow, the destination is recomputed every frame, so the rig lands on a
            // moving target rather than on the spot the target had at the start.
            Vector3 lDestPos = aFollow != null ? FollowPosition(aFollow) : aPos.m_To.position;
            Quaternion lDestRot = aFollow != null ? FollowRotation(aFollow, lDestPos) : aOri.m_To.rotation;
            // Always interpolates from the start placement, not the current one, so the curve
            // alone shapes the motion.
            transform.position = Vector3.Lerp(lStartPos, lDestPos, Evaluate(aPos, lTime));
            transform.rotation = Quaternion.Slerp(lStartRot, lDestRot, Evaluate(aOri, lTime));
            yield return null;
        }
        // Snaps to the exact end, so a curve that does not finish at 1 still leaves the rig on its
        // destination; a follow also applies its FOV here.
        if (aFollow != null)
        {
            transform.position = FollowPosition(aFollow);
            transform.rotation = FollowRotation(aFollow, transform.position);
            ApplyFOV(aFollow);
        }
        else
        {
            transform.position = aPos.m_To.position;
            transform.rotation = aOri.m_To.rotation;
        }
        m_IsMoving = false;
        m_MoveRoutine = null;
        // The follow is handed to LateUpdate only now, after m_IsMoving is false, so the two never
        // drive the rig in the same frame. The priority is kept for a follow and dropped to LOW
        // otherwise.
        m_Follow = aFollow;
        if (aFollow == null)
        {
            m_Priority = CAM_PRIORITY.LOW;
        }
    }

    private static float Evaluate(CamMoveToBase aMove, float aTime)
    {
        // A zero or negative duration completes at once and avoids a division by zero; without a
        // curve the ratio is linear.
        if (aMove.m_Duration <= 0f)
        {
            return 1f;
        }
        float lRatio = Mathf.Clamp01(aTime / aMove.m_Duration);
        return aMove.m_Curve != null ? aMove.m_Curve.Evaluate(lRatio) : lRatio;
    }

    private static Vector3 FollowPosition(CamFollowTarget aFollow)
    {
        return aFollow.m_Pos.m_Target.position + aFollow.m_Pos.m_Offset;
    }

    private static Quaternion FollowRotation(CamFollowTarget aFollow, Vector3 aFromPos)
    {
        Vector3 lLook = aFollow.m_Ori.m_Target.position - aFromPos;
        // A zero look vector, when the position sits on the orientation target, falls back to
        // identity because LookRotation cannot use it.
        return lLook.sqrMagnitude > 0f ? Quaternion.LookRotation(lLook) : Quaternion.identity;
    }

    private void ApplyFOV(CamFollowTarget aFollow)
    {
        // Uses the lens's camera, or the first child camera when no lens is set; the FOV comes
        // from the position half of the follow.
        Camera lCamera = m_Lens != null ? m_Lens.GetComponent<Camera>() : GetComponentInChildren<Camera>();
        if (lCamera != null)
        {
            lCamera.fieldOfView = aFollow.m_Pos.FOV;
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after the targets' own Update, so the rig follows where they are this
        // frame; both targets must still exist.
        if (m_Follow != null && !m_IsMoving && m_IsFollowingTarget && m_Follow.m_Pos.m_Target != null && m_Follow.m_Ori.m_Target != null)
        {
            Vector3 lPos = FollowPosition(m_Follow);
            // A max speed of 0 or less snaps to the target. Otherwise the step is capped: at 10
            // units/s and 0.02 s per frame the rig moves at most 0.2 units.
            transform.position = m_Follow.m_Pos.m_MoveMaxSpeed > 0f ? Vector3.MoveTowards(transform.position, lPos, m_Follow.m_Pos.m_MoveMaxSpeed * Time.deltaTime) : lPos;
            // The rotation aims from the capped position, so the view stays on the target even
            // while the rig lags behind.
            Quaternion lRot = FollowRotation(m_Follow, transform.position);
            transform.rotation = m_Follow.m_Ori.m_RotMaxSpeed > 0f ? Quaternion.RotateTowards(transform.rotation, lRot, m_Follow.m_Ori.m_RotMaxSpeed * Time.deltaTime) : lRot;
        }
    }

    #region Shake

    /// <summary>
    /// Replaces any running shake; the lens keeps its current offset until the next FixedUpdate
    /// step.
    /// </summary>
    public void AddCameraShake(CamShake aCamShake)
    {
        m_CamShake = aCamShake;
        m_CamShake.Reset();
    }

    public void StopCamShake()
    {
        m_CamShake = null;
        if (m_Lens != null)
        {
            m_Lens.localPosition = m_LensRestPosition;
        }
    }

    private void FixedUpdate()
    {
        if (m_CamShake == null || m_Lens == null)
        {
            return;
        }
        if (m_CamShake.m_CurTimeLeft > 0f)
        {
            // Time left counts unscaled time, so slowed time does not lengthen the shake. Each
            // step multiplies the intensity by m_Damping: with 0.9, about 0.35 of it is left after
            // 10 steps.
            m_CamShake.m_CurTimeLeft -= Time.unscaledDeltaTime;
            m_CamShake.m_CurIntensity *= m_CamShake.m_Damping;
            // Each step picks a fresh random offset from the rest position instead of adding to
            // the last one, so the lens never drifts.
            m_Lens.localPosition = m_LensRestPosition + Random.insideUnitSphere * m_CamShake.m_CurIntensity * Time.deltaTime;
        }
        else
        {
            StopCamShake();
        }
    }

    #endregion

    #region Colliders and rendering

    public void SetCombatCollisionsActive(bool aActive, float aDelay = 0f)
    {
        // A pending delayed activation is cancelled first, so an older timer cannot undo a later
        // deactivate call.
        if (m_CollisionRoutine != null)
        {
            StopCoroutine(m_CollisionRoutine);
            m_CollisionRoutine = null;
        }
        // Only activation is delayed; deactivation, and activation with a zero delay, act at once.
        if (aActive && aDelay > 0f)
        {
            m_CollisionRoutine = StartCoroutine(ActivateCollisionsAfter(aDelay));
        }
        else
        {
            SetCollidersActive(aActive);
        }
    }

    private IEnumerator ActivateCollisionsAfter(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        SetCollidersActive(true);
        m_CollisionRoutine = null;
    }

    private void SetCollidersActive(bool aActive)
    {
        if (m_LeftCombatCollider != null)
        {
            m_LeftCombatCollider.SetActive(aActive);
        }
        if (m_RightCombatCollider != null)
        {
            m_RightCombatCollider.SetActive(aActive);
        }
    }

    public void SetShieldHUDColiderActive(bool aActive)
    {
        if (m_ShieldHUDCollider != null)
        {
            m_ShieldHUDCollider.SetActive(aActive);
        }
    }

    public void ActivateCameraRendering()
    {
        SetCamerasEnabled(true);
    }

    public void DeactivateCameraRendering()
    {
        SetCamerasEnabled(false);
    }

    private void SetCamerasEnabled(bool aEnabled)
    {
        // Passing true includes cameras on inactive children, so they are switched too.
        foreach (Camera lCamera in GetComponentsInChildren<Camera>(true))
        {
            lCamera.enabled = aEnabled;
        }
    }

    public void SetMagicFluff(GameObject aMagicFluff, LevelLoader.MagicFluff aParams)
    {
        // Parented to the lens with worldPositionStays false, so it keeps its local offset
        // relative to the lens and moves with shakes.
        aMagicFluff.transform.SetParent(m_Lens != null ? m_Lens : transform, false);
        MagicFluff lFluff = aMagicFluff.GetComponent<MagicFluff>();
        if (lFluff != null)
        {
            lFluff.Init(aParams);
        }
    }

    #endregion
}
