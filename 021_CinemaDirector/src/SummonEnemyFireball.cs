/*
 * A pooled fireball that flies a parabola over the ground plane from a spawn point to a landing
 * point. It then plays an explosion effect, creates the given enemy type next to it, and returns
 * itself to the pool.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class SummonEnemyFireball : MonoBehaviour, IPoolableObject
{
    private float mCurveCoefficient = 0;
    private float mHalfDistance = 0;
    private float mProgress = 0f;

    private Vector3 mSpawnPosition;
    private Vector3 mLandPosition;
    private Vector3 mTranslation;

    private float mCurveHeight = 0;

    private EEnemy mEnemyToSpawn;

    private RData m_ExplodeRData;

    public void Init(Vector3 aSpawnPosition, Vector3 aLandPosition, float aCurveHeight, EEnemy aEnemyToSpawn, RData aExplodeRData) //fb height from ground
    {
        aSpawnPosition.y = 0f;
        aLandPosition.y = 0f;

        mEnemyToSpawn = aEnemyToSpawn;
        mCurveHeight = aCurveHeight;
        mSpawnPosition = aSpawnPosition;
        mLandPosition = aLandPosition;
        m_ExplodeRData = aExplodeRData;

        mTranslation = mLandPosition - mSpawnPosition;
        mProgress = 0f;

        mHalfDistance = mTranslation.magnitude * 0.5f;
        // The parabola is zero at both ends and reaches the curve height at the midpoint. For
        // example, a distance of 10 and a height of 6 give -6/25 = -0.24. At a progress of 0, y is
        // -0.24 × 25 + 6 = 0.
        mCurveCoefficient = -mCurveHeight / Mathf.Pow(mTranslation.magnitude * 0.5f, 2);
        StartCoroutine(MoveToLandPos());
    }

    private IEnumerator MoveToLandPos()
    {
        while (mProgress < mTranslation.magnitude)
        {
            Vector3 lPosOffset = Vector3.Lerp(Vector3.zero, mTranslation, mProgress / mTranslation.magnitude);
            // Progress is measured in distance, so the squared term is the offset from the
            // midpoint of the path.
            lPosOffset.y = mCurveCoefficient * Mathf.Pow(mProgress - mHalfDistance, 2) + mCurveHeight;
            transform.position = mSpawnPosition + lPosOffset;
            // Progress advances 4 units per second, so a 10-unit flight takes 2.5 seconds.
            mProgress += Time.deltaTime * 4f;

            yield return null;
        }

        yield return null;
        SpawnEnemy();
    }

    private void SpawnEnemy()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(m_ExplodeRData, transform.position, Vector3.forward, 2f);

        //Spawn an enemy from spawnpoint at random pos
        Vector3 lSpawnPosition = transform.position - transform.forward;
        lSpawnPosition.y = 0f;
        MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(mEnemyToSpawn, lSpawnPosition);

        //Add to pool
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }

    #region IPoolableObject
    /// <summary>
    /// The pool hooks do nothing. Init resets all flight state instead.
    /// </summary>
    public void OnEnterPool() { }
    public void OnExitPool() { }
    #endregion
}
