/*
 * Base for enemies that turn toward their target at a capped rate taken from data instead of
 * turning at once, both while moving and whenever LookAtTarget is called. Subclasses supply the
 * data.
 */
using UnityEngine;
using BelmeZa;

public abstract class RotatingEnemy : EnemyController
{
    protected abstract RotatingEnemyData RotatingEnemyData { get; }

    /// <summary>
    /// Arena battles pick their target through UpdateArenaTarget. The first facing uses the base
    /// LookAtTarget rather than the capped override.
    /// </summary>
    protected override void OnEnterVortexSpawning()
    {
        base.OnEnterVortexSpawning();
        if (MonoSingleton<CombatManager>.Instance.MissionData.BattleType == EBattleType.ARENA)
        {
            UpdateArenaTarget();
        }
        else
        {
            UpdateTarget();
        }
        if (m_Target != null)
        {
            base.LookAtTarget();
        }
    }

    protected override void OnUpdateMoving()
    {
        LookAtTarget();
    }

    /// <summary>
    /// Turns at most m_RotationSpeed × deltaTime degrees per call, clamped to the remaining angle
    /// so it never overshoots. The sign of the cross product's up component picks the turning
    /// direction. For example, 180°/s at 60 fps gives 3° per frame. The angle is measured on
    /// VisualTransform, but the rotation is applied to the transform.
    /// </summary>
    protected override void LookAtTarget()
    {
        if (m_Target != null)
        {
            Vector3 vecToTarget = (m_Target.transform.position - transform.position);
            vecToTarget.y = 0;

            Vector3 forward = VisualTransform.forward;
            forward.y = 0;
            float angleDelta = RotatingEnemyData.m_RotationSpeed * Time.deltaTime;
            float targetAngleDelta = Vector3.Angle(forward, vecToTarget);
            if (angleDelta > targetAngleDelta)
            {
                angleDelta = targetAngleDelta;
            }

            Vector3 cross = Vector3.Cross(forward, vecToTarget);
            float rotationDir = Mathf.Sign(Vector3.Dot(cross, Vector3.up));
            transform.Rotate(0.0f, rotationDir * angleDelta, 0.0f);
        }
    }
}
