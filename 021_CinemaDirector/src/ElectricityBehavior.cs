/*
 * Fires a chain lightning that jumps between random enemies. InitialisePhase records a spawn point
 * one unit above this object, builds the hit data and plays a core FX. ActivateEffects plays the
 * impact and lightning FX, takes two child objects of the lightning FX and starts
 * MakeChainLightning. That coroutine hits a random enemy each jump, or strikes a random nearby
 * spot when no targetable enemy is found. ManagePhaseDone stops the chain.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ElectricityBehavior : ComboPowerBehavior
{
    const string STRIKE_SFX = "ElectricityBehavior_Strike";
    const float Y_OFFSET = 1f;
    const float CORE_LIFETIME = 3f;
    const float CORE_FADETIME = 1f;
    const float IMPACT_LIFETIME = 2f;

    ElectricityBehaviorData m_TypedData;

    PlayingFX m_LightningFX;

    GameObject[] m_Transforms;

    Vector3 m_SpawnPos;

    HitData m_HitData;

    public ElectricityBehavior()
        : base()
    {
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ElectricityBehaviorData;
        
        m_SpawnPos = transform.position;
        m_SpawnPos.y += Y_OFFSET;
        m_Transforms = new GameObject[2];

        // Built once and reused for every jump, so each enemy hit gets the same damage data.
        m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);

        // The core FX lives 4 s, that is CORE_LIFETIME plus CORE_FADETIME, with 3 passed as the
        // last argument.
        PlayComboFX(m_TypedData.m_CoreFX, m_SpawnPos, Vector3.zero, CORE_LIFETIME + CORE_FADETIME, CORE_LIFETIME);
    }

    public override void ActivateEffects()
    {
        PlayComboFX(m_TypedData.m_ImpactFX, m_SpawnPos, Vector3.zero, IMPACT_LIFETIME, -1f);

        m_LightningFX = PlayComboFX(m_TypedData.m_LightningFX, m_SpawnPos, Vector3.zero, m_RemainingTime, -1f);
        FXReference reference = m_LightningFX.GetComponent<FXReference>();

        // Both children start at the spawn point; the jumps then move them.
        m_Transforms[0] = reference.GetSpecificChild(0);
        m_Transforms[1] = reference.GetSpecificChild(1);

        for (int i = 0; i < m_Transforms.Length; ++i)
        {
            m_Transforms[i].transform.position = m_SpawnPos;
        }

        StartCoroutine("MakeChainLightning");
    }

    IEnumerator MakeChainLightning()
    {
        List<CharacterController> alreadyHit = new List<CharacterController>(1);

        for (int i = 0; i < m_TypedData.m_NbOfJumps; ++i)
        {
            Vector3 spawnPos = Vector3.zero;
            // The previous targets are passed in, and the result may be null when no enemy is
            // available.
            CharacterController enemy = CombatEnemyUtil.GetRandomEnemy(alreadyHit);
            
            if (enemy != null && enemy.IsTargetable())
            {
                spawnPos = enemy.transform.position;
                enemy.ReceiveHit(m_HitData);
            }
            else
            {
                spawnPos = CombatEnemyUtil.GetRandomPositionAroundPosition(transform.position, m_TypedData.m_RandomRange, 0, 0.7f);
            }

            // The strike sound uses the ground-level position; the Y offset is added only
            // afterwards, for the FX.
            BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(STRIKE_SFX, spawnPos, 0, 500);

            spawnPos.y += Y_OFFSET;

            PlayComboFX(m_TypedData.m_ImpactFX, spawnPos, Vector3.zero, m_RemainingTime, -1f);
            
            // Alternates between the two children: jump 0 moves child 0 and jump 1 moves child 1,
            // so the children always sit at the last two strike points.
            m_Transforms[i % 2].transform.position = spawnPos;

            // When the pick differs from the recorded targets, the list is cleared first, so
            // normally it holds only the latest target. A repeated pick keeps the list and adds
            // the enemy again.
            if (!alreadyHit.Contains(enemy))
            {
                alreadyHit.Clear();
            }

            alreadyHit.Add(enemy);

            // With the defaults of 10 jumps and a 1 s delay, the chain lasts about 10 s, including
            // the wait after the last jump.
            yield return new WaitForSeconds(m_TypedData.m_JumpDelay);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // The coroutine was started by name, so stopping it by name works. It must stop before
        // m_Transforms is cleared, because it writes into that array.
        base.StopCoroutine("MakeChainLightning");

        if (m_Transforms != null)
        {
            m_Transforms = null;
        }
    }
}
