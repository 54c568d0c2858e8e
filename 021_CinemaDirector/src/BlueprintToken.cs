/*
 * Blueprint pickup built on the lootable-object base. Init copies loot timings from the shared
 * blueprint loot data, tints the token's particles by rarity, then spawns it. When looted, it
 * plays a pickup sound, records the blueprint as earned and starts a celebration effect on the
 * controlled knight before the base loot handling runs.
 */
using UnityEngine;

public class BlueprintToken : LootableObject
{
    public ParticleSystem[] m_ParticleSystems;

    public BlueprintTokenCelebration m_BlueprintTokenCelebration;


    [ReadOnly()]
    public Blueprint m_Blueprint;
    [ReadOnly()]
    public Color m_BlueprintColor;

    private BlueprintLootData m_BlueprintLootData;

    private const string TEXTURE_PROPERTY = "_MainTex";
    private const string BLUEPRINT_TOKEN_PICKUP_SFX = "BluePrint_PickUp_SFX";

    protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
    {
        GameAudioManager.Instance.Play2DSound(BLUEPRINT_TOKEN_PICKUP_SFX);
        LootManager.Instance.AddEarnedBlueprintToList(m_Blueprint);
        BlueprintCelebration();
        base.OnLooted(aLootedBy, aLootSound);    
    }

    public void Init(Vector3 aPosition, Blueprint aBlueprint, ERarity aRarity)
    {
        m_Blueprint = aBlueprint;
        // Must be set before SetLootableObject and SetupTokenVisual, because both read from this
        // data.
        m_BlueprintLootData = LootManager.Instance.BlueprintLootData;
        SetLootableObject();
        SetupTokenVisual(aRarity);
        SpawnAt(aPosition);
    }
    public void SetupTokenVisual(ERarity aRarity)
    {
        m_BlueprintColor = m_BlueprintLootData.GetBlueprintColor(aRarity);
        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // The main module is a struct handle, but assigning startColor through this copy still
            // updates the live particle system.
            var psMain = m_ParticleSystems[i].main;        
            psMain.startColor = m_BlueprintColor;
        }
    }
    private void SetLootableObject()
    {
        m_LootDistance = m_BlueprintLootData.m_LootDistance;
        m_BlinkTime = m_BlueprintLootData.m_BlinkTime;
        m_LifeTime = m_BlueprintLootData.m_LifeTime;
        m_TimeBeforeLootable = m_BlueprintLootData.m_TimeBeforeLootable;
    }
    private void BlueprintCelebration()
    {
        Transform knightTransform = CombatManager.Instance.GetControlledKnight().transform;
        // Placing it at the knight before Init reparents it means the effect starts where the
        // knight stands.
        m_BlueprintTokenCelebration.transform.position = knightTransform.position;
        m_BlueprintTokenCelebration.Init(m_BlueprintColor, knightTransform) ;
    }
}
