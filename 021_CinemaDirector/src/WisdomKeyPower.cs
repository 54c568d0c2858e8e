/*
 * Wisdom key power, which places chests near the arena edge and rewards opening them. For each
 * chest, UnleashPower casts a ray from a center point along a diagonal, backs the hit point off
 * toward the center and spawns a chest there, subscribing to its events. An opened chest either
 * spawns a memory bit worth a share of the drop or is just faded out. At the end, every chest is
 * marked collected. Only on cancel is each chest's effect returned to the pool at once.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class WisdomKeyPower : Power
{
    private const string APP_SFX = "WisdomKey_Appear_SFX";
    private const float FX_DURATION = 1.5f;

    private WisdomKeyData m_Data;
    private Vector3 m_BattlefieldCenter;
    private List<WisdomKeyChest> m_ChestList;
    private List<PlayingFX> m_ChestFXList;
    /// <summary>
    /// There are four diagonal directions, so chest indices 0 to 3 are the ones GetRaycastDirection
    /// can serve.
    /// </summary>
    private Vector3[] m_Directions = new Vector3[] { new Vector3(1, 0, 1), new Vector3(1, 0, -1), new Vector3(-1, 0, 1), new Vector3(-1, 0, -1) };

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as WisdomKeyData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ChestList = new List<WisdomKeyChest>();
        m_ChestFXList = new List<PlayingFX>();
        m_BattlefieldCenter = GetRandomPositionAroundCenter();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX);

        PlayPowerFX(m_Data.m_KeyFX, mCaster.Position, Vector3.zero, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration(), false).
            SetParent(mCaster.transform);

        for (int i = 0; i < m_Data.m_NumberOfChests; i++)
        {
            Ray lRay = new Ray();
            lRay.origin = m_BattlefieldCenter;
            lRay.direction = GetRaycastDirection(i);
            RaycastHit lRaycastHit;
            Physics.Raycast(lRay, out lRaycastHit, 100f, (int)LayerMaskConstants.ARENA_LIMIT);
            // The point moves back toward the center by m_DistanceFromEdge. For example, center
            // (0,0,0), hit (10,0,10) and distance 2 give about (8.59,0,8.59). On a miss,
            // lRaycastHit keeps its default zero point.
            Vector3 lPoint = lRaycastHit.point - ((lRaycastHit.point - m_BattlefieldCenter).normalized * m_Data.m_DistanceFromEdge);

            SpawnChest(lPoint);
        }
    }

    private void SpawnChest(Vector3 aPoint)
    {
        PlayingFX lPlayingFX = PlayPowerFX(m_Data.m_ChestFX, aPoint, Vector3.zero, GetDuration()+m_Data.m_WaitingTimeFadeParticules, GetDuration(), false);
        WisdomKeyChest lChest = lPlayingFX.GetComponent<WisdomKeyChest>();
        lChest.SpawnMembits += OnMemoryBitsToSpawn;
        lChest.ChestCollected += OnChestCollected;
        lChest.Init(m_Data);

        m_ChestList.Add(lChest);
        m_ChestFXList.Add(lPlayingFX);
    }

    private void OnChestCollected(WisdomKeyChest aChest, PlayingFX aFX)
    {
        aChest.ChestCollected -= OnChestCollected;
        aChest.SpawnMembits -= OnMemoryBitsToSpawn;
        aFX.FadeAndAddToPool(m_Data.m_WaitingTimeFadeParticules - 0.5f);
    }

    private void OnMemoryBitsToSpawn(WisdomKeyChest aOpenedChest, Vector3 aSpawnPos)
    {
        aOpenedChest.SpawnMembits -= OnMemoryBitsToSpawn;
        MemoryBitData memoryBitData = new MemoryBitData()
        {
            m_Value = Mathf.CeilToInt(GetMemoryBitsToDrop() * m_Data.m_SingleChestRewardPercent),
        };
        MonoSingleton<LootManager>.Instance.SpawnMegaMemoryBit(aSpawnPos, m_Data.m_MemoryBitSize, memoryBitData);
    }

    private Vector3 GetRaycastDirection(int aIteration)
    {
        return m_Directions[aIteration];
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if(m_ChestList != null)
        {
            for (int i = 0; i < m_ChestList.Count; i++)
            {
                // Marking the chest collected makes any later knight contact ignored.
                m_ChestList[i].m_HasBeenCollected = true;
                m_ChestList[i].SpawnMembits -= OnMemoryBitsToSpawn;
            }
            m_ChestList.Clear();
            m_ChestList = null;
        }

        if(m_ChestFXList != null)
        {
            for (int i = 0; i < m_ChestFXList.Count; i++)
            {
                // Without a cancel, the effects are left to end by the lifetime given when they
                // were spawned.
                if (a_IsPowerCanceled)
                {
                    m_ChestFXList[i].AddToPool();
                }
            }
            m_ChestFXList.Clear();
            m_ChestFXList = null;
        }
    }
}
