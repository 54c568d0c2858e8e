/*
 * Moves one toxic projectile, shown on a pooled fx object, toward a fixed point or a moving
 * transform. Init stores the flight settings, and Move restarts the MoveUpdate coroutine. Each
 * frame, MoveUpdate hits every enemy within the radius and stops at once if it finds any.
 * Otherwise it moves the projectile along two curves. OnMoveEnded fires when the projectile hits
 * something or when its flight time runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ToxicBehaviorProjectile : UnityBehaviour, IPoolableObject
{
  /// <summary>
  /// Raised once per flight, whether the projectile hit something or timed out.
  /// </summary>
  public Action<ToxicBehaviorProjectile> OnMoveEnded;

  public FXReference m_FXReference;
  private float m_Duration;
  private float m_Radius;
  private float m_NewY;
  private AnimationCurve m_AnimationCurveY;
  private AnimationCurve m_AnimationCurveXZ;
  private Transform m_Follow;
  private Vector3 m_ToGo;
  private PlayingFX m_Fx;
  private HitData m_HitData;

  public PlayingFX Fx
  {
    get { return m_Fx; }
  }

  public void Init(float a_Duration, float a_Radius, float a_NewY, AnimationCurve a_AnimationCurveY,
                   AnimationCurve a_AnimationCurveXZ, PlayingFX a_Fx, HitData a_HitData)
  {
    m_Duration = a_Duration;
    m_Radius = a_Radius;
    m_NewY = a_NewY;
    m_AnimationCurveY = a_AnimationCurveY;
    m_AnimationCurveXZ = a_AnimationCurveXZ;
    m_Fx = a_Fx;
    m_HitData = a_HitData;
  }

  public void Move(Vector3 a_ToGo)
  {
    m_ToGo = a_ToGo;
    // Clearing m_Follow makes the fixed point take priority over a transform set by an earlier
    // call.
    m_Follow = null;
    StopCoroutine("MoveUpdate");
    StartCoroutine("MoveUpdate");
  }
  public void Move(Transform a_ToGo)
  {
    m_Follow = a_ToGo;
    StopCoroutine("MoveUpdate");
    StartCoroutine("MoveUpdate");
  }

  private IEnumerator MoveUpdate()
  {
    float time = 0f;
    float ratio = 0f;
    Vector3 startingPosition = transform.position;
    // The ratio is capped at 1, so the last frame evaluates both curves at their end. With a 1.3 s
    // duration, after 0.65 s the ratio is 0.5.
    while (time < m_Duration)
    {
      time += Time.deltaTime;
      ratio = time / m_Duration;
      ratio = ratio <= 1f ? ratio : 1f;

      List<CharacterController> targetsInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Radius);
      if (targetsInRange.Count > 0)
      {
        for (int index = 0, count = targetsInRange.Count; index < count; ++index)
        {
          targetsInRange[index].ReceiveHit(m_HitData);
        }
        // The flight stops at the first frame that finds an enemy, and every enemy in range is hit
        // once.
        break;
      }
      else
      {
        // The followed transform is read every frame, so the projectile tracks a moving target.
        Vector3 newPos = Vector3.Lerp(startingPosition, m_Follow != null ? m_Follow.position : m_ToGo, m_AnimationCurveXZ.Evaluate(ratio));
        // Height moves between the start height and m_NewY, not toward the target's height. Where
        // the projectile lands vertically depends on the value of m_AnimationCurveY at 1.
        newPos.y = Mathf.Lerp(startingPosition.y, m_NewY, m_AnimationCurveY.Evaluate(ratio));
        transform.position = newPos;
      }

      yield return null;
    }

    if (OnMoveEnded != null)
    {
      OnMoveEnded(this);
    }
  }

  #region IPoolableObject
  public void OnExitPool()
  {
  }

  public void OnEnterPool()
  {
    // Stops the flight when the fx is returned to the pool, so a pooled object does not keep
    // moving or hitting.
    StopCoroutine("MoveUpdate");
  }
  #endregion IPoolableObject

}
