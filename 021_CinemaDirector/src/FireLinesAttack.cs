/*
 * Drops two bombs from 10 units above random points near the combat center. Each explosion spawns
 * two fire lines through the explosion point: one rotated 90 degrees and moved onto the center's
 * z, and one moved onto the center's x. Bombs and lines are kept in lists and removed when their
 * PlayingFX returns to the pool. CancelBomb stops the latest attack sound, unsubscribes and kills
 * everything, and nulls both lists. Init creates the lists, so it must run before any launch and
 * again after a cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;
 
public class FireLinesAttack : MonoBehaviour
{
    #region Fields
    public RData m_FireLinesAttack_Bomb;
    public RData m_FireLinesAttack_Fire;

    private int m_Damage;
    private const float BOMB_LIFETIME = 7f;
    private const float FIRE_LIFETIME = 6f;
    /// <summary>
    /// Stored at launch so that OnExplode can align both fire lines to the combat center.
    /// </summary>
    private Vector3 m_BasePosition;

    private CharacterController m_Caster;
    private List<Bomb> m_Bombs;
    private List<FireLine> m_FireLines;
    private AudioObject m_AttackSFX;
    #endregion

    #region Public Methods
    public void Init(CharacterController aCaster)
    {
        m_Caster = aCaster;
        m_Bombs = new List<Bomb>();
        m_FireLines = new List<FireLine>();
    }

    public void LaunchTwoBombsOnLine(Vector3 aCombatCenter, float aRadius, int aDamage)
    {
        m_BasePosition = aCombatCenter;
        m_Damage = aDamage;
        // The first bomb lands 1 unit behind the center and the second 5 ahead, each at a random x
        // offset within ±7.
        SpawnBombAt(aCombatCenter + new Vector3(UnityEngine.Random.Range(-7f, 7f), 0, -1));
        SpawnBombAt(aCombatCenter + new Vector3(UnityEngine.Random.Range(-7f, 7f), 0, 5));
    }

    public void CancelBomb()
    {
        if(m_AttackSFX != null && m_AttackSFX.IsPlaying())
        {
            m_AttackSFX.Stop();
        }

        if (m_Bombs != null)
        {
            for (int i = 0; i < m_Bombs.Count; i++)
            {
                // Unsubscribing before Kill keeps the pool callback from removing entries while
                // this loop indexes the list.
                m_Bombs[i].GetComponent<PlayingFX>().OnAddedToPool -= OnBombReturnedToPool;
                m_Bombs[i].Kill();
            }
            m_Bombs.Clear();
            m_Bombs = null;
        }

        if (m_FireLines != null)
        {
            for (int i = 0; i < m_FireLines.Count; i++)
            {
                m_FireLines[i].GetComponent<PlayingFX>().OnAddedToPool -= OnFireLineReturnedToPool;
                m_FireLines[i].Kill();
            }
            m_FireLines.Clear();
            m_FireLines = null;
        }
    }
    #endregion

    #region Private Methods
    private void SpawnBombAt(Vector3 aPosition)
    {
        // The bomb starts 10 units above the landing point, and its danger zone is shown on the
        // ground at aPosition.
        Vector3 tSpawnPosition = aPosition + new Vector3(0, 10, 0);
        PlayingFX tBomb = FXManager.Instance.PlayFX(m_FireLinesAttack_Bomb, tSpawnPosition, Vector3.zero, BOMB_LIFETIME, "CombatSpecific");
        tBomb.OnAddedToPool += OnBombReturnedToPool;
        Bomb tBombScript = tBomb.GetComponent<Bomb>();
        tBombScript.Activate(3f, 2f, 1f, OnExplode);
        tBombScript.ShowDangerZone(aPosition);

        m_Bombs.Add(tBombScript);
    }

    private void OnBombReturnedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnBombReturnedToPool;
        Bomb tBomb = aFX.GetComponent<Bomb>();
        // Remove matches by reference and does nothing if the bomb is already gone.
        m_Bombs.Remove(tBomb);
    }

    private void OnExplode(Vector3 aPosition)
    {
        // Each explosion overwrites this field, so CancelBomb can only stop the most recent attack
        // sound.
        m_AttackSFX = GameAudioManager.Instance.Play2DSound("BeastMasterVehicle_Attack05_SFX", 1);

        // Example: with the center at (0,0,0) and an explosion at (3.2,0,5), this line sits at
        // (3.2,0,0) rotated 90 degrees, and the second sits at (0,0,5).
        Vector3 tPosition = new Vector3(aPosition.x, aPosition.y, m_BasePosition.z);
        PlayingFX tFX = FXManager.Instance.PlayFX(m_FireLinesAttack_Fire, tPosition, Vector3.zero, FIRE_LIFETIME, "CombatSpecific");
        tFX.OnAddedToPool += OnFireLineReturnedToPool;
        FireLine tFireLine = tFX.GetComponent<FireLine>();
        tFireLine.transform.Rotate(Vector3.up, 90);
        tFireLine.transform.localScale = new Vector3(2, 1, 1);
        // A 1 s warning and a 3 s burn, plus the fade times, fit within the 6 s effect lifetime.
        tFireLine.StartBurning(1f, 3f, m_Damage, m_Caster);
        m_FireLines.Add(tFireLine);

        Vector3 tOtherPosition = new Vector3(m_BasePosition.x, aPosition.y, aPosition.z);
        PlayingFX tOtherFX = FXManager.Instance.PlayFX(m_FireLinesAttack_Fire, tOtherPosition, Vector3.zero, FIRE_LIFETIME, "CombatSpecific");
        tOtherFX.OnAddedToPool += OnFireLineReturnedToPool;
        FireLine tOtherFireLine = tOtherFX.GetComponent<FireLine>();
        tOtherFireLine.transform.localScale = new Vector3(2, 1, 1);
        tOtherFireLine.StartBurning(1f, 3f, m_Damage, m_Caster);
        m_FireLines.Add(tOtherFireLine);
    }

    private void OnFireLineReturnedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnFireLineReturnedToPool;
        FireLine tFireLine = aFX.GetComponent<FireLine>();
        // Remove matches by reference and does nothing if the line was already removed.
        m_FireLines.Remove(tFireLine);
    }
    #endregion
}
