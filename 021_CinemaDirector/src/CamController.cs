/*
 * Serializable data objects that describe camera requests, each split into a position part and an
 * orientation part that carry a priority. CamFollowTarget builds both parts for one target
 * Transform. The position part adds an offset, a move speed, a FOV and a ZMax, and the orientation
 * part adds a rotation speed. CamMoveTo builds both parts to reach a destination Transform over a
 * duration shaped by a curve. Every part gets its priority from CamDataBase, which defaults to
 * LOW.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CamFollowTarget
{
    public CamFollowTargetPos m_Pos;
    public CamFollowTargetOri m_Ori;

    public CamFollowTarget(Transform aTarget, Vector3 aOffset, float aMoveMaxSpeed, float aRotMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false)
    {
        m_Pos = new CamFollowTargetPos(aTarget, aOffset, aMoveMaxSpeed, aPriority, aTeleportOnStart);
        m_Ori = new CamFollowTargetOri(aTarget, aRotMaxSpeed, aPriority, aTeleportOnStart);
    }
}

[System.Serializable]
public class CamFollowTargetPos : CamFollowTargetBase
{
    private float m_ZMax = 1000.0f;
    /// <summary>
    /// A stored 0 counts as unset: setting ZMax to 0 and reading it back returns 1000, so 0 can
    /// never be read as a real value.
    /// </summary>
    public float ZMax { get { return m_ZMax == 0 ? 1000.0f : m_ZMax; } set { m_ZMax = value; } }
    private float m_FieldOfView = 60.0f;
    /// <summary>
    /// Same rule as ZMax: a stored 0 reads back as 60.
    /// </summary>
    public float FOV { get { return m_FieldOfView == 0 ? 60.0f : m_FieldOfView; } set { m_FieldOfView = value; } }
    public float m_MoveMaxSpeed;
    public Vector3 m_Offset;

    public CamFollowTargetPos(Transform aTarget, Vector3 aOffset, float aMoveMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false)
        : base(aTarget, aPriority)
    {
        this.m_Offset = aOffset;
        this.m_MoveMaxSpeed = aMoveMaxSpeed;
        m_FieldOfView = 60f;
    }
}

[System.Serializable]
public class CamFollowTargetOri : CamFollowTargetBase
{
    public float m_RotMaxSpeed;

    public CamFollowTargetOri(Transform aTarget, float aRotMaxSpeed, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false)
        : base(aTarget, aPriority)
    {
        this.m_RotMaxSpeed = aRotMaxSpeed;
    }
}

[System.Serializable]
public class CamFollowTargetBase : CamDataBase
{
    public Transform m_Target;

    public CamFollowTargetBase(Transform aTarget, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, bool aTeleportOnStart = false)
        : base(aPriority)
    {
        this.m_Target = aTarget;
    }
}

[System.Serializable]
public class CamMoveTo
{
    public CamMoveToBase m_Pos;
    public CamMoveToBase m_Ori;

    public CamMoveTo(Transform aDest, float aDuration, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, AnimationCurve aCurve = null)
    {
        // Each part gets its own CamMoveToBase. With a null curve each builds its own default
        // curve, while a passed curve is shared by both parts.
        this.m_Pos = new CamMoveToBase(aDest, aDuration, aPriority, aCurve);
        this.m_Ori = new CamMoveToBase(aDest, aDuration, aPriority, aCurve);
    }

    public CamMoveTo(CamMoveToBase aPos, CamMoveToBase aOri)
    {
        this.m_Pos = aPos;
        this.m_Ori = aOri;
    }

    public CamMoveTo(CamMoveToBase aPosAndOri)
    {
        this.m_Pos = aPosAndOri;
        // m_Pos keeps the caller's instance while m_Ori is a copy, so later edits to the caller's
        // object change the position part only. The copy still shares the same Transform and curve
        // objects.
        this.m_Ori = new CamMoveToBase(aPosAndOri);
    }
}

[System.Serializable]
public class CamMoveToBase : CamDataBase
{
    public Transform m_To;
    public float m_Duration;
    public AnimationCurve m_Curve;

    public CamMoveToBase(Transform aDest, float aDuration, CAM_PRIORITY aPriority = CAM_PRIORITY.LOW, AnimationCurve aCurve = null)
        : base(aPriority)
    {
        // The default curve eases from 0 at time 0 to 1 at time 1.
        if (aCurve == null)
            aCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        this.m_To = aDest;
        this.m_Duration = aDuration;
        this.m_Curve = aCurve;
    }

    public CamMoveToBase(CamMoveToBase aCamMoveToBase)
    {
        // A null curve is filled in on the source object too, so the source and the copy end up
        // sharing one default curve.
        if (aCamMoveToBase.m_Curve == null)
            aCamMoveToBase.m_Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        this.m_To = aCamMoveToBase.m_To;
        this.m_Duration = aCamMoveToBase.m_Duration;
        this.m_Curve = aCamMoveToBase.m_Curve;
        // The parameterless base constructor set LOW, and this line overwrites it with the
        // source's priority.
        this.m_Priority = aCamMoveToBase.m_Priority;
    }
}


[System.Serializable]
public class CamDataBase
{
    public CAM_PRIORITY m_Priority;

    public CamDataBase()
    {
        this.m_Priority = CAM_PRIORITY.LOW;
    }

    public CamDataBase(CAM_PRIORITY aPriority)
    {
        this.m_Priority = aPriority;
    }
}
