/*
 * Drops a ring of walls around the behavior's position and destroys each one after a delay with an
 * area hit. When the phase ends normally, it also explodes at every wall spot. InitialisePhase
 * builds the hit data and starts AddFallingWalls, which places one wall per cooldown. Each wall is
 * tracked as a ProtectionBehaviorWall whose timer CoroutineUpdate counts down. Wall positions are
 * also kept separately, so ManagePhaseDone can hit those spots again after the walls are gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BelmeZa;

public class ProtectionBehavior : ComboPowerBehavior
{
    private ProtectionBehaviorData m_TypedData;
    private List<ProtectionBehaviorWall> m_WallList;
    /// <summary>
    /// Every spot where a wall landed, kept even after that wall is destroyed and removed from
    /// m_WallList.
    /// </summary>
    private List<Vector3> m_ExplosionPosList;
    private HitData m_HitData;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ProtectionBehaviorData;
        m_WallList = new List<ProtectionBehaviorWall>();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
        m_ExplosionPosList = new List<Vector3>();

        // One HitData serves every wall landing and every end explosion, with impact FX taken from
        // the "Power" pool.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
        m_HitData.HitFX = m_TypedData.m_ImpactFx;
        m_HitData.FxPoolName = "Power";

        StartCoroutine("AddFallingWalls");
    }

    public override void ActivateEffects()
    {
    }

    IEnumerator AddFallingWalls()
    {
        float cooldown = 0;
        PlayingFX wall = null;
        float angle = 0;
        // Spreads walls evenly on a circle. With the default count of 4 the step is 90, giving
        // walls at 0, 90, 180 and 270 degrees. The Range attribute on m_WallCount keeps inspector
        // values at 1 or more.
        float angleIncrementer = 360f / m_TypedData.m_WallCount;

        for (int i = 0; i < m_TypedData.m_WallCount; i++)
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_FallSfx);
            wall = PlayComboFX(m_TypedData.m_WallFx, transform.position, Vector3.zero, m_RemainingTime, -1);
            wall.transform.eulerAngles = new Vector3(0, angle, 0);
            // After the rotation, moving along the wall's own forward places it
            // m_WallPositionOffset (default 3.5) out from the centre in that direction.
            wall.transform.position = wall.transform.position + wall.transform.forward * m_TypedData.m_WallPositionOffset;
            angle += angleIncrementer;
            m_WallList.Add(new ProtectionBehaviorWall(wall, m_TypedData.m_WaitForWallDestruction));
            m_ExplosionPosList.Add(wall.transform.position);
            cooldown = m_TypedData.m_WallDropCooldown;

            // Waits frame by frame for m_WallDropCooldown (default 0.33 s), so four walls take
            // about a second to appear.
            while (cooldown > 0)
            {
                cooldown -= Time.deltaTime;
                yield return null;
            }
        }
    }

    protected override void CoroutineUpdate()
    {
        base.CoroutineUpdate();

        // Each frame, every wall's timer drops by the frame time. A wall that reaches zero plays
        // the land sound and the destruction FX, hits enemies around it and returns its FX to the
        // pool.
        if (m_WallList != null && m_WallList.Count > 0)
        {
            for (int i = 0; i < m_WallList.Count; i++)
            {
                m_WallList[i].Countdown(Time.deltaTime);

                if (m_WallList[i].IsDelayEnd)
                {
                    MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LandSfx);

                    Transform wallTransform = m_WallList[i].BaseFx.transform;
                    PlayingFX destructionFx = PlayComboFX(m_TypedData.m_WallDestructionFx, wallTransform.position, Vector3.zero, m_RemainingTime, -1);
                    destructionFx.transform.eulerAngles = wallTransform.eulerAngles;
                    HitEnemies(wallTransform.position);

                    m_WallList[i].BaseFx.AddToPool();
                }
            }

            // Removal happens in a second pass that walks backwards, so RemoveAt does not shift
            // walls that have not been checked yet.
            for (int i = m_WallList.Count - 1; i > -1; i--)
            {
                if (m_WallList[i].IsDelayEnd)
                {
                    m_WallList.RemoveAt(i);
                }
            }
        }
    }

    private void HitEnemies(Vector3 a_Position)
    {
        // Every enemy within m_AttackRadius of the position receives the shared hit.
        CharacterController[] enemyTargetList = CombatEnemyUtil.GetEnemiesInRange(a_Position, m_TypedData.m_AttackRadius).ToArray();

        for (int i = 0; i < enemyTargetList.Length; ++i)
        {
            enemyTargetList[i].ReceiveHit(m_HitData);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopCoroutine("AddFallingWalls");

        if (m_WallList != null)
        {
            m_WallList.Clear();
            m_WallList = null;
        }

        // On a normal end, every recorded wall position explodes and hits again, including walls
        // already destroyed by their timers. A canceled phase skips all explosions.
        if (m_ExplosionPosList != null && !aIsPhaseCanceled)
        {
            for (int i = m_ExplosionPosList.Count, j = 0; j < i; j++)
            {
                PlayComboFX(m_TypedData.m_ExplosionFx, m_ExplosionPosList[j], Vector3.zero, 1.5f, -1);
                HitEnemies(m_ExplosionPosList[j]);
            }

            m_ExplosionPosList.Clear();
            m_ExplosionPosList = null;
        }
    }
}
