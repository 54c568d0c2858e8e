/*
 * A pooled projectile that hovers above a caster at a horizontal offset until it has a target,
 * then flies to that target and reports the hit. Init places it and either starts the attack or
 * follows the caster, which raises OnEnemyRequest every frame so the owner can supply a target
 * through SetEnemy. Coroutines are started and stopped by name, so the two string constants must
 * match the coroutine method names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class Wasp : UnityBehaviour, IPoolableObject
{
    #region Public Fields
    public Action<Wasp> OnEnemyRequest;
    public Action<CharacterController, Wasp> OnAttackEnemy;
    public GameObject m_Trail;
    public GameObject m_PixelTrail;
    #endregion Public Fields

    #region Private Fields
    private CharacterController m_Caster;
    private CharacterController m_Enemy;
    private WaspMissileData m_WaspData;
    private Vector3 m_PositionOffset;
    private const string ATTACK_ID = "Attack";
    private const string FOLLOW_CASTER_ID = "FollowCaster";
    #endregion Private Fields

    #region Public Methodes
    public void Init(CharacterController a_Caster, CharacterController a_Enemy, WaspMissileData aData, Vector3 a_PositionOffset)
    {
        m_Caster = a_Caster;
        m_Enemy = a_Enemy;
        m_WaspData = aData;
        m_PositionOffset = a_PositionOffset;
        SetPosition();
        ActivateTrail(true);

        if (a_Enemy != null)
        {
            SetEnemy(a_Enemy);
        }
        else
        {
            StopCoroutine(FOLLOW_CASTER_ID);
            StartCoroutine(FOLLOW_CASTER_ID);
        }
    }

    private void SetPosition()
    {
        Vector3 newPosition = Vector3.zero;
        newPosition.x = m_Caster.VisualReference.OverheadTransform.position.x + m_PositionOffset.x;
        // Height comes from the overhead point alone; the offset's y is ignored.
        newPosition.y = m_Caster.VisualReference.OverheadTransform.position.y;
        newPosition.z = m_Caster.VisualReference.OverheadTransform.position.z + m_PositionOffset.z;
        transform.position = newPosition;
    }

    public void SetEnemy(CharacterController a_Enemy)
    {
        // Stopping both coroutines first keeps a repeated SetEnemy from running two flights at
        // once.
        StopCoroutine(FOLLOW_CASTER_ID);
        m_Enemy = a_Enemy;
        StopCoroutine(ATTACK_ID);
        StartCoroutine(ATTACK_ID);
    }
    #endregion Public Methodes

    #region Coroutine
    IEnumerator FollowCaster()
    {
        // An extreme sentinel, so the first frame repositions the wasp.
        Vector3 lastCasterPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        while (true)
        {
            if (m_Caster.transform.position != lastCasterPosition)
            {
                SetPosition();
                lastCasterPosition = m_Caster.transform.position;
            }
            if (OnEnemyRequest != null)
            {
                OnEnemyRequest(this);
            }
            yield return 0;
        }
    }
    IEnumerator Attack()
    {
        float time = 0;
        Vector3 startingPosition = transform.position;
        // The target's hit point is re-read each frame, so the flight tracks a moving enemy. With
        // a duration of 0.5, after 0.25 s the ratio is 0.5 (halfway). The last frame can push the
        // ratio past 1, which Vector3.Lerp clamps.
        while (time <= m_WaspData.m_ProjectileAttackDuration)
        {
            time += Time.deltaTime;
            float ratio = time / m_WaspData.m_ProjectileAttackDuration;
            transform.position = Vector3.Lerp(startingPosition, m_Enemy.VisualReference.HitFXParent.transform.position, ratio);
            yield return 0;
        }

        // Raised once, after the flight ends.
        if (OnAttackEnemy != null)
        {
            OnAttackEnemy(m_Enemy, this);
        }
    }
    #endregion Coroutine

    #region IPoolableObject implementation
    public void OnEnterPool()
    {
        ActivateTrail(false);
    }

    public void OnExitPool()
    {
        // Trails stay off on leaving the pool; Init turns them on only after SetPosition.
        ActivateTrail(false);
    }

    private void ActivateTrail(bool a_IsTrailActivate)
    {
        m_Trail.SetActive(a_IsTrailActivate);
        m_PixelTrail.SetActive(a_IsTrailActivate);
    }
    #endregion IPoolableObject implementation
}
