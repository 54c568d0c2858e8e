/*
 * Collectible challenge pickup. Init copies timing and range settings from a data object into the
 * lootable base, tints the material emission and particle start colors with the current challenge
 * rarity color, then spawns at a position. When looted, it forces the challenge loot sound, places
 * a celebration on the controlled knight in the stored color, then hands off to base loot
 * handling.
 */
using UnityEngine;

public class ChallengeBit : LootableObject
{
    #region Variables

    private ChallengeBitData m_ChallengeBitData;

    public MeshRenderer m_Renderer;
    public BlueprintTokenCelebration m_ChallengeBitTokenCelebration;
    public ParticleSystem[] m_ParticleSystems;

    private Color m_ChallengeBitColor;
    private const string COLOR_ID = "_EmissionColor2";
    private const float MAXIMUM_ALPHA = 255;

    #endregion

    #region Loot

    protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
    {
        // Replaces whatever sound the caller passed, so the base handling always receives the
        // challenge sound.
        aLootSound = ESFX.LootChallenge;
        ChallengeBitCelebration();
        base.OnLooted(aLootedBy, aLootSound);
    }

    #endregion

    #region Initialization 

    public void Init(ChallengeBitData aChallengeBitData, Vector3 aPos, bool aExplode = false)
    {
        m_ChallengeBitData = aChallengeBitData;
        SetLootableObject();
        SetChallengeBitVisual();
        SpawnAt(aPos, aExplode, aChallengeBitData.m_ExplosionForce);
    }

    private void SetChallengeBitVisual()
    {
        m_ChallengeBitColor = ChallengeManager.Instance.GetCurrentChallengeRarityStudColor();
        m_Renderer.materials[0].SetColor(COLOR_ID, m_ChallengeBitColor);
        // Alpha changes after SetColor, so only the particle start colors below receive it.
        m_ChallengeBitColor.a = MAXIMUM_ALPHA;

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // Null array entries are skipped.
            if (m_ParticleSystems[i] != null)
            {
                // MainModule is a struct handle, and setting startColor on this copy still updates
                // the particle system.
                ParticleSystem.MainModule particleMain = m_ParticleSystems[i].main;
                particleMain.startColor = m_ChallengeBitColor;
            }
        }
    }

    private void SetLootableObject()
    {
        m_LootDistance = m_ChallengeBitData.m_LootDistance;
        m_BlinkTime = m_ChallengeBitData.m_BlinkTime;
        m_LifeTime = m_ChallengeBitData.m_LifeTime;
        m_TimeBeforeLootable = m_ChallengeBitData.m_TimeBeforeLootable;
    }
    private void ChallengeBitCelebration()
    {
        Transform knightTransform = CombatManager.Instance.GetControlledKnight().transform;

        m_ChallengeBitTokenCelebration.transform.position = knightTransform.position;
        m_ChallengeBitTokenCelebration.Init(m_ChallengeBitColor, knightTransform);
    }
    #endregion
}
