/*
 * Moves one pooled knight FX in a fixed direction and hits every targetable enemy that comes
 * within its radius. It stays inert until Init and CreateTargetHelper have been called. Update
 * then keeps the trail glued to it and moves it in COLLISION_DETECTION_COUNT sub-steps, refreshing
 * targets after each one. Once it is outside the arena it raises OnMovingEnd and drops its target
 * helper, which stops further updates; entering the pool drops the helper too.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class KnightBehaviorKnight : UnityBehaviour, IPoolableObject
{
    public System.Action<KnightBehaviorKnight> OnMovingEnd;
    /// <summary>
    /// Each frame's movement is split into this many steps with a target refresh after each: speed
    /// 20 at 0.02 s per frame moves 0.4 units as two 0.2 steps.
    /// </summary>
    private const int COLLISION_DETECTION_COUNT = 2;

    private TargetHelper m_TargetHelper;
    private HitData m_HitData;
    private Vector3 m_Dir;
    private float m_Radius;
    private float m_Speed;

    public PlayingFX m_Fx;
    public PlayingFX m_TrailRef;

    public void Init(float a_Speed, float a_Radius, Vector3 a_Dir, HitData a_HitData, PlayingFX a_Fx, PlayingFX a_TrailRef)
    {
        m_Speed = a_Speed;
        m_Radius = a_Radius;
        m_Dir = a_Dir;
        m_HitData = a_HitData;
        m_Fx = a_Fx;
        m_TrailRef = a_TrailRef;
    }

    public void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded
            , RefreshTargetRule = RefreshTargetRule
        };
    }

    private void DeleteTargetHelper()
    {
        if (m_TargetHelper == null)
            return;

        // Detaching both callbacks before clearing keeps the helper from calling back into this
        // knight.
        m_TargetHelper.OnCharacterAdded = null;
        m_TargetHelper.RefreshTargetRule = null;
        m_TargetHelper.ClearTargets();
        m_TargetHelper = null;
    }

    /// <summary>
    /// Registered as the helper's OnCharacterAdded callback; untargetable characters are skipped.
    /// </summary>
    private void OnCharacterAdded(CharacterController aCharacter)
    {
        if (aCharacter.IsTargetable() == false)
            return;

        aCharacter.ReceiveHit(m_HitData);
    }

    private List<CharacterController> RefreshTargetRule()
    {
        // Candidates are re-evaluated around the knight's current position, so the hit area moves
        // with it.
        return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_Radius);
    }

    private void Update()
    {
        if (m_TargetHelper == null)
            return;

        // The trail is copied onto the knight's pose every frame rather than relying on parenting
        // alone.
        m_TrailRef.transform.rotation = transform.rotation;
        m_TrailRef.transform.position = transform.position;

        if (!CombatManager.Instance.IsPositionInsideArena(transform.position))
        {
            if (null != OnMovingEnd)
            {
                // The owner pools this knight's FX and trail inside this callback, before the
                // helper is deleted below.
                OnMovingEnd(this);
            }

            DeleteTargetHelper();

            return;
        }

        for (int i = 0; i < COLLISION_DETECTION_COUNT; ++i)
        {
            transform.position += m_Dir * (m_Speed / COLLISION_DETECTION_COUNT) * Time.deltaTime;
            m_TargetHelper.UpdateTargets();
        }
    }

    public void OnEnterPool()
    {
        DeleteTargetHelper();
    }

    public void OnExitPool() { }
}
